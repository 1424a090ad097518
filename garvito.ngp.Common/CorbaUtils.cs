/*
 * Sets up CORBA name-service access over IIOP and caches one container per endpoint string.
 * InitializeNamingServiceContainer returns a cached container, or builds one under a lock private
 * to that endpoint: it applies the process-wide UTF-8/UTF-16 charsets, creates and registers a
 * shared IiopChannel if none exists, resolves the naming context and caches a new Container around
 * it. DeinitializeNamingServiceContainer drops the channel's connections for that endpoint and
 * disposes and removes the container. Once no endpoints remain it unregisters the channel, so the
 * next initialize builds it again. _lock serializes all channel and charset setup and teardown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using Ch.Elca.Iiop;
using Ch.Elca.Iiop.Services;
using DRAREREX.IIOPChannelAdjuster;
using omg.org.CORBA;
using omg.org.CosNaming;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.Common
{
	public static class CorbaUtils
	{
	    /// <summary>
	    /// Maps an endpoint string to its container. A null value is a placeholder for an endpoint
	    /// whose container is not built yet.
	    /// </summary>
	    private static readonly Dictionary<string, IContainer> _namingServiceContainers =
            new Dictionary<string, IContainer>();
	    private static readonly object _lockNamingServiceContainers = new object();

	    /// <summary>
	    /// Per-endpoint lock objects, so building a container for one endpoint blocks only callers
	    /// of that same endpoint.
	    /// </summary>
	    private static Dictionary<string, object> _namingServiceContainersLocks = new Dictionary<string, object>();
	    private static readonly object _lockNamingServiceContainersLocks = new object();

	    /// <summary>
	    /// Set once and never reset by deinitialization, so the charset override runs at most once
	    /// per process.
	    /// </summary>
	    private static bool _defaultCharsetsAreSetted = false;
		private static readonly object _lock = new object();

        private const int TCP_CLIENT_SEND_RECEIVE_TIMEOUT_MS = 30000;
        private const int CLIENT_REQUEST_TIMEOUT_MS = 600000;
        
        /// <summary>
        /// Initializes naming service container
        /// </summary>
        public static IContainer InitializeNamingServiceContainer(string endpoint)
        {
            IContainer result = null;
            lock (_lockNamingServiceContainers)
            {
                if (_namingServiceContainers.ContainsKey(endpoint))
                {
                    result = _namingServiceContainers[endpoint];
                }
                else
                {
                    // The placeholder marks the endpoint as known. result stays null, so this
                    // caller and any later one that sees the placeholder fall through to the
                    // locked build below.
                    _namingServiceContainers.Add(endpoint, null);
                }
            }
            if (result == null)
            {
                object endpointLock = null;
                lock (_lockNamingServiceContainersLocks)
                {
                    if (!_namingServiceContainersLocks.ContainsKey(endpoint))
                    {
                        _namingServiceContainersLocks.Add(endpoint, new object());
                    }
                    endpointLock = _namingServiceContainersLocks[endpoint];
                }
                lock (endpointLock)
                {
                    lock (_lockNamingServiceContainers)
                    {
                        // Rechecked under the endpoint lock. When two threads race for the same
                        // endpoint, the second waits here and then returns the container the first
                        // one stored instead of building another.
                        _namingServiceContainers.TryGetValue(endpoint, out result);
                    }
                    if (result != null)
                    {
                        return result;
                    }
                    Log.Debug("endpoint<{0}>", endpoint);
                    lock (_lock)
                    {
                        initializeDefaultCharsets();
                        initializeIiopChannel();
                    }

                    // Runs outside the dictionary lock, so a slow name-service lookup holds only
                    // this endpoint's lock. If it throws, the null placeholder stays and a later
                    // call tries again.
                    NamingContextExt rootNamingService = getNamingContext(endpoint);

                    Container container = new Container(rootNamingService);
                    lock (_lockNamingServiceContainers)
                    {
                        _namingServiceContainers[endpoint] = container;
                    }
                    result = container;
                }
            }
            return result;
        }

        public static void DeinitializeNamingServiceContainer(string endpoints)
        {
            Log.Debug("deinitialization for endpoins <{0}> started", endpoints);
            IContainer container = null;
            object endpointLock = null;
            // The container and its lock are read together while both dictionary locks are held,
            // nested in this order.
            lock (_lockNamingServiceContainers)
            {
                _namingServiceContainers.TryGetValue(endpoints, out container);
                lock (_lockNamingServiceContainersLocks)
                {
                    _namingServiceContainersLocks.TryGetValue(endpoints, out endpointLock);
                }
            }
            // Covers endpoints that were never initialized, were already removed, or still hold
            // only the null placeholder.
            if (container == null)
            {
                Log.Warn("{0} already disposed", endpoints);
                return;
            }
            if (endpointLock == null)
            {
                Log.Warn("local lock is null but {0} is not disposed", endpoints);
                // A fresh object lets the teardown block below run even though no stored lock was
                // found.
                endpointLock = new object();
            }
            Log.Debug("dropping all endpoints connection");
            lock (endpointLock)
            {
                _iiopChannel.DropAllHostConnections(endpoints);
                container.Dispose();
                container = null;
                lock (_lockNamingServiceContainersLocks)
                {
                    _namingServiceContainersLocks.Remove(endpoints);
                }
            }
            lock (_lockNamingServiceContainers)
            {
                _namingServiceContainers.Remove(endpoints);
                // The shared channel is torn down only when the last cached endpoint is removed.
                if (_namingServiceContainers.Count == 0)
                {
                    lock (_lock)
                    {
                        Log.Debug("deinitialization for iiop channel started");
                        deinitializeIiopChannel();
                    }
                }                
            }
            Log.Debug("deinitialization for endpoins <{0}> finished", endpoints);
        }
        
        private static void initializeDefaultCharsets()
        {
            if (!_defaultCharsetsAreSetted)
            {
                omg.org.CORBA.OrbServices.GetSingleton().OverrideDefaultCharSets(
                    Ch.Elca.Iiop.Services.CharSet.UTF8,
                    Ch.Elca.Iiop.Services.WCharSet.UTF16);
                _defaultCharsetsAreSetted = true;
            }
        }

        private static IDictionary getOptions()
        {
            IDictionary ha = new ListDictionary();
            ha.Add("port", 0);
            ha.Add("useIpAddress", true);
            ha.Add("isBidirChannel", true);
            ha.Add("endian", Ch.Elca.Iiop.Endian.LittleEndian);
            // Client send and receive each get 30000 ms; requests get 600000 ms, i.e. ten minutes.
            ha.Add("clientSendTimeOut", TCP_CLIENT_SEND_RECEIVE_TIMEOUT_MS); //30 sec
            ha.Add("clientReceiveTimeOut", TCP_CLIENT_SEND_RECEIVE_TIMEOUT_MS);
            ha.Add("clientRequestTimeOut", CLIENT_REQUEST_TIMEOUT_MS); //600 sec
            return ha;
        }

        private static IiopChannel _iiopChannel = null;
        private static void initializeIiopChannel()
        {
            if (_iiopChannel == null)
            {
                Log.Debug("initialization started");

                // Installed before the channel is constructed. It rejects InterNetworkV6 addresses
                // with a warning and keeps every other address family.
                ListenEndpointsFilter.SetFilter(x =>
                {
                    if (x.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        Log.Warn("[ListenEndpointsFilter] Filtered out IPv6 address: {0}", x);
                        return false;
                    }
                    return true;
                });

                _iiopChannel = new Ch.Elca.Iiop.IiopChannel(getOptions());
                Log.Debug("iiop channel constructed");
                ChannelServices.RegisterChannel(_iiopChannel, false);
                Log.Debug("iiop channel registered.");
            }
        }

        private static void deinitializeIiopChannel()
        {
            Log.Debug("deinitialization started");
            // Clearing the field lets initializeIiopChannel create and register a new channel on
            // the next initialization.
            if (_iiopChannel != null)
            {
                ChannelServices.UnregisterChannel(_iiopChannel);
                _iiopChannel = null;
            }
            Log.Debug("iiop channel unregistered");
        }

        /// <summary>
        /// Получить контекст именования указанного хоста.
        /// </summary>
        /// <param name="endpoints">endpoints string {ip:port};{ip:port} по факту многострочный, сервис поддерживает перечень адресов.</param>
        private static NamingContextExt getNamingContext(string endpoints)
        {
            // The cast throws InvalidCastException if the resolved name service is not a
            // NamingContextExt.
            CorbaInit init = CorbaInit.GetInit();
            NamingContextExt nsc = (NamingContextExt)init.GetNameService(endpoints);
            Log.Debug("Connected to name service. endpoint<{0}>", endpoints);
            return nsc;
        }
	}
}
