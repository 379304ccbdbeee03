/*
 * Gathers a product's timeouts, retry counts and error limits, its list of device link settings
 * and the user's link settings into one object; two small holders carry a text message and a
 * progress percentage.
 */
using System.Collections.Generic;
using ComDriver;

namespace ixsaTra.Process
{
    /// <summary>
    /// The product values the instruction handler works with, and the links it may switch to.
    /// </summary>
    class GestProgParameters
    {
        public int BootCmdTimeout;
        public int BootLoaderTimeout;
        public int ComRetry;
        public int PingTimeout;
        public int NbPingRetry;
        public int TransErrorMax;
        public int ProgramErrorMax;
        public List<NamedUniversalPortSettings> DeviceComSettings;
        public IUniversalPortSettings UserComSettings;

        public GestProgParameters(ProductInfo product, IUniversalPortSettings userComSettings)
        {
            BootCmdTimeout = product.BootCmdTimeout;
            BootLoaderTimeout = product.BootLoaderTimeout;
            ComRetry = product.ComRetry;
            PingTimeout = product.PingTimeout;
            NbPingRetry = product.NbPingRetry;
            TransErrorMax = product.TransErrorMax;
            ProgramErrorMax = product.ProgramErrorMax;
            // The product's own list is kept, not copied: adding to or removing from it through
            // either object shows in both.
            DeviceComSettings = product.DeviceComSettings;
            UserComSettings = userComSettings;
        }
    }

    class GestProgInfoMessage
    {
        public string Message;

        public GestProgInfoMessage(string message)
        {
            Message = message;
        }
    }

    class GestProgInfoProgress
    {
        /// <summary>
        /// Kept as given: no range is checked, so values below 0 or above 100 pass through.
        /// </summary>
        public int Percentage;

        public GestProgInfoProgress(int percentage)
        {
            Percentage = percentage;
        }
    }
}
