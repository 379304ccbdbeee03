/*
 * One component's version entry in the version file, stored as four string attributes whose names
 * come from XmlDefinitions. VersionInfo holds a list of these entries and copies each one with
 * Clone when it loads a file.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

using GlobalDefinitions;

namespace ixsaTra.Process
{
    [Serializable]
    public class CompVersionInfo
    {
        String fCompVersionName;
        String fCompVersionVarName;
        String fCompVersionVarIndex;
        String fCompVersionVarValue;

        /// <summary>
        /// Empty defaults mean an attribute missing from the XML leaves its property empty instead
        /// of null. The serializer calls this constructor and then sets only the attributes it
        /// finds.
        /// </summary>
        public CompVersionInfo()
        {
            fCompVersionName = "";
            fCompVersionVarName = "";
            fCompVersionVarIndex = "";
            fCompVersionVarValue = "";
        }

        [XmlAttribute(XmlDefinitions.CompVersionName)]
        public String CompVersionName
        {
            get { return fCompVersionName; }
            set { fCompVersionName = value; }
        }

        [XmlAttribute(XmlDefinitions.CompVersionVarName)]
        public String CompVersionVarName
        {
            get { return fCompVersionVarName; }
            set { fCompVersionVarName = value; }
        }

        [XmlAttribute(XmlDefinitions.CompVersionVarIndex)]
        public String CompVersionVarIndex
        {
            get { return fCompVersionVarIndex; }
            set { fCompVersionVarIndex = value; }
        }

        [XmlAttribute(XmlDefinitions.CompVersionVarValue)]
        public String CompVersionVarValue
        {
            get { return fCompVersionVarValue; }
            set { fCompVersionVarValue = value; }
        }

        /// <summary>
        /// A member-wise copy is independent of the original because every field is an immutable
        /// string.
        /// </summary>
        public CompVersionInfo Clone()
        {
            return (CompVersionInfo)MemberwiseClone();
        }
    }
}
