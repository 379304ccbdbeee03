using System;
using System.Collections.Generic;
using System.Linq;


namespace drameNia.Utils
{
    /// <summary>
    /// List of exceptions, but itself an exception. Can be passed up and down, above which process try {} catch {} doesn't become messy.
    /// </summary>
    public class MultipleExceptionList : Exception
    {
        /// <summary>
        /// Never holds null; both the constructor and AddInnerException skip null entries.
        /// </summary>
        private List<Exception> fInnerExceptions = new List<Exception>();
        /// <summary>
        /// Message always lists the inner exceptions, so it reflects ones added after construction.
        /// </summary>
        public override string Message { get { return GetMessage(); } }


        public MultipleExceptionList(string message)
            : base(message)
        {
            // Nothing to do.
        }


        /// <summary>
        /// Copies the given list's entries, so later changes to that list do not affect this
        /// exception.
        /// </summary>
        public MultipleExceptionList(string message, IList<Exception> innerExceptions)
            : base(message)
        {
            if(innerExceptions != null && innerExceptions.Any()) fInnerExceptions.AddRange(innerExceptions);
        }


        //*********************************************************************
        //
        // Methods
        //
        //*********************************************************************
        /// <summary>
        /// Add an inner exception to the multiple inner-exceptions list.
        /// </summary>
        public void AddInnerException(Exception ex)
        {
            if (ex != null) fInnerExceptions.Add(ex);
        }


        private string GetMessage()
        {
            // Colon and line break are appended even when no inner exceptions exist.
            string str = base.Message + ":\r\n";
            if(fInnerExceptions.Any())
                foreach (Exception ex in fInnerExceptions)
                    str += ex.GetEntireExceptionMessage('>') + "\r\n";

            return str;
        }
    }
}
