/*
 * Satisfies the Monitor contract without doing any work: group properties and factory methods
 * return null, the port count and framerates are zero, parameter and statistics queries return
 * freshly constructed default objects, and setting parameters has no effect.
 */
using System.Collections.Generic;
using garvito.ru.MMSS;
using garvito.ru.MMSS.MonitorR;
using PortParams = garvito.ru.MMSS.MonitorR.PortParams;

namespace garvito.ngp.mmss.Monitor
{
    class FakeMonitorController : garvito.ru.MMSS.MonitorR.Monitor
    {
        /// <summary>
        /// Callers get null for both groups, so any code reaching through these properties must
        /// handle null.
        /// </summary>
        public Group Disconnected => null;

        public LiveGroup Live => null;

        public int PortsCount => 0;

        public JitterGroup CreateJitterGroup(int msLowerBound, int msUpperBound)
        {
            return null;
        }

        public ArchiveGroup CreateArchiveGroup(bool multithreaded)
        {
            return null;
        }

        public float GetFramerate(int portIndex)
        {
            return 0;
        }

        public PortParams.Params GetPortParams(int portIndex)
        {
            // A new default object is built on each call, and SetPortParams stores nothing, so
            // values passed in never come back here.
            return new PortParams.Params();
        }

        public void SetPortParams(int portIndex, PortParams.Params ps, ENetworkTransport transport)
        {
        }

        public PortMediaStatistics GetPortStatistics(int portIndex)
        {
            return new PortMediaStatistics();
        }

        public PortMediaStatistics[] GetPortsMediaStatistics()
        {
            // The array is empty, which agrees with PortsCount being zero.
            return new List<PortMediaStatistics>().ToArray();
        }
    }
}
