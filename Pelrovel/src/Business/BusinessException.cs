/*
 * An Exception subclass whose only addition is a constructor that passes the message to the base
 * class.
 */
using System;

namespace Pelrovel.Business
{
    public class BusinessException : Exception
    {
        public BusinessException(string message) : base(message)
        {
        }
    }
}
