/*
 * Client-side manager for an admin GUI that reaches a CORBA infrastructure through a
 * naming-service root container. The constructor builds lazy handles to the host agent,
 * dictionary, domain, shared database manager and a GUI manager, and the other methods route each
 * request through these handles. Object names are parsed into ObjectName values whose NameType
 * decides whether a request goes to a per-host config repository, a role repository or a trader
 * lookup. Package and service thumbnails from the dictionary go into one ImageList, together with
 * a status-badge variant of each service image. Configurators are created by reflection, and the
 * last one shown follows start and stop notifications; tags are meta offers that addRemoveTag
 * rewrites and commits as one modified config packet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using ConfiguratorInterface;
using GuiClient.Properties;
using ICSharpCode.SharpZipLib.Zip;
using omg.org.CosNaming;
using omg.org.CosTrading;
using omg.org.CosTrading.Lookup_package;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ru.InfraServer;
using garvito.ru.InfraServer.DictionaryBase_package;
using garvito.ru.InfraServer._New;
using ConfigRepository = garvito.ru.InfraServer.ConfigRepository;
using SLicensedFeature = garvito.ru.InfraServer.SLicensedFeature;

namespace GuiClient
{
	/// <summary>
	/// Implements four helper interfaces at once. Container, transaction, batch-loader,
	/// offers-manager and execution-manager access is delegated to the AdminClientHelper built in
	/// the constructor.
	/// </summary>
	public class ManagerImpl : IManager, IAdminClientHelper, IClientHelper, IAdminHelper
	{

        /// <summary>
        /// The helper's repository handle of the newer repository type. The rest of this class
        /// works with the aliased ConfigRepository type instead.
        /// </summary>
        public Robust<garvito.ru.InfraServer._New.ConfigRepository> ConfigRepository
        {
            get { return _helper.ConfigRepository; }
        }
        #region Thumbnails

        /// <summary>
        /// Builds the base image list. It holds icons for each object kind, plus status badge
        /// overlays whose keys start with a dot. CollectObjectThumbnails draws those overlays over
        /// each service image, and GetImageKey appends the same suffixes to a base key.
        /// </summary>
        private static ImageList initializeThumbnails()
        {
            return new ImageList
                       {
                           Images =
                               {
                                   {"DOMAIN", Resources.DOMAIN},
                                   {"HOST", Resources.HOST},
                                   {"HOST_WIN32", Resources.HOST_WIN32},
                                   {"HOST_LINUX", Resources.HOST_LINUX},
                                   {"HOST_DEAD", Resources.HOST_DEAD},
                                   {"HOST_ALIEN", Resources.ALIEN_HOST},
                                   {"USER", Resources.USER},
                                   //signs
                                   {".STARTED", Resources.SIGN_STARTED.ToBitmap()},
                                   {".STOPED", Resources.SIGN_STOPED.ToBitmap()},
                                   {".DISABLED", Resources.SIGN_DISABLED.ToBitmap()},
                                   {".UNKNOWN", Resources.SIGN_UNKNOWN.ToBitmap()},
                                   {"WAIT", Resources.WAIT.ToBitmap()}
                               }
                       };
        }

        /// <summary>
        /// Shared image list. Every key is either a base key or a base key followed by a status
        /// suffix.
        /// </summary>
        public ImageList Thumbnails { get; private set; }

        /// <summary>
        /// Registers a service image once under its id, then adds four composite variants keyed Id
        /// plus suffix. Each variant is a copy of the image with the matching badge drawn at its
        /// top-left corner. Example: id X yields the keys X, X.STARTED, X.STOPED, X.DISABLED and
        /// X.UNKNOWN.
        /// </summary>
        private void CollectObjectThumbnails(string Id, Image service_img)
        {
            // An id that is already registered returns at once, so a second call for the same
            // service adds no second set of variants.
            if (Thumbnails.Images.ContainsKey(Id))
            {
                return;
            }
            Thumbnails.Images.Add(Id, service_img);
            foreach (string status_key in new[] { ".STARTED", ".STOPED", ".DISABLED", ".UNKNOWN" })
            {
                // Each status gets a fresh bitmap, so badges do not pile onto one image across the
                // loop.
                Bitmap newimage = new Bitmap(service_img);
                using (Graphics gp = Graphics.FromImage(newimage))
                {
                    gp.DrawImage(Thumbnails.Images[status_key], 0, 0);
                }
                Thumbnails.Images.Add(Id + status_key, newimage);
            }
        }

        /// <summary>
        /// Stream overload. It skips ids that are already present, as well as null or empty
        /// streams, then decodes the image and delegates. A decode failure is only logged, and that
        /// service then falls back to the EMPTY key in GetImageKey.
        /// </summary>
        private void CollectObjectThumbnails(string Id, Stream stream)
        {
            if (Thumbnails.Images.ContainsKey(Id) || stream == null || stream.Length == 0)
            {
                return;
            }
            try
            {
                CollectObjectThumbnails(Id, Image.FromStream(stream));

            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }
        #endregion

        /// <summary>
        /// Guards _configRepositories and _userPackages.
        /// </summary>
        private object _lockThis = new object();

        /// <summary>
        /// Packages per host as the dictionary returned them. An empty array stands for a failed or
        /// empty fetch, and GetPackagesForHost fetches again for such a host.
        /// </summary>
        private readonly Dictionary<string, PackageInfo[]> _packages =
			new Dictionary<string, PackageInfo[]>();

		/// <summary>
		/// Config managers per host, created on demand under _configManagersGuard and evicted by
		/// RemoveConfigManagerFromCache.
		/// </summary>
		private readonly Dictionary<string, ConfigManagerNew> _configManagers =
			new Dictionary<string, ConfigManagerNew>();

		/// <summary>
		/// Lazy repository handles per host, added under _lockThis by getConfigRepositoryByHost.
		/// </summary>
		private readonly Dictionary<string, Robust<ConfigRepository>> _configRepositories =
			new Dictionary<string, Robust<ConfigRepository>>();

		/// <summary>
		/// Maps ObjectType to display name and is locked on itself. This class only adds entries
		/// and never replaces or removes one.
		/// </summary>
		private readonly SortedDictionary<string, string> _humanReadableNames =
			new SortedDictionary<string, string>();

        private AdminClientHelper _helper;
		private readonly object _configManagersGuard = new object();

        /// <summary>
        /// Trader access built on the host agent handle; it is also passed to every ObjectInfo
        /// created here.
        /// </summary>
        private readonly Trading _trading;
        /// <summary>
        /// Created lazily from the helper's container, transaction and batch loader. It serves role
        /// enumeration, role creation and deletion, and role repositories.
        /// </summary>
        private readonly Robust<GuiManagerNew> _guiManagerNew;

        #region Constructor, properties
        /// <summary>
        /// Set-up order matters. Thumbnails and the EMPTY fallback come first. The naming-service
        /// container is then rebuilt for the endpoints, and the host agent handle is created before
        /// Trading and AdminClientHelper, which both receive it.
        /// </summary>
        public ManagerImpl( Control control, string endpoints,
            ClientEnvironment env, IBatchLoader batchLoader)
		{
            SponsorEndpoints = endpoints;
            Thumbnails = initializeThumbnails();
            _clientEnvironment = env;
            _control = control;
            LocalLanguage = env.Language;
            // Registers the EMPTY key and its status variants, which GetImageKey returns for ids
            // it does not know.
            CollectObjectThumbnails("EMPTY", Resources.EMPTY.ToBitmap());

            CorbaUtils.DeinitializeNamingServiceContainer(endpoints);
            IContainer rootContainer = CorbaUtils.InitializeNamingServiceContainer(endpoints);

            // The transaction goes to the helper. Repositories, config managers and the GUI
            // manager created in this class later read it back through the Transaction property.
            IConfiguartionTransaction transaction = new SingleCommitTransaction(rootContainer);

            _hostAgent = new Robust<HostAgent>(
                delegate { return rootContainer.FindExternalObject("HostAgent/HostAgent") as HostAgent; });

            _trading = new Trading(_hostAgent);
            _helper = new AdminClientHelper(rootContainer, transaction, batchLoader, _hostAgent);

            // A separate child container for the event consumer that InitInfraEventConsumer
            // creates.
            _consumerContainer = _helper.RootContainer.CreateContainer();

            _dictionary = new Robust<garvito.ru.InfraServer.Dictionary>
            (delegate { return rootContainer.FindExternalObject("ExecutionManager/Dictionary") as garvito.ru.InfraServer.Dictionary; }
            );
            // The domain is obtained by asking the host agent, not by a name lookup. If that
            // callback does not run, the factory returns null.
            _domain = new Robust<Domain>
                (delegate
                     {
                         Domain rez = null;
                         _hostAgent.ExecuteMethod(
                             delegate(HostAgent hostAgent)
                                 {
                                     rez = hostAgent.GetDomain();
                                 });
                         return rez;
                     });

            // The domain callback only serves as a gate here. The manager is found by name in the
            // root container, and the domain object itself is not read.
            _sharedDbManager = new Robust<SharedDatabaseManager>
                (delegate
                     {
                         SharedDatabaseManager rez = null;
                         _domain.ExecuteMethod(
                             delegate(Domain domain)
                                 {
                                     rez =
                                        rootContainer.FindExternalObject("SharedDatabaseManagement/Manager")
                                            as SharedDatabaseManager;
                                 });
                         return rez;
                     });

            // The delegate reads RootContainer, Transaction and BatchLoader, which all come from
            // _helper, so this handle is created after _helper is assigned.
            _guiManagerNew =
                new Robust<GuiManagerNew>(delegate
                                              {
                                                  return new GuiManagerNew(RootContainer, Transaction, BatchLoader);
                                              });
		}
			
		public string Node
		{
			get { return _helper.Node; }
		}

		public string HostName
		{
			get { return _helper.HostName; }
		}

		public string SponsorEndpoints { get; private set; }

		public string LocalLanguage { get; private set; }
        #endregion

        /// <summary>
        /// Returns Id when a thumbnail exists under it, otherwise EMPTY. Since EMPTY is registered
        /// in the constructor, the returned key always exists in Thumbnails.
        /// </summary>
        public string GetImageKey(string Id)
        {
            if (Thumbnails.Images.ContainsKey(Id))
            {
                return Id;
            }
            return "EMPTY";
        }

        /// <summary>
        /// Only started and stopped add a suffix; every other status yields the plain key. Example:
        /// an unknown id with ST_STARTED gives EMPTY.STARTED, which the constructor registered.
        /// </summary>
        public string GetImageKey(string Id, EStatus status)
        {
            string iKey = GetImageKey(Id);
            switch (status)
            {
                case EStatus.ST_STARTED:
                    return iKey + ".STARTED";
                case EStatus.ST_STOPED:
                    return iKey + ".STOPED";
                default:
                    return iKey;
            }
        }

		public Trading Trading
		{
			get { return _trading; }
		}

        /// <summary>
        /// Walks the user packages when hostName is null, otherwise the host's packages. Each
        /// package thumbnail is registered under its sId, and each service thumbnail goes through
        /// CollectObjectThumbnails. GetPackagesForHost calls this only after storing a non-empty
        /// array for the host, so the inner GetPackagesForHost call reads the cache instead of
        /// fetching again.
        /// </summary>
        private void CollectThumbnails(string hostName)
		{
            foreach(PackageInfo package in hostName == null? _userPackages : this.GetPackagesForHost(hostName))
            {
			    if (! Thumbnails.Images.ContainsKey(package.sId) && package.theThumbnail != null && package.theThumbnail.Length != 0)
				{
                    // A bad package image is logged and skipped, so the remaining packages and
                    // this package's services are still processed.
                    try
                    {
                        Thumbnails.Images.Add(package.sId, Image.FromStream(new MemoryStream(package.theThumbnail)));
                    }
                    catch(Exception ex)
                    {
                        Log.Error(ex);
                    }
				}

                foreach(ServiceInfo service in package.theServices)
                {
                    CollectObjectThumbnails(service.sId, new MemoryStream(service.theThumbnail));
                }
            }
        }

		/// <summary>
		/// Identity mapping, used for NT_OBJECT_TYPE names.
		/// </summary>
		private string GetHumanReadableName(string objectType)
		{
			return objectType;
		}

		/// <summary>
		/// Resolves a display name for an object name's type and caches it by ObjectType. Host,
		/// service and access-point names look the type up by sId among the services of the
		/// parent's packages. Object types map to themselves, and global configs start from an
		/// empty result. All these cases end in the NT_GLOBAL_CONFIG branch, which replaces an
		/// empty result with the type and stores it; any other NameType throws.
		/// </summary>
		public string GetHumanReadableName(ObjectName objectName)
		{
			string rtrn;
			// The lock is released between this lookup and the later add, so two threads may
			// compute the same name. The ContainsKey check before Add keeps the second thread from
			// inserting a duplicate key.
			lock (_humanReadableNames)
			{
				if (_humanReadableNames.ContainsKey(objectName.ObjectType))
				{
					return _humanReadableNames[objectName.ObjectType];
				}
			}
			rtrn = string.Empty;

			switch(objectName.NameType)
			{
			case ENameType.NT_ACCESS_POINT:
			case ENameType.NT_SERVICE_NAME:
			case ENameType.NT_HOST_NAME:
				rtrn = objectName.ObjectType;
				// A failed package lookup is only logged. The result then stays as the raw
				// ObjectType.
				try
                {
                    PackageInfo[] psi = this.GetPackagesForHost(objectName.ObjectParent);
                    for (int i = 0; i < psi.Length; i++)
                    {
                        foreach (ServiceInfo service in psi[i].theServices)
                        {
                            if (service.sId == rtrn)
                            {
                                rtrn = service.sHumanReadableName;
                                break;
                            }                        
                        }
                    }
				}
				catch(Exception exc)
				{
					Log.Error(exc);
				}
				// C# has no implicit fall-through, so goto case sends every resolved name into the
				// shared caching branch.
				goto case ENameType.NT_GLOBAL_CONFIG;

			case ENameType.NT_OBJECT_TYPE:
				rtrn = GetHumanReadableName(objectName.ObjectType);
				goto case ENameType.NT_GLOBAL_CONFIG;

			case ENameType.NT_GLOBAL_CONFIG:
				if (string.Empty == rtrn)
				{
					rtrn = objectName.ObjectType;
				}
				lock (_humanReadableNames)
				{
					if (! _humanReadableNames.ContainsKey(objectName.ObjectType))
					{
						_humanReadableNames.Add(objectName.ObjectType, rtrn);
					}
				}
				break;

			default:
				throw new Exception("Unexpected object name type: " + objectName.NameType);
			}

			return rtrn;
		}

		/// <summary>
		/// Picks the repository from the uid's name type, then fetches that object's configuration
		/// by its CORBA name.
		/// </summary>
		internal Configuration GetConfig(string objectUid)
		{
			return GetConfigRepository(objectUid).GetConfig(CorbaHelpers.StringToCosName(objectUid));
		}

        /// <summary>
        /// Returns the cached lazy handle for a host and adds one on first request. The
        /// ConfigRepoNew is built only when the handle's delegate runs, with the host captured from
        /// this call.
        /// </summary>
        Robust<ConfigRepository> getConfigRepositoryByHost(string host)
        {
            lock (_lockThis)
            {
                if (!_configRepositories.ContainsKey(host))
                {
                    Robust<ConfigRepository> robust = new Robust<ConfigRepository>(
                        delegate
                        {
                            return new ConfigRepoNew(RootContainer, host, Transaction, BatchLoader);
                        }
                        );

                    _configRepositories.Add(host, robust);
                }
                return _configRepositories[host];
            }
        }  

        /// <summary>
        /// Host, service and access-point names all use the repository of their ObjectParent.
        /// Object types belong to the shared database and are rejected with an
        /// ApplicationException. rez is only assigned inside the callback.
        /// </summary>
        internal ConfigRepository GetConfigRepository(string objectUid)
		{
			ObjectName objectName = ObjectName.Parse(objectUid);
            ConfigRepository rez = null;
            switch (objectName.NameType)
            {
                case ENameType.NT_HOST_NAME:
                    getConfigRepositoryByHost(objectName.ObjectParent).ExecuteMethod(
                            delegate(ConfigRepository repo)
                            {
                                rez = repo;
                            });
			        break;
                case ENameType.NT_SERVICE_NAME:
                case ENameType.NT_ACCESS_POINT:
                    getConfigRepositoryByHost(objectName.ObjectParent).ExecuteMethod(
                            delegate(ConfigRepository repo)
                            {
                                rez = repo;
                            });
                    break;
                case ENameType.NT_OBJECT_TYPE:
                    throw new ApplicationException("Use for shared database management the KeyValueStorage: " + objectName.NameType);
                default:
                    throw new Exception("Unsupported object name type: " + objectName.NameType);
            }
            return rez;
		}

		/// <summary>
		/// Builds a display name; global configs return the uid unchanged. Otherwise a
		/// FriendlyNameFormatter receives host, domain, parent, type, id, display name and access
		/// point, and formats the long or short form from the object's meta config. If reading the
		/// meta config or formatting fails, the error is logged and the raw uid is returned.
		/// </summary>
		public string GetFriendlyName(string uid, bool includeOwner)
		{
			ObjectName objName = ObjectName.Parse(uid);
			if (ENameType.NT_GLOBAL_CONFIG == objName.NameType)
			{
				return uid;
			}

			FriendlyNameFormatter formatter = new FriendlyNameFormatter();
			formatter.HostName = _helper.Node;
            _domain.ExecuteMethod(delegate (Domain domain)
                                      {
                                          formatter.DomainName = domain.GetName();
                                      });
			formatter.ObjectParent = objName.ObjectParent;
			formatter.ObjectType = objName.ObjectType;
			formatter.ObjectId = objName.ObjectId;
			formatter.ObjectHumanReadableName = this.GetHumanReadableName(objName);
			formatter.AccessPointId = objName.AccessPointId;

			string rtrn = uid;
			string objName1 = string.Empty;
			try
			{
				RevisionInfo rev;
				// The meta config is read from the global config: replacing the access point with
				// an empty string turns an access-point uid into its owner's uid.
				MetaConfig mc = this.GetConfig((objName.ReplaceAccessPoint(string.Empty)).ToString()).GetMetaConfig(out rev);
				if (string.Empty != mc.name.ShortForm)
				{
					// An empty short form falls back to the formatter's default pattern for the
					// short name.
					formatter.ShortFriendlyName = formatter.Format(mc.name.ShortForm);
				}
				else
				{
					formatter.ShortFriendlyName = formatter.Format(formatter.GetDefault(true));
				}
				// includeOwner chooses the long form over the short form.
				objName1 = includeOwner?mc.name.LongForm:mc.name.ShortForm;
				rtrn = formatter.Format(objName1);
			}
			catch(Exception exc)
			{
				Log.Error(exc);
			}

			return rtrn;
		}

        /// <summary>
        /// Fetches the host's packages from the dictionary, in the interface language, when nothing
        /// is cached or the cached array is empty. On success the array is stored, and thumbnails
        /// are collected only if it is non-empty. On failure an empty array is stored and the error
        /// logged; because empty entries are fetched again, the next call retries.
        /// </summary>
        public PackageInfo[] GetPackagesForHost(string host)
        {
            if (!_packages.ContainsKey(host) || _packages[host].Length == 0)
            {
                _dictionary.ExecuteMethod<PackageInfo[]>(
                    delegate(garvito.ru.InfraServer.Dictionary dictionary)
                        {
                            return dictionary.GetPackagesForHost(host, LocalLanguage);
                        },
                    delegate(PackageInfo[] packages)
                        {
                            _packages[host] = packages;
                            if (packages != null && packages.Length != 0)
                            {
                                CollectThumbnails(host);
                            }
                        },
                    delegate(Exception e)
                        {
                            _packages[host] = new PackageInfo[0];
                            Log.Error(e);
                        }
                    );
            }
            return _packages[host];
        }

		/// <summary>
		/// Runs once before first use of the class. ZipStrings.CodePage is a process-wide static
		/// setting of the zip library.
		/// </summary>
		static ManagerImpl()
		{
			// sometimes we get wrong CodePage from regional configuration. this is force to ASCII
			ZipStrings.CodePage = Encoding.ASCII.CodePage;
		}

		/// <summary>
		/// Searches federated first. An illegal constraint is logged and rethrown, since a local
		/// retry would fail the same way. Any other failure is logged and retried as a local
		/// search, and an empty array is the last resort.
		/// </summary>
		public IObjectInfo[] FindObjects(string type, string condition)
		{
			try
			{
				return findObjects(type, condition, true);
			}
			catch(IllegalConstraint)
			{
				Log.Error("Illegal constrain: type={0}, constrain={1}", type, condition);
				throw;
			}
			catch(Exception e)
			{
				Log.Error(e);
				try
				{
					return findObjects(type, condition, false);
				}
				catch(Exception e1)
				{
					Log.Error(e1);

					return new IObjectInfo[0];
				}
			}
		}

		/// <summary>
		/// Turns each offer into an ObjectInfo. The offer's access point is parsed to get the
		/// object type, and its display name comes from the friendly_name template, which defaults
		/// to "$access_point %id".
		/// </summary>
		private IObjectInfo[] findObjects(string type, string condition, bool federal)
		{
			ArrayList rtrn = new ArrayList();

			// Specify returned properties.
			SpecifiedProps specAttributes;
			specAttributes = new SpecifiedProps();
			specAttributes.SetDefault(HowManyProps.all);

			Offer[] offers = _trading.FindOffers(type, condition, federal, specAttributes);
			foreach(Offer offer in offers)
			{
				string strFriendlyName = string.Empty;
				
				strFriendlyName = getOfferProperty<string>(offer, "friendly_name");
					
				if (string.IsNullOrEmpty(strFriendlyName))
				{
					strFriendlyName = "$access_point %id";
				}

				// Substitution runs once per property. A "$name" placeholder becomes the friendly
				// name of the property's value, and a "%name" placeholder becomes the value as
				// text. Example: with access_point A and id 7, the default template becomes the
				// long friendly name of A, a space, then 7.
				foreach (_Property prop in offer.properties)
				{
					string strValue = toString(prop.value);
					string strName = "$" + prop.name;
					// The Contains check skips the GetFriendlyName call, and its repository
					// lookup, when the template does not use this property.
					if (strFriendlyName.Contains(strName))
					{
						strFriendlyName = strFriendlyName.Replace(strName, GetFriendlyName(strValue, true));
					}
					strFriendlyName = strFriendlyName.Replace("%" + prop.name, strValue);
				}

				string sAccessPoint = getOfferProperty<string>(offer, "access_point");

				ObjectName objName = ObjectName.Parse(sAccessPoint);
				rtrn.Add(new ObjectInfo(strFriendlyName, sAccessPoint, objName.ObjectType, type, _trading));	
			}

			return (IObjectInfo[]) rtrn.ToArray(typeof(IObjectInfo));
		}

        /// <summary>
        /// Returns the value of the first property with the given name, cast to TResult. When none
        /// matches, null is cast, which gives null for the string lookups made in this class.
        /// </summary>
        private TResult getOfferProperty<TResult>(Offer offer, string name)
        {
            object property = null;
            foreach (_Property prop in offer.properties)
            {
                if (prop.name == name)
                {
                    property = (TResult)prop.value.Value;
                    break;
                }
            }
            return (TResult)property;
		}
        
		/// <summary>
		/// Sequences are joined with a comma and a space, and any other value uses ToString.
		/// Example: a sequence of 1, 2 and 3 renders as "1, 2, 3".
		/// </summary>
		private static string toString(omg.org.CORBA.Any anyValue)
		{
			string rtrn = String.Empty;

			if (anyValue.Type.kind() == omg.org.CORBA.TCKind.tk_sequence)
			{
				foreach(object obj in anyValue.Value as object[])
				{
					if (String.Empty != rtrn)
					{
						rtrn += ", ";
					}
					rtrn += obj;
				}
			}
			else
			{
				rtrn = anyValue.Value.ToString();
			}
			return rtrn;
		}

		/// <summary>
		/// Raw federated trader query, without the fallback or friendly-name work that FindObjects
		/// does.
		/// </summary>
		public Offer[] FindOffers(string type, string condition)
		{
			return _trading.FindOffers(type, condition, true);
		}

		/// <summary>
		/// Lists the configurations in a role's repository, which is obtained through the GUI
		/// manager. Each name is parsed and wrapped as an ObjectInfo labelled "name [ObjectId]",
		/// with the id of the last name component as its type.
		/// </summary>
		public IObjectInfo[] FindObjectsForRole(string roleName)
		{
		    ArrayList rtrn = new ArrayList();

            new Robust<ConfigRepository>(
                delegate
                {
                    ConfigRepository tmp = null;
                    _guiManagerNew.ExecuteMethod(
                        delegate (GuiManagerNew manager)
                        {
                            tmp = manager.GetConfigRepository(roleName);
                        }
                        );
                    return tmp;
                }).ExecuteMethod(
                delegate (ConfigRepository repo)
                    {
                        NameComponent[][] configs = repo.GetConfigNames();

                        foreach (NameComponent[] name in configs)
                        {
                            ObjectName objectName = ObjectName.Parse(name);
                            // The shared database manager only gates each entry, since the label
                            // is the object name's own string form. A failure on that handle is
                            // logged, and the entry is skipped.
                            _sharedDbManager.ExecuteMethod<string>(
                                delegate(SharedDatabaseManager manager)
                                    {
                                        return objectName.ToString();
                                    },
                                delegate(string humanName)
                                    {
                                        rtrn.Add(
                                           new ObjectInfo(string.Format("{0} [{1}]", humanName, objectName.ObjectId),
                                                          objectName.ToString(), name[name.Length - 1].id, null, _trading));
                                    },
                                delegate(Exception e)
                                    {
                                        Log.Error(e);
                                    }
                                );
                        }
                    }
                );

            
			return (IObjectInfo[]) rtrn.ToArray(typeof(IObjectInfo));
		}
        /// <summary>
        /// Returns the domain's name, or an empty string after logging when the domain handle
        /// fails.
        /// </summary>
        public string GetDomain()
        {
            string domain = string.Empty;

            _domain.ExecuteMethod(
                delegate (Domain infDomain)
                {
                    domain = infDomain.GetName();
                },
                delegate(Exception e)
                    {
                        Log.Error(e);
                    }
                );
            return domain;
        }
        /// <summary>
        /// Returns the GUI manager's role list, or null after logging when the call fails.
        /// </summary>
        public string[] GetRoles()
        {
            string[] rtrn = null;

            _guiManagerNew.ExecuteMethod(
                delegate (GuiManagerNew manager)
                {
                    rtrn = manager.EnumerateRoles();
                },
                delegate(Exception e)
                    {
                        Log.Error(e);
                    }
                );

            return rtrn;
        }      

		private readonly Robust<HostAgent> _hostAgent;
		private readonly Robust<garvito.ru.InfraServer.Dictionary> _dictionary;
        private readonly Robust<Domain> _domain;
        private readonly Robust<SharedDatabaseManager> _sharedDbManager;
        private readonly ClientEnvironment _clientEnvironment;

		/// <summary>
		/// Returns the cached user packages and sets the cache up on first call.
		/// </summary>
		public PackageInfo[] GetUserPackages()
		{
			return GetUserPackages(LocalLanguage);
		}

        private PackageInfo[] _userPackages;
		/// <summary>
		/// Double-checked set-up under _lockThis. The first caller stores an empty array as the
		/// cached value and then collects thumbnails for it. A concurrent caller that finds the
		/// cache already set in the second check returns that array instead. If collecting
		/// thumbnails throws, the cache is reset to null and null is returned, so the next call
		/// tries again.
		/// </summary>
		private PackageInfo[] GetUserPackages(string lang)
		{
		    PackageInfo[] rtrn = null;
			lock(_lockThis)
			{
                rtrn = _userPackages;    
			}

			if (null == rtrn)
			{
				try
				{
                    rtrn = new PackageInfo[0];
                    
                    lock(this._lockThis)
                    {
                        if (_userPackages != null)
                        {
                            return _userPackages;
                        }

                        _userPackages = rtrn;
                    }

                    CollectThumbnails(null);
				}
				catch(Exception exc)
				{
					Log.Error(exc);
                    lock (this._lockThis)
                    {
                        _userPackages = null;
                        rtrn = null;
                    }
				}
			}
			return rtrn;
		}


		private readonly Control _control;

        /// <summary>
        /// Returns the display name of the first service whose sId equals objectType among the
        /// host's packages. It falls back to objectType when nothing matches or the lookup fails.
        /// </summary>
        private string findFriendlyName(string objectType, string host)
        {
            try
            {
                PackageInfo[] psi = this.GetPackagesForHost(host);
                for (int i = 0; i < psi.Length; i++)
                {
                    foreach (ServiceInfo service in psi[i].theServices)
                    {
                        if (service.sId == objectType)
                        {
                            return service.sHumanReadableName;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Error(exc);
            }

            return objectType;
        }

        UserObjectAssemblyManager _userObjectAssemblyManager;

        /// <summary>
        /// Created on first access from the client environment's assembly search path, then reused.
        /// </summary>
        private UserObjectAssemblyManager userObjectAssemblyManager
        {
            get
            {
                if (_userObjectAssemblyManager == null) 
                {
                    _userObjectAssemblyManager = new UserObjectAssemblyManager(_clientEnvironment.AssemblySearchPath);
                }

                return _userObjectAssemblyManager;
            }
        }

        /// <summary>
        /// Finds the configurator factory type for a type key.
        /// </summary>
        private Type FindConfigurator(string owner, string typeKey)
        {
            return userObjectAssemblyManager.LookupConfigurator(typeKey);
        }

        private Type FindUserObject(string typeKey)
        {
            return userObjectAssemblyManager.LookupUiObject(typeKey);
        }

        /// <summary>
        /// Access points and service names live under a host, and that host's name is their
        /// ObjectParent.
        /// </summary>
        private static bool IsServerObject(ObjectName objectName)
        {
            return (ENameType.NT_ACCESS_POINT == objectName.NameType) ||
                   (ENameType.NT_SERVICE_NAME == objectName.NameType);
        }

        /// <summary>
        /// Looks up a configurator factory type for the object's type and instantiates it through
        /// its parameterless constructor. Its CreateConfigurator receives this manager and the
        /// name. Types without a factory get a FallbackConfigurator. Parse and factory failures are
        /// logged and yield null, which ExtractConfig and CreateConfiguratorControl treat as
        /// failure.
        /// </summary>
        public IConfigurator CreateConfigurator(string strName)
        {
            IConfigurator rtrn = null;
            try
            {
                ObjectName objName = ObjectName.Parse(strName);
                string objectType = objName.ObjectType;
                string owner = string.Empty;

                if (IsServerObject(objName))
                {
                    owner = objName.ObjectParent;
                }


                Type confType = FindConfigurator(owner, objectType);
                if (null != confType)
                {
                    try
                    {
                        rtrn = ((IConfiguratorFactory)confType.GetConstructor(new Type[] { }).Invoke(new object[] { })).CreateConfigurator(this, strName);
                    }
                    catch (Exception exc)
                    {
                        Log.Error(exc);
                        return null;
                    }
                }
                else
                {
                    rtrn = new FallbackConfigurator(this, strName);

                }
            }
            catch (Exception exc)
            {
                Log.Error(exc);
                return null;

            }

            return rtrn;
        }

        /// <summary>
        /// Same reflection pattern for UI objects. The factory receives this manager, the content
        /// stream and the name; an unknown type or any failure gives null.
        /// </summary>
        public IUserObject CreateUserObject(string objectName, Stream stream)
        {
            try
            {
                ObjectName objName = ObjectName.Parse(objectName);
                string objectType = objName.ObjectType;

                Type objConstr = FindUserObject(objectType);
                if (objConstr == null)
                {
                    return null;
                }

                IUserObjectFactory factory = (IUserObjectFactory)objConstr.GetConstructor(new Type[] {}).Invoke(new object[]{});
                return factory.CreateUserObject(this, stream, objectName);
            }
            catch(Exception e)
            {
                Log.Error(e);
                return null;
            }
        }

        /// <summary>
        /// Produces the first document of a new object by passing it through its configurator. A
        /// null template resets the configurator to defaults; otherwise the template is loaded and
        /// then disposed. The saved bytes become an SMainConfig tagged text/xml in utf-8, and the
        /// configurator also reports dependencies, offers and licensed features. Save failures are
        /// shown to the user and return false.
        /// </summary>
        private bool ExtractConfig(string objName, Stream templateConfig,
		                           out SMainConfig mainConf,
		                           out ServiceOffer[] offers,
		                           out string[] depends,
                                   out Dictionary<string, int> licensedFeatures)
		{
            // Out parameters are assigned first so the early return for a missing configurator
            // leaves them null, and mainConf empty.
            depends = null;
            offers = null;
            licensedFeatures = null;
            mainConf = new SMainConfig();
			IConfigurator conf = this.CreateConfigurator(objName);

			if (null == conf)
			{
				return false;
			}

			if (null == templateConfig)
			{
				conf.ResetConfiguration();
			}
			else
			{
				conf.LoadConfiguration(templateConfig);
				templateConfig.Dispose();
			}

			MemoryStream stream = new MemoryStream();

			try
			{
				conf.SaveConfiguration(stream, out depends, out offers, out licensedFeatures);
			}
			catch(Exception e)
			{
				MessageBox.Show(_control, "Could not create a new configuration document:\n" + e.Message,
								"Error while creating an object", MessageBoxButtons.OK, MessageBoxIcon.Error);
				Log.Error(e);

				return false;
			}

			byte[] arr = stream.ToArray();
			stream.Close();
			mainConf = new SMainConfig("text/xml", "utf-8", arr);

			return true;
		}

		/// <summary>
		/// Only services and access points have a launcher. The dictionary's activation info for
		/// the local name supplies sExe when its type is dll; otherwise the result stays empty. The
		/// error callback rethrows, and CreateNewConfiguration reports that error to the user.
		/// </summary>
		private string GetLauncherId(ObjectName objName)
		{
			if (ENameType.NT_SERVICE_NAME != objName.NameType && ENameType.NT_ACCESS_POINT != objName.NameType)
			{
				return string.Empty;
			}

			string type = string.Empty;

			_dictionary.ExecuteMethod(
				delegate(garvito.ru.InfraServer.Dictionary dict)
					{
						ActivationInfo ai = dict.GetActivationInfo(CorbaHelpers.GetLocalName(objName.ToCosName()));
                        if ("dll" == ai.sType)
                        {
                            type = ai.sExe;
						}
					},
				delegate(Exception e)
					{
                        throw e;
					});

			return type;
		}

	    /// <summary>
	    /// Converts service offers into OfferInfo entries for the named object; null input returns
	    /// null. ConvertToOffers builds the offers against the parsed name, and Converter.Convert
	    /// fills the output array.
	    /// </summary>
	    public OfferInfo[] GetRelativeNames(string objName, ServiceOffer[] src)
		{
			if (null == src)
			{
                return null;
			}

            new RelativeNamesConverter(objName);

            OfferInfo[] dstOffers = null;

            Converter.Convert(OfferBase.ConvertToOffers(src, ObjectName.Parse(objName)), ref dstOffers);

            return dstOffers;
        }


        /// <summary>
        /// Creates a new configuration. The document of the named template, if it can be read,
        /// seeds the configurator; otherwise defaults are used. The configurator supplies the main
        /// document, offers and licensed features, and the dictionary supplies the launcher id. The
        /// repository create runs last. Each failure shows a message and returns null, while
        /// success returns an ObjectInfo carrying the new short friendly name.
        /// </summary>
        public IObjectInfo CreateNewConfiguration(string strName, string svcTemplate, StartupType startupType, string friendlyNameShort, string friendlyNameLong)
        {
            // The repository is resolved inside the delegate, so GetConfigRepository runs only
            // when the create step below executes.
            Robust<ConfigRepository> robust = new Robust<ConfigRepository>(
                delegate
                {
                    return GetConfigRepository(strName);
                });
            ObjectName objName;
            try
            {
                objName = ObjectName.Parse(strName);
            }
            catch (Exception e)
            {
                MessageBox.Show(_control, "Could not parse object name");
                Log.Error(e);
                return null;
            }


            Stream stream = null;
            // Reading the template is best effort. Any failure leaves stream null, and
            // ExtractConfig then resets the configuration instead.
            try
            {
                SMainConfig mainConfig;
                RevisionInfo revision;
                Configuration configuration = new ConfigurationNew(svcTemplate == null ? null : ObjectName.Parse(svcTemplate), _helper.RootContainer, _helper.Transaction, _helper.BatchLoader);
                configuration.GetConfigDocument(out mainConfig, out revision);
                stream = new MemoryStream(mainConfig.Data);
            }
            catch
            {
            }

            SMainConfig mainConf;
            ServiceOffer[] offers;
            string[] depends;
            Dictionary<string, int> featureList;
            if (!ExtractConfig(strName, stream, out mainConf, out offers, out depends, out featureList))
            {
                return null;
            }

            string type = string.Empty;
            try
            {
                type = GetLauncherId(objName);
            }
            catch (Exception e)
            {
                MessageBox.Show(_control, "Could not Get Activation Info: " + e.Message,
                                "Error while creating an object");
                Log.Error(e);

                return null;
            }

            NameComponent[][] deps = new NameComponent[0][];
            // The licensed-feature array is sized to featureList, or to zero when the configurator
            // reported none. It is filled below in enumeration order.
            MetaConfig metaConf = new MetaConfig(deps,
                                                 startupType,
                                                 type,
                                                 0,
                                                 new LogStreamInfo[0],
                                                 new FriendlyName(friendlyNameShort, friendlyNameLong),
                                                 new SLicensedFeature[featureList == null ? 0 : featureList.Count]);
            if (featureList != null)
            {
                int count = 0;
                foreach (KeyValuePair<string, int> feature in featureList)
                {
                    metaConf.licensedFeatures[count++]=new SLicensedFeature(feature.Key, feature.Value);
                }
            }
            OfferInfo[] relativeOffers = GetRelativeNames(strName, offers);

            IObjectInfo objectInfo = null;

            robust.ExecuteMethod(
                delegate(ConfigRepository repo)
                    {
                        repo.CreateConfig(objName.ToCosName(), mainConf, metaConf, relativeOffers);

                        string fn = GetFriendlyName(strName, false);

                        objectInfo = new ObjectInfo(fn, strName, objName.ObjectType, null, _trading);
                    },
                delegate(Exception e)
                    {
                        MessageBox.Show(_control, "Could not create a new configuration document:\n" + e.Message,
                                        "Error while creating an object", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        Log.Error(e);
                    }
                );

            return objectInfo;
		}

		private IConfigurator lastConfigurator = null;
		private string lastUid = null;

        /// <summary>
        /// Creates the event consumer on the separate child container for this node and routes
        /// domain, system and GUI events to the three delegates. Calling again replaces the stored
        /// consumer.
        /// </summary>
        public void InitInfraEventConsumer(CommonNotification.ReceiveDelegate domainEventsDelegate,
            CommonNotification.ReceiveDelegate systemEventsDelegate,
            CommonNotification.ReceiveDelegate guiEventsDelegate)
		{
          infraEventConsumer = new InfraEventConsumer(_consumerContainer, _helper.Node, _helper.Transaction, _helper.BatchLoader, domainEventsDelegate, systemEventsDelegate, guiEventsDelegate);
		}

        private IContainer _consumerContainer;
        private InfraEventConsumer infraEventConsumer;

		/// <summary>
		/// Returns a control that hosts the configurator for an object, after stopping the previous
		/// configurator. When creating the configurator or its container fails, a label with an
		/// error text is returned instead.
		/// </summary>
		public Control CreateConfiguratorControl(string objectName)
		{
			Label label = new Label();

            if (lastConfigurator != null)
			{
                lastConfigurator.OnStop();
                lastConfigurator = null;
			}

			IConfigurator newConfigurator;
            
			try
			{
                newConfigurator = this.CreateConfigurator(objectName);
				if (null == newConfigurator)
				{
					throw new Exception("CreateConfigurator() returned null");
				}
			}
			catch(Exception e)
			{
				Log.Error(e);
				label.Dock = DockStyle.Fill;
				label.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
				label.Font = new System.Drawing.Font("", 16F);
				label.Text = "Could not create configurator for " + objectName;

				return label;
			}

            ConfiguratorContainer newControl;

			try
			{
                newControl = new ConfiguratorContainer(this, newConfigurator, objectName);
			}
			catch (Exception e)
			{
				Log.Error(e);
				label.Text = e.Message;
				return label;
			}

            // The new configurator becomes current only after its container is built. It is then
            // started or stopped according to whether StartService has marked this uid as running.
            lastConfigurator = newConfigurator;
            lastUid = objectName;
            lock (started)
            {
                if (started.Contains(lastUid))
                {
                    lastConfigurator.OnStart();
                }
                else
                {
                    lastConfigurator.OnStop();
                }
            }
			return newControl;
		}

        /// <summary>
        /// uids that StartService has marked as running and StopService has not cleared; the list
        /// is locked on itself.
        /// </summary>
        private List<string> started = new List<string>();
		/// <summary>
		/// Marks a uid as running. The current configurator is started only when it shows this uid
		/// and the uid was not already marked, so repeated calls do not start it twice.
		/// </summary>
		public void StartService(string uid)
		{
		    if (uid == this.lastUid && this.lastConfigurator != null)
		    {
		        bool startSeriviceThread; 
                lock (started)
                {
                    startSeriviceThread = !started.Contains(uid);
                }
                if (startSeriviceThread)
                {
                    this.lastConfigurator.OnStart();
                }
		    }
            lock (started)
            {
                if (!started.Contains(uid))
                {
                    started.Add(uid);
                }
            }
		}
		/// <summary>
		/// Clears a uid's running mark. The current configurator is stopped only when it shows this
		/// uid and the uid was marked.
		/// </summary>
		public void StopService(string uid)
		{
            if (uid == this.lastUid && this.lastConfigurator != null)
            {
                bool stopSeriviceThread;
                lock (started)
                {
                    stopSeriviceThread = started.Contains(uid);
                }
                if (stopSeriviceThread)
                {
                    this.lastConfigurator.OnStop();
                }
            }
            lock (started)
            {
                if (started.Contains(uid))
                {
                    started.Remove(uid);
                }
            }
		}
		/// <summary>
		/// Stops and drops the current configurator. lastUid keeps its value, but StartService and
		/// StopService check lastConfigurator before acting.
		/// </summary>
		public void DisposeConfigurator()
		{
			if (lastConfigurator != null)
			{
                lastConfigurator.OnStop();
			    lastConfigurator = null;
			}
		}

		/// <summary>The configuration of a role's object, in its role's repository of the shared database.</summary>
		private Configuration GetRoleObjectConfig(string uid)
		{
			// The uid's owner part is the role name. The role's repository comes from the GUI
			// manager, and the config is fetched by the full CORBA name; errors are rethrown
			// through the error callback.
			string roleName = CorbaHelpers.GetObjectOwnerFromUID(uid);
			NameComponent[] name = CorbaHelpers.StringToCosName(uid);
			Configuration config = null;

			_guiManagerNew.ExecuteMethod(
				delegate (GuiManagerNew manager)
				{
					config = manager.GetConfigRepository(roleName).GetConfig(name);
				},
				delegate(Exception ex)
					{
						throw ex;
					}
				);
			return config;
		}

		/// <summary>
		/// Loads a role object's current document and builds its UI object from it. Any failure is
		/// logged and gives null.
		/// </summary>
		public IUserObject CreateUserObject(string uid)
		{
			try
			{
                Configuration config = GetRoleObjectConfig(uid);

				RevisionInfo revision;
                SMainConfig mainConfig;
                config.GetConfigDocument(out mainConfig, out revision);
                MemoryStream stream = new MemoryStream(mainConfig.Data);

				return CreateUserObject(uid, stream);
            }
			catch(Exception e)
			{
				Log.Error(e);
			}
			return null;
		}

        public IExecutionManager ExecutionManager
        {
            get
            {
                return _helper.ExecutionManager;
            }
        }

		public void DeleteObject(string uid)
		{
			DeleteObject(CorbaHelpers.StringToCosName(uid));
		}

		/// <summary>
		/// Deletes by marking the object unused: the document is written back unchanged except that
		/// its meta config's startup type becomes STARTUP_UNUSED. A Failure from the infrastructure
		/// is logged as a likely deletion by another client, and other exceptions propagate.
		/// </summary>
		public void DeleteObject(NameComponent[] name)
		{
			ObjectName objName = ObjectName.Parse(name);

			try
			{
				Configuration config = GetConfig(objName.ToString());

				SMainConfig mainConf;
				RevisionInfo revision;
				config.GetConfigDocument(out mainConf, out revision);
				// The meta config is read for the exact revision just fetched, and that revision
				// goes by reference into the put below.
				MetaConfig metaConf = config.GetMetaConfigByRevision(revision);
				metaConf.eStartupType = StartupType.STARTUP_UNUSED;
				config.PutConfigDocument(mainConf, metaConf, null, ref revision);
			}
			catch(garvito.ru.InfraServer.Failure ex)
			{
				Log.Error(ex, "Possible {0} was deleted by other client.", objName.ToString());
			}
		}

        	/// <summary>
        	/// Errors are logged and then rethrown through the error callback.
        	/// </summary>
        	public void DeleteRole(string uid)
		    {
                 this._guiManagerNew.ExecuteMethod(
                     delegate (GuiManagerNew manager)
                     {
                         manager.DeleteRole(uid);
                     },
                     delegate(Exception e)
                         {
                             Log.Error(e);
                             throw e;
                         }
                 );

		    }

			/// <summary>
			/// Errors are logged and then rethrown through the error callback.
			/// </summary>
			public void CreateRole(string uid)
		    {
		        _guiManagerNew.ExecuteMethod(
					                delegate (GuiManagerNew manager)
					                {
					                    manager.CreateRole(uid);
					                },
                                    delegate(Exception e)
                                        {
                                            Log.Error(e);
                                            throw e;
                                        }
					        );
		    }

        public void SetObjectStartupType(string uid, string startupType)
        {
            // "Automatic", "Manual" or "Disabled" (the console's menu items) into the object's meta configuration;
            // a role's object is in its role's repository.
            Configuration config = ENameType.NT_OBJECT_TYPE == ObjectName.Parse(uid).NameType ? GetRoleObjectConfig(uid) : GetConfig(uid);
            SMainConfig mainConf;
            RevisionInfo revision;
            config.GetConfigDocument(out mainConf, out revision);
            MetaConfig metaConf = config.GetMetaConfigByRevision(revision);
            // The upper-cased text must equal a StartupType member name. Otherwise Enum.Parse
            // throws ArgumentException before anything is written.
            metaConf.eStartupType = (StartupType)Enum.Parse(typeof(StartupType), startupType.ToUpperInvariant());
            config.PutConfigDocument(mainConf, metaConf, null, ref revision);
        }

        public IContainer ConfigContainer
        {
            get { return _helper.ConfigContainer; }
        }

        public IContainer RootContainer
        {
            get { return _helper.RootContainer; }
        }
        
        /// <summary>
        /// Looks an object up by name in the root container, the same way the constructor resolves
        /// its handles.
        /// </summary>
        public MarshalByRefObject ResolveObject(string uid)
        {
            return RootContainer.FindExternalObject(uid);
        }

        /// <summary>
        /// Returns the resolved host agent, or null when the handle's callback does not run.
        /// </summary>
        public HostAgent HostAgent
        {
            get
            {
                HostAgent rez = null;

                _hostAgent.ExecuteMethod(
                      delegate (HostAgent hostAgent) { rez = hostAgent; }
                    );
                
                return rez;
            }
        }

        public T GetOffer<T>(string uid) where T : ServiceOffer, new()
        {
            return ObjectInfo.offer<T>(_trading, uid);
        }

        /// <summary>
        /// Returns the first tag from GetTags, or null when there is no match or no meta offers at
        /// all.
        /// </summary>
        public T GetTag<T>(string uid) where T : ServiceOffer, new()
        {
            IEnumerable<T> tags = GetTags<T>(uid);
            if (tags != null)
            {
                IEnumerator<T> enumerator = tags.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    return enumerator.Current;
                }
            }
            return null;    
        }

        /// <summary>
        /// Reads the meta offers of the object's global config from its host's local repository,
        /// and keeps those whose interface and name match T's offer. A match counts for uid when it
        /// has no access_point property, or when its qualified access point equals uid or the
        /// global config's uid. A tag on the whole configuration therefore applies to each of its
        /// access points.
        /// </summary>
        public IEnumerable<T> GetTags<T>(string uid) where T : ServiceOffer, new()
        {
            ObjectName accessPoint = ObjectName.Parse(uid);
            ObjectName globalConfigUid = accessPoint.ReplaceAccessPoint(string.Empty);
            string parentUid = globalConfigUid.ToString();

            SConfigPacket configPart = GetConfigManager(accessPoint.ObjectParent).GetLocalRepositoryProxy().GetConfigPart(globalConfigUid.ToCosName(), CONF_META_OFFERS.ConstVal);
            // null, not an empty list, signals that the config has no meta offers.
            if (configPart.MetaOffers == null || configPart.MetaOffers.Length == 0) return null;

            List<T> result = new List<T>();
            SOffer searchOffer = OfferBase.ConvertToOffer(new T(), accessPoint);
            garvito.ngp.Common.RelativeNamesConverter converter = new RelativeNamesConverter(accessPoint);

            foreach(SOffer serverOffer in configPart.MetaOffers)
            {
                if (serverOffer.InterfaceName == searchOffer.InterfaceName && serverOffer.Name == searchOffer.Name)
                {
                    bool containsAccessPoint = true;

                    foreach (_Property prop in serverOffer.Properties)
                    {
                        if (prop.name == "access_point")
                        {
                            string qualified = converter.Qualify(prop.value.Value as string);
                            containsAccessPoint = qualified == uid || qualified == parentUid;
                            break;
                        }
                    }

                    if (containsAccessPoint)
                    {
                        result.Add(ObjectInfo.offer<T>(serverOffer.Properties, uid,  "{0}"));
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Removes every tag of the same interface and name on uid, then adds the new one, all in a
        /// single commit. The offer is built against the global config name.
        /// </summary>
        public void SetOrReplaceTag(string uid, ServiceOffer tag)
        {
            ObjectName accessPoint = ObjectName.Parse(uid);
            SOffer searchOffer = OfferBase.ConvertToOffer(tag, accessPoint.ReplaceAccessPoint(string.Empty));
            addRemoveTag(uid, searchOffer, searchOffer, null, string.Format("Tag {0} added", tag));
        }

        /// <summary>
        /// Only appends, so an existing tag of the same kind stays next to the new one.
        /// </summary>
        public void SetTag(string uid, ServiceOffer tag)
        {
            ObjectName accessPoint = ObjectName.Parse(uid);
            SOffer searchOffer = OfferBase.ConvertToOffer(tag, accessPoint.ReplaceAccessPoint(string.Empty));
            addRemoveTag(uid, null, searchOffer, null, string.Format("Tag {0} added", tag));
        }

        public void RemoveTag<T>(string uid) where T : ServiceOffer, new()
        {
            RemoveTag<T>(uid, null);
        }

        /// <summary>
        /// Removes matching T tags on uid. When conditions are given, only tags whose properties
        /// equal every condition value are removed; a missing property counts as a mismatch.
        /// Nothing is added.
        /// </summary>
        public void RemoveTag<T>(string uid, Dictionary<string, object> conditions) where T : ServiceOffer, new()
        {
            addRemoveTag(uid, OfferBase.ConvertToOffer(new T(), ObjectName.Parse(uid).ReplaceAccessPoint(string.Empty)), null, conditions, string.Format("Tag {0} removed", typeof(T).Name));
        }

        /// <summary>
        /// Returns the cached manager for a host, creating and caching one on first request.
        /// </summary>
        public ConfigManagerNew GetConfigManager(string host)
        {
            lock (_configManagersGuard)
            {
                ConfigManagerNew manager;
                if (!_configManagers.TryGetValue(host, out manager))
                {
                    manager = new ConfigManagerNew(RootContainer, host, Transaction, BatchLoader);
                    _configManagers[host] = manager;
                }
                return manager;
            }
        }

        /// <summary>
        /// Drops a host's manager, so the next GetConfigManager call creates a fresh one.
        /// </summary>
        public void RemoveConfigManagerFromCache(string host)
        {
            lock (_configManagersGuard)
            {
                _configManagers.Remove(host);
            }
        }

        public IConfiguartionTransaction Transaction
        {
            get { return _helper.Transaction; }
        }

        public IBatchLoader BatchLoader
        {
            get { return _helper.BatchLoader; }
        }

        public IOffersManager OffersManager
        {
            get { return _helper.OffersManager; }
        }

		/// <summary>
		/// Rewrites an object's meta offers in one commit. The offers part of the global config is
		/// read through the repository's newer interface. Offers matching toRemove are dropped,
		/// while all others are kept, toAdd is appended, and the packet is committed as the only
		/// modification, with the comment as its message.
		/// </summary>
		private void addRemoveTag(string uid, SOffer? toRemove, SOffer? toAdd, Dictionary<string, object> conditions, string comment)
		{
			ObjectName accessPoint = ObjectName.Parse(uid);
			ObjectName globalConfigUid = accessPoint.ReplaceAccessPoint(string.Empty);
			string parentUid = globalConfigUid.ToString();

			// The cast through object requires the parent's repository to be a ConfigRepoNew,
			// which is what getConfigRepositoryByHost creates. Any other type makes the cast throw
			// InvalidCastException.
			ConfigRepoNew repository = (ConfigRepoNew)(object)GetConfigRepository(parentUid);
			garvito.ru.InfraServer._New.ConfigRepository nextConfigRepo = repository.GetNewConfigRepo();
			List<SOffer> offersNewList = new List<SOffer>();
			SConfigPacket configPart;
			try
			{
				configPart = nextConfigRepo.GetConfigPart(globalConfigUid.ToCosName(), CONF_META_OFFERS.ConstVal);
			}
			catch(garvito.ru.InfraServer._New.ConfigRepository_package.XNotFound ex)
			{
				Log.Error(ex, "GetConfigPart({0}, ...) threw exception.", accessPoint.ToString());
				// When the object has no such part yet, an empty packet is built for its name.
				// Every array field is set to an empty array, so the removal loop and AddRange
				// below read an empty MetaOffers.
				configPart = ConfigPacket.Empty();
				configPart.MetaOffers = new SOffer[0];
				configPart.ServiceName = globalConfigUid.ToCosName();
				configPart.Offers = new SOffer[0];
				configPart.Meta.Dependencies = new NameComponent[0][];
				configPart.Meta.FriendlyName = new SFriendlyName("","");
				configPart.Meta.LauncherId = "";
				configPart.Meta.LogStreams = new SLogStream[0];
				configPart.Meta.LicensedFeatures = new garvito.ru.InfraServer._New.SLicensedFeature[0];
				configPart.Meta.AccessControlList = new SPermission[0];
				configPart.Meta.GroupMembershipList = new string[0];
			}

			if (toRemove != null)
			{
                foreach(SOffer serverOffer in configPart.MetaOffers)
                {
                    if (serverOffer.InterfaceName == toRemove.Value.InterfaceName && serverOffer.Name == toRemove.Value.Name)
                    {
					    // An offer without an access_point property counts as matching uid.
					    bool containsAccessPoint = true;

					    foreach (_Property prop in serverOffer.Properties)
					    {
						    if (prop.name == "access_point")
						    {
							    string qualified = new RelativeNamesConverter(accessPoint).Qualify(prop.value.Value as string);
							    containsAccessPoint = uid == qualified || parentUid == qualified;
							    break;
						    }
					    }

					    // Conditions can only narrow a removal: any condition without an equal
					    // property keeps the offer.
					    if (containsAccessPoint && conditions != null)
					    {
						    bool execute = true;
						    foreach (KeyValuePair<string, object> condition in conditions)
						    {
							    bool ok = false;
							    foreach (_Property prop in serverOffer.Properties)
							    {
								    if (prop.name == condition.Key)
								    {
									    ok = object.Equals(prop.value.Value, condition.Value);
									    break;
								    }
							    }
							    if (!ok)
							    {
								    execute = false;
								    break;
							    }
						    }
						    containsAccessPoint = execute;
					    }

					    // Offers not chosen for removal are carried over unchanged and in their
					    // original order.
					    if (!containsAccessPoint) offersNewList.Add(serverOffer);

                    }
					else
					{
						offersNewList.Add(serverOffer);
					}
                }
			}
			else
			{
				// With nothing to remove, every existing offer is kept.
				offersNewList.AddRange(configPart.MetaOffers);
			}


			if (toAdd != null)
			{
				offersNewList.Add(toAdd.Value);
			}

			configPart.MetaOffers = offersNewList.ToArray();
			// The mask limits the packet to its meta offers part, the same part that GetConfigPart
			// requested above.
			configPart.Mask = CONF_META_OFFERS.ConstVal;

			SChangeSet changeSet = new SChangeSet();

			changeSet.Created = new SConfigPacket[0];
			// Created and Removed share one empty array; only Modified carries data.
			changeSet.Removed = changeSet.Created;

			changeSet.Modified = new SConfigPacket[] {configPart};

			nextConfigRepo.Commit(changeSet, comment);	
		}
	}
}
