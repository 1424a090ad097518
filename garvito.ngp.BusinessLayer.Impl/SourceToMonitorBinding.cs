/*
 * Binds one port of a monitor container to a video source. It connects the port to a live address,
 * either directly, through a jitter group or by a custom action, disconnects it, and pushes typed
 * port parameters to the monitor controller. All bindings share a static table of lock objects
 * keyed by container and port, so work on one port is serialized, and removing a key's entry marks
 * the binding as disposed. Port parameters are sent only while connected and only once a non-empty
 * set is stored, so SetPortParams and the connect methods may be called in either order.
 */
using garvito.ru.MMSS;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.BusinessLayer;
using garvito.ngp.mmss.Monitor;
using garvito.ru.MMSS.MonitorR;
using garvito.ru.MMSS.MonitorR.PortParams;
using System.Linq;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class SourceToMonitorBinding : ISourceToMonitorBinding
    {
        /// <summary>
        /// One lock object per container-and-port key. Entries are added in the constructor,
        /// replacing any entry already present for the key, and removed in Dispose only by the
        /// binding that added them.
        /// </summary>
        protected static ConcurrentDictionary<ulong, object> ViewPortLock = new ConcurrentDictionary<ulong, object>();

        private object _ownLock;

        private NetworkTransportType _transport;
        internal bool IsConnected { get; private set; }
        private bool _preroll;
        internal IEnumerable<IArchiveDataSource> Archives { get; private set; }
        internal string LiveAddress { get; private set; }
        /// <summary>
        /// Parameters sent to the controller. They start as an empty set, which applyPortParams
        /// never sends.
        /// </summary>
        private Params _portParams;
        
        internal void SetDisconnected()
        {
            IsConnected = false;
        }

        /// <summary>
        /// Maps the exact runtime type of a parameter object to its Params setter. Derived types do
        /// not match, so they fall through to the warning in SetPortParams.
        /// </summary>
        private static readonly Dictionary<Type, Action<SourceToMonitorBinding, object>> _paramsSetters = 
            new Dictionary<Type, Action<SourceToMonitorBinding, object>>()
            {
                {typeof(VideoRenderToTexture),(b, p) => b._portParams.SetTexture((VideoRenderToTexture)p)},
                {typeof(Audio),(b, p) => b._portParams.SetAudio((Audio)p)},
                {typeof(AppData),(b, p) => b._portParams.SetAppData((AppData)p)},
                {typeof(TextData),(b, p) => b._portParams.SetTextData((TextData)p)}                
            };

        internal IMonitorContainer MonitorContainer { get; private set; }

        protected ulong viewPortKey
        {
            get
            {
                // The container's hash code fills the upper 32 bits and the port fills the lower
                // 32; hash 0x12 and port 3 give 0x0000001200000003. Casting both to uint first
                // keeps a negative value from sign-extending into the other half.
                return ((ulong) ((uint) MonitorContainer.GetHashCode()) << 32) | ((uint)ViewPort);
            }
        }

        /// <summary>
        /// Объект ocтановлен
        /// </summary>
        protected bool IsDisposed
        {
            get
            {
                object portLock;
                if (MonitorContainer == null)
                {
                    return true;
                }
                // A missing entry is treated as disposed.
                if (!ViewPortLock.TryGetValue(viewPortKey, out portLock))
                {
                    return true;
                }

                lock (portLock)
                {
                    return _isDisposed;
                }
            }
        }

        public event EventHandler ArchiveChanged;

        public SourceToMonitorBinding(IMonitorContainer monitorContainer, int viewport, string liveAddress)
        {
            object look = new object();
            MonitorContainer = monitorContainer;
            ViewPort = viewport;
            // The key depends on MonitorContainer and ViewPort, so both are set before the lock
            // entry is added.
            _ownLock = look;
            ViewPortLock[viewPortKey] = look;
            LiveAddress = liveAddress;
            IsConnected = false;
            _portParams = new Params();
            // An empty set keeps applyPortParams from sending anything until SetPortParams stores
            // real parameters.
            _portParams.SetEmpty(true);
        }

        public SourceToMonitorBinding(
            IMonitorContainer monitorContainer, 
            int viewport, 
            string liveAddress, 
            BindingSettings settings)
            :
            this(monitorContainer, viewport, liveAddress)
        {
            Archives = settings.Archives;
            _transport = settings.Transport;
            _preroll = settings.Preroll;
            if (settings.PortParams != null)
            {
                // Null PortParams leaves the empty set in place.
                SetPortParams(settings.PortParams);
            }
        }


        /// <summary>
        /// Номер порта монитора, к которому применены данные binding'и
        /// </summary>
        public int ViewPort { get; private set; }

        public void SetPortParams(object portParams)
        {
            CheckDisposed();
            object portLock;
            if (ViewPortLock.TryGetValue(viewPortKey, out portLock))
            {
                lock (portLock)
                {
                    // The first parameter type fixes the source type for the life of the binding,
                    // and a different type later throws. The type is recorded before the setter
                    // lookup, so even an unsupported type fixes it.
                    checkSourceType(portParams.GetType());
                    Action<SourceToMonitorBinding, object> setter;
                    if (_paramsSetters.TryGetValue(_sourceType, out setter))
                    {
                        setter(this, portParams);
                        // New parameters are pushed at once only if the port is connected;
                        // otherwise the next connect sends them.
                        applyPortParams();
                    }
                    else
                    {
                        Log.Warn("Setter port params for source type <{0}> not implemented", _sourceType.Name);
                    }
                }
            }
        }

        public void ConnectLive()
        {
            CheckDisposed();
            object portLock;
            if (ViewPortLock.TryGetValue(viewPortKey, out portLock))
            {
                lock (portLock)
                {
                    // A second live connect is refused with a warning, so Disconnect must come
                    // first.
                    if (IsConnected)
                    {
                        Log.Warn("Try to connect twice to live: liveAddress<{0}>", LiveAddress);
                        return;
                    }
                    DoConnectLive(null);
                }
            }
        }

        public virtual void SelectArchive(IArchiveDataSource archive)
        {
            var list = new List<IArchiveDataSource>();
            list.Add(archive);
            SelectArchives(list);
        }

        public virtual void SelectArchives(IEnumerable<IArchiveDataSource> archives)
        {
            CheckDisposed();
            bool changed = false;
            object portLock;
            if (ViewPortLock.TryGetValue(viewPortKey, out portLock))
            {
                lock (portLock)
                {
                    // Change is detected by count and by name. Current A,B and new B,C have equal
                    // counts, but C is not found, so the list is replaced. A new list A,A against
                    // A,B counts as unchanged. The new sequence is stored by reference.
                    changed = Archives == null || Archives.Count() != archives.Count();
                    if (!changed)
                    {
                        foreach (var arch in archives)
                        {
                            if (!Archives.Any(a => a.Name == arch.Name))
                            {
                                changed = true;
                            }
                        }
                    }

                    if (changed)
                    {
                        Archives = archives;
                    }
                }
                if (changed)
                {
                    // The event is raised outside the lock, so handlers run without the port lock
                    // held; the lock is taken again only to reapply the parameters.
                    ArchiveChanged.Call(this);
                    lock (portLock)
                    {
                        applyPortParams();
                    }
                }
            }

        }

        public virtual void Dispose()
        {
            if (MonitorContainer == null)
            {
                return;
            }
            object portLock;
            if (ViewPortLock.TryGetValue(viewPortKey, out portLock))
            {
                lock (portLock)
                {
                    // Repeated calls return here.
                    if (_isDisposed)
                    {
                        return;
                    }
                    // The lock is reentrant, so Disconnect taking it again does not block. Passing
                    // false skips sending empty rendering parameters.
                    Disconnect(false);
                    object _remove;
                    // Removing the entry is what makes IsDisposed report true for this key.
                    ((ICollection<KeyValuePair<ulong, object>>)ViewPortLock).Remove(
                        new KeyValuePair<ulong, object>(viewPortKey, _ownLock));
                    MonitorContainer = null;
                    _isDisposed = true;
                }
            }

        }

        public void TryCustomConnect(System.Action action, bool force = false)
        {
            CheckDisposed();
            object portLock;
            if (ViewPortLock.TryGetValue(viewPortKey, out portLock))
            {
                lock (portLock)
                {
                    if (IsConnected && !force)
                    {
                        Log.Warn("Try to connect twice to live: liveAddress<{0}>", LiveAddress);
                        return;
                    }
                    try
                    {
                        // The action runs under the port lock. If it throws, the error is logged
                        // and IsConnected stays as it was.
                        action();
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                        return;
                    }
                    IsConnected = true;
                    applyPortParams();
                }
            }
        }
        public void Disconnect(bool applyRenderingParams)
        {
            CheckDisposed();
            object portLock;
            if (ViewPortLock.TryGetValue(viewPortKey, out portLock))
            {
                lock (portLock)
                {
                    if (!IsConnected)
                    {
                        return;
                    }
                    try
                    {
                        ConnectByObjref[] conn = new ConnectByObjref[1]
                        {
                            new ConnectByObjref()
                            {
                                portIndex = ViewPort,
                                sourceEndpoint = new EndpointRef(string.Empty, string.Empty)
                            }
                        };
                        // Only when asked does this send an empty parameter set with no transport
                        // before the disconnect request; Dispose passes false, so disposal skips
                        // it.
                        if (applyRenderingParams)
                        {
                            Params p = new Params();
                            p.SetEmpty(true);
                            MonitorContainer.Controller.SetPortParams(
                                ViewPort,
                                p,
                                ENetworkTransport.IPTP_NONE);
                        }
                        MonitorContainer.Controller.Disconnected.AddByObjref(conn);
                        MonitorContainer.FreeLastRenderedSampleTime(ViewPort);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e);
                    }
                    // Controller failures are only logged, and the binding counts as disconnected
                    // either way.
                    IsConnected = false;
                    if (applyRenderingParams)
                    {
                        applyPortParams();
                    }
                }
            }

        }

        protected internal void DoConnectLive(JitterGroup jitterGroup)
        {
            object portLock;
            if (ViewPortLock.TryGetValue(viewPortKey, out portLock))
            {
                lock (portLock)
                {
                    string liveAddress = LiveAddress;
                    // An empty live address leaves the port unconnected and IsConnected false,
                    // with no warning logged.
                    if (string.IsNullOrEmpty(liveAddress))
                    {
                        return;
                    }

                    ConnectByNsref[] conn = new ConnectByNsref[1]
                    {
                        new ConnectByNsref()
                        {
                            portIndex = ViewPort,
                            sourceEndpoint = liveAddress
                        }
                    };

                    if (conn != null)
                    {
                        // With a jitter group, the port joins that group's live set; otherwise it
                        // is added to the controller's live set on its own. Preroll comes from
                        // BindingSettings and is false for bindings made without settings.
                        if (jitterGroup != null)
                        {
                            jitterGroup.AddByNsref(conn, _preroll);
                        }
                        else
                        {
                            MonitorContainer.Controller.Live.AddByNsref(conn, _preroll);
                        }
                        IsConnected = true;
                        applyPortParams();
                    }
                }
            }
        }

        protected void CheckDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException("Access to disposed object <{0}>", this.GetType().Name);
            }
        }

        private void applyPortParams()
        {
            // All three conditions must hold, so parameters stored before connecting are sent by
            // the connect that follows.
            if (IsConnected&& MonitorContainer != null && _portParams.Discriminator != EType.empty)
            {
                try
                {
                    // Controller errors are logged and swallowed, so a failed parameter push
                    // leaves the connection state unchanged.
                    MonitorContainer.Controller.SetPortParams(
                        ViewPort,
                        _portParams,
                        NetworkTransportMapping.ToCorba(_transport));
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
            }
        }

        void checkSourceType(Type sourceType)
        {
            if (_sourceType != null && _sourceType != sourceType)
            {
                throw new Exception("Wrong source type");
            }
            _sourceType = sourceType;
        }

        Type _sourceType;

        private bool _isDisposed;
    }

}
