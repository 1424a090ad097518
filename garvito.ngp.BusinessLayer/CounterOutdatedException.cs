/*
 * Parameterless ApplicationException that carries no custom message, so its type alone identifies
 * the error.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public class CounterOutdatedException : ApplicationException
    {
        public CounterOutdatedException() : base() { }
    }
}
