using System;
using UpdaterNORRORIO.Properties;

namespace UpdaterNORRORIO
{
    /// <summary>
    /// Maps the program's own exceptions to messages; an empty string when it does not know one.
    /// </summary>
    static class UpdaterNORRORIOException
    {
        public static string GetMessage(Exception ex)
        {
            if (ex is ParamsLoadException)
                return Resources.InvalidParamsFileMsg1 + ((ParamsLoadException)ex).FileName;
            if (ex is UserParamsLoadException)
                return Resources.InvalidParamsFileMsg1 + ((UserParamsLoadException)ex).FileName + Environment.NewLine + Resources.InvalidParamsFileMsg2;
            return string.Empty;
        }
    }
}
