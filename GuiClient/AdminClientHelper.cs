/*
 * Sets up the admin client's working context. On construction it reads the node and host names
 * from the host agent and creates a child container. It then wires a config repository, resolved
 * lazily through the node's config manager, and an offers manager that caches trader offers per
 * host. OffersManager hands out one HostOffersManager per host name. Each host manager syncs
 * changed config packets from that repository when it is out of sync, and rebuilds an OffersCache.
 * The cache indexes every offer under its own type and all of that type's supertypes, and
 * CachedOfferType answers filter queries over one type's list.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Ch.Elca.Iiop;
using ConfiguratorInterface;
using omg.org.CORBA;
using omg.org.CosNaming;
using omg.org.CosTrading;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer._New;
using Clogging = garvito.ngp.Common.Logging;
using _New = garvito.ru.InfraServer._New;

namespace GuiClient
{
    public class AdminClientHelper : IAdminClientHelper
    {
        private readonly object _configManagersGuard = new object();
        private readonly IContainer _rootContainer;
        private string _node;
        private readonly IContainer _configContainer;
        private ExecutionManagerHelper _executionManager;
        private Robust<HostAgent> _hostAgent;
        private Robust<_New.ConfigRepository> _configRepository;

        private Trading _trading;
        private IConfiguartionTransaction _transaction;
        private OffersManager _offersManager;
        private readonly IBatchLoader _batchLoader;

        public AdminClientHelper(IContainer rootContainer, IConfiguartionTransaction configuartionTransaction, IBatchLoader batchLoader, Robust<HostAgent> hostAgent)
        {
            _rootContainer = rootContainer;
            // Initialize must run before the agent call below, because it is what assigns
            // _hostAgent; the host agent is also handed to Trading there.
            Initialize(configuartionTransaction, hostAgent);
            // The node name fetched here is later used to build the config manager path. A failure
            // is turned into an ApplicationException so the constructor fails rather than leaving
            // _node unset.
            _hostAgent.ExecuteMethod(
                new Robust<HostAgent>.ExecuteMethodDelegate(
                    agent =>
                        {
                            _node = agent.NodeName;
                            HostName = agent.HostName;
                        }),
                e => { throw new ApplicationException("Can't get node name and host name.", e); });

            _configContainer = rootContainer.CreateContainer();
            _batchLoader = batchLoader;
            // The factory lambda reads _node, _transaction and _batchLoader when it runs, not when
            // it is created. It returns null when the config manager call fails, because that
            // error handler only logs.
            _configRepository = new Robust<_New.ConfigRepository>(
                () =>
                    {
                        _New.ConfigRepository result = null;
                        var manager = new Robust<ConfigManager>(
                            () => ResolveObject(string.Format("hosts/{0}/ConfigManagement/Manager", _node)) as ConfigManager);
                        if (manager != null)
                        {
                            manager.ExecuteMethod(
                                configManager =>
                                result =
                                new LocalRepositoryProxy(
                                    configManager.ConfigRepository(), _node, _transaction, _batchLoader), e => Log.Error(e));
                        }
                        return result;
                    });
            // The trader dictionary is used by each HostOffersManager to load the offer type
            // hierarchy that OffersCache walks.
            var dictionary = new Robust<Dictionary>(() => _rootContainer.FindExternalObject("ExecutionManager/Dictionary") as Dictionary);
            _offersManager = new OffersManager (_configRepository, dictionary);
        }

        public Trading Trading
        {
            get
            {
                return _trading;
            }
        }

        private void Initialize(IConfiguartionTransaction configuartionTransaction, Robust<HostAgent> hostAgent)
        {
            _executionManager = new ExecutionManagerHelper(_rootContainer, configuartionTransaction);
            _hostAgent = hostAgent;
            _transaction = configuartionTransaction;
            _trading = new Trading(_hostAgent);
        }

        public IContainer RootContainer
        {
            get { return _rootContainer; }
        }

        public MarshalByRefObject ResolveObject(string uid)
        {
            return _rootContainer.FindExternalObject(uid);
        }

        public string Node
        {
            get { return _node; }
        }

        public string HostName
        {
            get; private set;
        }

        public IOffersManager OffersManager
        {
            get { return _offersManager; }
        }

        public IContainer ConfigContainer
        {
            get
            {
                return _configContainer;
            }
        }

        /// <summary>
        /// Converts the string name to CosNaming components and takes the same path as the overload
        /// below.
        /// </summary>
        public void DeleteObject(string serviceName)
        {
            DeleteObject(CorbaHelpers.StringToCosName(serviceName));
        }

        /// <summary>
        /// Deletes by committing a change set whose only entry, in the third array, is a blank
        /// packet carrying the service name, mask CONF_ALL and the version currently stored for the
        /// service. The version is read from the repository just before the commit, so the removal
        /// targets the current revision. A CORBA Failure is logged as a possible concurrent
        /// deletion instead of being raised to the caller.
        /// </summary>
        public void DeleteObject(NameComponent[] serviceName)
        {
            var parsedServiceName = ObjectName.Parse(serviceName);
            try
            {
                ConfigRepository.ExecuteMethod(
                    repo =>
                        {
                            var packet = ConfigPacket.Empty();
                            packet.ServiceName = serviceName;
                            packet.Mask = CONF_ALL.ConstVal;
                            packet.Version = repo.GetConfigPart(serviceName, CONF_MAIN.ConstVal).Version;
                            repo.Commit(new SChangeSet(new SConfigPacket[0], new SConfigPacket[0], new[] {packet}),
                                        string.Format("Remove service {0}", parsedServiceName.ToString()));
                        },
                    e => Log.Error(e, "Can't delete object: {0}", parsedServiceName.ToString()));
            }
            catch (Failure e)
            {
                Log.Error(e, "Possible {0} was deleted by other client.", parsedServiceName.ToString());
            }
        }

        public IExecutionManager ExecutionManager
        {
            get { return _executionManager; }
        }

        public Robust<_New.ConfigRepository> ConfigRepository
        {
            get
            {
                return _configRepository;
            }
        }

        public IConfiguartionTransaction Transaction
        {
            get
            {
                return _transaction;
            }
        }

        public IBatchLoader BatchLoader
        {
            get
            {
                return _batchLoader;
            }
        }
    }

    /// <summary>
    /// Holds the offers recorded for one type, in insertion order. Filter returns every match, or
    /// an empty array when nothing matches. FilterOne returns the first match, or null.
    /// </summary>
    public class CachedOfferType : IUnitypeOffers
    {
        private List<Offer> _offers = new List<Offer>();

        public Offer[] Filter(FilterPredicate condition)
        {
            var result = new List<Offer>();
            foreach (var offer in offersList)
            {
                if (condition(offer))
                    result.Add(offer);
            }
            return result.ToArray();
        }

        public Offer? FilterOne(FilterPredicate condition)
        {
            foreach (var offer in offersList)
            {
                if (condition(offer))
                    return offer;
            }
            return null;
        }

        public List<Offer> offersList
        {
            get
            {
                return _offers;
            }
        }
    }

    /// <summary>
    /// Maps an offer type name to the offers of that type and of its subtypes, built once from a
    /// snapshot of config packets.
    /// </summary>
    class OffersCache
    {
        private Dictionary<string, CachedOfferType> _offersMap;
        private CachedOfferType _dummy;

        private void AddOffersToMap(string type, Offer tradingOffer)
        {
            CachedOfferType typeCache;
            if (!_offersMap.TryGetValue(type, out typeCache))
            {
                typeCache = new CachedOfferType();
                _offersMap[type] = typeCache;
            }

            typeCache.offersList.Add(tradingOffer);
        }

        /// <summary>
        /// addedTypes makes sure an offer is added only once per type, even when a type is
        /// reachable through several supertype paths, and it also stops cycles. Example: A has
        /// supertypes B and C, and both have supertype D; the offer lands in A, B, D and C once
        /// each. When a type has no description, the offer is still stored under that type but not
        /// under any supertypes.
        /// </summary>
        private void AddOfferTypeRecursive(string typeName, Offer tradingOffer, Dictionary<string, List<string>> traderTypesInfo, HashSet<string> addedTypes)
        {
            if (!addedTypes.Add(typeName))
                return;
            AddOffersToMap(typeName, tradingOffer);
            List<string> superTypes;
            if (!traderTypesInfo.TryGetValue(typeName, out superTypes))
            {
                Log.Error("Can't find description of offer type: {0}", typeName);
                return;
            }

            foreach (var superType in superTypes)
            {
                AddOfferTypeRecursive(superType, tradingOffer, traderTypesInfo, addedTypes);
            }
        }

        public OffersCache(Dictionary<string, SConfigPacket> packetsCache, RelativeNamesConverter nameConverter, Dictionary<string, List<string>> traderTypesInfo)
        {
            _offersMap = new Dictionary<string, CachedOfferType>();
            _dummy = new CachedOfferType();
            // Offers and MetaOffers of every packet are indexed alike, each with a null object
            // reference. Each offer gets a fresh visited set so it is indexed under every type of
            // its own hierarchy.
            foreach (var configPacket in packetsCache.Values)
            {
                foreach (var configPacketOffer in configPacket.Offers.Concat(configPacket.MetaOffers))
                {
                    var tr_offer = new Offer(null, configPacketOffer.Properties);
                    Qualify(ref tr_offer.properties, nameConverter);
                    AddOfferTypeRecursive(configPacketOffer.Name, tr_offer, traderTypesInfo, new HashSet<string>());
                }
            }
        }

        /// <summary>
        /// An unknown type yields a shared empty set rather than null, so callers can filter
        /// without checking.
        /// </summary>
        public IUnitypeOffers SelectByType(string typeName)
        {
            CachedOfferType result;
            if (_offersMap.TryGetValue(typeName, out result))
                return result;
            return _dummy;
        }

        /// <summary>
        /// Only alias-typed properties with the ServiceReference or ServiceReferenceSeq type id are
        /// rewritten. Each value is replaced by a new Any that keeps the same type code and holds
        /// the names qualified by the converter. On IndexOutOfRangeException the error is logged
        /// and the property keeps its original value.
        /// </summary>
        private static void Qualify(ref _Property[] props, RelativeNamesConverter cvt)
        {
            for (var i = 0; i < props.Length; i++)
            {
                if (props[i].value.Type.kind() == TCKind.tk_alias)
                {
                    try
                    {
                        if (props[i].value.Type.id() == "IDL:garvito.ru/InfraServer/ServiceReference:1.0")
                        {
                            props[i].value = new omg.org.CORBA.Any(
                                cvt.Qualify((string) props[i].value.Value), props[i].value.Type);
                        }
                        else if (props[i].value.Type.id() == "IDL:garvito.ru/InfraServer/ServiceReferenceSeq:1.0")
                        {
                            props[i].value = new omg.org.CORBA.Any(
                                cvt.Qualify((string[]) props[i].value.Value), props[i].value.Type);
                        }
                    }
                    catch (IndexOutOfRangeException e)
                    {
                        if (props[i].value.Type.id() == "IDL:garvito.ru/InfraServer/ServiceReference:1.0")
                        {
                            Log.Error("Can't qualify: {0}, {1}", (string)props[i].value.Value, e);
                        }
                        else
                        {
                            Log.Error("Can't qualify property {0}", e);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returned by OffersManager once offers are disabled; every type query yields the same empty
    /// set.
    /// </summary>
    class DummyHostOffers : IHostOffers
    {
        public IUnitypeOffers SelectByType(string type)
        {
            return _dummy;
        }

        private CachedOfferType _dummy = new CachedOfferType();
    }
    /// <summary>
    /// Creates one HostOffersManager per host name on first request, and every operation runs under
    /// _syncObject. Once DisableOffers has run, RegisterHost returns the dummy, but managers handed
    /// out earlier stay registered and can still be cleared.
    /// </summary>
    class OffersManager : IOffersManager
    {
        private Dictionary<string, HostOffersManager> _hostsMap = new Dictionary<string, HostOffersManager>();
        private object _syncObject = new object();
        private Robust<_New.ConfigRepository> _configRepository;
        private Robust<Dictionary> _dictionary;
        private DummyHostOffers _dummy = new DummyHostOffers();
        private bool _disabled;

        public OffersManager(Robust<_New.ConfigRepository> configRepository, Robust<Dictionary> dictionary)
        {
            _configRepository = configRepository;
            _dictionary = dictionary;
        }

        public IHostOffers RegisterHost(string hostName)
        {
            lock (_syncObject)
            {
                if (_disabled)
                {
                    return _dummy;
                }
                HostOffersManager result;
                if (!_hostsMap.TryGetValue(hostName, out result))
                {
                    result = new HostOffersManager(_configRepository, _dictionary, hostName);
                    _hostsMap[hostName] = result;
                }
                return result;
            }
        }

        public void ClearCache()
        {
            lock (_syncObject)
            {
                foreach (var hostOffersManager in _hostsMap.Values)
                {
                    hostOffersManager.ClearCache();
                }
            }
        }

        public void DisableOffers()
        {
            lock (_syncObject)
            {
                _disabled = true;
            }
        }
    }

    /// <summary>
    /// Keeps the per-host packet cache, the trader type hierarchy and the OffersCache built from
    /// them; all access is serialized on _lock.
    /// </summary>
    class HostOffersManager : IHostOffers
    {
        private readonly object _lock = new object();
        private Robust<_New.ConfigRepository> _configRepository;
        private string _hostName;
        private Dictionary<string, SConfigPacket> _packetsCache = new Dictionary<string, SConfigPacket>();
        private Dictionary<string, List<string>> _traderTypesInfo = new Dictionary<string, List<string>>();
        private OffersCache _cache;
        private RelativeNamesConverter _nameConverter;
        private Robust<Dictionary> _dictionary;
        /// <summary>
        /// False at creation and after ClearCache; while false, the next SelectByType reloads from
        /// the repository.
        /// </summary>
        private bool _inSync;

        public HostOffersManager(Robust<_New.ConfigRepository> configRepository, Robust<Dictionary> dictionary, string host)
        {
            _configRepository = configRepository;
            _hostName = host;
            _dictionary = dictionary;
            _nameConverter = new RelativeNamesConverter(null, _hostName);
        }

        public IUnitypeOffers SelectByType(string typeName)
        {
           // The lock is held across Sync, so concurrent callers wait for one load instead of
           // starting several.
           lock(_lock)
           {
               Sync();
               return _cache.SelectByType(typeName);
           }
        }

        public void ClearCache()
        {
            lock (_lock)
            {
                Log.Info("[OffersCache] mark sync false for {0}", _hostName);
                _inSync = false;
            }
        }

        /// <summary>
        /// Sends the repository the version of every cached packet, plus an empty version for each
        /// repository name not yet cached, and asks for changed config with mask 12. A returned
        /// packet with a nonzero mask replaces the cached one, and a zero mask removes it. The
        /// whole OffersCache is then rebuilt from the updated map. The error handler rethrows; when
        /// that reaches this method, _inSync stays false and the next call tries again.
        /// </summary>
        private void Sync()
        {
            if (_inSync)
                return;
            Log.Info("[OffersCache] Loading offers for node {0}", _hostName);
            loadTraderTypes();
            var start = Stopwatch.StartNew();
            _configRepository.ExecuteMethod(
                repo =>
                    {
                        // Make cache actual
                        var info = new Dictionary<string, SConfigPacketInfo>();
                        foreach (var pair in _packetsCache)
                        {
                            info[pair.Key] = new SConfigPacketInfo(pair.Value.Version, pair.Value.ServiceName);
                        }
                        foreach (var name in repo.GetAllNames())
                        {
                            // Keys are the parsed ObjectName strings, matching how returned
                            // packets are keyed below, so cached and repository names line up.
                            var parsed_name = ObjectName.Parse(name).ToString();
                            if (!info.ContainsKey(parsed_name))
                            {
                                info[parsed_name] = new SConfigPacketInfo(new SPacketVersion(""), name);
                            }
                        }
                        foreach (var configPacket in repo.GetChangedConfig(info.Values.ToArray(), 12))
                        {
                            var name = ObjectName.Parse(configPacket.ServiceName).ToString();
                            if (configPacket.Mask != 0)
                            {
                                _packetsCache[name] = configPacket;
                            }
                            else
                            {
                                _packetsCache.Remove(name);
                            }
                        }
                        _cache = new OffersCache(_packetsCache, _nameConverter, _traderTypesInfo);
                    },
                e =>
                    {
                        Log.Error("Can't sync with host name: {0} error {1}", _hostName, e);
                        throw e;
                    });
            start.Stop();
            Log.Info("[OffersCache] Offers cached for node {0}. Took {1} ms this:{2}", _hostName, start.ElapsedMilliseconds, GetHashCode());
            _inSync = true;
        }

        /// <summary>
        /// The type hierarchy is loaded only while the map is empty, so it is fetched at most once
        /// unless the dictionary returns no types. Each type name maps to the list of its direct
        /// supertypes.
        /// </summary>
        private void loadTraderTypes()
        {
            if (_traderTypesInfo.Count != 0)
                return;

            _dictionary.ExecuteMethod(d =>
                                   {
                foreach (var typeInfo in d.DescribeOfferTypes())
                    {
                        _traderTypesInfo[typeInfo.TypeName] = typeInfo.SuperTypes.ToList();
                    }
                });
        }
    }
}
