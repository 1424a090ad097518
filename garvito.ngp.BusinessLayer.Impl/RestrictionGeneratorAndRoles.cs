/*
 * Builds a host's license restriction string and keeps in-memory sets of roles and their layout
 * configurations in step with configuration change notifications. RestrictionGenerator reads the
 * host's config repository through the Robust wrapper, counts licensed component types among all
 * registered object names, adds the total archive space, and caches the result per repository
 * revision number. RolesProvider loads role names from the GUI manager (all roles, or one user's)
 * and keeps one Role per name, and each Role loads its LAYOUT configurations as ApplicationConfig
 * items. Both classes subscribe to the same notification consumer, filter SItemStatus events by
 * name shape and timestamp, add or remove entries under a lock, and unsubscribe in Dispose.
 */
using System;
using System.Collections.Generic;
using garvito.ru.InfraServer._New;
using garvito.ngp.Common;
using garvito.ngp.Application;

namespace garvito.ngp.BusinessLayer.Impl
{
    class RestrictionGenerator
    {
        private readonly string _hostName;
        /// <summary>
        /// The delegate handed to Robust resolves the manager at
        /// "hosts/&lt;hostName&gt;/ConfigManagement/Manager" in the naming context, so Robust
        /// receives the resolving code rather than an already resolved object.
        /// </summary>
        private Robust<garvito.ru.InfraServer.ConfigManager> _configManager;
        private string _restriction = string.Empty;
        /// <summary>
        /// A value of -1 means no revision has been seen yet, so the first Generate call rebuilds
        /// the string unless the repository revision number is itself -1.
        /// </summary>
        private int _localId = -1;
        private Object _lockThis = new object();

        public RestrictionGenerator(omg.org.CosNaming.NamingContextExt rootContext, string hostName)
        {
            _hostName = hostName;
            _configManager =
                 new Robust<garvito.ru.InfraServer.ConfigManager>(delegate
                 {
                     string configManagerPath = "hosts/" + hostName + "/ConfigManagement/Manager";
                     return (rootContext.resolve_str(configManagerPath)
                         as garvito.ru.InfraServer.ConfigManager);
                 });
        }

        /// <summary>
        /// Returns the cached restriction, rebuilding it only when the repository revision number
        /// has changed. If the manager call fails and the error delegate runs, the failure is
        /// logged and the empty initial value of result is returned.
        /// </summary>
        public string Generate(IEnumerable<IArchive> archives)
        {
            string result = string.Empty;
            _configManager.ExecuteMethod(delegate (garvito.ru.InfraServer.ConfigManager manager)
            {
                var t = manager.ConfigRepository;
                var s = t.Current;
                // Holding the lock makes the revision check, rebuild and revision update one step,
                // so concurrent callers cannot store a string under the wrong revision.
                lock (_lockThis)
                {
                    // Only the revision number decides a rebuild, so a call with different
                    // archives but an unchanged revision returns the string built from the earlier
                    // archives.
                    if (_localId != s.Number)
                    {
                        _restriction = FormRestriction(t.GetAllNames(), archives);
                        _localId = s.Number;
                    }
                    result = _restriction;
                }
            },
            delegate(Exception e)
            {
                Utils.Log("Could not generate host's restriction, error occured: {0}", e.Message);
            }   );
            return result;
        }
     
        /// <summary>
        /// Counts licensed object types and joins them after the archive space. Example: host
        /// "srv", archives totalling 3000 MB, two IpCamera and one NvrLogic names give
        /// "hosts.srv.restr=MultimediaStorage_Space=3,IpCamera=2,NvrLogic=1", with the type counts
        /// in the dictionary's enumeration order.
        /// </summary>
        string FormRestriction(omg.org.CosNaming.NameComponent[][] names, IEnumerable<IArchive> archives)
        {
            Dictionary<string, int> compTypes = new Dictionary<string,int>();
            foreach (var name in names)
            {
                ObjectName objName;
                string comp;
                try
                {
                    objName = ObjectName.Parse(name);
                    comp = objName.ObjectType;
                }
                catch
                {
                    // Names that ObjectName.Parse rejects are skipped without logging.
                    continue;
                }
                if (IsLicensed(comp))
                {
                    if (compTypes.ContainsKey(comp))
                    {
                        compTypes[comp]++;
                    }
                    else
                    {
                        compTypes.Add(comp, 1);
                    }
                }
            }
            var result = FormArchiveSpace(archives);
            foreach (var comp in compTypes)
            {
                // The comma goes only between items, so the string never starts with a separator,
                // even when there is no space entry.
                if (result != string.Empty)
                    result += ",";
                result += comp.Key + '=' + comp.Value;
            }
            // With no space and no licensed types, the empty string is returned without the
            // "hosts.<host>.restr=" prefix.
            if (result != string.Empty)
                result = "hosts." + _hostName + ".restr=" + result;
            return result;
        }

