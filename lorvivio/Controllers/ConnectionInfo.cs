using System.Collections.Generic;
using System.Globalization;

namespace lorvivio.Controllers
{
    /// <summary>
    /// Where the HTTP front end listens (--http-port=N) and the node it connects to first:
    /// --host=NAME[:PORT] (this node's name, Utils.NgpNodeName, by default) and, where the name does not reach it,
    /// --ip-address=ADDRESS (as 'connect' takes them).
    /// </summary>
    public class ConnectionInfo
    {
        public ConnectionInfo(Dictionary<string, string> args)
        {
            HttpPort = int.Parse(args["http-port"], CultureInfo.InvariantCulture);
            string value;
            Host = args.TryGetValue("host", out value) && !string.IsNullOrEmpty(value) ? value : garvito.ngp.Common.Utils.NgpNodeName;
            IpAddress = args.TryGetValue("ip-address", out value) ? value : null;
        }

        public int HttpPort { get; private set; }

        public string Host { get; private set; }

        public string IpAddress { get; private set; }
    }
}
