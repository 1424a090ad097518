/*
 * Routes configuration operations to the configuration repository of the host that owns each name.
 * Repositories sit in a per-host dictionary of Robust wrappers, where the empty key stands for the
 * local host and other hosts are added the first time a name refers to them. createConfig builds a
 * packet, commits it as a change set to the chosen repository, retries when the repository reports
 * a state change, and then caches a ConfigurationNew under the name's string form. GetConfig
 * returns that cached object or creates one, and _lockThis guards the lazy additions to both
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Ch.Elca.Iiop.Idl;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer;
using _New = garvito.ru.InfraServer._New;
using omg.org.CosNaming;
using omg.org.CORBA;

namespace GuiClient
{
	public class ConfigRepoNew : ConfigRepository, IIdlEntity
	{
        /// <summary>
        /// CORBA obtained from the InfraServer/Naming broker interfaces
        /// </summary>
        private IContainer _container;

        /// <summary>
        /// Required (the constructors reject null) and handed, together with _batchLoader, to every
        /// proxy MakeRepoFor builds.
        /// </summary>
        private ConfiguratorInterface.IConfiguartionTransaction _transaction;

        private ConfiguratorInterface.IBatchLoader _batchLoader;

        /// <summary>
        /// Held while checking and adding entries in _peers and _configurations, so two threads
        /// cannot create two entries for one key.
        /// </summary>
        private Object _lockThis = new Object();

        // A per-host pool of repositories.  Contains all locally hosted 
        // pools, per host.
        private Dictionary<string, Robust<WrappedConfigRepository>> _peers =
                new Dictionary<string, Robust<WrappedConfigRepository>>();

        // A per-service name pool of Configuration objects.
        private Dictionary<string, ConfigurationNew> _configurations =
                new Dictionary<string, ConfigurationNew>();

        public string GetGlobalName(string serviceType, string objectId)
        {
            throw new NotImplementedException();
        }

        public string SuggestObjectId(string objectType)
        {
            throw new NotImplementedException();
        }

        public NameComponent[][] GetConfigNamesForHost(string sRemoteHostName)
        {
            throw new NotImplementedException();
        }

        public void RemoveConfig(NameComponent[] theName)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Construct a new instance.
        /// </summary>
        public ConfigRepoNew(IContainer container, string host, ConfiguratorInterface.IConfiguartionTransaction transaction, ConfiguratorInterface.IBatchLoader batchLoader)
        {
            _container = container;
            _transaction = transaction;
            _batchLoader = batchLoader;

            // A null transaction is rejected with NullReferenceException.
            if (null == transaction) throw new NullReferenceException("Transaction should not be empty");

            // host must not be null, since its Length is read here and inside the factory
            // delegate.
            Robust<WrappedConfigRepository> hostConfigRepo = MakeRepoFor(container, host, _transaction, _batchLoader);

            // A named local host is stored under its own name and under "", so names with that
            // parent and global names share one Robust instance; with an empty host, only "" is
            // set.
            if (host.Length > 0) _peers[host] = hostConfigRepo;
            _peers[""] = hostConfigRepo;
        }

        public ConfigRepoNew(IContainer container, WrappedConfigRepository repo, ConfiguratorInterface.IConfiguartionTransaction transaction, ConfiguratorInterface.IBatchLoader batchLoader)
        {
            _container = container;
            _transaction = transaction;
            _batchLoader = batchLoader;

            if (null == transaction) throw new NullReferenceException("Transaction should not be empty");

            // The delegate returns the given repo instance itself, and only "" is registered, so
            // host-qualified names later get new proxies through LookupRepoFor and MakeRepoFor.
            var hostConfigRepo = new Robust<WrappedConfigRepository>(
                delegate() { return repo; });

            _peers[""] = hostConfigRepo;
        }

        /// <summary>
        /// For IIOP.NET user exceptions, reads the public instance field "Reason", falling back to
        /// "sReason", and returns it if it is typed string; every other exception yields Message.
        /// </summary>
        private static string getReason(Exception e)
        {
            if (e is Ch.Elca.Iiop.AbstractUserException)
            {
                FieldInfo finfo = e.GetType().GetField("Reason", BindingFlags.Instance | BindingFlags.Public);
                if (finfo == null)
                    finfo = e.GetType().GetField("sReason", BindingFlags.Instance | BindingFlags.Public);
                // A string field holding null returns null rather than falling back to Message.
                if (finfo != null && finfo.FieldType == typeof(string))
                    return finfo.GetValue(e) as string;
            }
            return e.Message;
        }

        /// <summary>
        /// Build a robust connection to the host's configRepo.  The contained proxy wraps a null
        /// repository if the host's config manager can't be found.
        /// </summary>
        private static Robust<WrappedConfigRepository> MakeRepoFor(IContainer container, string host, ConfiguratorInterface.IConfiguartionTransaction transaction, ConfiguratorInterface.IBatchLoader loader)
        {
            return new Robust<WrappedConfigRepository>(
                delegate()
                {
                    string hostname;
                    // For host "node1" the lookup path is "hosts/node1/ConfigManagement/Manager";
                    // an empty host uses the local "ConfigManagement/Manager".
                    if (host.Length > 0) hostname = string.Format("hosts/{0}/ConfigManagement/Manager", host);
                    else hostname = "ConfigManagement/Manager";

                    // The `as` cast makes an object of another type behave like one that was not
                    // found.
                    var confManager = container.FindExternalObject(hostname) as ConfigManager;
                    _New.ConfigRepository repo = null;
                    if (confManager != null)
                    {
                        repo = confManager.ConfigRepository();
                    }
                    return new LocalRepositoryProxy(repo, host, transaction, loader);
                });
        }

        /// <summary>
        /// We need to determine which config service will manage the specified name.
        /// </summary>
        private Robust<WrappedConfigRepository> LookupRepoFor(omg.org.CosNaming.NameComponent[] name)
        {
            // Global and global-like names go to the local "" entry without taking the lock; any
            // other name is routed by its ObjectParent, which is used as the host name.
            ObjectName objname = ObjectName.Parse(name);

            // global names are always handled by the local (this) host config service.
            if (objname.NameType == garvito.ngp.Common.ENameType.GlobalName || objname.NameType == garvito.ngp.Common.ENameType.GlobalNameLike)
            {
                return _peers[""];

            }
            Robust<WrappedConfigRepository> peer = null;
            lock (_lockThis)
            {
            // The first name with parent "node1" builds and stores a proxy for "node1", and later
            // names with that parent reuse it.
            if (!_peers.TryGetValue(objname.ObjectParent, out peer))
            {
                
                // otherwise find the config service for this host.
                peer = MakeRepoFor(_container, objname.ObjectParent, _transaction, _batchLoader);
                _peers[objname.ObjectParent] = peer;
            }
            }
            return peer;
        }

        private void createConfig(NameComponent[] name, _New.SMainConfig mainConfig, MetaConfig? metaConfig, IEnumerable<OfferInfo> offers, IEnumerable<OfferInfo> metaOffers)
        {
            // The packet is built once, outside the loop, and reused on each retry.
            var diff = makeConfigPacket(name, mainConfig, metaConfig, offers, metaOffers);

            // Each pass repeats the lookup and the commit; XCurrentStateChanged starts a new pass,
            // success reaches the return, and any other exception leaves the loop.
            while (true)
            {
                try
                {
                    var configRepo = LookupRepoFor(name);
                    configRepo.ExecuteMethod(
                        repo =>
                        {
                            // The change set carries only the one created packet, with empty
                            // arrays for Modified and Removed.
                            var cs = new _New.SChangeSet();
                            cs.Created = new[] { diff };
                            cs.Modified = new _New.SConfigPacket[0];
                            cs.Removed = new _New.SConfigPacket[0];
                            repo.Commit(cs, string.Empty);
                        },

                        e => { throw e; });

                    string strName = CorbaHelpers.CosNameToString(name);
                    lock (_lockThis)
                    {
                        // GetConfig may already have cached an object for this name; that one is
                        // kept.
                        if (!_configurations.ContainsKey(strName))
                        {
                            _configurations.Add(strName, new ConfigurationNew(name, configRepo));
                        }
                    }
                }
                catch (_New.ConfigRepository_package.XCurrentStateChanged)
                {
                    continue;
                }
                catch (TRANSIENT t)
                {
                    throw t;
                }
                catch (Exception e)
                {
                    // Every other exception is logged and replaced by a Failure whose sReason
                    // comes from getReason.
                    Failure f = new Failure(); f.sReason = getReason(e);
                    Log.Error(e,
                        "createConfig({0}, ...) caught exception. Reason = '{1}'",
                        ObjectName.Parse(name).ToString(),
                        f.sReason);
                    throw f;
                }

                return;
            }
        }

        public void CreateConfig(NameComponent[] name, _New.SMainConfig mainConfig, garvito.ru.InfraServer.MetaConfig meta, garvito.ru.InfraServer.OfferInfo[] offers)
        {
            // Passing null for metaOffers leaves the MetaOffers bit out of the mask.
            createConfig(name, mainConfig, meta, offers, null);
        }

        public garvito.ru.InfraServer.Configuration GetConfig(NameComponent[] cosName)
        {
            // Can we look it up in our collection?
            string strName = CorbaHelpers.CosNameToString(cosName);
            ConfigurationNew configuration;
            // LookupRepoFor takes _lockThis again inside this block; C# Monitor locks are
            // reentrant, so this does not deadlock.
            lock (_lockThis)
            {
                if (_configurations.ContainsKey(strName))
                {
                    return _configurations[strName];
                }

                // No. We need to create a new one
                configuration = new ConfigurationNew(cosName, LookupRepoFor(cosName));
                _configurations.Add(strName, configuration);
            }

            return configuration;
        }

        private NameComponent[][] GetConfigNames(Robust<WrappedConfigRepository> repository)
        {
            // If the error callback runs, names stays empty and the method returns an empty array
            // after logging.
            NameComponent[][] names = new NameComponent[0][];
            repository.ExecuteMethod(
                repo =>
                {
                    names = repo.GetAllNames();
                },

                e =>
                {
                    Log.Error(e, "Could not obtain all config names, an error occurred.");
                });

            var actualNames = new List<NameComponent[]>();
            foreach (var name in names)
            {
                var parsedName = ObjectName.Parse(name);
                // Names whose parsed ObjectType is empty are dropped from the result.
                if (String.Empty != parsedName.ObjectType)
                {
                    actualNames.Add(name);
                }
            }

            return actualNames.ToArray();
        }

        public NameComponent[][] GetConfigNames()
        {
            // if the client is requesting the entire configuration list, then return the local host's
            // config name list.
            return GetConfigNames(_peers[""]);
        }

        public _New.ConfigRepository GetNewConfigRepo()
        {
            var hostConfigRepo = _peers[string.Empty];
            _New.ConfigRepository result = null;
            // Errors are rethrown to the caller; on success the underlying repository object is
            // returned.
            hostConfigRepo.ExecuteMethod(
                    configRepo =>
                    {
                        result = configRepo;
                    },
                    e =>
                    {
                        throw e;
                    });
            return result;
        }

        private static _New.SConfigPacket makeConfigPacket(NameComponent[] name, _New.SMainConfig? mainConfig, MetaConfig? metaConfig, IEnumerable<OfferInfo> offers, IEnumerable<OfferInfo> metaOffers)
        {
            if (name == null) throw new ArgumentException("name can not be null.", "name");

            var resultConfias = ConfigPacket.Empty();
            resultConfias.ServiceName = name;
            // Mask is a bit set of the parts present, starting at zero; Main can use plain
            // assignment because nothing is set before it. Through CreateConfig, the non-nullable
            // main and meta values arrive as HasValue, so with non-null offers the mask is Main |
            // Meta | Offers.
            resultConfias.Mask = 0;

            if (mainConfig.HasValue)
            {
                resultConfias.Mask = (int)garvito.ru.InfraServer.SConfigPart.Main; //1;
                resultConfias.Main = mainConfig.Value;
            }
            if (metaConfig.HasValue)
            {
                resultConfias.Mask |= (int)garvito.ru.InfraServer.SConfigPart.Meta;
                Converter.Convert(metaConfig.Value, ref resultConfias.Meta);
            }
            if (offers != null)
            {
                resultConfias.Mask |= (int)garvito.ru.InfraServer.SConfigPart.Offers;
                Converter.Convert(offers, out resultConfias.Offers);
            }
            if (metaOffers != null)
            {
                resultConfias.Mask |= (int)garvito.ru.InfraServer.SConfigPart.MetaOffers;
                Converter.Convert(metaOffers, out resultConfias.MetaOffers);
            }

            return resultConfias;
        }
    }
}
