/*
 * Wraps a result value with a status, message and optional tag.
 */
using System;


namespace Talsafen.Helpers
{
    public record ResponseObj<T> (T? Data, ResponseStatus Status = ResponseStatus.Ok, string Message = "", Object? Tag = null)
    {
        /// <summary>
        /// Any status other than Ok counts as failure.
        /// </summary>
        public bool Succeeded { get =>  Status == ResponseStatus.Ok; } 
    }
}
