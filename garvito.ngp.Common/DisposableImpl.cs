/*
 * Wraps a delegate as IDisposable; each Dispose call passes this instance to the delegate given at
 * construction.
 */
using System;

namespace garvito.ngp.Common
{
    public class DisposableImpl : IDisposable
    {
        private DisposeDelegate _disposeMethod;

        public DisposableImpl(DisposeDelegate disposeMethod)
        {
            _disposeMethod = disposeMethod;
        }

        public void Dispose()
        {
            _disposeMethod(this);
        }
    }
}
