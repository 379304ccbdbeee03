/*
 * Holds a form's window state, visibility, minimized and maximized positions, position and size.
 * XML serialization writes each field as an attribute with the short name shown.
 */
using System.Xml.Serialization;

namespace drameNia.FormProperties
{
    public class WindowDisplaySettings
    {
        [XmlAttribute("state")]
        public System.Windows.Forms.FormWindowState State;
        [XmlAttribute("displayed")]
        public bool  Displayed;
        [XmlAttribute("minPosX")]
        public int MinPosX;
        [XmlAttribute("minPosY")]
        public int MinPosY;
        [XmlAttribute("maxPosX")]
        public int MaxPosX;
        [XmlAttribute("maxPosY")]
        public int MaxPosY;
        [XmlAttribute("posX")]
        public int PosX;
        [XmlAttribute("posY")]
        public int PosY;
        [XmlAttribute("sizeH")]
        public int SizeH;
        [XmlAttribute("sizeV")]
        public int SizeV;
    }
}
