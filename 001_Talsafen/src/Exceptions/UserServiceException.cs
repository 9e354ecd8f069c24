using System;

namespace Talsafen.Exceptions
{
    /// <summary>
    /// Carries an ExceptionType alongside the message so callers can branch on the kind of failure.
    /// </summary>
    public class UserServiceException : Exception
    {
        public UserServiceException(string msg, ExceptionType et) : base(msg)
        {
            ExceptionType = et;
        }

        public ExceptionType ExceptionType { get; set; }
    }
}
