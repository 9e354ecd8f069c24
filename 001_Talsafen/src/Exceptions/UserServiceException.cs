/*
 * Exception that pairs its message with a settable ExceptionType value, so a catch site can branch
 * on that value.
 */
using System;

namespace Talsafen.Exceptions
{
    public class UserServiceException : Exception
    {
        public UserServiceException(string msg, ExceptionType exceptionType) : base(msg)
        {
            ExceptionType = exceptionType;
        }

        public ExceptionType ExceptionType { get; set; }
    }
}
