/*
 * Holds the serial line parameters for a port, starting from COM1 at 9600 baud with 8 data bits,
 * one stop bit, no parity and no handshake. Clone builds a fresh instance and fills it through
 * ObjectCopier.CopyProperties, so a caller can keep an independent snapshot that later edits to
 * this object do not reach.
 */
using System;
using System.IO.Ports;

namespace ComDriver
{
    public class ComPortSettings :  IComPortSettings
    {
        private string fPortName = "COM1";
        private Int32 fBaudRate = 9600;
        private Handshake fHandshake = Handshake.None;
        private Parity fParity = Parity.None;
        private Int32 fDataBits = 8;
        private StopBits fStopBits = StopBits.One;

        /// <summary>
        /// Name of port to open.
        /// </summary>
        public string PortName
        {
            get { return fPortName; }
            // A null name is stored as an empty string, so the getter never returns null.
            set { fPortName = value == null ? string.Empty : value; }
        }
        /// <summary>
        /// Transmission baudrate.
        /// </summary>
        public Int32 BaudRate
        {
            get { return fBaudRate; }
            set { fBaudRate = value; }
        }
        /// <summary>
        /// Handshake parameter
        /// </summary>
        public Handshake Handshake
        {
            get { return fHandshake; }
            set { fHandshake = value; }
        }
        /// <summary>
        /// Type of parity for transmission integrity.
        /// </summary>
        public Parity Parity
        {
            get { return fParity; }
            set { fParity = value; }
        }
        /// <summary>
        /// Data bits property.
        /// </summary>
        public Int32 DataBits
        {
            get { return fDataBits; }
            set { fDataBits = value; }
        }
        /// <summary>
        /// Stop bits property.
        /// </summary>
        public StopBits StopBits
        {
            get { return fStopBits; }
            set { fStopBits = value; }
        }

        public object Clone()
        {
            ComPortSettings settings = new ComPortSettings();
            // T is inferred as ComPortSettings, so each public property with both a getter and a
            // setter is copied by reflection; a property without a setter keeps the new instance's
            // default.
            Lib.Utils.ObjectCopier.CopyProperties(this, settings, true);
            return settings;
        }
    }
}
