/*
 * Logs at Info the change in managed heap bytes between construction and Dispose, after the
 * formatted label; without a forced collection the difference can be negative.
 */
using System;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.Common
{
    public class MemoryMonitor : IDisposable
    {
        private string monitorString;
        private long value;

        public MemoryMonitor(string formatString, params object[] args)
        {
            this.monitorString = string.Format(formatString, args) + ": ";
            this.value = GC.GetTotalMemory(false);
        }

        public void Dispose()
        {
            Log.Info(monitorString + (GC.GetTotalMemory(false) - value));
        }
    }
}
