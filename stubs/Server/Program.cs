// Stand-in for the vendor's server (the node's naming service and infrastructure services, not in the
// repo): one live node on this machine, bound to loopback, holding all state in memory. This file starts
// it and binds the names the clients resolve; the other files hold the services.
//   NgpServerStub.exe [--port N] [--domain NAME]
// --port 0 takes a free port; the line "NgpServerStub listening on iiop:1.2@127.0.0.1:N" says when and where.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Threading;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Idl;
using DRAREREX.IIOPChannelAdjuster;
using garvito.ru.InfraServer;
using garvito.ru.Notification;
using omg.org.CORBA;
using omg.org.CosNaming;

namespace NgpServerStub
{
    public static class Program
    {
        public const int DefaultPort = 20111;

        public static int Main(string[] args)
        {
            int port = DefaultPort;
            string domain = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
                else if (args[i] == "--domain")
                    domain = args[i + 1];
                else
                {
                    Console.Error.WriteLine("usage: NgpServerStub.exe [--port N] [--domain NAME]");
                    return 2;
                }
            }
            Node node = Node.Start(port, domain);
            Console.WriteLine("NgpServerStub node {0}, domain '{1}'", node.Name, node.DomainName);
            Console.WriteLine("NgpServerStub listening on {0}", node.Endpoints);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    /// <summary>The one node: its names, its domain membership and the services that share its state.</summary>
    public class Node
    {
        public string Name { get; private set; }
        public string DomainName { get; private set; }
        public string Endpoints { get; private set; }
        public string Address { get; private set; }
        public int Port { get; private set; }
        private string _timestamp = Idl.Now();

        public EventChannel InfraEvents = new EventChannel();
        public EventChannel MainEvents = new EventChannel();
        public ConfigRepo LocalConfig, SharedConfig;
        public ExecutionManagerServant Execution;
        public DomainServant Domain;
        public StorageHost Storages;
        public StateControls StateControls;
        /// <summary>The groups manager of the shared database (devices' memberships bind in it, Memberships.cs).</summary>
        public GlobalServant Groups;

        /// <summary>Listens on loopback (IIOP_HOSTNAME, IPv4) at the port (0: a free one) and binds the names.</summary>
        public static Node Start(int port, string domain)
        {
            ListenEndpointsFilter.SetFilter(ip => ip.AddressFamily == AddressFamily.InterNetwork);
            var channel = new IiopChannel(new Hashtable { { "port", port } });
            ChannelServices.RegisterChannel(channel, false);
            string uri = ((ChannelDataStore)channel.ChannelData).ChannelUris[0];
            var node = new Node(new Uri(uri), domain);
            var ns = new NamingContextImpl();
            RemotingServices.Marshal(ns, "NameService");
            node.Bind(ns);
            node.Storages = new StorageHost(node, ns);
            NodeObjects.Seed(node);
            return node;
        }

        private Node(Uri listening, string domain)
        {
            Name = garvito.ngp.Common.Utils.NgpNodeName;
            Address = listening.Host;
            Port = listening.Port;
            Endpoints = string.Format("iiop:1.2@{0}:{1}", Address, Port);
            LocalConfig = new ConfigRepo(this, "hosts/" + Name + "/");
            SharedConfig = new ConfigRepo(this, "");
            Execution = new ExecutionManagerServant(this);
            if (domain != "")
                Domain = new DomainServant(this, domain ?? System.Guid.NewGuid().ToString(), domain ?? "Default");
            DomainName = Domain == null ? "" : Domain.Name;
            SecurityServant.SeedGlobalPermissions(SharedConfig);
        }

        private void Bind(NamingContextImpl ns)
        {
            // Names of the node's own services resolve with and without the "hosts/<node>/" prefix.
            var local = new Hashtable
            {
                { "ConfigManagement/Manager", new ConfigManagerServant(LocalConfig) },
                { "LicenseService/Server", new LicenseServant() },
                { "AsipDatabase", new EventDatabaseServant() },
                { "ExecutionManager/ExecutionManager", Execution },
                { "ExecutionManager/EventSupplier", InfraEvents },
                { "EventChannel.0/EventSupplier", MainEvents },
                { "EventChannel.0/EventConsumer", MainEvents },
                { "EventChannel.1/EventSupplier", MainEvents },
                { "EventChannel.1/EventConsumer", MainEvents },
                { "PortDiscovery.0/Discovery", new SerialPortDiscoveryServant() },
                { "FileBrowser.0/Root", new FolderServant("") },
                { NodeObjects.VmdaDatabaseName, new VmdaDatabaseServant() },
                { "CloudClient.0/RegHelper", new CloudClientServant() },
            };
            foreach (DictionaryEntry e in local)
                BindLocal(ns, (string)e.Key, (MarshalByRefObject)e.Value);
            var hostAgent = new HostAgentServant(this);
            ns.rebind(ns.to_name("HostAgent/HostAgent"), hostAgent);
            ns.rebind(ns.to_name("hosts/" + Name + "/HostAgent/HostAgent"), hostAgent);
            ns.rebind(ns.to_name("SharedDatabaseManagement/Manager"), new SharedDatabaseServant(SharedConfig, this));
            ns.rebind(ns.to_name("SecurityManager/Server"), new SecurityServant());
            ns.rebind(ns.to_name("ExecutionManager/Dictionary"), new DictionaryServant(this));
            ns.rebind(ns.to_name("ExecutionManager/EventChannel"), InfraEvents);
            StateControls = new StateControls(this, ns);
        }

