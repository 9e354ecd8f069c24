/*
 * Builds one message from an exception and the messages of its inner exceptions, separated by
 * single spaces.
 */
using System;

namespace Talsafen.Extensions
{
    public static class ExceptionExtensions 
    {
        public static string MessageFull(this Exception me) => me.Message + RecursiveInnerExeptionMessage(me);

        /// <summary>
        /// Recursion stops at the first inner exception whose message is blank, even if deeper ones
        /// have text.
        /// </summary>
        private static string RecursiveInnerExeptionMessage(Exception ex) =>
            (ex.InnerException != null) && !String.IsNullOrWhiteSpace(ex.InnerException.Message)
                ? " " + ex.InnerException.Message + RecursiveInnerExeptionMessage(ex.InnerException)
                : "";
    }
}
