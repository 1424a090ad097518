/*
 * Parameterless ApplicationException; its type is the only information it carries.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public class InvalidCounterTagsException : ApplicationException
    {
        public InvalidCounterTagsException() : base() { }
    }
}
