/*
 * Represents one subchannel on a shared parent link. It keeps the parent ILink and its own number,
 * builds its display strings from them, and passes packets into the base Link's receive path
 * whenever its owner calls OnSubchannelPacketReceived.
 */
using System;
using System.Globalization;
using CYVENIA.Communication;

namespace CYVENIA.Meteo.D627103
{
    /// <summary>
    /// Подканал.
    /// </summary>
    class D625103Subchannel : Link, ILink
    {
        /// <summary>
        /// iLink
        /// </summary>
        private ILink iLink;

        /// <summary>
        /// subchannel
        /// </summary>
        private readonly int subchannel;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public D625103Subchannel(ILink iLink, int subchannel)
        {
            // A null parent link is rejected. The number is accepted from 0 through
            // NumberOfSubchannels inclusive, so -1 throws.
            if (iLink == null)
            {
                throw new ArgumentNullException("ILink");
            }

            if (subchannel < 0 || subchannel > D627103SubchannelList.NumberOfSubchannels)
            {
                throw new ArgumentOutOfRangeException("Channel");
            }
            this.iLink = iLink;
            this.subchannel = subchannel;
        }

        /// <summary>
        /// Внутризональный обработчик пакета данных.
        /// </summary>
        internal void OnSubchannelPacketReceived(Packet packet)
        {
            // The caller decides which packets reach this subchannel; this method only hands each
            // one to the base Link's OnPacketReceived.
            base.OnPacketReceived(packet);
        }


        public void Write(byte[] data)
        {
        }

        public void WriteBytes(byte[] data)
        {
        }

        /// <summary>
        /// IWrite.
        /// </summary>
        /// <param name="data">Данные.</param>
        public void IWrite(byte[] data)
        {
        }

        /// <summary>
        /// Строковое представление.
        /// </summary>
        public override string ToString()
        {
            // Combines the parent link's string form with the subchannel number.
            return String.Format("{0}, Подканал: {1}", iLink, subchannel);
        }

        /// <summary>
        /// Имя.
        /// </summary>
        public override string Name
        {
            get
            {
                // Chooses the Russian label when the current culture's language is Belarusian,
                // Ukrainian or Russian, and the English label for any other language.
                switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName)
                {
                    case "be":
                    case "uk":
                    case "ru":
                        return String.Format("Подканал {0}", subchannel);

                    default:
                        return String.Format("Subchannel {0}", subchannel);
                }
            }
        }

        /// <summary>
        /// Индекс
        /// </summary>
        public int Index
        {
            get
            {
                // Returns the same unshifted number that Name shows; no 1-based offset is applied.
                return this.subchannel;
            }
        }
    }
}
