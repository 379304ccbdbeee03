/*
 * Keeps the device port settings and stores them as an XML document: LoadFromXml throws
 * UserParamsLoadException for a missing file, otherwise reads a temporary instance and copies a
 * clone of its settings into this object, and SaveToXml writes the object back.
 */
using System;
using System.Linq;
using System.Xml;
using ixsaTra;
using System.Xml.Serialization;
using System.IO;
using drameNia.Xml;
using ComDriver;

namespace UpdaterNORRORIO
{
    class UserParamsLoadException : Exception
    {
        private string fFileName;
        public string FileName
        {
            get
            {
                return fFileName;
            }
        }
        /// <summary>
        /// Leaves FileName as an empty string rather than null.
        /// </summary>
        public UserParamsLoadException()
        {
            this.fFileName = string.Empty;
        }
        public UserParamsLoadException(string file)
        {
            this.fFileName = file;
        }
    }

    class XmlUserParamsDefinitions
    {
        public const string DeviceComSettings = "DeviceComSettings";
    }
    [Serializable]
    public class UserParams
    {
        private UniversalPortSettings fDeviceComSettings;
    
        [XmlElement(XmlUserParamsDefinitions.DeviceComSettings, typeof(UniversalPortSettings), IsNullable = false)]
        public UniversalPortSettings DeviceComSettings
        {
            get { return fDeviceComSettings; }
            set { fDeviceComSettings = value; }
        }
        public UserParams()
        {
            // Gives a fresh instance settings before any load.
            fDeviceComSettings = new UniversalPortSettings();
        }

        public void LoadFromXml(string filename)
        {
            // A missing file is reported with its name before the loader is called.
            if (!File.Exists(filename))
            {
                throw new UserParamsLoadException(filename);
            }
            UserParams temp = XMLSerDes<UserParams>.Load(filename, XMLFileType.Document);// Deserialize temp from the file
            // Only the settings are copied in, so existing references to this object see the
            // loaded values.
            this.fDeviceComSettings = (UniversalPortSettings)temp.fDeviceComSettings.Clone();

        }

        public void SaveToXml(string filename)
        {
            // Uses the same document file type that LoadFromXml reads.
            XMLSerDes<UserParams>.Save(this, filename, XMLFileType.Document);
        }
    }
}
