// Stand-in for IIOP.NET (Ch.Elca.Iiop): the channel, CORBA user exceptions, object references as strings and
// the name-service bootstrap. Calls travel over .NET Remoting's TcpChannel (binary formatter), so an object
// bound in one process's naming context is called from another; network failures reach the callers as the
// CORBA system exceptions they catch.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using omg.org.CORBA;

namespace Ch.Elca.Iiop
{
    public enum Endian { BigEndian, LittleEndian }

    /// <summary>Base of the exceptions declared in IDL.</summary>
    [Serializable]
    public abstract class AbstractUserException : Exception
    {
        protected AbstractUserException() { }
        protected AbstractUserException(string reason) : base(reason) { }
        protected AbstractUserException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// The channel: listens on the "port" option (0 = any free port) and sends calls to other processes.
    /// It advertises and binds the address that IIOP_HOSTNAME names (default: localhost), filtered by
    /// DRAREREX.IIOPChannelAdjuster.ListenEndpointsFilter.
    /// </summary>
    public class IiopChannel : IChannelReceiver, IChannelSender
    {
        private readonly TcpChannel _channel;

        public IiopChannel() : this(0) { }

        public IiopChannel(int port) : this(new Hashtable { { "port", port } }) { }

        public IiopChannel(IDictionary options)
        {
            IDictionary props = new Hashtable();
            props["name"] = "iiop";
            props["port"] = options != null && options.Contains("port") ? options["port"] : 0;
            string host = ListenAddress();
            props["machineName"] = host;
            props["bindTo"] = host;
            var server = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
            var client = new CorbaExceptionSinkProvider();
            _channel = new TcpChannel(props, client, server);
        }

        private static string ListenAddress()
        {
            string host = Environment.GetEnvironmentVariable("IIOP_HOSTNAME");
            if (string.IsNullOrEmpty(host))
                host = "localhost";
            IPAddress ip = Dns.GetHostAddresses(host).FirstOrDefault(DRAREREX.IIOPChannelAdjuster.ListenEndpointsFilter.Accepts);
            return ip != null ? ip.ToString() : host;
        }

        /// <summary>
        /// The TCP transport keeps no connection of its own per host here (each call opens or reuses a
        /// pooled socket that closes when idle), so there is nothing to drop.
        /// </summary>
        public void DropAllHostConnections(string endpoints) { }

        public string ChannelName { get { return _channel.ChannelName; } }
        public int ChannelPriority { get { return _channel.ChannelPriority; } }
        public string Parse(string url, out string objectURI) { return _channel.Parse(url, out objectURI); }
        public object ChannelData { get { return _channel.ChannelData; } }
        public string[] GetUrlsForUri(string objectURI) { return _channel.GetUrlsForUri(objectURI); }
        public void StartListening(object data) { _channel.StartListening(data); }
        public void StopListening(object data) { _channel.StopListening(data); }
        public IMessageSink CreateMessageSink(string url, object remoteChannelData, out string objectURI)
        {
            return _channel.CreateMessageSink(url, remoteChannelData, out objectURI);
        }
    }

    /// <summary>
    /// Client sinks: the binary formatter (behind a filter that keeps this process's object references in the
    /// call context, e.g. a test runner's, off the wire: an IIOP request carries no .NET call context), then a guard before the TCP transport that turns a failure to
    /// reach the other process into the TRANSIENT exception callers catch (the formatter hands it back).
    /// </summary>
    internal class CorbaExceptionSinkProvider : IClientChannelSinkProvider
    {
        private readonly BinaryClientFormatterSinkProvider _formatter = new BinaryClientFormatterSinkProvider();
        private readonly GuardProvider _guard = new GuardProvider();

        public CorbaExceptionSinkProvider() { _formatter.Next = _guard; }

        public IClientChannelSinkProvider Next
        {
            get { return _guard.Next; }
            set { _guard.Next = value; }
        }

        public IClientChannelSink CreateSink(IChannelSender channel, string url, object remoteChannelData)
        {
            return new ContextFilter((IClientFormatterSink)_formatter.CreateSink(channel, url, remoteChannelData));
        }

