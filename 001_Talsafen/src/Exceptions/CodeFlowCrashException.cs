/*
 * An exception tagged with an ExceptionType, which CrashLog writes ahead of the message when it
 * logs one.
 */
using System;

namespace Talsafen.Exceptions
{
    public class CodeFlowCrashException : Exception
    {
        public CodeFlowCrashException(string msg, ExceptionType exceptionType) : base(msg)
        {
            this.ExceptionType = exceptionType;
        }
        public ExceptionType ExceptionType { get; set; }
    }
}
