/*
 * Base contract for objects updated from a native buffer pointer and its length in bytes.
 */
using System;


namespace garvito.ngp.mmss.Monitor
{
    public interface IDataCollector
    {
        void Update(IntPtr buf, int len);
    }
}
