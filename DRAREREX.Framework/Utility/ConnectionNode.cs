namespace DRAREREX.Framework.Utility
{
    /// <summary>
    /// A server the programs can connect to: the host's name, its endpoints ("host:port" pairs that a discovery
    /// found; empty for a host typed by hand), and the cluster node it stands for.
    /// </summary>
    public class ConnectionNode
    {
        public string HostName { get; }
        public string Url { get; }
        public string ClusterNodeName { get; }

        public ConnectionNode(string hostName, string url, string clusterNodeName)
            : this(hostName, url, 0, clusterNodeName, null)
        {
        }

        public ConnectionNode(string hostName, string url, string clusterNodeName, object tag)
            : this(hostName, url, 0, clusterNodeName, tag)
        {
        }

        public ConnectionNode(string hostName, string url, int port, string clusterNodeName, object tag)
        {
            HostName = hostName ?? string.Empty;
            Url = url ?? string.Empty;
            ClusterNodeName = clusterNodeName ?? string.Empty;
        }

        public override string ToString()
        {
            return ClusterNodeName.Length > 0 ? ClusterNodeName : HostName;
        }
    }

    /// <summary>A server's name or address as the user typed it (the last one is kept in the user's settings).</summary>
    public class HostName
    {
        public string Address { get; }

        public HostName(string address)
        {
            Address = address ?? string.Empty;
        }

        public static HostName FromString(string address)
        {
            return new HostName(address == null ? null : address.Trim());
        }

        public override string ToString()
        {
            return Address;
        }
    }

    /// <summary>Two values kept together.</summary>
    public class Pair<TFirst, TSecond>
    {
        public TFirst First { get; }
        public TSecond Second { get; }

        public Pair(TFirst first, TSecond second)
        {
            First = first;
            Second = second;
        }
    }
}