        /// <summary>Binds the servant under the node's own name for it (without "hosts/&lt;node&gt;/") and under the whole name.</summary>
        public void BindLocal(NamingContextImpl ns, string local, MarshalByRefObject servant)
        {
            ns.rebind(ns.to_name(local), servant);
            ns.rebind(ns.to_name("hosts/" + Name + "/" + local), servant);
        }

        public void UnbindLocal(NamingContextImpl ns, string local)
        {
            ns.unbind(ns.to_name(local));
            ns.unbind(ns.to_name("hosts/" + Name + "/" + local));
        }

        /// <summary>The packet of the node's object of that whole name, or an empty packet.</summary>
        public garvito.ru.InfraServer._New.SConfigPacket LocalPacket(string itemName)
        {
            return LocalConfig.Packets().FirstOrDefault(p => "hosts/" + Name + "/" + Idl.Key(p.ServiceName) == itemName);
        }

        public HostStatus Status()
        {
            return new HostStatus(Name, Name, DomainName, EHostState.HOST_STARTED, EHostState.HOST_STARTED, _timestamp,
                Endpoints, "", "", SharedConfig.Current.Id, ESystemIntegrityState.SI_UNKNOWN);
        }

        /// <summary>Joins a new domain (name) or leaves the current one (null), and tells the subscribers.</summary>
        public void SetDomain(DomainServant domain)
        {
            Domain = domain;
            DomainName = domain == null ? "" : domain.Name;
            _timestamp = Idl.Now();
            InfraEvents.Push(Idl.Event(EEventScope.SCOPE_DOMAIN, "hosts/" + Name, Status()));
        }

        /// <summary>
        /// A commit's item statuses, posted: the client takes the commit's answer (the new revisions) in before it
        /// hears them. The execution manager follows the node's own objects.
        /// </summary>
        public void Committed(ConfigRepo repo, SItemStatus[] changes)
        {
            foreach (var change in changes)
            {
                InfraEvents.Post(Idl.Event(EEventScope.SCOPE_NODE, change.ItemName, change));
                if (repo == LocalConfig)
                {
                    Execution.ConfigChanged(change);
                    StateControls.Follow(change);
                    Storages.ConfigChanged(change);
                }
            }
        }
    }

    /// <summary>Base of the served objects: they live as long as the server.</summary>
    public abstract class Servant : MarshalByRefObject
    {
        public override object InitializeLifetimeService() { return null; }

        /// <summary>For the interface members no client calls.</summary>
        protected static Exception Unserved()
        {
            return new BAD_OPERATION(0, CompletionStatus.Completed_No);
        }
    }

    public static class Idl
    {
        /// <summary>The clients' posix time form ("yyyyMMddTHHmmss.fff", UTC).</summary>
        public static string Now()
        {
            return System.DateTime.UtcNow.ToString("yyyyMMdd'T'HHmmss.fff", CultureInfo.InvariantCulture);
        }

        public static _Event Event(EEventScope scope, string subject, object body)
        {
            return new _Event(scope, Repository.GetRepositoryId(body.GetType()), new[] { subject }, body);
        }

        /// <summary>
        /// An IDL value as IIOP carries it: no null strings or sequences, here or in nested structs.
        /// </summary>
        public static T Fill<T>(T value)
        {
            return (T)Fill(value, typeof(T));
        }

        private static object Fill(object value, Type type)
        {
            if (type == typeof(string))
                return value ?? "";
            if (type.IsArray)
            {
                var array = (Array)value ?? Array.CreateInstance(type.GetElementType(), 0);
                for (int i = 0; i < array.Length; i++)
                    array.SetValue(Fill(array.GetValue(i), type.GetElementType()), i);
                return array;
            }
            if (type.IsValueType && typeof(IIdlEntity).IsAssignableFrom(type))
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
                    f.SetValue(value, Fill(f.GetValue(value), f.FieldType));
            }
            return value;
        }

        public static string Key(NameComponent[] name)
        {
            return string.Join("/", name.Select(c => string.IsNullOrEmpty(c.kind) ? c.id : c.id + "." + c.kind));
        }
    }
}