        /// <summary>
        /// Sums archive sizes in megabytes and reports them in units of 1024 MB, rounded up. For
        /// example, 1500 MB gives 1500/1024 = 1.46, which rounds up to 2. An empty archive set or a
        /// zero total gives an empty string.
        /// </summary>
        static string FormArchiveSpace(IEnumerable<IArchive> archives)
        {
            double size = 0;
            foreach (var archive in archives)
            {
                size += archive.SizeInMegabytes;
            }
            string space = string.Empty;
            if (size > 0)
            {
                // overcome rounding problem
                size = Math.Ceiling(size / 1024);
                space = "MultimediaStorage_Space=" + (int) size;
            }
            return space;
        }

        /// <summary>
        /// Exact, case-sensitive match against nine object type names. Any other type is not
        /// counted in the restriction.
        /// </summary>
        static bool IsLicensed(string objType)
        {
            switch (objType)
            {
                case "MultimediaStorage":
                case "EventDatabase":
                case "DeviceIpint":
                case "SAA7134OV":
                case "NvrLogic":
                case "IpCamera":
                case "Wavecam":
                case "JVC_VN_E4E":
                case "VMDA_DB":
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>
    /// Adds no behaviour of its own; it passes every constructor argument to VmdaSource and exposes
    /// the result as IVolumeSource.
    /// </summary>
    class VolumeSource : VmdaSource, IVolumeSource
    {
        public VolumeSource(Host host, string origin, string liveAddress, string mediaType, IContainerTrans container)
            : base(host, origin, liveAddress, mediaType, container)
        {
        }
    }

    class RolesProvider : TypedServiceProvider<IApplications>
    {
        private IContainerTrans _container;
        private GuiClient.GuiManagerNew _guiManager;
        private string _currentUser;
        private CommonNotification.ActiveConsumer _consumer;
        private Object _lockThis = new object();
        private TimestampCache _timestampCache = new TimestampCache(); 

        public RolesProvider(IContainer container, GuiClient.GuiManagerNew guiManager
            , string currentUser
            , CommonNotification.ActiveConsumer consumer)
        {
            // One child container is created here and handed to every Role this provider builds.
            _container = container.CreateContainer();
            _guiManager = guiManager;
            _currentUser = currentUser;
            _consumer = consumer;  
            // load all roles
            string[] roles;
            // Without a current user, every role is loaded; with one, only the roles assigned to
            // that user are loaded.
            if (string.IsNullOrEmpty(_currentUser))
                roles = _guiManager.EnumerateRoles();
            else
                roles = _guiManager.EnumerateRolesForUser(_currentUser);
            foreach (var role in roles)
            {
                AddRole(role);
            }
            // Subscription happens after the initial load, so events delivered before this point
            // are not seen by this provider.
            _consumer.Receive += OnEvent;
        }
        

        /// <summary>
        /// Creates the role on the GUI manager, grants it to the current user when there is one so
        /// it stays within that user's filtered set, and then registers it locally. Any extra
        /// argument throws before the remote call is made. AddRole returns the existing entry if a
        /// notification has already added it.
        /// </summary>
        public override IApplications Create(string name, params object[] list)
        {
            IApplications result;
            lock (_lockThis)
            {
                if (list.Length != 0)
                    throw new Exception("Invalid argument: to create role"
                        + ", pass string argument as new role's name");
                _guiManager.CreateRole(name);
                if (!string.IsNullOrEmpty(_currentUser))
                {
                    _guiManager.AddRoleToUser(name, _currentUser);
                }
                result = AddRole(name);
            }
            return result;
        }

        public override void Delete(IApplications t)
        {
            lock (_lockThis)
            {
                // The remote deletion runs first, so if it throws, the local entry is kept.
                _guiManager.DeleteRole(t.Name);
                RemoveRole(t.Name);
            }
        }

        bool _disposed = false;

        /// <summary>
        /// Guarded by _disposed, so repeated calls do nothing. The event handler is detached before
        /// the base class is disposed.
        /// </summary>
        public override void Dispose()
        {
            lock (_lockThis)
            {
                if (_disposed)
                    return;
                _consumer.Receive -= OnEvent;
                base.Dispose();
                _disposed = true;
            }
        }

        /// <summary>
        /// The lookup and the add happen under one lock, so a Create call and an IS_ADD event for
        /// the same name produce a single Role. The lock is re-entrant, so calls from Create and
        /// RemoveRole paths that already hold it do not deadlock.
        /// </summary>
        IApplications AddRole(string name)
        {
            IApplications result;
            lock (_lockThis)
            {
                result = Lookup(name);
                if (result == null)
                {
                    result = new Role(_container, name, _guiManager , _currentUser, _consumer);
                    Add(result);
                }
            }
            return result;
        }

        /// <summary>
        /// Disposes the Role so it detaches its own event handler, then removes it. An unknown name
        /// is a no-op.
        /// </summary>
        void RemoveRole(string name)
        {
            lock (_lockThis)
            {
                IApplications t = Lookup(name);
                if (t == null)
                    return;
                Role role = t as Role; 
                if (role != null)
                    role.Dispose();
                Remove(name);
            }
        }

        /// <summary>
        /// Handles role-level status events. The role name is the ObjectParent of a name that
        /// carries no type and no access point.
        /// </summary>
        void OnEvent(object sender , object[] events)
        {
            foreach (object e in events)
            {
                if (e is garvito.ru.InfraServer.SItemStatus)
                {
                    var se = (garvito.ru.InfraServer.SItemStatus)e;
                    var objName = ObjectName.Parse(se.ItemName);
                    if( IsRole(objName) )
                    {
                        var appName = objName.ObjectParent;
                        // An event whose timestamp the cache rejects for this role name is
                        // ignored. The switch below is the body of this if statement.
                        if (_timestampCache.Cache(appName, Utils.ParsePosixTime(se.Timestamp)))
                        switch (se.Status)
                        {
                            case garvito.ru.InfraServer.EStatus.IS_ADD:
                                // When filtering by user, an added role is not picked up here;
                                // IS_UPDATE events decide membership through IsRoleGranted.
                                if (string.IsNullOrEmpty(_currentUser))
                                    AddRole(appName);
                                break;
                            // Without a current user, membership does not depend on grants, so
                            // updates are ignored.
                            case garvito.ru.InfraServer.EStatus.IS_UPDATE:
                                if (string.IsNullOrEmpty(_currentUser))
                                    break;
                                if( IsRoleGranted(appName) )
                                    AddRole(appName);
                                else
                                    RemoveRole(appName);
                                break;
                            // Deletion removes the local entry whether or not a user filter is
                            // set.
                            case garvito.ru.InfraServer.EStatus.IS_DELETE:
                                RemoveRole(appName);
                                break;
                            default:
                                // Inside the switch, continue moves on to the next event, which
                                // has the same effect here as break.
                                continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checks for an exact match of the current user in the role's user list. If the list
        /// cannot be fetched, it returns whether the role is already known locally, so the caller's
        /// add or remove leaves the local state unchanged.
        /// </summary>
        bool IsRoleGranted(string roleName)
        {
            try
            {
                var users = _guiManager.EnumerateUsersForRole(roleName);
                return (Array.IndexOf(users, _currentUser) != -1);
            }
            catch
            {
                // users could not be listed: keep the role's current local state
                lock (_lockThis)
                {
                    return Lookup(roleName) != null;
                }
            }
        }


        /// <summary>
        /// A role name is a string-type name with a non-empty parent and no object type or access
        /// point.
        /// </summary>
        static bool IsRole(ObjectName name)
        {
            return name.NameType == ENameType.ObjNameString
                && !string.IsNullOrEmpty(name.ObjectParent)
                && string.IsNullOrEmpty(name.ObjectType)
                && string.IsNullOrEmpty(name.AccessPoint);
        }
    }


    /// <summary>
    /// A single role: it exposes the role's GUI-manager data and keeps one ApplicationConfig per
    /// LAYOUT configuration whose parent is this role's name.
    /// </summary>
    class Role : TypedServiceProvider<IApplicationConfig>, IApplications
    {
        private const string APP_CONF_TYPE = "LAYOUT";

        private IContainerTrans _container;
        private readonly string _name;
        private GuiClient.GuiManagerNew _guiManager;
        private garvito.ru.InfraServer.ConfigRepository _configRepo;
        private string _currentUser;
        private CommonNotification.ActiveConsumer _consumer;
        private Object _lockThis = new object();
        private TimestampCache _timestampCache = new TimestampCache(); 

        public garvito.ngp.Application.IContainerTrans Container
        {
            get { return _container; }
        }

        public garvito.ru.InfraServer.GuiManager GuiManager
        {
            get { return _guiManager; }
        }

        public garvito.ru.InfraServer.ConfigRepository ConfigRepo
        {
            get { return _configRepo; }
        }

        public string CurrentUser
        {
            get { return _currentUser; }
        }

        public Role(IContainerTrans container, string name
            , GuiClient.GuiManagerNew guiManager
            , string currentUser
            , CommonNotification.ActiveConsumer consumer)
        {
            this._container = container;
            this._name = name;
            this._guiManager = guiManager;
            // The configuration repository is fetched once, by role name, when the object is
            // constructed.
            this._configRepo = _guiManager.GetConfigRepository(_name);
            this._currentUser = currentUser;
            this._consumer = consumer;
            // load applications
            var names = _configRepo.GetConfigNames();
            // Only configurations parented by this role with type LAYOUT become applications.
            foreach (var configName in names)
            {
                var objName = ObjectName.Parse(configName);
                if (IsAppConfig(objName))
                {
                    AddApp(objName);
                }
            }
            _consumer.Receive += OnEvent;
        }
        
        #region IApplications Members
       

        public void GrantToUser(string userName)
        {
            _guiManager.AddRoleToUser(_name, userName);
        }

        public void RevokeFromUser(string userName)
        {
            _guiManager.RemoveRoleFromUser(_name, userName);
        }

        public string[] Users
        {
            get
            {
                return _guiManager.EnumerateUsersForRole(_name);
            }
        }

        public ITypedServiceProvider<IApplicationConfig> ApplicationSet
        {
            get { return this; }
        }

        /// <summary>
        /// Builds an ApplicationConfig from the name alone and adds it without the lookup that
        /// AddApp performs. The extra arguments are ignored.
        /// </summary>
        public override IApplicationConfig Create(string appName, params object[] list)
        {
            IApplicationConfig result;
            lock (_lockThis)
            {
                result = new ApplicationConfig(this, GetAppObjName(appName)
                    , _currentUser 
                    , _consumer);
                Add(result);
            }
            return result;
        }

        public override void Delete(IApplicationConfig t)
        {
            lock (_lockThis)
            {
                // The repository entry is removed before the local one, so a failure there leaves
                // the local item in place.
                _configRepo.RemoveConfig(GetAppObjName(t.Name).ToCosName());
                RemoveApp(GetAppObjName(t.Name));
            }
        }

        bool _disposed = false;

        public override void Dispose()
        {

            lock (_lockThis)
            {
                if (_disposed)
                    return;
                _consumer.Receive -= OnEvent;
                base.Dispose();
                _disposed = true;
            }
        }

        #endregion

        #region INamedComponent Members

        public string Name
        {
            get { return _name; }
        }

        #endregion

        #region IPeer Members

        public string PeerId
        {
            get { return _name; }
        }

        #endregion

        bool IsAppConfig(ObjectName name)
        {
            return name.NameType == ENameType.ObjNameString
                && name.ObjectParent == _name
                && name.ObjectType == APP_CONF_TYPE;
        }

        /// <summary>
        /// Items are keyed by ObjectId. The configuration is read from the repository only when
        /// that id is not already present.
        /// </summary>
        void AddApp(ObjectName name)
        {
            lock (_lockThis)
            {
                if (Lookup(name.ObjectId) == null)
                {
                    var conf = _configRepo.GetConfig(name.ToCosName());
                    Add(new ApplicationConfig(this, conf, name
                        , _currentUser
                        , _consumer));
                }
            }
        }

        /// <summary>
        /// Disposes the ApplicationConfig before removing it, and does nothing when the id is
        /// unknown.
        /// </summary>
        void RemoveApp(ObjectName name)
        {
            lock (_lockThis)
            {
                var item = Lookup(name.ObjectId);
                if (item == null)
                    return;
                ApplicationConfig ac = item as ApplicationConfig;
                if (ac != null)
                    ac.Dispose();
                this.Remove(item);
            }
        }

        ObjectName GetAppObjName(string appName)
        {
            // Builds a name with an empty first component, this role as parent, LAYOUT as type and
            // the application name as id, which is the same shape IsAppConfig accepts.
            return new ObjectName(ENameType.ObjNameString, "", _name, APP_CONF_TYPE, appName);
        }

        void OnEvent(object sender, object[] events)
        {
            foreach (object e in events)
            {
                if (e is garvito.ru.InfraServer.SItemStatus)
                {
                    var se = (garvito.ru.InfraServer.SItemStatus)e;
                    var objName = ObjectName.Parse(se.ItemName);
                    if (IsAppConfig(objName) )
                    {
                        // Timestamps are cached under the full object name here, while
                        // RolesProvider caches them under the role name. Statuses other than add
                        // and delete, such as updates, fall through the switch without action.
                        if (_timestampCache.Cache(objName.ToString(), Utils.ParsePosixTime(se.Timestamp)))                        
                            switch (se.Status)
                            {
                                case garvito.ru.InfraServer.EStatus.IS_ADD:
                                    AddApp(objName);
                                    break;
                                case garvito.ru.InfraServer.EStatus.IS_DELETE:
                                    RemoveApp(objName);
                                    break;
                            }
                    }
                }
            }
        }
    }
}
