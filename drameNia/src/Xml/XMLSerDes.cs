using System;
using System.IO;
using System.Xml.Serialization;

namespace drameNia.Xml
{
    /// <summary>
    /// Reads and writes an object as an XML file through XmlSerializer. Only plain documents are
    /// written; no caller asks for the binary or encrypted forms.
    /// </summary>
    public static class XMLSerDes<T>
    {
        public static T Load(string fileName)
        {
            return Load(fileName, XMLFileType.Document);
        }

        public static T Load(string fileName, XMLFileType fileType)
        {
            CheckFileType(fileType);
            using (var stream = File.OpenRead(fileName))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }

        public static void Save(T obj, string fileName)
        {
            Save(obj, fileName, XMLFileType.Document);
        }

        public static void Save(T obj, string fileName, XMLFileType fileType)
        {
            CheckFileType(fileType);
            using (var stream = File.Create(fileName))
            {
                new XmlSerializer(typeof(T)).Serialize(stream, obj);
            }
        }

        private static void CheckFileType(XMLFileType fileType)
        {
            if (fileType != XMLFileType.Document)
            {
                throw new NotSupportedException("XML file type not supported: " + fileType);
            }
        }
    }
}
