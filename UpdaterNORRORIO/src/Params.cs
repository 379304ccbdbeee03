/*
 * Holds the updater's settings (file names, an application title, a prompt message and several
 * integer timing and retry values) and reads or writes them as attributes of an XML document
 * through the XMLSerDes helper. A Params starts with built-in defaults. LoadFromXml checks that
 * the file exists, deserializes a second instance and copies its fields into this one, while
 * SaveToXml writes the current values. XmlParamsDefinitions supplies the attribute names, and
 * ParamsLoadException reports a missing file by name.
 */
#region Using Directives

using System;
using System.IO;
using System.Xml.Serialization;

using drameNia.Xml;

#endregion

namespace UpdaterNORRORIO
{
    /// <summary>
    /// Raised by LoadFromXml when the settings file does not exist; callers read FileName to learn
    /// which path was tried, since no message is passed to the base Exception.
    /// </summary>
    internal class ParamsLoadException : Exception
    {
        string fFileName;
        public string FileName { get { return fFileName; } }

        public ParamsLoadException()
            : base()
        {
            // The parameterless form records no path, so FileName is empty rather than null.
            fFileName = string.Empty;
        }

        public ParamsLoadException(string file)
            : base()
        {
            fFileName = file;
        }
    }

    /// <summary>
    /// These strings are the XML attribute names, so renaming one changes the file format and older
    /// files will no longer match that property.
    /// </summary>
    internal class XmlParamsDefinitions
    {
        public const string LogsFileName = "LogsFileName";
        public const string ProductFileName = "ProductFileName";
        public const string ProcessSleepTimeout = "ProcessSleepTimeout";
        public const string AppTitle = "AppTitle";
        public const string PromptMsg = "PromptMsg";
        public const string UserParamsFileName = "UserParamsFileName";
        public const string AWRebootTimeout = "AWRebootTimeout";
        public const string AWRebootRetry = "AWRebootRetry";
    }

    [Serializable]
    public class Params
    {
        #region Attributes

        string fLogsFileName;
        string fProductFileName;
        int fProcessSleepTimeout;
        string fAppTitle;
        string fPromptMsg;
        string fUserParamsFileName;
        int fAWRebootTimeout;
        int fAWRebootRetry;

        #endregion Attributes

        /// <summary>
        /// These defaults are what a Params holds until LoadFromXml replaces them or a setter
        /// changes them.
        /// </summary>
        public Params()
        {
            fLogsFileName = "logs.txt";
            fProductFileName = "product.xml";
            fProcessSleepTimeout = 100;
            fAppTitle = "NORRORIO Updater";
            fPromptMsg = string.Empty;
            fUserParamsFileName = "UserConfig.xml";
            fAWRebootTimeout = 500;
            fAWRebootRetry = 3;
        }

        #region Properties
        [XmlAttribute(XmlParamsDefinitions.LogsFileName)]
        public string LogsFileName
        {
            get { return fLogsFileName; }
            set { fLogsFileName = value; }
        }
        [XmlAttribute(XmlParamsDefinitions.ProductFileName)]
        public string ProductFileName
        {
            get { return fProductFileName; }
            set { fProductFileName = value; }
        }
        [XmlAttribute(XmlParamsDefinitions.ProcessSleepTimeout)]
        public int ProcessSleepTimeout
        {
            get { return fProcessSleepTimeout; }
            set { fProcessSleepTimeout = value; }
        }
        [XmlAttribute(XmlParamsDefinitions.AppTitle)]
        public string AppTitle
        {
            get { return fAppTitle; }
            set { fAppTitle = value; }
        }
        [XmlAttribute(XmlParamsDefinitions.PromptMsg)]
        public string PromptMsg
        {
            get { return fPromptMsg; }
            set { fPromptMsg = value; }
        }
        [XmlAttribute(XmlParamsDefinitions.UserParamsFileName)]
        public string UserParamsFileName
        {
            get { return fUserParamsFileName; }
            set { fUserParamsFileName = value; }
        }
        [XmlAttribute(XmlParamsDefinitions.AWRebootTimeout)]
        public int AWRebootTimeout
        {
            get { return fAWRebootTimeout; }
            set { fAWRebootTimeout = value; }
        }
        [XmlAttribute(XmlParamsDefinitions.AWRebootRetry)]
        public int AWRebootRetry
        {
            get { return fAWRebootRetry; }
            set { fAWRebootRetry = value; }
        }
        #endregion Properties

        #region Xml Serializer
        /// <summary>
        /// Loads into the existing instance rather than returning a new one, so code already
        /// holding this object sees the loaded values.
        /// </summary>
        public void LoadFromXml(string filename)
        {
            // A missing file becomes a ParamsLoadException carrying the path; any failure inside
            // XMLSerDes.Load is not caught here.
            if (!File.Exists(filename))
                throw new ParamsLoadException(filename);

            Params p = XMLSerDes<Params>.Load(filename, XMLFileType.Document);
            // Each field is copied by hand, so a field added to the class must also be copied here
            // or it will keep its previous value after loading.
            fLogsFileName = p.fLogsFileName;
            fProductFileName = p.fProductFileName;
            fProcessSleepTimeout = p.fProcessSleepTimeout;
            fAppTitle = p.fAppTitle;
            fPromptMsg = p.fPromptMsg;
            fUserParamsFileName = p.fUserParamsFileName;
            fAWRebootTimeout = p.fAWRebootTimeout;
            fAWRebootRetry = p.fAWRebootRetry;
        }

        /// <summary>
        /// Writes this instance's current values to the given path; unlike loading, it does not
        /// check the path first.
        /// </summary>
        public void SaveToXml(string filename)
        {
            XMLSerDes<Params>.Save(this, filename, XMLFileType.Document);
        }
        #endregion Xml Serializer
    }
}
