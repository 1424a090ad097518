/*
 * Wraps one EndpointStatisticsEvent as event data. The static name string is a writable static
 * field, not a constant.
 */
using garvito.ru.NVRBL;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class EndpointsStatisticsEventArgs : System.EventArgs
    {
        public static string ENDPOINTS_STATISTICS_EVENT = "EndpointStatisticsEvent";
        public EndpointStatisticsEvent EndpointsStatistics;

        public EndpointsStatisticsEventArgs(EndpointStatisticsEvent endpointsStatistics)
        {
            EndpointsStatistics = endpointsStatistics;
        }
    }
}
