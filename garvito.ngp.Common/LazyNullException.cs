/*
 * NullReferenceException with fixed messages: one for a Lazy object acquired as null, another
 * wrapping the error from a failed acquisition.
 */
using System;

namespace garvito.ngp.Common
{
    public class LazyNullException : NullReferenceException
    {
        public LazyNullException()
            : base("Lazy object acquired but null.")
        {
        }
        public LazyNullException(Exception innerException)
            : base("Can't acquire Lazy object.", innerException)
        {
        }
        public LazyNullException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
