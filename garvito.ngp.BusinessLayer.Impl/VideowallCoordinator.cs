/*
 * Connects this server to a central videowall Coordinator and the configuration repository for one
 * access point. Walls register through RegisterWall, which returns a VideowallRegistration that
 * polls control data. Other clients call EnumerateWalls to obtain VideowallProxy objects that push
 * control data. A notification consumer started in the constructor turns StatusNotification events
 * into VideowallStatusChanged. It routes ControlDataAcknowledgement events to the proxy of the
 * matching wall, which works only for walls already seen by EnumerateWalls. Role permissions are
 * read from and committed back into the access point's configuration ACL.
 */
using CommonNotification;
using garvito.ru.InfraServer._New;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.Videowall;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class VideowallCoordinator : IVidewallCoordinator, IDisposable
    {
        public System.ComponentModel.ISite Site { get; set; }
        public event EventHandler Disposed;
        Robust<ConfigRepository> _configRepo;
        string _accessPoint;
        StartableRobust<Coordinator> _coordinator;
        /// <summary>
        /// Maps wall id to its VideowallInfo. EnumerateWalls replaces the whole dictionary and the
        /// event thread reads it, both under _lockProxies.
        /// </summary>
        Dictionary<Guid, VideowallInfo> _proxies = new Dictionary<Guid, VideowallInfo>();
        object _lockProxies = new object();
        ActiveConsumer _eventConsumer;

        /// <summary>
        /// The consumer is started last, after handlers are attached, so events that arrive as soon
        /// as Run is called are not lost.
        /// </summary>
        public VideowallCoordinator(ActiveConsumerFactory consumerfactory, garvito.ngp.Common.IContainer container, string accessPoint,
            string eventSupplier, StartableRobust<Coordinator> coordinator, Robust<ConfigRepository> configRepo)
        {
            _accessPoint = accessPoint;
            _coordinator = coordinator;
            _coordinator.IsStartedChanged += _coordinator_IsStartedChanged;
            _configRepo = configRepo;

            _eventConsumer = consumerfactory.Create();
            _eventConsumer.Receive += _eventConsumer_Receive;
            _eventConsumer.Run(eventSupplier);
        }

        public string Name { get { return _accessPoint; } }

        /// <summary>
        /// Bodies of any other type are ignored. Status arguments are built only when someone is
        /// subscribed.
        /// </summary>
        void _eventConsumer_Receive(object sender, garvito.ru.Notification._Event[] events)
        {
            foreach (garvito.ru.Notification._Event ev in events)
            {
                object b = ev.Body;
                if (b is StatusNotification)
                {
                    var handler = VideowallStatusChanged;
                    if (handler != null)
                    {
                        StatusNotification notif = (StatusNotification)b;
                        VideowallStatusEventArgs e = new VideowallStatusEventArgs();
                        e.Connected = notif.connected;
                        e.When = Utils.ParsePosixTime(notif._when.value);
                        e.WallId = new Guid(notif.wallId.value);
                        handler(this, e);
                    }
                }
                else if (b is ControlDataAcknowledgement)
                {
                    var ack = (ControlDataAcknowledgement)b;
                    Guid wallGuid = new Guid(ack.wallId.value);
                    VideowallInfo i;
                    // An acknowledgement for a wall not yet enumerated is skipped. The lookup is
                    // locked but the handler runs outside the lock.
                    lock (_lockProxies)
                    {
                        if (!_proxies.TryGetValue(wallGuid, out i))
                        {
                            continue;
                        }
                    }
                    // This cast holds because makeVideowallInfo is the only place entries are
                    // created, and it always uses a VideowallProxy.
                    var prox = (VideowallProxy)i.wallProxy;
                    var handler = prox.GetControlDataAcknowledgedHandler();
                    if (handler != null)
                    {
                        VideowallControlDataAckEventArgs e = new VideowallControlDataAckEventArgs();
                        e.WallId = wallGuid;
                        e.AckSeqNumber = ack.seqNumber;
                        handler(prox, e);
                    }
                }
            }
        }

        #region IVideowallCoordinator Members

        public event EventHandler<VideowallStatusEventArgs> VideowallStatusChanged;

        /// <summary>
        /// Stops event delivery before detaching from the coordinator's start-state event.
        /// </summary>
        public void Dispose()
        {
            _eventConsumer.Dispose();
            _coordinator.IsStartedChanged -= _coordinator_IsStartedChanged;
        }

        public bool IsCoordinatorStarted { get { return _coordinator.IsStarted; } }

        /// <summary>
        /// Registers under the machine name and current process id. The remote call fills guid and
        /// n through out parameters captured by the lambda. The returned registration starts
        /// polling with these values and unregisters the wall when disposed.
        /// </summary>
        public IDisposable RegisterWall(int ppid, string name, string descriptiveName,
            VideowallStatusDesc status, IVideowallImpl wall)
        {
            try
            {
                garvito.ru.Notification.Guid guid = default(garvito.ru.Notification.Guid);
                Process p = Process.GetCurrentProcess();
                int n = 0;
                _coordinator.ExecuteMethod(
                    (c) => c.RegisterWall
                           (Environment.MachineName, p.Id, ppid, name, descriptiveName, new garvito.ru.Videowall.VideowallStatusDesc(status.data), out guid, out n)
                           ,
                    (e) => { Log.Error(e, "Error during wall registration."); throw e; }
                );
                return new VideowallRegistration(_coordinator, guid, n, wall);
            }
            catch (XAlreadyRegistered)
            {
                throw new WallAlreadyRegisteredException();
            }
            catch
            {
                throw new CoordinatorUnavailableException();
            }
        }

        /// <summary>
        /// Rebuilds _proxies from the walls the coordinator reports now, reusing the existing
        /// VideowallInfo for known ids so their proxies keep sequence numbers and subscribers. For
        /// example, with old entries {A, B} and a report of {B, C}, B is reused, C is created and A
        /// is dropped.
        /// </summary>
        public IEnumerable<VideowallInfo> EnumerateWalls()
        {
            List<VideowallInfo> ret = new List<VideowallInfo>();
            try
            {
                WallInfo[] walls = new WallInfo[0];
                _coordinator.ExecuteMethod((c) => walls = c.EnumerateWalls());
                lock (_lockProxies)
                {
                    var oldproxies = _proxies;
                    _proxies = new Dictionary<Guid, VideowallInfo>();
                    foreach (var i in walls)
                    {
                        var wallInfo = i;
                        Guid wallGuid = new Guid(wallInfo.wallId.value);
                        VideowallInfo v;
                        if (!oldproxies.TryGetValue(wallGuid, out v))
                        {
                            v = makeVideowallInfo(wallInfo);
                        }
                        _proxies.Add(wallGuid, v);
                        ret.Add(v);
                    }
                }
            }
            catch
            {
                throw new CoordinatorUnavailableException();
            }
            return ret;
        }

        private VideowallInfo makeVideowallInfo(WallInfo wi)
        {
            // The new proxy starts from the sequence number the coordinator reported for the wall.
            return new VideowallInfo
            {
                hostname = wi.hostname,
                pid = wi.pid,
                ppid = wi.ppid,
                name = wi.name,
                descriptiveName = wi.descriptiveName,
                status = new VideowallStatusDesc(wi.status.data),
                wallProxy = new VideowallProxy(_coordinator, wi.wallId, wi.seqNumber)
            };
        }

        #endregion

        #region IPermissionsHolder Members


        /// <summary>
        /// Loads the ACL of the configuration part named by the access point with its access-point
        /// part replaced by an empty string, then extracts the entry for one role.
        /// </summary>
        public Tuple<Guid[], string[]> GetRolePermissions(Guid roleId)
        {
            var permissions = new PermissionsHolder(_accessPoint);
            _configRepo.ExecuteMethod((repo) => {
                var cosConfig = repo.GetConfigPart(garvito.ngp.Common.ObjectName.Parse(_accessPoint).ReplaceAccessPoint("").ToCosName(), 2);
                permissions.Load(cosConfig.Meta.AccessControlList);
            });

            return permissions.GetForRole(roleId);
        }

        /// <summary>
        /// Reads the whole config packet, edits its ACL, and commits only when SetForRole reports a
        /// change. The edited packet is sent as the single entry of the change set's second array.
        /// </summary>
        public void SetRolePermissions(Guid roleId, Guid[] permissionsList, string[] restrictions)
        {
            SConfigPacket packet = default(SConfigPacket);
            _configRepo.ExecuteMethod<SConfigPacket>((repo) => packet = repo.GetConfig(garvito.ngp.Common.ObjectName.Parse(_accessPoint).ReplaceAccessPoint("").ToCosName()));

            var perms = new PermissionsHolder(_accessPoint);
            perms.Load(packet.Meta.AccessControlList);
            if (!perms.SetForRole(roleId, permissionsList, restrictions))
                return;
            packet.Meta.AccessControlList = perms.Dump();
            _configRepo.ExecuteMethod<SCommitResult>((repo) => repo.Commit(new SChangeSet(new SConfigPacket[0], new SConfigPacket[1] { packet }, new SConfigPacket[0]), "set role permissions"));

        }

        public void SetRolesPermissions(IEnumerable<GlobalRolePermissions> permissions)
        {
            // Checks every entry before any repository call, so inconsistent input leaves the
            // configuration untouched. For example, three operation ids with two restrictions
            // throws. The counts are never negative, so the uint casts do not change the
            // comparison.
            if (permissions.Any(p => (uint)p.OperationsId.Count() != (uint)p.Restrictions.Count()))
                throw new ApplicationException("Can't set role permissions, inconsistent data!");
                
            SConfigPacket packet = default(SConfigPacket);
            _configRepo.ExecuteMethod<SConfigPacket>((repo) => packet = repo.GetConfig(garvito.ngp.Common.ObjectName.Parse(_accessPoint).ReplaceAccessPoint("").ToCosName()));

            var perms = new PermissionsHolder(_accessPoint);
            perms.Load(packet.Meta.AccessControlList);

            // All roles are applied to one loaded ACL and written back in a single commit, and
            // only when at least one role actually changed.
            bool hasChanged = false;
            foreach (var p in permissions)
            {
                if (perms.SetForRole(p.RoleId, p.OperationsId, p.Restrictions))
                    hasChanged = true;
            }
            
            if (hasChanged)
            {
                packet.Meta.AccessControlList = perms.Dump();
                var changes = new SChangeSet(new SConfigPacket[0], new SConfigPacket[1] { packet }, new SConfigPacket[0]);
                _configRepo.ExecuteMethod<SCommitResult>(repo => repo.Commit(changes, "Set roles permissions"));
            }
        }

        public event EventHandler CoordinatorStatusChanged;

        /// <summary>
        /// Re-raises the coordinator's start-state change as this object's event.
        /// </summary>
        void _coordinator_IsStartedChanged(object sender, EventArgs e)
        {
            EventCallHelper.Call(CoordinatorStatusChanged, this, EventArgs.Empty);
        }

        #endregion
    }
}
