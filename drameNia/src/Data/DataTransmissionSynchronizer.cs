/*
 * Throttles outgoing packets. The first packet while idle goes straight to OnPacketSend and
 * switches on deferred mode, and later packets wait in a queue. A queued packet is released by
 * each received packet or, in batches, by a one-shot timer. Packets accepted by
 * PriorityPacketFilter skip the queue. The queue and the mode change only under one lock, and
 * setting the mode starts or stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace drameNia.Data
{
    public class DataTransmissionSynchronizer<Tsend, Treceive>
    {
        public Func<Tsend, bool> PriorityPacketFilter;

        /// <summary>
        /// Defaults of at most 10 packets per timer tick and a 200 ms wait, used by the
        /// parameterless constructor.
        /// </summary>
        private readonly uint fAsyncSendCount = 10;
        private readonly long fAsyncSendPeriod = 200;

        private bool fDeferredSend = false;
        private bool pDeferredSend
        {
            get
            {
                return fDeferredSend;
            }
            set
            {
                SetDeferredSend(value);
            }
        }

        private Queue<Tsend> fDataFifo = new Queue<Tsend>();
        private object fBufferLock = new object();

        private Timer AsynchronousSendTimer;

        public event PacketTransferHandler<Tsend> OnPacketSend;
        public event PacketTransferHandler<Treceive> OnPacketReceive;

        public DataTransmissionSynchronizer()
        {
            // The timer is created stopped, and only SetDeferredSend arms it.
            AsynchronousSendTimer = new Timer(OnAsyncTimerEvent, null, Timeout.Infinite, Timeout.Infinite);
        }

        public DataTransmissionSynchronizer(uint asyncSendCount, long asyncSendPeriod)
        {
            // A count of zero is raised to 1 so that each tick sends at least one queued packet.
            fAsyncSendCount = asyncSendCount > 0 ? asyncSendCount : 1;
            fAsyncSendPeriod = asyncSendPeriod;
            AsynchronousSendTimer = new Timer(OnAsyncTimerEvent, AsynchronousSendTimer, Timeout.Infinite, Timeout.Infinite);
        }

        private void SetDeferredSend(bool value)
        {
            fDeferredSend = value;
            if (fDeferredSend)
            {
                // One-shot: the timer fires once after the period. The tick sets the mode again
                // while packets remain, which rearms it for the next batch.
                AsynchronousSendTimer.Change(fAsyncSendPeriod, Timeout.Infinite);
            }
            else
            {
                AsynchronousSendTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        public void Send(Tsend packet)
        {
            lock (fBufferLock)
            {
                if (!pDeferredSend || (PriorityPacketFilter != null && PriorityPacketFilter(packet)))
                {
                    SendDirect(packet);
                    // This runs after every direct send, priority ones included, so each one
                    // restarts the timer's full period.
                    pDeferredSend = true;
                }
                else
                {
                    SendDeferred(packet);
                }
            }
        }

        private void SendDirect(Tsend packet)
        {
            if (OnPacketSend != null)
            {
                OnPacketSend(packet);
            }
        }

        private void SendDeferred(Tsend packet)
        {
            fDataFifo.Enqueue(packet);
        }

        public void Receive(Treceive packet)
        {
            lock (fBufferLock)
            {
                if (fDataFifo.Any())
                {
                    SendDirect(fDataFifo.Dequeue());
                }
                // Example: with two packets queued, a reply sends one and stays deferred. With one
                // queued, it sends it and leaves deferred mode, so the next Send goes out at once.
                pDeferredSend = fDataFifo.Any();
            }

            // The receive event is raised outside the lock, unlike OnPacketSend, which always runs
            // while the lock is held.
            if (OnPacketReceive != null)
            {
                OnPacketReceive(packet);
            }
        }

        private void OnAsyncTimerEvent(Object state)
        {
            lock (fBufferLock)
            {
                // At most fAsyncSendCount packets a batch.
                for (int i=0;fDataFifo.Any() && i < fAsyncSendCount;i++)
                {
                    SendDirect(fDataFifo.Dequeue());
                }
                // Example: with 25 packets queued and a count of 10, ticks send 10, 10, then 5,
                // and then the timer stops.
                pDeferredSend = fDataFifo.Any();
            }
        }
    }
}
