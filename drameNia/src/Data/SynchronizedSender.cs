/*
 * Limits how many sent packets can wait for a reply. Send passes packets to OnPacketSend while the
 * outstanding count is below the threshold and queues them otherwise. Every packet, queued or not,
 * increments the count. Each Receive releases one queued packet and decrements the count. A
 * watchdog armed while the count is above the threshold clears the queue and resets the count if
 * replies stop for the timeout, so queued packets are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace drameNia.Data
{
    public class SynchronizedSender<Tsend, Treceive>
    {
        public Func<Tsend, bool> PriorityPacketFilter;

        /// <summary>
        /// Defaults of 10 outstanding packets and a 4000 ms watchdog timeout, used by the
        /// parameterless constructor.
        /// </summary>
        private readonly uint fSentRequestsThreshold = 10;
        private readonly long fBufferFlushTimeout = 4000;

        private uint fRequestsCounter = 0;
        private uint pRequestsCounter
        {
            get
            {
                return fRequestsCounter;
            }
            set
            {
                SetRequestsCounter(value);
            }
        }

        private Queue<Tsend> fDataFifo = new Queue<Tsend>();
        private object fBufferLock = new object();

        private Timer WatchdogTimer;

        public event PacketTransferHandler<Tsend> OnPacketSend;
        public event PacketTransferHandler<Treceive> OnPacketReceive;

        public SynchronizedSender()
        {
            WatchdogTimer = new Timer(OnTimerEvent, null, Timeout.Infinite, Timeout.Infinite);
        }

        public SynchronizedSender(uint bufferedRequestsThreshold, long bufferFlushTimeout)
        {
            // A threshold of zero is raised to 1.
            fSentRequestsThreshold = bufferedRequestsThreshold > 0 ? bufferedRequestsThreshold : 1;
            fBufferFlushTimeout = bufferFlushTimeout;
            WatchdogTimer = new Timer(OnTimerEvent, WatchdogTimer, Timeout.Infinite, Timeout.Infinite);
        }

        private void SetRequestsCounter(uint value)
        {
            // Example with threshold 10: going 10 to 11 arms the watchdog, 11 to 12 leaves it
            // running, 12 to 11 restarts the full timeout because a reply arrived, and 11 to 10
            // stops it.
            if (value <= fSentRequestsThreshold && fRequestsCounter > fSentRequestsThreshold)
            {
                WatchdogTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            else if (value > fSentRequestsThreshold && fRequestsCounter <= fSentRequestsThreshold)
            {
                WatchdogTimer.Change(fBufferFlushTimeout, Timeout.Infinite);
            }
            else if(value <= fRequestsCounter && value > fSentRequestsThreshold)
            {
                WatchdogTimer.Change(fBufferFlushTimeout, Timeout.Infinite);
            }

            fRequestsCounter = value;
        }

        public void Send(Tsend packet)
        {
            lock(fBufferLock)
            {
                // Example with threshold 10: the first ten sends go out at counts 0 through 9, and
                // the eleventh is queued.
                if (pRequestsCounter < fSentRequestsThreshold || (PriorityPacketFilter != null && PriorityPacketFilter(packet)))
                {
                    SendDirect(packet);
                }
                else
                {
                    SendDeferred(packet);
                }
                // Queued packets are counted here, so releasing one from the queue in Receive does
                // not add to the count again.
                pRequestsCounter++;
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
            lock(fBufferLock)
            {
                if (fDataFifo.Any())
                {
                    SendDirect(fDataFifo.Dequeue());
                }

                // This guard keeps the unsigned count from wrapping past zero when replies
                // outnumber sends.
                if (pRequestsCounter > 0)
                {
                    pRequestsCounter--;
                }
            }

            // The receive event is raised outside the lock, while send handlers run with the lock
            // held.
            if (OnPacketReceive != null)
            {
                OnPacketReceive(packet);
            }
        }

        private void OnTimerEvent(Object state)
        {
            lock(fBufferLock)
            {
                // Queued packets are discarded without being sent. Resetting the count from above
                // the threshold also stops the watchdog.
                fDataFifo.Clear();
                pRequestsCounter = 0;
            }
        }
    }
}
