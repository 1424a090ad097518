/*
 * Gives one UI object of a layout access to two kinds of stored documents: a shared configuration
 * in the repository and per-user configurations held by the GUI manager. Reads copy a blob into a
 * caller's stream and then destroy the blob; writes turn the caller's stream into a blob through
 * the parent layout's MakeBlob. The object subscribes to the notification consumer when
 * constructed and raises ConfigChanged on a thread-pool thread when a MODIFIED status for its own
 * name arrives with an unseen timestamp; Dispose unsubscribes.
 */
using Drarerex.Localization;
using omg.org.CORBA;
using garvito.ngp.Common;
using garvito.ru.InfraServer;
using System;
using System.IO;
using System.Threading;

namespace garvito.ngp.BusinessLayer.Impl
{
    class UIObjectConfig : IUIObjectConfig
    {
        public System.ComponentModel.ISite Site { get; set; }
        public event EventHandler Disposed;
        public IApplicationConfig ParentApplication { get { return _layout; } }
        public Application.IContainerTrans Container { get { return _layout.Container; } }
        public ConfigRepository ConfigRepo { get { return _layout.ConfigRepo; } }
        public GuiManager GuiManager { get { return _layout.GuiManager; } }
        public string CurrentUser { get { return _layout.CurrentUser; } }

        /// <summary>
        /// Fetched from the repository by this object's name on first access and reused afterwards.
        /// </summary>
        public Configuration Configuration
        {
            get
            {
                if (_config == null)
                {
                    _config = _layout.ConfigRepo.GetConfig(_name.ToCosName());
                }
                return _config;
            }
        }

        ApplicationConfig _layout;
        ObjectName _name;
        Configuration _config;
        /// <summary>
        /// Passed by ref when the shared document is read or written, so a save carries the
        /// revision from the latest read or write.
        /// </summary>
        RevisionInfo _revisionInfo;
        private object _lockThis = new object();
        private TimestampCache _timestampCache = new TimestampCache();
        CommonNotification.ActiveConsumer _consumer;
        bool _disposed = false;

        /// <summary>
        /// Only subscribes to notifications; nothing is fetched until Configuration is first used.
        /// </summary>
        public UIObjectConfig(ObjectName name, ApplicationConfig layout, CommonNotification.ActiveConsumer consumer)
        {
            _name = name;
            _layout = layout;
            _consumer = consumer;
            _consumer.Receive += OnEvent;
        }

        /// <summary>
        /// Loads the shared part before the current user's part, each into its own stream.
        /// </summary>
        public void LoadConfig(Stream layoutPart, Stream usersPart)
        {
            LoadCommonConfig(layoutPart);
            LoadCurrentUserConfig(usersPart);
        }

        /// <summary>
        /// The try also covers SafeLoad, so a TRANSIENT raised while copying the blob is reported
        /// as an unreachable host too.
        /// </summary>
        public void LoadCommonConfig(Stream stream)
        {
            try
            {
                BlobIterator blob = null;
                Configuration.GetConfigDocument(ref blob, ref _revisionInfo);
                SafeLoad(blob, stream);
            }
            catch (TRANSIENT)
            {
                throw new InvalidSponsorHostException();
            }
        }

        public void LoadCurrentUserConfig(Stream stream)
        {
            LoadUserConfig(CurrentUser, stream);
        }

        /// <summary>
        /// The user document is addressed by user name, application set name, layout name and this
        /// object's name; TRANSIENT failures here are not translated.
        /// </summary>
        public void LoadUserConfig(string username, Stream stream)
        {
            BlobIterator blob = null;
            GuiManager.LoadUserConfig(username, ParentApplication.ParentApplicationSet.Name, ParentApplication.Name, Name, ref blob);
            SafeLoad(blob, stream);
        }

        public void SaveConfig(Stream layoutPart, Stream usersPart)
        {
            SaveCommonConfig(layoutPart);
            SaveCurrentUserConfig(usersPart);
        }

