// Stand-in for the ASCOM Platform's exceptions: only those that the driver raises.
using System;

namespace ASCOM
{
    /// <summary>
    /// Unlike the ASCOM Platform's class, this stub has no error number, only message and inner
    /// exception.
    /// </summary>
    public class DriverException : Exception
    {
        public DriverException(string message) : base(message)
        {
        }

        public DriverException(string message, Exception inner) : base(message, inner)
        {
        }
    }

    public class NotConnectedException : DriverException
    {
        public NotConnectedException(string message) : base(message)
        {
        }
    }

    public class MethodNotImplementedException : DriverException
    {
        public MethodNotImplementedException(string method) : base(method + " is not implemented by this driver.")
        {
        }
    }

    public class InvalidOperationException : DriverException
    {
        public InvalidOperationException(string message) : base(message)
        {
        }
    }

    public class NotImplementedException : DriverException
    {
        public NotImplementedException(string message) : base(message)
        {
        }
    }
}
