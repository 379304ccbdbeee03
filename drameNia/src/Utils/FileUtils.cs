/*
 * Checks whether a string resolves to a path with a non-empty file name part, optionally with a
 * required extension.
 */
using System;
using System.IO;


namespace drameNia.Utils
{
    public static class FileUtils
    {
        public static bool IsFilePath(string str)
        {
            if (string.IsNullOrEmpty(str)) return false;
            try
            {
                // A path ending in a separator yields an empty file name and so returns false.
                // Paths that make GetFullPath throw are caught and also return false.
                return !String.IsNullOrEmpty(Path.GetFileName(Path.GetFullPath(str)));
                
            }
            catch { }
            return false;
        }

        public static bool IsFilePath(string str, string extension)
        {
            if (string.IsNullOrEmpty(str) || string.IsNullOrEmpty(extension)) return false;
            try
            {
                // The extension includes its dot and is compared case-sensitively, so ".xml"
                // matches "a.xml" but not "a.XML".
                return !String.IsNullOrEmpty(Path.GetFileName(Path.GetFullPath(str))) && Path.GetExtension(str) == extension;
            }
            catch { }
            return false;
        }
    }
}
