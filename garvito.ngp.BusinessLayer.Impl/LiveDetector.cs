using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// A detector running on a live camera, as an offline analytics unit takes it for a settings provider:
    /// its application, the kinds of data it publishes and its child detectors.
    /// </summary>
    public class LiveDetector
    {
        public string ShortAppName { get; set; }
        public List<AppDataType> AppDataSourceTypes { get; set; }
        public List<AppDataDetector> AppDataDetectors { get; set; }
    }

    /// <summary>A child detector of a live detector and the kind of data it takes.</summary>
    public class AppDataDetector
    {
        public string ShortAppName { get; set; }
        public AppDataType Type { get; set; }
    }
}
