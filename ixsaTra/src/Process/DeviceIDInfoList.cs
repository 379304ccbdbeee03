/*
 * Models the device ID list file: a Device_ID_List root with a name and one InfoID element per
 * known ID. Each entry has a blacklist flag and an integer option, which the XML holds as
 * hexadecimal text. Device reads these entries whenever its DeviceID is assigned, through the list
 * object it was given.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using ixsaTra.Main;
using ixsaTra.Process;
using GlobalDefinitions;

namespace ixsaTra.Process
{
    /// <summary>
    /// UpdaterException has no branch for this type, so GetMessage returns the text for its inner
    /// exception or an empty string.
    /// </summary>
    class DeviceIDInfoListLoadException : Exception
    {
        private String fFileName;
        public String FileName { get { return fFileName; } }

        public DeviceIDInfoListLoadException()
        {
            fFileName = String.Empty;
        }

        public DeviceIDInfoListLoadException(String file)
        {
            fFileName = file;
        }
    }

    [Serializable]
    public class DeviceIDInfo
    {
        private String fDeviceID;
        private Boolean fBlackListed;
        private Int32 fOption;

        [XmlAttribute(XmlDefinitions.DeviceIDInfoDeviceID)]
        public String DeviceID
        {
            get
            {
                return fDeviceID;
            }
            set
            {
                fDeviceID = value;
            }
        }

        [XmlAttribute(XmlDefinitions.DeviceIDInfoBlackListed)]
        public Boolean BlackListed
        {
            get
            {
                return fBlackListed;
            }
            set
            {
                fBlackListed = value;
            }
        }

        /// <summary>
        /// Kept out of the XML; OptionStr below is the serialized form of the same field.
        /// </summary>
        [XmlIgnore]
        public Int32 Option
        {
            get
            {
                return fOption;
            }
            set
            {
                fOption = value;
            }
        }

        [XmlAttribute(XmlDefinitions.DeviceIDInfoOption)]
        public String OptionStr
        {
            get
            {
                // X4 gives uppercase hex padded to at least four digits: 26 becomes "001A", larger
                // values take more digits, and a negative value gives eight, such as -1 as
                // "FFFFFFFF".
                return fOption.ToString("X4");
            }
            set
            {
                // Parses base-16 text back, so "001A" gives 26 and "FFFFFFFF" gives -1. Text that
                // is not hexadecimal throws FormatException.
                fOption = Convert.ToInt32(value, 16);
            }
        }

        public DeviceIDInfo()
        {
            fDeviceID = String.Empty;
            fBlackListed = false;
            fOption = 0x00000000;
        }

        public DeviceIDInfo(String id, Boolean blacklisted, Int32 option)
            : this()
        {
            fDeviceID = id;
            fBlackListed = blacklisted;
            fOption = option;
        }

        public DeviceIDInfo Clone()
        {
            return (DeviceIDInfo)MemberwiseClone();
        }
    }

    [XmlRoot(XmlDefinitions.DeviceIDInfoListHeader)]
    public class DeviceIDInfoList
    {
        String fName;
        List<DeviceIDInfo> fInfoList;

        [XmlAttribute(XmlDefinitions.DeviceIDInfoListName)]
        public String Name
        {
            get { return fName; }
            set { fName = value; }
        }

        [XmlElement(XmlDefinitions.DeviceIDInfoListIDList, typeof(DeviceIDInfo), IsNullable = false)]
        public List<DeviceIDInfo> InfoList
        {
            get { return fInfoList; }
            set { fInfoList = value; }
        }

        public DeviceIDInfoList()
        {
            fName = "";
            fInfoList = new List<DeviceIDInfo>();
        }

        /// <summary>
        /// Replaces the name and the list inside this same object, so a Device that joined it
        /// earlier sees the new entries at its next DeviceID assignment.
        /// </summary>
        public void LoadFromXml(String filename)
        {
            if (!File.Exists(filename))
                throw new DeviceIDInfoListLoadException(filename);

            DeviceIDInfoList list = drameNia.Xml.XMLSerDes<DeviceIDInfoList>.Load(filename);

            fName = list.fName;
            fInfoList = list.fInfoList;
        }

        public void SaveToXml(String filename)
        {
            drameNia.Xml.XMLSerDes<DeviceIDInfoList>.Save(this, filename);
        }
    }
}
