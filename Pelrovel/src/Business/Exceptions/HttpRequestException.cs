/*
 * A message-only Exception subclass, separate from the framework's HttpRequestException, which has
 * the same simple name.
 */
using System;

namespace Pelrovel.Business.Exceptions
{
    public class HttpRequestException : Exception
    {
        public HttpRequestException(string message) : base(message)
        {
        }
    }
}
