/*
 * Describes one device type as an XML-serializable record: an integer type number and two display
 * names, written as attributes named from XmlDefinitions.
 */
using System;
using System.Xml.Serialization;
using GlobalDefinitions;

namespace ixsaTra.Process
{
    /// <summary>
    /// A device type the product accepts: its type number and the names shown for it.
    /// </summary>
    [Serializable]
    public class DeviceDef
    {
        private Int32 fDevType;
        private String fSerialName;
        private String fCustomerName;

        [XmlAttribute(XmlDefinitions.DeviceDefDevType)]
        public Int32 DevType
        {
            get { return fDevType; }
            set { fDevType = value; }
        }

        [XmlAttribute(XmlDefinitions.DeviceDefSerialName)]
        public String SerialName
        {
            get { return fSerialName; }
            set { fSerialName = value; }
        }

        [XmlAttribute(XmlDefinitions.DeviceDefCustomerName)]
        public String CustomerName
        {
            get { return fCustomerName; }
            set { fCustomerName = value; }
        }

        public DeviceDef()
        {
            // XmlSerializer calls this constructor before reading attributes, so any attribute
            // missing from the XML keeps zero or an empty string here.
            fDevType = 0;
            fSerialName = String.Empty;
            fCustomerName = String.Empty;
        }
    }
}
