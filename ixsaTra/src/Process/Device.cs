/*
 * Describes a device type read from its XML file: a name, its nodes and the compatible device
 * definitions. It also keeps runtime state that is never serialized: the current device ID with
 * its validity, blacklist flag and options, and the update version. LoadFromXml fills the
 * serialized parts, and an ID list is attached through the constructor or JoinIDList. Every
 * assignment to DeviceID searches that list, and LoadDeviceInfo copies the definition matching a
 * device type into DeviceInfo.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using ixsaTra.Global;
using GlobalDefinitions;

namespace ixsaTra.Process
{
    /// <summary>
    /// Thrown by Device.LoadFromXml when the file does not exist; UpdaterException includes
    /// FileName in its message when it is not empty.
    /// </summary>
    class DeviceLoadException : Exception
    {
        private String fFileName;
        public String FileName { get { return fFileName; } }

        public DeviceLoadException(String file)
        {
            fFileName = file;
        }
    }

    [XmlRoot("Device")]
    public class Device
    {
        string fName;
        NodeList fNodes;
        List<DeviceDef> fDeviceCompatibleList;              // list of compatible devices
        /// <summary>
        /// Not serialized. Only LoadDeviceInfo changes its contents, and Clone shares this object
        /// with the copy.
        /// </summary>
        DeviceDef fDeviceInfo;

        string fDeviceID;
        bool fValidID;
        bool fBlackListedID;
        DeviceIDInfoList fIDList;
        /// <summary>
        /// Changed only by a matching DeviceID assignment. SoftOption and HardOption are separate
        /// plain values that nothing here derives.
        /// </summary>
        int fValidOption;
        int fSoftOption;
        int fHardOption;
        awVersion fUpdateVersion;

        [XmlIgnore]
        public awVersion UpdateVersion
        {
            get { return fUpdateVersion; }
            set { fUpdateVersion = value; }
        }

        [XmlIgnore]
        public int ValidOption
        {
            get
            {
                return fValidOption;
            }
        }

        [XmlIgnore]
        public int SoftOption
        {
            get
            {
                return fSoftOption;
            }
            set
            {
                fSoftOption = value;
            }
        }

        [XmlIgnore]
        public int HardOption
        {
            get
            {
                return fHardOption;
            }
            set
            {
                fHardOption = value;
            }
        }


        [XmlIgnore]
        public bool ValidID
        {
            get
            {
                return fValidID;
            }
        }

        [XmlIgnore]
        public bool BlackListedID
        {
            get
            {
                return fBlackListedID;
            }
        }

        [XmlIgnore]
        public String DeviceID
        {
            get
            {
                return fDeviceID;
            }
            // Setting the ID re-evaluates validity against the joined ID list. Only the first
            // exact, case-sensitive match makes the ID valid and gives its blacklist flag and
            // option.
            set
            {
                fDeviceID = value;

                // If no entry matches, the ID is not valid and not blacklisted, and ValidOption
                // keeps the value left by an earlier lookup, not zero.
                fValidID = false;
                fBlackListedID = false;
                // Needs fIDList and its InfoList to be non-null. The constructor supplies an empty
                // list, but passing null to JoinIDList makes the next assignment throw.
                foreach (DeviceIDInfo IDInfo in fIDList.InfoList)
                {
                    if (IDInfo.DeviceID == fDeviceID)
                    {
                        fValidID = true;
                        fBlackListedID = IDInfo.BlackListed;
                        fValidOption = IDInfo.Option;

                        break;
                    }
                }
            }
        }
        [XmlIgnore]
        public DeviceDef DeviceInfo
        {
            get { return fDeviceInfo; }
        }

        [XmlAttribute(XmlDefinitions.DeviceName)]
        public String Name
        {
            get { return fName; }
            set { fName = value; }
        }

        [XmlElement(XmlDefinitions.DeviceCompatibleDev, typeof(DeviceDef), IsNullable = false)]
        public List<DeviceDef> DeviceDefList
        {
            get { return fDeviceCompatibleList; }
            set { fDeviceCompatibleList = value; }
        }

        [XmlElement(XmlDefinitions.DeviceNodes, typeof(Node), IsNullable = false)]
        public NodeList Nodes
        {
            get { return fNodes; }
            set { fNodes = value; }
        }

        public Device()
        {
            fDeviceInfo = new DeviceDef();

            fName = String.Empty;
            fNodes = new NodeList();
            fDeviceCompatibleList = new List<DeviceDef>();
            fIDList = new DeviceIDInfoList();
            // Assigned to the field directly, so no lookup runs, and the ID starts out invalid
            // even if a list entry has this value.
            fDeviceID = "0000";
            fValidID = false;
            fBlackListedID = false;
            fValidOption = 0x0000;
            fSoftOption = 0x0000;
            fHardOption = 0x0000;
            fUpdateVersion = new awVersion();
        }

        public Device(DeviceIDInfoList idList)
            : this()
        {
            fIDList = idList;
        }

        /// <summary>
        /// Shallow copy: the clone shares the node list, compatible list, ID list, DeviceInfo and
        /// UpdateVersion objects with the original, so LoadDeviceInfo called on either one changes
        /// what both see.
        /// </summary>
        public Device Clone()
        {
            return (Device)MemberwiseClone();
        }

        public void LoadFromXml(String filename)
        {
            if (!File.Exists(filename))
                throw new DeviceLoadException(filename);

            // Deserializes a separate instance and copies only its name, nodes and compatible
            // list. The joined ID list, current ID, options, DeviceInfo and version of this object
            // are kept.
            Device dev = drameNia.Xml.XMLSerDes<Device>.Load(filename);

            fNodes = dev.fNodes;
            fName = dev.fName;
            DeviceDefList = dev.fDeviceCompatibleList;
        }

        public void SaveToXml(String filename)
        {
            drameNia.Xml.XMLSerDes<Device>.Save(this, filename);
        }

        public void LoadDeviceInfo(int devType)
        {
            // DevType is set even when no definition matches, and CustomerName and SerialName then
            // keep whatever an earlier call left. For example, calling with 3 after 1, when only
            // type 1 is listed, gives type 3 with type 1's names.
            fDeviceInfo.DevType = devType;
            foreach (DeviceDef def in fDeviceCompatibleList)
            {
                if (def.DevType == devType)
                {
                    fDeviceInfo.CustomerName = def.CustomerName;
                    fDeviceInfo.SerialName = def.SerialName;
                    break;
                }
            }
        }

        public void JoinIDList(DeviceIDInfoList idList)
        {
            fIDList = idList;
        }

        public bool IsDeviceCompatible(Int32 devType)
        {
            foreach (DeviceDef def in fDeviceCompatibleList)
            {
                if (def.DevType == devType)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Marks the current ID valid and not blacklisted without a lookup, and leaves ValidOption
        /// unchanged; the next DeviceID assignment recomputes both flags.
        /// </summary>
        public void ForceValidId()
        {
            fValidID = true;
            fBlackListedID = false;
        }
    }
}
