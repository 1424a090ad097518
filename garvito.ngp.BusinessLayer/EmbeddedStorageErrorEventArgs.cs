/*
 * Event data wrapping one integer storage error code in a field that handlers can write.
 */
using System;

namespace garvito.ngp.BusinessLayer
{
    public class EmbeddedStorageErrorEventArgs : EventArgs
    {
        public int ErrorCode;
        public EmbeddedStorageErrorEventArgs(int err)
        {
            ErrorCode = err;
        }
    }
}
