/*
 * Exception naming a version file that VersionInfo.LoadFromXml could not find; an empty FileName,
 * from the parameterless constructor, selects the message without a path.
 */
using System;

namespace ixsaTra.Process
{
    class VersionInfoLoadException : Exception
    {
        private String fFileName;
        public String FileName { get { return fFileName; } }

        public VersionInfoLoadException()
        {
            fFileName = String.Empty;
        }

        public VersionInfoLoadException(String file)
        {
            fFileName = file;
        }
    }
}
