/*
 * Signals that no packet arrived within Link's receive interval. Link delivers it through
 * PacketReceived.
 */
#region

using System;
using System.Threading;

#endregion

namespace CYVENIA.Communication
{
    /// <summary>
    /// The exception that is thrown when response time gets bigger.
    /// </summary>
    [Serializable]
    public sealed class ReceiveTimeoutException : TimeoutException
    {
        private DateTime dTime = DateTime.Now;

        public DateTime Time
        {
            get { return dTime; }
        }

        public override string Message
        {
            get
            {
                // The culture is read each time Message is read, not when the exception is
                // created. Russian and Belarusian get their own texts, and every other culture
                // gets English.
                switch (Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "ru":
                        return "Превышен интервал ожидания пакета";
                    case "be":
                        return "Мінуў час чакання дадзеных";
                    default:
                        return "Packet Receive Timeout";
                }
            }
        }
    }
}
