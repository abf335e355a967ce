#region

using System;
using System.Threading;
using CYVENIA.Communication;

#endregion

namespace CYVENIA.Communication
{
    /// <summary>
    /// Provides the base class for both <see cref="Channel"/> and <see cref="Hub"/> classes.
    /// </summary>
    public abstract class Link : MarshalByRefObject
    {
        /// <summary>
        /// Default timeout of 60 000 ms.
        /// </summary>
        private int interval = 60000;
        private Timer timer;
        private readonly object event_lock = new object();
        private EventHandler<ReceiveEventArgs> packetReceived;

        /// <summary>
        /// Initializes a new instance of the <see cref="Link"/> class.
        /// </summary>
        protected Link()
        {
            // The timer is created unscheduled and starts only at ResetTimer.
            timer = new Timer(TimerCallback);
        }

        private void TimerCallback(object state)
        {
            // Runs on a thread-pool thread, so handlers must not assume the UI thread.
            OnPacketReceived(new ReceiveTimeoutException());
        }

        protected void ResetTimer()
        {
            // Both the due time and the period are set to the interval, so a timeout event repeats
            // every interval until a packet arrives.
            timer.Change(interval, interval);
        }

        protected void StopTimer()
        {
            timer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// The value is in milliseconds. Setting it also starts or restarts the countdown at once.
        /// </summary>
        public void SetTimeoutInterval(int _value)
        {
            interval = _value;
            ResetTimer();
        }

        public event EventHandler<ReceiveEventArgs> PacketReceived
        {
            add
            {
                // The lock keeps concurrent add and remove from losing a subscriber.
                lock (event_lock)
                {
                    packetReceived += value;
                }
            }
            remove
            {
                lock (event_lock)
                {
                    packetReceived -= value;
                }
            }
        }

        /// <summary>
        /// Тhis method is responsible for the PacketReceived event firing, if host informed about exception.
        /// </summary>
        /// <param name="ex">The exception which is being sent.</param>
        protected virtual void OnPacketReceived(Exception ex)
        {
            // Copying to a local means an unsubscribe between the null check and the call cannot
            // null the delegate.
            EventHandler<ReceiveEventArgs> handler = packetReceived;
            if (handler != null) handler(this, new ReceiveEventArgs(ex));
        }

        /// <summary>
        /// Тhis method is responsible for the PacketReceived event firing, if host informed about received <see cref="Packet"/>.
        /// </summary>
        /// <param name="packet">The <see cref="Packet"/> which is being sent.</param>
        protected virtual void OnPacketReceived(Packet packet)
        {
            // Every packet restarts the timeout countdown. The exception overload does not.
            ResetTimer();
            EventHandler<ReceiveEventArgs> handler = packetReceived;
            if (handler != null) handler(this, new ReceiveEventArgs(packet));
        }

        /// <summary>
        /// Gets the name of current instance of <see cref="Hub"/> or <see cref="Channel"/>.
        /// </summary>
        public abstract string Name { get; }
    }
}
