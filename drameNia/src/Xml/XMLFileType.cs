/*
 * Names three storage forms for XML files: document, binary and crypted.
 */
using System.Xml;
using System.Xml.Serialization;

namespace drameNia.Xml
{
    public enum XMLFileType { Document, Binary, Crypted }
}
