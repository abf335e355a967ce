/*
 * Carries either a received Packet or a receive error, stamped with the local time the args were
 * created. Reading Packet rethrows a stored error.
 */
#region

using System;

#endregion

namespace CYVENIA.Communication
{
    [Serializable]
    public sealed class ReceiveEventArgs : EventArgs
    {
        /// <summary>
        /// This is taken when the args are built, before any handler runs.
        /// </summary>
        private DateTime dTime = DateTime.Now;
        private Packet packet;
        private Exception ReceiveException;

        internal ReceiveEventArgs(Packet packet)
        {
            this.packet = packet;
        }

        internal ReceiveEventArgs(Exception ex)
        {
            ReceiveException = ex;
        }

        public Packet Packet
        {
            get
            {
                if (ReceiveException != null) throw ReceiveException;
                return packet;
            }
        }

        public DateTime Time
        {
            get { return dTime; }
        }
    }
}
