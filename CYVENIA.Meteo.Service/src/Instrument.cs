/*
 * Generic base for instruments that receive typed readings. Readin rejects null, stores the
 * reading as the current one through Peek, and then raises PacketReadin. The history queue is
 * limited either by count (countPeriod) or by age in minutes (period); both default to zero, and
 * then the queue is left unchanged. Subscribers are added and removed under a private lock. The
 * copy constructor carries over period and a copy of the history queue, but not countPeriod or the
 * current reading.
 */
using System;
using System.Collections.Generic;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.Service
{
    /// <summary>
    /// Класс прибора.
    /// Для пересылки объектов по сети, используется потомство класса MarshalByRefObject
    /// </summary>
    public abstract class Instrument<T> : MarshalByRefObject, IInstrument where T : Measuring
    {
        protected T measuring;
        /// <summary>
        /// Maximum age, in minutes, of readings kept in the history; zero disables the age limit.
        /// </summary>
        protected int period = 0;
        /// <summary>
        /// Maximum number of readings kept in the history; zero disables the count limit.
        /// </summary>
        protected int countPeriod = 0;

        protected Queue<T> measurings = new Queue<T>();

        private readonly Object readin_event_lock = new Object();

        private EventHandler packetReadin;
        public event EventHandler PacketReadin
        {
            add
            {
                lock (readin_event_lock)
                {
                    packetReadin += value;
                }
            }
            remove
            {
                lock (readin_event_lock)
                {
                    packetReadin -= value;
                }
            }
        }

        protected virtual void OnPacketReadin()
        {
            // Copies the delegate before the null check, so a concurrent unsubscribe cannot make
            // it null between the check and the call; the event args passed are null.
            EventHandler handler = packetReadin;
            if (handler != null) handler(this, null);
        }

        public Instrument()
        { }

        public Instrument(Instrument<T> instrument)
        {
            period = instrument.period;
            measurings = new Queue<T>(instrument.measurings);
        }

        /// <summary>
        /// The readings in the history window.
        /// </summary>
        protected Queue<T> Measurings
        {
            get { return measurings; }
        }

        public T Measuring
        {
            get { return measuring; }
        }

        public virtual void Readin(T measuring)
        {
            if (measuring != null)
            {
                // Stores the reading before raising the event, so handlers already see it through
                // Measuring.
                Peek(measuring);
                OnPacketReadin();
            }
            else
            {
                throw new ArgumentNullException("Measuring");
            }
        }

        protected void Peek(T measuring)
        {
            this.measuring = measuring;

            if (countPeriod > 0)
            {
                measurings.Enqueue(measuring);

                // Trims from the front, oldest first; with countPeriod 3, a fourth reading pushes
                // out the first.
                while (measurings.Count > countPeriod)
                {
                    measurings.Dequeue();
                }
            }

            if (period > 0)
            {
                measurings.Enqueue(measuring);
                // Drops readings from the front until the oldest is within period minutes of the
                // new one. With period 10, a reading at 12:00 removes entries older than 11:50;
                // the new reading is itself in the queue, so the loop stops before emptying it.
                while ((measuring.Time - measurings.Peek().Time).TotalMinutes > period)
                {
                    measurings.Dequeue();
                }
            }
        }

        public abstract void GetInstrumentData(InstrimentInfo info);
    }
}
