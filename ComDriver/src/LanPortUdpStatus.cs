/*
 * Holds one LanPortUdpStatusFlags value fixed at construction and derives a PortState and a
 * message from it on each read. A UDP port holds no connection, so only Open is Enabled, and every
 * other value reads as Disabled and "Closed".
 */
using System;

namespace ComDriver
{
    public class LanPortUdpStatus : ILanPortUdpStatus
    {
        private LanPortUdpStatusFlags fStatusFlag;
        #region Constructors
        /// <summary>
        /// Constructor for the object.
        /// </summary>
        /// <param name="flag">Initial object status flag.</param>
        public LanPortUdpStatus(LanPortUdpStatusFlags flag)
        {
            fStatusFlag = flag;
        }
        #endregion

        /// <summary>
        /// Object status cause flag.
        /// </summary>
        public LanPortUdpStatusFlags StatusFlag
        {
            get { return fStatusFlag; }
        }
        /// <summary>
        /// Method for obtaining string describing the port state.
        /// </summary>
        public string StatusMessage
        {
            // Recomputed from the flag on each access.
            get { return GetStatusMessage(); }
        }

        public PortState State
        {
            get { return GetState(); }
        }

        /// <summary>
        /// Open maps to Enabled; Closed and any value not listed fall through to Disabled.
        /// </summary>
        PortState GetState()
        {
            switch (fStatusFlag)
            {
                case LanPortUdpStatusFlags.Closed:
                    {
                        return PortState.Disabled;
                    }
                case LanPortUdpStatusFlags.Open:
                    {
                        return PortState.Enabled;
                    }
            }
            return PortState.Disabled;
        }

        /// <summary>
        /// Kept in step with GetState: "Open" pairs with Enabled and "Closed" with Disabled,
        /// including the fallback for flags not listed here.
        /// </summary>
        string GetStatusMessage()
        {
            switch (fStatusFlag)
            {
                case LanPortUdpStatusFlags.Closed:
                    {
                        return "Closed";
                    }
                case LanPortUdpStatusFlags.Open:
                    {
                        return "Open";
                    }
            }
            return "Closed";
        }
    }
}
