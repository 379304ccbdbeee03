/*
 * Extends the port settings with a name and a node address, stored as the XML attributes "Name"
 * and "NodeAddress", and adds a copying Clone.
 */
using System;

using System.Xml.Serialization;
using ComDriver;
using ComDriver.Lib.Utils;


namespace ixsaTra.Process
{
    [Serializable]
    public class NamedUniversalPortSettings : UniversalPortSettings
    {
        private String fName;
        private int fNodeAddr;

        [XmlAttribute("Name")]
        public String Name
        {
            get { return fName; }
            set { fName = value; }
        }
        [XmlAttribute("NodeAddress")]
        public int NodeAddr
        {
            get { return fNodeAddr; }
            set { fNodeAddr = value; }
        }
        
        public NamedUniversalPortSettings() : base()
        {
            fName = String.Empty;
            fNodeAddr = 0;
        }

        public NamedUniversalPortSettings(String name, int nodeAddr) : base()
        {
            fName = name;
            fNodeAddr = nodeAddr;
        }

        /// <summary>
        /// Fills a new default instance by copying properties from this one twice, first as the
        /// derived type, then as the base type; the result is typed object, so callers cast it.
        /// </summary>
        public object Clone()
        {
            NamedUniversalPortSettings cloneObj = new NamedUniversalPortSettings();
            ObjectCopier.CopyProperties(this, cloneObj, true);
            ObjectCopier.CopyProperties(this as UniversalPortSettings, cloneObj as UniversalPortSettings, true);

            return cloneObj;
        }
    }
}