        private class ContextFilter : IClientFormatterSink
        {
            private readonly IClientFormatterSink _next;

            public ContextFilter(IClientFormatterSink next) { _next = next; }

            public IMessageSink NextSink { get { return _next.NextSink; } }
            public IClientChannelSink NextChannelSink { get { return _next.NextChannelSink; } }
            public IDictionary Properties { get { return _next.Properties; } }

            public IMessage SyncProcessMessage(IMessage msg)
            {
                var removed = Remove(msg);
                try { return _next.SyncProcessMessage(msg); }
                finally { Restore(msg, removed); }
            }

            public IMessageCtrl AsyncProcessMessage(IMessage msg, IMessageSink replySink)
            {
                var removed = Remove(msg);
                try { return _next.AsyncProcessMessage(msg, replySink); }
                finally { Restore(msg, removed); }
            }

            /// <summary>Takes the entries that are references to objects of this process out of the call's context.</summary>
            private static SerializationInfo Remove(IMessage msg)
            {
                var ctx = ((IMethodMessage)msg).LogicalCallContext;
                var info = new SerializationInfo(typeof(LogicalCallContext), new FormatterConverter());
                if (ctx == null)
                    return info;
                ((ISerializable)ctx).GetObjectData(info, new StreamingContext(StreamingContextStates.Remoting));
                foreach (SerializationEntry e in info)
                    if (e.Value is MarshalByRefObject)
                        ctx.FreeNamedDataSlot(e.Name);
                return info;
            }

            private static void Restore(IMessage msg, SerializationInfo removed)
            {
                foreach (SerializationEntry e in removed)
                    if (e.Value is MarshalByRefObject)
                        ((IMethodMessage)msg).LogicalCallContext.SetData(e.Name, e.Value);
            }

            public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream,
                out ITransportHeaders responseHeaders, out Stream responseStream)
            {
                _next.ProcessMessage(msg, requestHeaders, requestStream, out responseHeaders, out responseStream);
            }

            public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream)
            {
                _next.AsyncProcessRequest(sinkStack, msg, headers, stream);
            }

            public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object state, ITransportHeaders headers, Stream stream)
            {
                _next.AsyncProcessResponse(sinkStack, state, headers, stream);
            }

