/*
 * Keeps a lock-guarded list of stream channels for one named binding and turns them into storage
 * configuration. A subclass fills the list in ProcessLoadChannels and AddChannel. Load then reads
 * the recording settings back from the channels through getBindingParams and derives the write
 * mode from them. Setting a recording property only marks the binding modified. SaveTo pushes
 * those settings into every channel, registers the storage context and clears the flag. Channel
 * state events feed updateCurrentState, which raises StateChanged only when the derived state
 * differs from the last one seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ConfiguratorInterface;
using CommonNotification;
using MMSTORAGE_CONFIGURATOR;
using Castle.Core.Internal;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ru.InfraServer._New;

namespace garvito.ngp.BusinessLayer.Impl.ArchiveImpl
{
    internal abstract class ArchiveBinding : IArchiveBindingImpl
    {
        /// <summary>
        /// The three patterns are unanchored, so they match anywhere inside a name. The camera-name
        /// pattern needs the last endpoint segment to be :0, the stream pattern accepts any number
        /// there, and the adaptive pattern covers VideoEncoder endpoints.
        /// </summary>
        private static readonly Regex _cameraNameRegex = new Regex(
            @"hosts/[\w\W]+/DeviceIpint.[0-9]+/SourceEndpoint.video:[0-9]+:0");
        private static readonly Regex _cameraStreamRegex = new Regex(
            @"hosts/[\w\W]+/DeviceIpint.[0-9]+/SourceEndpoint.video:[0-9]+:[0-9]+");
        private static readonly Regex _adaptiveStreamRegex = new Regex(
            @"hosts/[\w\W]+/VideoEncoder.[0-9]+/SourceEndpoint.video");

        /// <summary>
        /// Guards Channels and _lastState. Monitor locks are reentrant, so helpers that lock again
        /// while their caller already holds the lock do not deadlock.
        /// </summary>
        readonly private object _lockObject; 
        #region Binding parameters
        private bool _isModified;
        private float _maxFramerate;
        private bool _useKeyFramesOnly;
        private uint _bufferingTime;
        private ulong _depth;
        /// <summary>
        /// Nullable so that the first state computed after construction always counts as a change
        /// and raises StateChanged.
        /// </summary>
        private ArchiveState? _lastState;
        private ArchiveWriteMode _writeMode;
        #endregion

        /// <summary>
        /// Shared by all bindings; GetRegistredOfferTypes hands out this same instance.
        /// </summary>
        private static readonly IEnumerable<ThOfferType> _offerTypes = new List<ThOfferType>
        {
            ThOfferType.Make("StorageSource"), ThOfferType.Make("BackupSource"),
        };

        #region Events
        public event EventHandler<ArchiveStateEventArgs> StateChanged;
        public event EventHandler IsModifiedChanged;
        public event EventHandler BindingUpdated;
        #endregion

        #region Properties
        protected Host HostImpl { get; private set; }
        protected IArchiveImpl ArchiveImpl { get; private set; }
        protected IList<IArchiveBindingChannel> Channels { get; private set; }
        public BusinessLayer.Archive.IArchive Archive
        {
            get { return ArchiveImpl; }
        }
        /// <summary>
        /// Raises IsModifiedChanged only on a real transition, so setting the same value again is
        /// silent.
        /// </summary>
        public bool IsModified
        {
            get { return _isModified; }
            protected set
            {
                if (_isModified == value)
                    return;
                _isModified = value;
                if (IsModifiedChanged != null)
                    IsModifiedChanged(this, new EventArgs());
            }
        }
        public string Name { get; private set; }
        /// <summary>
        /// The recording-setting setters below only store the value and mark the binding modified;
        /// the values reach the channels when SaveTo runs.
        /// </summary>
        public float MaximumFramerate
        {
            get { return _maxFramerate; }
            set
            {
                if (_maxFramerate == value) return;
                _maxFramerate = value;
                IsModified = true;
            }
        }
        public bool UseKeyFramesOnly
        {
            get { return _useKeyFramesOnly; }
            set
            {
                if (_useKeyFramesOnly == value) return;
                _useKeyFramesOnly = value;
                IsModified = true;
            }
        }
        public ArchiveWriteMode WriteMode
        {
            get { return _writeMode; }
            set
            {
                if (_writeMode == value) return;
                _writeMode = value;
                IsModified = true;
            }
        }
        public uint BufferingTime
        {
            get { return _bufferingTime; }
            set
            {
                if (_bufferingTime == value) return;
                _bufferingTime = value;
                IsModified = true;
            }
        }
        public ulong Depth
        {
            get { return _depth; }
            set
            {
                if (_depth == value) return;
                _depth = value;
                IsModified = true;
            }
        }
        /// <summary>
        /// Each accessor copies its result into a list while holding the lock, so callers can
        /// enumerate it after the lock is released even if channels are added or removed meanwhile.
        /// </summary>
        public IEnumerable<string> AccessPoints
        {
            get { lock (_lockObject) { return Channels.Select(ch => ch.ChannelAccessPoint).ToList(); } }
        }
        public IEnumerable<string> MaskAccessPoints
        {
            get
            {
                var result = new List<string>();
                lock (_lockObject)
                {
                    result = Channels.Where(channel => channel.MimeType == "application/mask")
                       .Select(channel => channel.ChannelAccessPoint).ToList();
                }
                return result;
            }
        }
        public IEnumerable<string> VmdaAccessPoints
        {
            get { lock (_lockObject) { return Channels.Where(ch => ch.MimeType == "application/vmda").Select(ch => ch.ChannelAccessPoint).ToList(); } }
        }
        public IEnumerable<string> OriginAccessPoints
        {
            get { lock (_lockObject) { return Channels.Select(ch => ch.OriginAccessPoint).ToList(); } }
        }

        public IEnumerable<KeyValuePair<string, string>> VmdaStorageAccessPoints
        {
            get { lock (_lockObject) { return Channels.Where(ch => ch.MimeType == "application/vmda").Select(ch => new KeyValuePair<string, string>(ch.ChannelAccessPoint, ch.StorageAccessPoint)).ToList(); } }
        }

        public IEnumerable<KeyValuePair<string, string>> VideoStorageAccessPoints
        {
            get { lock (_lockObject) { return Channels.Where(ch => ch.MimeType.StartsWith("video/")).Select(ch => new KeyValuePair<string, string>(ch.ChannelAccessPoint, ch.StorageAccessPoint)).ToList(); } }
        }

        public IEnumerable<KeyValuePair<string, string>> AudioStorageAccessPoints
        {
            get { lock (_lockObject) { return Channels.Where(ch => ch.MimeType == "application/audio").Select(ch => new KeyValuePair<string, string>(ch.ChannelAccessPoint, ch.StorageAccessPoint)).ToList(); } }
        }

        public IEnumerable<KeyValuePair<string, string>> StorageAccessPoints
        {
            get { lock (_lockObject) { return Channels.Select(ch => new KeyValuePair<string, string>(ch.ChannelAccessPoint, ch.StorageAccessPoint)).ToList(); } }
        }

        /// <summary>
        /// Returns string.Empty, not null, when no channel has the given access point.
        /// </summary>
        public string GetOriginAccessPoint(string accessPoint)
        {
            IArchiveBindingChannel channel = null;
            lock (_lockObject)
            {
                channel = Channels.FirstOrDefault(ch => ch.ChannelAccessPoint == accessPoint);
            }
            if (channel == null)
                return string.Empty;
            return channel.OriginAccessPoint;
        }

        /// <summary>
        /// Reading this property recomputes the state and may raise StateChanged as a side effect.
        /// </summary>
        public ArchiveState CurrentState { get { return updateCurrentState(); } }
        /// <summary>
        /// Uses a different rule than CurrentState: true unless some channel reports Disconnected,
        /// and channels without a provider or an empty list count as online. For example, one
        /// Connected and one Disconnected channel give IsOnline false but CurrentState Online.
        /// </summary>
        public bool IsOnline
        {
            get
            {
                lock (_lockObject)
                {
                    return Channels.All(channel => channel.StateProvider == null || channel.StateProvider.CurrentState != StateControlSwitch.Disconnected);
                }
            }
        }
        #endregion

        protected ArchiveBinding(string bindingName, IArchiveImpl archiveImpl)
        {
            Name = bindingName.ArgumentNotNull("bindingName");
            ArchiveImpl = archiveImpl.ArgumentNotNull("archiveImpl");
            // The cast gives null for any host that is not the concrete Host type, so only that
            // type passes the check.
            HostImpl = (archiveImpl.Host as Host).ArgumentNotNull("archiveImpl.Host as Host");
            _lockObject = new object();
            Channels = new List<IArchiveBindingChannel>();
        }
        /// <summary>
        /// The order matters: channels must exist before their parameters are read back, and the
        /// state is computed last so it reflects the loaded channels. BindingUpdated fires only
        /// when framerate, buffering time, depth or write mode differ from the values held before
        /// loading.
        /// </summary>
        public void Load()
        {
            lock (_lockObject)
            {
                ProcessLoadChannels();
            }
            if (UpdateChannelsParams())
                CallBindingUpdated();
            updateCurrentState();
        }
        public virtual void RemoveAction() { }
        public virtual void AddAction() { }
        public void CallBindingUpdated()
        {
            OnBindingUpdated();
        }
        public static IEnumerable<ThOfferType> GetRegistredOfferTypes()
        {
            return _offerTypes;
        }
        /// <summary>
        /// Reuses the storage context with the matching name, or builds a new one that is appended
        /// to the configuration only if at least one channel produced an offer. Each channel writes
        /// the shared recording settings into the context and returns its offers. The modified flag
        /// is cleared whether or not anything was written.
        /// </summary>
        public virtual IEnumerable<SOffer> SaveTo(Configuration configuration, RelativeNamesConverter nameConverter, List<ServiceOffer> proxyOffers)
        {
            var isAdded = false;
            var name = ContextSettings.GetHash(Name);
            var contextName = GetContextName(nameConverter, Name, name);
            var storageBinding = configuration.Storage.Contexts.Data.FirstOrDefault(ctx => ctx.Name == contextName);
            if (storageBinding == null)
            {
                storageBinding = new ContextSettings { Name = contextName, ID = name };
                isAdded = true;
            }
            var offers = new List<SOffer>();
            bool isPermanentWrite = WriteMode == ArchiveWriteMode.PermanentWrite;

            lock (_lockObject)
            {
                foreach (var channel in Channels)
                    offers.AddRange(channel.SaveChannel(storageBinding, isPermanentWrite, 
                        MaximumFramerate, UseKeyFramesOnly, BufferingTime, Depth, proxyOffers));
            }
            if (offers.Any())
            {
                if (isAdded)
                {
                    // Data is an array, so appending means copying it to a list and assigning a
                    // new array back.
                    var addedScom = configuration.Storage.Contexts.Data.ToList();
                    addedScom.Add(storageBinding);
                    configuration.Storage.Contexts.Data = addedScom.ToArray();
                }
            }
            IsModified = false;
            return offers;
        }

        /// <summary>
        /// An unknown access point removes nothing, yet the binding is still marked modified.
        /// </summary>
        public void RemoveChannel(string channelAccessPoint)
        {
            lock (_lockObject)
            {
                var channel = findChannel(channelAccessPoint);
                RemoveChannelFromCollection(channel);
                IsModified = true;
            }
        }
        #region Object overrides
        /// <summary>
        /// Two bindings are equal when both the binding name and the archive name match, ignoring
        /// case.
        /// </summary>
        public override bool Equals(object obj)
        {
            var binding = obj as garvito.ngp.BusinessLayer.Archive.IArchiveBinding;
            if (binding == null)
                return false;
            if (this == obj)
                return true;
            return String.Equals(Name, binding.Name, StringComparison.OrdinalIgnoreCase) &&
                String.Equals(Archive.Name, binding.Archive.Name, StringComparison.OrdinalIgnoreCase);
        }
        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(Name) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(Archive.Name);
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Iterates over a copy because each removal changes Channels.
        /// </summary>
        public virtual void Dispose()
        {
            foreach (var channel in Channels.ToArray())
                RemoveChannelFromCollection(channel);
        }
        #endregion

        /// <summary>
        /// Unsubscribes before disposing, so state changes raised during disposal do not trigger a
        /// state update on this binding. A null channel is ignored.
        /// </summary>
        protected void RemoveChannelFromCollection(IArchiveBindingChannel channel)
        {
            if (channel == null)
                return;

            channel.StateChanged -= scClient_StateChanged;
            lock (_lockObject) { Channels.Remove(channel); }
            channel.Dispose();
        }
        /// <summary>
        /// A channel whose access point is already present is skipped. A factory that throws is
        /// logged and one that returns null is ignored, so one bad channel does not stop the others
        /// from loading.
        /// </summary>
        protected void AddChannelToCollection(string channelAccessPoint, ArchiveBindingChannelFactory factoryMethod)
        {
            lock (_lockObject)
            {
                if (Channels.Any(channel => channel.ChannelAccessPoint == channelAccessPoint))
                    return;

                IArchiveBindingChannel channel = null;
                try
                {
                    channel = factoryMethod.CreateChannel();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Error occured while create channel by <{0}> for <{1}>",
                        factoryMethod.GetType().Name, channelAccessPoint);
                }
                if (channel == null)
                    return;

                Channels.Add(channel);
                channel.StateChanged += scClient_StateChanged;
            }
        }
        /// <summary>
        /// Brings Channels in line with the saved list by first removing channels that are not in
        /// it and then creating the missing ones. For example, current A and B with saved B and C
        /// removes A and adds C. An ArgumentException from the factory lookup is logged per
        /// channel, so the remaining channels are still added.
        /// </summary>
        protected void UpdateChannelsInCollection(List<string> savedChannels, Func<string, ArchiveBindingChannelFactory> addFactoryAction)
        {
            lock (_lockObject)
            {
                foreach (var channel in Channels.Where(channel => !savedChannels.Contains(channel.ChannelAccessPoint)).ToList())
                    RemoveChannelFromCollection(channel);

                var currentAccessPoints = Channels.Select(channel => channel.ChannelAccessPoint).ToList();

                foreach (var newChannel in savedChannels.Except(currentAccessPoints))
                {
                    try
                    {
                        AddChannelToCollection(newChannel, addFactoryAction(newChannel));
                    }
                    catch (ArgumentException ex)
                    {
                        Log.Error(ex, "Can't add channel {0} to collection. Probably wrong configuration", newChannel);
                    }
                }
            }
        }

        /// <summary>
        /// Online as soon as any channel reports Connected; an empty list, or no connected channel,
        /// gives Offline. An ApplicationException whose message is Disconnected is read as Offline,
        /// and any other is rethrown. Callers hold the lock.
        /// </summary>
        private ArchiveState getCurrentState()
        {
            try
            {
                return Channels.Any(channel => channel.StateProvider != null &&
                    channel.StateProvider.CurrentState == StateControlSwitch.Connected) ? ArchiveState.Online : ArchiveState.Offline;
            }
            catch (ApplicationException e)
            {
                if (e.Message != "Disconnected")
                    throw;
                return ArchiveState.Offline;
            }
        }
        /// <summary>
        /// The event is raised after leaving the lock, so handlers can call back into the binding.
        /// </summary>
        private ArchiveState updateCurrentState()
        {
            bool hasStateChanged;
            ArchiveState currentState;
            lock (_lockObject)
            {
                currentState = getCurrentState();
                hasStateChanged = currentState != _lastState;
                Log.Debug("Update {0} state from {1} to {2}", Name, _lastState, currentState);
                _lastState = currentState;
            }
            if (hasStateChanged)
                onStateChanged(currentState);
            return currentState;
        }
        private void onStateChanged(ArchiveState newState)
        {
            StateChanged.Call(this, new ArchiveStateEventArgs(newState));
        }

        private void scClient_StateChanged(object sender, StateChangeEventArgs stateChangeEventArgs)
        {
            updateCurrentState();
        }
        private IArchiveBindingChannel findChannel(string channelAccessPoint)
        {
            lock (_lockObject)
            {
                return Channels.FirstOrDefault(channel => channel.ChannelAccessPoint == channelAccessPoint);
            }
        }
        /// <summary>
        /// Asks every channel to refresh, then copies the aggregated settings straight into the
        /// fields. This bypasses the setters, so IsModified is left untouched here.
        /// </summary>
        private bool updateChannelParamsFromCollection()
        {
            BindingParams bindingParams;
            lock (_lockObject)
            {
                Channels.ForEach(ch => ch.Update());
                getBindingParams(out bindingParams);
                _maxFramerate = bindingParams.MaxFramerate;
                _bufferingTime = bindingParams.BufferingTime;
                _useKeyFramesOnly = bindingParams.UseKeyFramesOnly;
                _depth = bindingParams.Depth;
            }
            return bindingParams.PermanentWrite;
        }
        public abstract void AddChannel(string channelAccessPoint);
        protected abstract void ProcessLoadChannels();
        protected abstract void getBindingParams(out BindingParams bindingParams);
        /// <summary>
        /// Snapshots the current settings, reloads them from the channels and reports whether
        /// anything changed. The write mode is derived only when channels exist, so an empty
        /// binding keeps its previous mode. UseKeyFramesOnly is not part of the comparison.
        /// IsModified is cleared because the fields now mirror the channels.
        /// </summary>
        protected bool UpdateChannelsParams()
        {
            var maxFramerate = _maxFramerate;
            var bufferingTime = _bufferingTime;
            var depth = _depth;
            var oldWriteMode = _writeMode;

            var hasPermanentWriteChannel = updateChannelParamsFromCollection();
            lock (_lockObject)
            {
                if (Channels.Any())
                    _writeMode = (hasPermanentWriteChannel ? ArchiveWriteMode.PermanentWrite : ArchiveWriteMode.OffDemand);
            }
            IsModified = false;
            return maxFramerate != _maxFramerate || bufferingTime != _bufferingTime ||
                oldWriteMode != _writeMode || depth != _depth;
        }
        protected void OnBindingUpdated()
        {
            Log.Debug("Binding updated");
            BindingUpdated.Call(this);
        }

        /// <summary>
        /// If Unqualify returns Cam, the result is Cam~ followed by the id as 32 hex digits without
        /// hyphens.
        /// </summary>
        protected static string GetContextName(RelativeNamesConverter namesConverter, string cameraName, Guid id)
        {
            return namesConverter.Unqualify(cameraName) + "~" + id.ToString("N");
        }

        public static bool IsSimilarToCameraName (string name)
        {
            return _cameraNameRegex.IsMatch(name);
        }
        /// <summary>
        /// Accepts either a device video endpoint with any stream index or an adaptive encoder
        /// endpoint.
        /// </summary>
        public static bool IsSimilarToCameraStream (string name)
        {
            return _cameraStreamRegex.IsMatch(name) || _adaptiveStreamRegex.IsMatch(name);
        }
    }
}