        /// <summary>
        /// MakeBlob reads the stream from its current position to its end, so callers should rewind
        /// it first.
        /// </summary>
        public void SaveCommonConfig(Stream stream)
        {
            try
            {
                Configuration.PutConfigDocument(_layout.MakeBlob(stream), ApplicationConfig.MakeEmptyMeta(), ApplicationConfig.MakeEmptyOffer(), ref _revisionInfo);
            }
            catch (TRANSIENT)
            {
                throw new InvalidSponsorHostException();
            }
        }

        public void SaveCurrentUserConfig(Stream stream)
        {
            SaveUserConfig(CurrentUser, stream);
        }

        public void SaveUserConfig(string username, Stream stream)
        {
            GuiManager.SaveUserConfig(username, ParentApplication.ParentApplicationSet.Name, ParentApplication.Name, Name, _layout.MakeBlob(stream));
        }

        /// <summary>
        /// Copies the blob in windows of at most 64 KiB; a 100000-byte blob is read as 65536 then
        /// 34464 bytes.
        /// </summary>
        private static void Load(BlobIterator bi, Stream stream)
        {
            Int64 size = 0;
            string DataType, Charset;

            bi.GetInfo(out size, out DataType, out Charset);
            {
                Int64 offset = 0;
                while (offset < size)
                {
                    Int64 lengthToRead = size - offset;
                    if (lengthToRead > 65536)
                    {
                        lengthToRead = 65536;
                    }

                    byte[] buff = bi.GetContent(offset, lengthToRead);
                    stream.Write(buff, 0, buff.Length);
                    offset += lengthToRead;
                }
            }
        }

        /// <summary>
        /// Destroy runs in finally, so the remote blob is released whether or not the copy
        /// succeeds, and any exception propagates unchanged.
        /// </summary>
        private static void SafeLoad(BlobIterator bi, Stream stream)
        {
            try
            {
                Load(bi, stream);
            }
            catch
            {
                throw;
            }
            finally
            {
                if (bi != null)
                {
                    bi.Destroy();
                }
            }
        }

        /// <summary>
        /// Uses the same name and timestamp filtering as the layout's handler, but notifies
        /// subscribers instead of reloading anything.
        /// </summary>
        private void OnEvent(object sender, params object[] events)
        {
            foreach (object e in events)
            {
                if (e is SItemStatus)
                {
                    SItemStatus status = (SItemStatus)e;
                    ObjectName objectName = ObjectName.Parse(status.ItemName);
                    if (objectName.ToString() != _name.ToString())
                    {
                        continue;
                    }
                    if (!_timestampCache.Cache(objectName.ToString(), Utils.ParsePosixTime(status.Timestamp)))
                    {
                        // this event is already processed
                        continue;
                    }
                    if (status.Status != EStatus.MODIFIED)
                    {
                        continue;
                    }
                    // don't know why, but if we don't spawn a thread, and the event handler
                    // wants to read either some other or even the same object,
                    // the thread will die
                    ThreadPool.QueueUserWorkItem(_ =>
                    {
                        // The handler is read inside the work item, so it uses whichever
                        // subscribers are attached when the pool thread runs.
                        EventHandler handler = ConfigChanged;
                        if (handler != null)
                        {
                            handler(this, new EventArgs());
                        }
                    });
                }
            }
        }

        public string Name { get { return _name.ObjectTypeDotId; } }
        public string PeerId { get { return _name.ObjectTypeDotId; } }

        public event EventHandler ConfigChanged;

        /// <summary>
        /// Repeated calls return early; after the first one this object no longer receives
        /// notifications.
        /// </summary>
        public void Dispose()
        {
            lock (_lockThis)
            {
                if (_disposed)
                {
                    return;
                }

                _consumer.Receive -= OnEvent;

                _disposed = true;
            }
        }
    }
}
