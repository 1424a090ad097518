/*
 * Keeps a layout's list of UI object configurations in step with a remote configuration document.
 * The layout document is an XML-serialized LayoutConfig whose configDictionary keys name the child
 * objects. Update reads it through UpdateConfig and rebuilds one UIObjectConfig per key, disposing
 * the previous ones first. Create and Delete change a child's repository entry, the in-memory
 * collection and the dictionary together, then Save writes the whole layout back with the cached
 * revision. Both constructors subscribe to the notification consumer only after their first
 * Update, and one lock object serializes Update, Create, Delete and Dispose.
 */
using Drarerex.Localization;
using omg.org.CORBA;
using garvito.ngp.Common;
using garvito.ru.InfraServer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using LAYOUT_CONFIGURATOR;
using garvito.ngp.Application;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Acts as both the layout handle and the typed collection of its child UI object
    /// configurations, which UIObjects returns as itself.
    /// </summary>
    class ApplicationConfig : TypedServiceProvider<IUIObjectConfig>, IApplicationConfig
    {
        public System.ComponentModel.ISite Site { get; set; }
        public event EventHandler Disposed;
        public IApplications ParentApplicationSet { get { return _role; } }
        public IContainerTrans Container { get { return _role.Container; } }
        public GuiManager GuiManager { get { return _role.GuiManager; } }
        public ConfigRepository ConfigRepo { get { return _role.ConfigRepo; } }
        public string CurrentUser { get { return _role.CurrentUser; } }

        private Role _role;
        private ObjectName _layoutName;
        private LayoutConfig _config;
        /// <summary>
        /// Passed by ref to GetConfigDocument and PutConfigDocument, so every read or write
        /// refreshes the revision that the next Save sends back.
        /// </summary>
        private RevisionInfo _revisionInfo;
        private Configuration _configRemote;
        private object _lockThis = new object();
        /// <summary>
        /// OnEvent treats a false result from Cache as an already handled notification and skips
        /// it.
        /// </summary>
        private TimestampCache _timestampCache = new TimestampCache();
        private bool _disposed = false;
        private CommonNotification.ActiveConsumer _consumer;

        /// <summary>
        /// Opens an existing layout whose remote document handle is already known; if the initial
        /// read fails, UpdateConfig only logs it and no children are added.
        /// </summary>
        public ApplicationConfig(Role role, Configuration configRemote, ObjectName layoutName, String currentUser, CommonNotification.ActiveConsumer consumer)
        {
            _role = role;
            _configRemote = configRemote;
            _layoutName = layoutName;
            _consumer = consumer;

            Update();

            _consumer.Receive += OnEvent;
        }

        /// <summary>
        /// Creates a new layout: an empty LayoutConfig is stored in the repository first, then its
        /// handle is fetched and loaded like an existing one.
        /// </summary>
        public ApplicationConfig(Role role, ObjectName layoutName, String currentUser, CommonNotification.ActiveConsumer consumer)
        {
            _role = role;
            _layoutName = layoutName;
            _config = new LayoutConfig();
            _consumer = consumer;

            try
            {
                ConfigRepo.CreateConfig(_layoutName.ToCosName(), MakeConfigBlob(), MakeEmptyMeta(), MakeEmptyOffer());
            }
            catch (TRANSIENT)
            {
                // A CORBA TRANSIENT failure is reported as an unreachable host rather than as a
                // bad configuration.
                throw new InvalidSponsorHostException();
            }

            catch (Exception ex)
            {
                throw new Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.InvalidConfigurationException("Could not create configuration for " + _layoutName, ex);
            }

            _configRemote = ConfigRepo.GetConfig(_layoutName.ToCosName());

            Update();

            _consumer.Receive += OnEvent;
        }

        public ObjectName ObjectName { get { return _layoutName; } }

        /// <summary>
        /// Builds metadata with automatic startup and no dependencies, log streams or launcher;
        /// every CreateConfig and PutConfigDocument call in these classes sends this value.
        /// </summary>
        public static MetaConfig MakeEmptyMeta()
        {
            MetaConfig metaConfig = new MetaConfig();
            metaConfig.eStartupType = StartupType.Automatic;
            metaConfig.theDependencies = new omg.org.CosNaming.NameComponent[0][];
            metaConfig.theLogStreams = new LogStreamInfo[0];
            metaConfig.nLogInheritance = 0;
            metaConfig.sLauncherID = "";
            metaConfig.name.ShortForm = "";
            metaConfig.name.LongForm = "";
            return metaConfig;
        }

        public static OfferInfo[] MakeEmptyOffer()
        {
            return new OfferInfo[0];
        }

        /// <summary>
        /// Serializes the current _config with the shared static serializer; MemoryStream.ToArray
        /// still returns the bytes after Close.
        /// </summary>
        private BlobIteratorImpl MakeConfigBlob()
        {
            MemoryStream ms = new MemoryStream();
            xml.Serialize(ms, _config);
            ms.Close();

            return new BlobIteratorImpl(Container, ms.ToArray(), "text/xml", "utf-8");
        }

        /// <summary>
        /// If the remote read fails the current children are left untouched; otherwise each old
        /// UIObjectConfig is disposed, which unsubscribes it from the consumer, before the
        /// collection is rebuilt from the new dictionary keys.
        /// </summary>
        public void Update()
        {
            lock (_lockThis)
            {
                if (!UpdateConfig())
                {
                    return;
                }

                foreach (IUIObjectConfig config in this)
                {
                    UIObjectConfig uiConfig = config as UIObjectConfig;
                    if (uiConfig != null)
                    {
                        uiConfig.Dispose();
                    }
                }

                Clear();

                foreach (string name in _config.configDictionary.Keys)
                {
                    Add(new UIObjectConfig(_layoutName.ReplaceObjectTypeDotId(name), this, _consumer));
                }
            }
        }

        /// <summary>
        /// Takes no lock itself; Create and Delete call it while already holding _lockThis.
        /// </summary>
        public void Save()
        {
            _configRemote.PutConfigDocument(MakeConfigBlob(), MakeEmptyMeta(), MakeEmptyOffer(), ref _revisionInfo);
        }

        public ITypedServiceProvider<IUIObjectConfig> UIObjects { get { return this; } }

        /// <summary>
        /// Copies the source from its current position in 64 KiB chunks until Read returns 0; for
        /// 150000 bytes that is 65536, 65536, 18928, then 0. The result is always labelled text/xml
        /// in utf-8 and the source stream is not closed.
        /// </summary>
        public BlobIteratorImpl MakeBlob(System.IO.Stream streamOrig)
        {
            System.IO.MemoryStream stream = new System.IO.MemoryStream();
            while (streamOrig.CanRead)
            {
                byte[] buff = new byte[65536];
                int numBytesToRead = streamOrig.Read(buff, 0, buff.Length);
                if (numBytesToRead <= 0)
                {
                    break;
                }
                stream.Write(buff, 0, numBytesToRead);
            }
            stream.Close();

            return new BlobIteratorImpl(Container, stream.ToArray(), "text/xml", "utf-8");
        }

        /// <summary>
        /// Requires exactly one Stream argument holding the object's initial configuration.
        /// </summary>
        public override void Create(string name, params object[] list)
        {
            ObjectName objName = _layoutName.ReplaceObjectTypeDotId(name);

            if (list.Length != 1 || !(list[0] is Stream))
            {
                throw new Exception("Invalid argument. Pass initial object configuration as the first optional parameter");
            }

            lock (_lockThis)
            {
                try
                {
                    // The repository entry is created first; LoadCommonConfig then writes the
                    // stored document back into the same stream at its current position.
                    ConfigRepo.CreateConfig(objName.ToCosName(), MakeBlob(list[0] as Stream), MakeEmptyMeta(), MakeEmptyOffer());

                    IUIObjectConfig uiConfig = new UIObjectConfig(objName, this, _consumer);
                    uiConfig.LoadCommonConfig(list[0] as Stream);
                    Add(uiConfig);
                    // The dictionary key is the short name passed in, with an empty value, and
                    // Save persists it so a later Update recreates this child.
                    _config.configDictionary.Add(name, "");
                    Save();
                }
                catch (TRANSIENT)
                {
                    throw new InvalidSponsorHostException();
                }
            }
        }

        /// <summary>
        /// Removes the repository entry, disposes and drops the child, removes its key from the
        /// dictionary and saves the layout, all under the lock.
        /// </summary>
        public override void Delete(IUIObjectConfig obj)
        {
            lock (_lockThis)
            {
                ConfigRepo.RemoveConfig(CorbaHelpers.StringToCosName(obj.Name));
                UIObjectConfig uiConfig = obj as UIObjectConfig;
                if (uiConfig != null)
                {
                    uiConfig.Dispose();
                }
                Remove(obj);
                _config.configDictionary.Remove(obj.Name);
                Save();
            }
        }

        public string Name { get { return _layoutName.ObjectId; } }
        public string PeerId { get { return _layoutName.ObjectId; } }

        /// <summary>
        /// Repeated calls return early; the handler is detached before base.Dispose so no
        /// notification triggers an Update during teardown.
        /// </summary>
        public override void Dispose()
        {
            lock (_lockThis)
            {
                if (_disposed)
                {
                    return;
                }

                _consumer.Receive -= OnEvent;
                base.Dispose();
                _disposed = true;
            }
        }

        /// <summary>
        /// Reads the document and its revision, gets the blob size and fetches the whole content in
        /// one GetContent call before deserializing it into _config. Any exception is logged and
        /// yields false, keeping the previous _config; the blob is destroyed in finally whether or
        /// not parsing succeeded.
        /// </summary>
        private bool UpdateConfig()
        {
            BlobIterator blob = null;
            try
            {
                _configRemote.GetConfigDocument(ref blob, ref _revisionInfo);
                Int64 size = 0;
                string DataType, Charset;
                blob.GetInfo(out size, out DataType, out Charset);

                MemoryStream stream = new MemoryStream(blob.GetContent(0, size));
                _config = (LayoutConfig)xml.Deserialize(stream);
            }
            catch (TRANSIENT e)
            {
                Utils.Log("Cound not update configuration, an error occured: " + e.Message);
                return false;
            }
            catch (Exception e)
            {
                Utils.Log("Cound not update configuration, an error occured: " + e.Message);
                return false;
            }
            finally
            {
                if (blob != null)
                {
                    blob.Destroy();
                }
            }
            return true;
        }

        /// <summary>
        /// Handles only SItemStatus items whose parsed name matches this layout's name as a string.
        /// </summary>
        private void OnEvent(object sender, params object[] events)
        {
            foreach (object e in events)
            {
                if (e is SItemStatus)
                {
                    SItemStatus status = (SItemStatus)e;
                    ObjectName objectName = ObjectName.Parse(status.ItemName);
                    if (objectName.ToString() != _layoutName.ToString())
                    {
                        continue;
                    }
                    // The timestamp is recorded before the status is checked, so non-MODIFIED
                    // events also mark their timestamp as seen.
                    if (!_timestampCache.Cache(objectName.ToString(), Utils.ParsePosixTime(status.Timestamp)))
                    {
                        // this event is already processed
                        continue;
                    }

                    if (status.Status != EStatus.MODIFIED)
                    {
                        continue;
                    }
                    // Runs on the consumer's calling thread and blocks while another Update,
                    // Create or Delete holds the lock.
                    Update();
                }
            }
        }

        /// <summary>
        /// Shared by all instances for both writing (MakeConfigBlob) and reading (UpdateConfig)
        /// LayoutConfig XML.
        /// </summary>
        static XmlSerializer xml = new XmlSerializer(typeof(LayoutConfig));
    }
}
