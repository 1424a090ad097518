/*
 * Exception type, with or without a message, that callers can catch apart from other exceptions.
 */
using System;

namespace Setup.WindowsController
{
    public class PrivilegeException : Exception
    {
        public PrivilegeException()
        {
        }

        public PrivilegeException(string message) : base(message)
        {
        }
    }
}
