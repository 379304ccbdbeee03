/*
 * Wraps one ComPortStatusFlags value fixed at construction and translates it on each read into a
 * PortState and a short text. Both translations know only Closed and Open; any other flag reads as
 * Disabled and "Closed".
 */
using System;

namespace ComDriver
{
    public class ComPortStatus : IComPortStatus
    {
        private ComPortStatusFlags fStatusFlag;
        #region Constructors
        /// <summary>
        /// Constructor for the object.
        /// </summary>
        /// <param name="flag">Initial object status flag.</param>
        public ComPortStatus(ComPortStatusFlags flag)
        {
            fStatusFlag = flag;
        }
        #endregion

        /// <summary>
        /// Object status cause flag.
        /// </summary>
        public ComPortStatusFlags StatusFlag
        {
            get { return fStatusFlag; }
        }
        /// <summary>
        /// Method for obtaining string describing the port state.
        /// </summary>
        public string StatusMessage
        {
            // Computed from the flag on every read rather than stored.
            get { return GetStatusMessage(); }
        }

        public PortState State
        {
            get { return GetState(); }
        }

        /// <summary>
        /// Closed maps to Disabled and Open to Enabled; any other value reaches the Disabled
        /// fallback after the switch.
        /// </summary>
        PortState GetState()
        {
            switch (fStatusFlag)
            {
                case ComPortStatusFlags.Closed:
                    {
                        return PortState.Disabled;
                    }
                case ComPortStatusFlags.Open:
                    {
                        return PortState.Enabled;
                    }
            }
            return PortState.Disabled;
        }

        /// <summary>
        /// Mirrors GetState, so the text and the state always agree: "Open" only with Enabled,
        /// "Closed" otherwise.
        /// </summary>
        string GetStatusMessage()
        {
            switch (fStatusFlag)
            {
                case ComPortStatusFlags.Closed:
                    {
                        return "Closed";
                    }
                case ComPortStatusFlags.Open:
                    {
                        return "Open";
                    }
            }
            return "Closed";
        }
    }
}
