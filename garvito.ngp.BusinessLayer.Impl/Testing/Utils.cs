/*
 * Lazily created, process-wide test connections: the root, the naming-service container, an admin
 * client helper over that container, and Robust wrappers for the config repository, host agent and
 * domain. Each property builds its object on first access and caches it in a static field.
 * AdminHelper and Repo depend on RootContainer, AdminHelper is also given HostAgent, and Domain
 * reaches the host agent through HostAgent. CreateTicket stamps tickets with strictly increasing
 * times.
 */
using System;
using System.Net.Sockets;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.InfraServer;
using ConfiguratorInterface;
using DBM = garvito.ru.InfraServer._New;
using GuiClient;
using garvito.ru.InfraServer._New;
using ConfigRepository = garvito.ru.InfraServer._New.ConfigRepository;
using Domain = garvito.ru.InfraServer.Domain;
using ETicketType = garvito.ru.InfraServer.ETicketType;

namespace Testing
{
    public class Utils
    {
        #region Fields

        private static IRoot _root;

        private static IContainer _rootContainer;

        private static IAdminClientHelper _adminHelper;
        private static Robust<ConfigRepository> _repo;
        private static Robust<HostAgent> _hostAgent;
        private static Robust<Domain> _domain;

        /// <summary>
        /// Last timestamp issued by CreateTicket; starts at DateTime.MinValue.
        /// </summary>
        private static DateTime _timestamp;

        #endregion


        #region Properties

        public static IRoot Root
        {
            get
            {
                // A failed construction is swallowed and leaves _root null, so the next access
                // tries again.
                if (_root == null)
                {
                    try
                    {
                        // Connects with the upper-cased machine name and the base port from the
                        // common utilities.
                        _root = new Root(Environment.MachineName.ToUpper(),
                                        (int)garvito.ngp.Common.Utils.NgpPortBase,
                                        "",
                                        "");
                    }
                    catch(Exception e)
                    {
                    }
                }
                return _root;
            }
        }

        public static IContainer RootContainer
        {
            get
            {
                // Like Root, an exception leaves the field null and the next access retries.
                if (_rootContainer == null)
                {
                    try
                    {
                        _rootContainer =
                        CorbaUtils.InitializeNamingServiceContainer(garvito.ngp.Common.Utils.NgpSponsorEndpoints);
                    }
                    catch(Exception e)
                    {
                    }
                }
                return _rootContainer;
            }
        }


        public static IAdminClientHelper AdminHelper
        {
            get
            {
                // Nothing is cached while RootContainer is null, so null is returned and later
                // calls try again; HostAgent is passed as its Robust wrapper.
                if (_adminHelper == null && RootContainer != null)
                {
                    const string GuiId = "test";
                    var groupSettings = new ClientEnvironment(GuiId);
                    IConfiguartionTransaction configurationTransaction = new SingleCommitTransaction(RootContainer);
                    _adminHelper = new AdminClientHelper(RootContainer, configurationTransaction, null, HostAgent);
                }
                return _adminHelper;
            }
        }

        public static Robust<ConfigRepository> Repo
        {
            get
            {
                if (_repo == null)
                {
                    // Returns null without caching, so a later access can still create the wrapper
                    // once the admin helper exists.
                    if (AdminHelper == null)
                    {
                        return null;
                    }
                    // The factory resolves the shared database manager each time it runs; a
                    // failure inside GetConfigRepository yields null, while a failed resolve or
                    // cast is not caught here.
                    _repo = new Robust<ConfigRepository>
                    (
                        () =>
                        {
                            ConfigRepository repo = null;
                            var manager=(SharedDatabaseManager)AdminHelper.ResolveObject("SharedDatabaseManagement/Manager");
                            try
                            {
                                repo = manager.GetGuiManager().GetConfigRepository(String.Empty, 0);
                            }
                            catch
                            { 
                            }
                            return repo;
                        }
                    );
                }
                return _repo;
            }
        }

        public static Robust<HostAgent> HostAgent
        {
            get
            {
                // Created on first access; the factory looks up the host agent by name and yields
                // null if the found object is not a HostAgent.
                return _hostAgent ??
                        (_hostAgent =
                            new Robust<HostAgent>
                                (
                                    () => RootContainer.FindExternalObject("HostAgent/HostAgent") as HostAgent
                                )
                        );
            }
        }

        public static Robust<Domain> Domain
        {
            get
            {
                if (_domain == null)
                {
                    _domain =
                        new Robust<Domain>
                            (
                                () =>
                                    {
                                        Domain retr = null;
                                        // The callback assigns retr through the closure, so the
                                        // factory returns what GetDomain produced, or null if the
                                        // callback did not run.
                                        HostAgent.ExecuteMethod
                                        (
                                            (hostAgent) =>
                                                {
                                                    retr = hostAgent.GetDomain();
                                                }
                                        );
                                        return retr;
                                    }
                            );
                }
                return _domain;
            }
        }

        #endregion

        /// <summary>
        /// Keeps ticket timestamps strictly increasing: if UtcNow is earlier than the last stamp T
        /// plus one millisecond, T plus one millisecond is used instead. Three calls within the
        /// same millisecond get T, T+1 ms and T+2 ms.
        /// </summary>
        public static Ticket CreateTicket(string domain, string node, ETicketType type)
        {
            DateTime def = DateTime.UtcNow;
            // Since _timestamp starts at DateTime.MinValue, the first call always uses UtcNow.
            if (def < _timestamp.AddMilliseconds(1))
            {
                def = _timestamp.AddMilliseconds(1);
            }
            _timestamp = def;
            // The ticket carries the stored timestamp converted by ToPosixString.
            return new Ticket(domain, node, "", type, garvito.ngp.Common.Utils.ToPosixString(_timestamp), String.Empty);
        }

        /// <summary>
        /// A forget ticket for this machine, named in upper case as in the Root connection.
        /// </summary>
        public static Ticket CreateRemovingTicket(string domain)
        {
            return CreateTicket(domain, System.Environment.MachineName.ToUpper(), ETicketType.ETT_Forget);
        }

        public static Ticket CreateRemovingTicket(string domain, string host)
        {
            return CreateTicket(domain, host, ETicketType.ETT_Forget);
        }
    }
}
