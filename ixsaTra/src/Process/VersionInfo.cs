/*
 * Holds the contents of a version file: the update version as a child element, the update date as
 * an attribute, and one ComponentVersions element per component entry. LoadFromXml deserializes a
 * temporary instance and copies its values into this one. SaveToXml writes this instance back
 * using the same document mode.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ixsaTra.Global;

using GlobalDefinitions;

namespace ixsaTra.Process
{
    [Serializable]
    public class VersionInfo
    {
        awVersion fUpdateVersion;
        /// <summary>
        /// Left null by the constructor until a file is loaded or the property is set.
        /// </summary>
        String fUpdateDate;

        List<CompVersionInfo> fCompVersionList;

        public VersionInfo()
        {
            fUpdateVersion = new awVersion();
            fCompVersionList = new List<CompVersionInfo>();
        }

        [XmlElement(XmlDefinitions.VersionInfoUpdateVersion, typeof(awVersion), IsNullable = false)]
        public awVersion UpdateVersion
        {
            get { return fUpdateVersion; }
            set { fUpdateVersion = value; }
        }

        [XmlAttribute(XmlDefinitions.VersionInfoUpdateDate)]
        public String UpdateDate
        {
            get { return fUpdateDate; }
            set { fUpdateDate = value; }
        }

        [XmlElement(XmlDefinitions.VersionInfoCompVersionList, typeof(CompVersionInfo), IsNullable = false)]
        public List<CompVersionInfo> CompVersionList
        {
            get { return fCompVersionList; }
            set { fCompVersionList = value; }
        }

        public VersionInfo Clone()
        {
            // The copy gets its own list, but it shares the list's entries and the awVersion
            // object with the original, so editing an entry through either one shows in both.
            VersionInfo versionInfo = (VersionInfo)MemberwiseClone();
            versionInfo.fCompVersionList = new List<CompVersionInfo>();
            foreach (CompVersionInfo comp in this.fCompVersionList)
            {
                versionInfo.fCompVersionList.Add(comp);
            }
            return versionInfo;
        }

        public void LoadFromXml(String filename)
        {
            // UpdaterException turns this into LoadVersionFileExceptionMsg2 formatted with the
            // path.
            if (!File.Exists(filename))
                throw new VersionInfoLoadException(filename);

            VersionInfo info = drameNia.Xml.XMLSerDes<VersionInfo>.Load(filename, drameNia.Xml.XMLFileType.Document);

            fUpdateVersion = info.fUpdateVersion.Clone();
            fUpdateDate = info.fUpdateDate;
            // Clearing and refilling keeps the same list object, so references already taken from
            // CompVersionList see the loaded entries.
            fCompVersionList.Clear();
            foreach (CompVersionInfo comp in info.fCompVersionList)
            {
                fCompVersionList.Add(comp.Clone());
            }
        }

        public void SaveToXml(String filename)
        {
            drameNia.Xml.XMLSerDes<VersionInfo>.Save(this, filename, drameNia.Xml.XMLFileType.Document);
        }
    }
}
