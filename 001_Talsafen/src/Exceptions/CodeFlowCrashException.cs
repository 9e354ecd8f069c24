using System;

namespace Talsafen.Exceptions
{
    /// <summary>
    /// Carries an ExceptionType into the crash log text.
    /// </summary>
    public class CodeFlowCrashException : Exception
    {
        public CodeFlowCrashException(string msg, ExceptionType et) : base(msg)
        {
            this.ExceptionType = et;
        }
        public ExceptionType ExceptionType { get; set; }
    }
}
