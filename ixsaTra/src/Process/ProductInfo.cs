/*
 * Holds one product's update configuration: names, the ID, device, version and script file names,
 * the main section, retry and timeout limits, an acknowledgement switch, and a list of named port
 * settings. A new instance starts from the constructor defaults. LoadFromXml replaces every
 * property-backed value from a file, and SaveToXml writes the current values. Clone returns a copy
 * whose port settings can change without touching the original.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Serialization;
using drameNia.Xml;
using ixsaTra.Global;

namespace ixsaTra.Process
{
    /// <summary>
    /// FileName is the path passed in, which LoadFromXml sets to the missing file; it stays empty
    /// with the parameterless constructor.
    /// </summary>
    class ProductInfoLoadException : Exception
    {
        private String fFileName = String.Empty;

        public String FileName
        {
            get { return fFileName; }
        }
        public ProductInfoLoadException() : base()
        {
        }
        public ProductInfoLoadException(String file) : base()
        {
            fFileName = file;
        }
    }

    [Serializable]
    public class ProductInfo
    {
        private String fProductName;
        private String fCompanyName;
        private awVersion fUpdateVersion;

        private String fIDFile;
        private String fDevFile;
        private String fVersionFile;
        private String fMainScriptFile;
        private String fMainSection;

        private int fTransErrorMax;

        private int fPingTimeout;
        private int fNbPingRetry;

        private int fTimeoutSend;
        private int fNbSendRetry;

        private int fWaitTimeout;

        private int fBootLoaderTimeout;
        private int fBootCmdTimeout;

        private int fProgramErrorMax;
        private int fComRetry;

        private bool fDisableAck;

        private List<NamedUniversalPortSettings> fDeviceComSettings;

        /// <summary>
        /// Files hold these attribute names, not the property names, so renaming a property keeps
        /// old files readable while editing a name string breaks the link to values saved under the
        /// old one.
        /// </summary>
        [XmlAttribute("Product_Name")]
        public String ProductName
        {
            get {return fProductName;}
            set {fProductName = value;}
        }
        [XmlAttribute("Company_Name")]
        public String CompanyName
        {
            get { return fCompanyName; }
            set { fCompanyName = value; }
        }

        [XmlAttribute("ID_File")]
        public String IDFile
        {
            get { return fIDFile; }
            set { fIDFile = value; }
        }
        [XmlAttribute("Dev_File")]
        public String DevFile
        {
            get { return fDevFile; }
            set { fDevFile = value; }
        }
        [XmlAttribute("Version_File")]
        public String VersionFile
        {
            get { return fVersionFile; }
            set { fVersionFile = value; }
        }
        [XmlAttribute("MainScript_File")]
        public String MainScriptFile
        {
            get { return fMainScriptFile; }
            set { fMainScriptFile = value; }
        }
        [XmlAttribute("MainSection")]
        public String MainSection
        {
            get { return fMainSection; }
            set { fMainSection = value; }
        }

        /// <summary>
        /// As an XmlElement on a list, each entry is written as its own repeated
        /// Device_Com_Settings element directly under the root, with no wrapper element.
        /// </summary>
        [XmlElement("Device_Com_Settings", typeof(NamedUniversalPortSettings), IsNullable = false)]
        public List<NamedUniversalPortSettings> DeviceComSettings
        {
            get { return fDeviceComSettings; }
            set { fDeviceComSettings = value; }
        }

        [XmlAttribute("TransErrorMax")]
        public int TransErrorMax
        {
            get { return fTransErrorMax; }
            set { fTransErrorMax = value; }
        }

        [XmlAttribute("PingTimeout")]
        public int PingTimeout
        {
            get { return fPingTimeout; }
            set { fPingTimeout = value; }
        }

        [XmlAttribute("NbPingRetry")]
        public int NbPingRetry
        {
            get { return fNbPingRetry; }
            set { fNbPingRetry = value; }
        }

        [XmlAttribute("TimeoutSend")]
        public int TimeoutSend
        {
            get { return fTimeoutSend; }
            set { fTimeoutSend = value; }
        }

        [XmlAttribute("NbSendRetry")]
        public int NbSendRetry
        {
            get { return fNbSendRetry; }
            set { fNbSendRetry = value; }
        }

        [XmlAttribute("WaitTimeout")]
        public int WaitTimeout
        {
            get { return fWaitTimeout; }
            set { fWaitTimeout = value; }
        }

        [XmlAttribute("BootLoaderTimeout")]
        public int BootLoaderTimeout
        {
            get { return fBootLoaderTimeout; }
            set { fBootLoaderTimeout = value; }
        }

        [XmlAttribute("BootCmdTimeout")]
        public int BootCmdTimeout
        {
            get { return fBootCmdTimeout; }
            set { fBootCmdTimeout = value; }
        }

        [XmlAttribute("ProgramErrorMax")]
        public int ProgramErrorMax
        {
            get { return fProgramErrorMax; }
            set { fProgramErrorMax = value; }
        }

        [XmlAttribute("ComRetry")]
        public int ComRetry
        {
            get { return fComRetry; }
            set { fComRetry = value; }
        }

        [XmlAttribute("DisableAck")]
        public bool DisableAck
        {
            get { return fDisableAck; }
            set { fDisableAck = value; }
        }

        /// <summary>
        /// Starting values for a new instance, including an empty, non-null port settings list.
        /// </summary>
        public ProductInfo()
        {
            fProductName = String.Empty;
            fCompanyName = "EvneNix";

            fIDFile = "ID.xml";
            fDevFile = "Device.xml";
            fVersionFile = "Version.xml";
            fMainScriptFile = "script.xml";
            fMainSection = "MAIN";

            fTransErrorMax = 10;

            fPingTimeout = 200;
            fNbPingRetry = 3;

            fTimeoutSend = 200;
            fNbSendRetry = 3;

            fWaitTimeout = 10;

            fBootLoaderTimeout = 500;
            fBootCmdTimeout = 5000;

            fProgramErrorMax = 10;
            fComRetry = 5;

            fDisableAck = false;

            fDeviceComSettings = new List<NamedUniversalPortSettings>();
        }

        public ProductInfo Clone()
        {
            // MemberwiseClone copies every field at once, so a new field needs handling here only
            // if it holds a mutable reference.
            ProductInfo clone = (ProductInfo)this.MemberwiseClone();

            // Rebuilt with cloned entries; without this, both objects would share one list and the
            // same settings objects.
            clone.fDeviceComSettings = new List<NamedUniversalPortSettings>();
            foreach (NamedUniversalPortSettings namedComSettings in this.fDeviceComSettings)
            {
                clone.fDeviceComSettings.Add((NamedUniversalPortSettings)namedComSettings.Clone());
            }
            return clone;
        }

        public void LoadFromXml(String filename)
        {
            ProductInfo loaded;
            // Checked first, so a missing path raises ProductInfoLoadException with its name
            // before any field changes.
            if (!File.Exists(filename))
            {
                throw new ProductInfoLoadException(filename);
            }
            // Loads into a separate object and copies its fields into this one, so references
            // other code holds to this instance see the new values. The port settings list is
            // taken over without cloning, since the loaded object is discarded.
            loaded = XMLSerDes<ProductInfo>.Load(filename, XMLFileType.Document);
            fProductName = loaded.fProductName;
            fCompanyName = loaded.fCompanyName;
            fIDFile = loaded.fIDFile;
            fDevFile = loaded.fDevFile;
            fVersionFile = loaded.fVersionFile;
            fMainScriptFile = loaded.fMainScriptFile;
            fMainSection = loaded.fMainSection;
            fDeviceComSettings = loaded.fDeviceComSettings;
            fTransErrorMax = loaded.fTransErrorMax;
            fPingTimeout = loaded.fPingTimeout;
            fNbPingRetry = loaded.fNbPingRetry;
            fTimeoutSend = loaded.fTimeoutSend;
            fNbSendRetry = loaded.fNbSendRetry;
            fWaitTimeout = loaded.fWaitTimeout;
            fBootLoaderTimeout = loaded.fBootLoaderTimeout;
            fBootCmdTimeout = loaded.fBootCmdTimeout;
            fProgramErrorMax = loaded.fProgramErrorMax;
            fComRetry = loaded.fComRetry;
            fDisableAck = loaded.fDisableAck;
        }

        /// <summary>
        /// Writes through the same XML attribute and element names that LoadFromXml reads.
        /// </summary>
        public void SaveToXml(String filename)
        {
            XMLSerDes<ProductInfo>.Save(this, filename, XMLFileType.Document);
        }

    }
}
