// Stand-in for the packages installed on the node, which the vendor's server reads from the package
// descriptions it was installed with: each package offers object types (id, human-readable name) that
// an administrator creates objects of. The types here are those the repo's parts configure: the IP devices
// of the node's driver (Driver.cs), relays and telemetry, the media objects, the archives (multimedia storages
// and export agents) and the node services. No package carries a thumbnail.
using System.Linq;
using garvito.ru.InfraServer.DictionaryBase_package;

namespace NgpServerStub
{
    public static class InstalledPackages
    {
        public static readonly PackageInfo[] All =
        {
            Package("Devices", "Devices", "DeviceIpint", "IP device", "RelayControl", "Relay control",
                "TelemetryControl", "Telemetry control"),
            Package("Video", "Video", "VideoMonitor", "Video monitor", "VideoEncoder", "Video encoder",
                "VideoDecoder", "Video decoder", "V4L2Grabber", "V4L2 grabber", "MMFilePlayer", "Media file player",
                "AVIFilePlayer", "AVI file player", "VideowallCoordinator", "Video wall coordinator"),
            Package("Audio", "Audio", "AudioGrabber", "Audio grabber", "AudioEncoder", "Audio encoder",
                "AudioDecoder", "Audio decoder", "AudioMonitor", "Audio monitor"),
            Package("Archive", "Archive", "MultimediaStorage", "Multimedia storage", "MMExportAgent", "Export agent"),
            Package("Services", "Services", "FileBrowser", "File browser", "TimeSynchronizer", "Time synchronizer",
                "EventDatabase", "Event database", "ObjectSearcher", "Object searcher"),
        };

        /// <param name="types">Pairs: type id, human-readable name.</param>
        private static PackageInfo Package(string id, string name, params string[] types)
        {
            ServiceInfo[] services = Enumerable.Range(0, types.Length / 2)
                .Select(i => new ServiceInfo(types[2 * i], types[2 * i + 1], new byte[0])).ToArray();
            return new PackageInfo(id, name, services, new byte[0]);
        }

        public static bool Offers(string type)
        {
            return All.Any(p => p.theServices.Any(s => s.sId == type));
        }
    }
}
