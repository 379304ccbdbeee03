using System;


namespace drameNia.Utils
{
    public static class DebugUtils
    {
        /// <summary>
        /// Joins the message of each exception in the inner chain, separating levels with a colon
        /// and CRLF.
        /// </summary>
        public static string GetEntireExceptionMessage(this Exception ex)
        {
            if( ex.InnerException != null ) return ex.Message + ":\r\n" + GetEntireExceptionMessage(ex.InnerException);
            else return ex.Message;
        }


        public static string GetEntireExceptionMessage(this Exception ex, char levelHeader)
        {
            // With header '>', an exception A wrapping B wrapping C gives "A\r\n>B:\r\n>>C". Each
            // level adds one more header character. The first break has no colon, but deeper
            // breaks do.
            if (ex.InnerException != null)
                return ex.Message + "\r\n" + levelHeader + ex.InnerException.GetEntireExceptionMessage(levelHeader.ToString(), levelHeader);

            else
                return ex.Message;
        }


        private static string GetEntireExceptionMessage(this Exception ex, string levelPrefix, char levelHeader)
        {
            // A null prefix is treated as empty, so the first recursive level still gets one
            // header character.
            if (levelPrefix == null) levelPrefix = String.Empty;
            levelPrefix = levelPrefix + levelHeader;

            if (ex.InnerException != null)
                return ex.Message + ":\r\n" + levelPrefix + ex.InnerException.GetEntireExceptionMessage(levelPrefix, levelHeader);

            else
                return ex.Message;
        }
    }
}