            public Stream GetRequestStream(IMessage msg, ITransportHeaders headers) { return _next.GetRequestStream(msg, headers); }
        }

        private class GuardProvider : IClientChannelSinkProvider
        {
            public IClientChannelSinkProvider Next { get; set; }

            public IClientChannelSink CreateSink(IChannelSender channel, string url, object remoteChannelData)
            {
                return new Guard(Next.CreateSink(channel, url, remoteChannelData));
            }
        }

        private class Guard : IClientChannelSink
        {
            private readonly IClientChannelSink _next;

            public Guard(IClientChannelSink next) { _next = next; }

            public IClientChannelSink NextChannelSink { get { return _next; } }
            public IDictionary Properties { get { return _next.Properties; } }

            public void ProcessMessage(IMessage msg, ITransportHeaders requestHeaders, Stream requestStream,
                out ITransportHeaders responseHeaders, out Stream responseStream)
            {
                try
                {
                    _next.ProcessMessage(msg, requestHeaders, requestStream, out responseHeaders, out responseStream);
                }
                catch (Exception e) when (e is RemotingException || e is SocketException || e is IOException)
                {
                    throw new TRANSIENT(0, CompletionStatus.Completed_No, e.Message);
                }
            }

            public void AsyncProcessRequest(IClientChannelSinkStack sinkStack, IMessage msg, ITransportHeaders headers, Stream stream)
            {
                _next.AsyncProcessRequest(sinkStack, msg, headers, stream);
            }

            public void AsyncProcessResponse(IClientResponseChannelSinkStack sinkStack, object state, ITransportHeaders headers, Stream stream)
            {
                sinkStack.AsyncProcessResponse(headers, stream);
            }

            public Stream GetRequestStream(IMessage msg, ITransportHeaders headers)
            {
                return _next.GetRequestStream(msg, headers);
            }
        }
    }

    /// <summary>Object references as strings: "IOR:" + the hex of a Remoting ObjRef, or a corbaloc URL.</summary>
    internal static class ObjectReferences
    {
        public static string ToIor(object obj)
        {
            if (obj == null)
                return "IOR:";
            ObjRef objRef = RemotingServices.Marshal((MarshalByRefObject)obj);
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, objRef);
                return "IOR:" + BitConverter.ToString(stream.ToArray()).Replace("-", "");
            }
        }

        /// <summary>
        /// Accepts "IOR:..." (from ToIor), "corbaloc:iiop:1.2@host:port/key" and "iiop:1.2@host:port/key".
        /// </summary>
        public static object FromString(string reference, Type type)
        {
            if (reference.StartsWith("IOR:", StringComparison.Ordinal))
            {
                string hex = reference.Substring(4);
                if (hex.Length == 0)
                    return null;
                byte[] data = new byte[hex.Length / 2];
                for (int i = 0; i < data.Length; i++)
                    data[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
                using (var stream = new MemoryStream(data))
                {
                    object o = new BinaryFormatter().Deserialize(stream);
                    var objRef = o as ObjRef;
                    return objRef != null ? RemotingServices.Unmarshal(objRef) : o;
                }
            }
            string loc = reference.StartsWith("corbaloc:", StringComparison.Ordinal) ? reference.Substring(9) : reference;
            int at = loc.IndexOf('@');
            if (!loc.StartsWith("iiop:", StringComparison.Ordinal) || at < 0 || loc.IndexOf('/', at) < 0)
                throw new BAD_PARAM(7, CompletionStatus.Completed_No, "invalid object reference: " + reference);
            return Activator.GetObject(type, "tcp://" + loc.Substring(at + 1));
        }
    }

    /// <summary>The ORB's bootstrap: finds the name service of a list of endpoints.</summary>
    public class CorbaInit
    {
        private static readonly CorbaInit s_init = new CorbaInit();

        public static CorbaInit GetInit() { return s_init; }

        /// <summary>
        /// endpoints: "iiop:1.2@host:port" items separated by ',' or ';'. The first one that accepts a
        /// connection is used; if none does, the first, so that the call fails with TRANSIENT.
        /// </summary>
        public object GetNameService(string endpoints)
        {
            string[] items = endpoints.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(e => e.Trim().Trim('{', '}')).ToArray();
            string chosen = items.FirstOrDefault(Reachable) ?? items[0];
            if (!chosen.Contains("@"))
                chosen = "iiop:1.2@" + chosen;
            return ObjectReferences.FromString(chosen + "/NameService", typeof(omg.org.CosNaming.NamingContextExt));
        }

        private static bool Reachable(string endpoint)
        {
            string hostPort = endpoint.Substring(endpoint.IndexOf('@') + 1);
            int colon = hostPort.LastIndexOf(':');
            int port;
            if (colon < 0 || !int.TryParse(hostPort.Substring(colon + 1), out port))
                return false;
            try
            {
                using (var client = new TcpClient())
                    return client.ConnectAsync(hostPort.Substring(0, colon), port).Wait(2000) && client.Connected;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}

namespace Ch.Elca.Iiop.Services
{
    public enum CharSet { LATIN1 = 0x00010001, UTF8 = 0x05010001 }
    public enum WCharSet { UTF16 = 0x00010109 }
}

namespace DRAREREX.IIOPChannelAdjuster
{
    /// <summary>Decides which local addresses the channel may listen on and advertise.</summary>
    public static class ListenEndpointsFilter
    {
        private static Func<IPAddress, bool> s_filter = x => true;

        public static void SetFilter(Func<IPAddress, bool> filter)
        {
            s_filter = filter ?? (x => true);
        }

        internal static bool Accepts(IPAddress address)
        {
            return s_filter(address);
        }
    }
}
