/*
 * Exception that carries an InvalidSponsorHostReason alongside the usual message and inner
 * exception. Every constructor chains to the three-argument one. When no reason is given it uses
 * InfrastructureFaled, and when only a reason is given the message is string.Empty.
 */
using System;

namespace garvito.ngp.Common
{
    public class InvalidSponsorHostException : Exception
    {
        InvalidSponsorHostReason _reason;

        /// <summary>
        /// Read-only; set only by the constructor.
        /// </summary>
        public InvalidSponsorHostReason Reason
        {
            get { return _reason; }
        }

        public InvalidSponsorHostException()
            : this(InvalidSponsorHostReason.InfrastructureFaled)
        {
        }

        public InvalidSponsorHostException(InvalidSponsorHostReason reason)
            : this(reason, string.Empty)
        {
        }

        public InvalidSponsorHostException(string message)
            : this(InvalidSponsorHostReason.InfrastructureFaled, message)
        {
        }

        public InvalidSponsorHostException(InvalidSponsorHostReason reason, string message)
            : this(reason, message, null)
        {
        }

        public InvalidSponsorHostException(string message, Exception innerException)
            : this(InvalidSponsorHostReason.InfrastructureFaled, message, innerException)
        {
        }

        public InvalidSponsorHostException(InvalidSponsorHostReason reason, string message, Exception innerException)
            :
            base(message, innerException)
        {
            this._reason = reason;
        }
    }
}
