/*
 * Drives a host's audio output from three units: an audio monitor, a multi-player unit holding
 * lazily created file players, and an activator that picks the speak mode. The constructor builds
 * the player unit from the monitor's uid and subscribes to infra-server status events for the
 * monitor. It also derives the sink endpoint name. Each player gets its own status subscription,
 * keyed by its state-control access point. A status event for the monitor reloads the monitor, and
 * one for a player sets the shared activated flag and reloads that player. Tests and playback open
 * a nested controller that turns a state control on and, in stream mode, binds the source to a
 * local monitor.
 */
namespace garvito.ngp.BusinessLayer.Impl
{
    using garvito.ru.InfraServer;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Drarerex.Ngp.BusinessLayer.Configuration;
    using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
    using garvito.ngp.Common;
    using garvito.ngp.Common.Logging;
    using garvito.ngp.mmss.Monitor;

    /// <summary>
    /// The base class receives the monitor through a lazy wrapper that only returns the instance
    /// built beforehand.
    /// </summary>
    internal class HostAudioNotifier : ServiceNotifierBase<AudioMonitorUnit>, ISinkEndpointAudioNotifier, IHostSpeaker
    {
        readonly MultiPlayerUnit _playerUnit;
        private readonly AudioMonitorUnit _audioMonitorUnit;
        private readonly garvito.ngp.Common.Lazy<HostAudioActivatorUnit> _activatorUnit;
        /// <summary>
        /// Monitor uid with its access point replaced by SinkEndpoint.audio, computed once in the
        /// constructor and returned by both SinkEndpointAP and SinkEndpoint.
        /// </summary>
        private string _sinkEndpoint;
        readonly object _lock = new object();

        /// <summary>
        /// Written only in onStateChanged under _lock: a player's running status sets it true and a
        /// stopped status sets it false, while a restarted status leaves it unchanged.
        /// </summary>
        private bool _isActivated = false;

        private EventReceiver.Subscription _monitorEventsSubsc;
        /// <summary>
        /// Keyed by a player's state-control access point and kept in step with the player list by
        /// AddAudioSource and onPropertyChanged; every entry is disposed in OnDisposing.
        /// </summary>
        private IDictionary<string,EventReceiver.Subscription> _playerSubcriptions = new Dictionary<string, EventReceiver.Subscription>();
        public HostAudioNotifier(Host host, string accessPointAudioMonitor, string friendlyNameLong)
            : this(host, accessPointAudioMonitor, friendlyNameLong, new AudioMonitorUnit(host.AdminHelper, accessPointAudioMonitor))
        {
        }
        

        /// <summary>
        /// Takes the monitor as a parameter so one instance reaches both the base class's lazy
        /// wrapper and this class's own fields.
        /// </summary>
        private HostAudioNotifier(Host host, string accessPointAudioMonitor, string friendlyNameLong, AudioMonitorUnit audioMonitorUnit)
            :base(host, NotifierType.Both,accessPointAudioMonitor,friendlyNameLong,new garvito.ngp.Common.Lazy<AudioMonitorUnit>(()=>audioMonitorUnit) )
        {
            _playerUnit = new MultiPlayerUnit(host.AdminHelper, audioMonitorUnit.GetUid(), host.MainEventChannelAccessPoint);
            _playerUnit.PropertyChanged += onPropertyChanged;
            _audioMonitorUnit = audioMonitorUnit;
            _activatorUnit = new garvito.ngp.Common.Lazy<HostAudioActivatorUnit>(() => new HostAudioActivatorUnit(_playerUnit, _audioMonitorUnit));
            
            // Reading Value here builds the activator during construction, before any status
            // subscription exists, and copies its play mode onto the monitor.
            _audioMonitorUnit.playMode = _activatorUnit.Value.PlayMode;

            // Subscribes by the monitor's federal application name, which is the same name
            // onStateChanged compares incoming statuses against.
            _monitorEventsSubsc = HostImpl.InfraServerEvents.Subscribe<InfraItemStatusArgs>(ObjectName.Parse(_audioMonitorUnit.GetUid()).FederalApplicationName, onStateChanged);
            _sinkEndpoint = ObjectName.Parse(_audioMonitorUnit.GetUid()).ReplaceAccessPoint("SinkEndpoint.audio").ToString();
        }

        /// <summary>
        /// Adds a player only when none already has this state-control point, so repeated calls
        /// with the same point do nothing; the lazy player and its status subscription are added
        /// together.
        /// </summary>
        public void AddAudioSource(string playerStateControl)
        {
            if (!_playerUnit.Players.Any(p=>p.Value.StateControl==playerStateControl))
            {
                _playerUnit.Players.Add(new garvito.ngp.Common.Lazy<AVIFilePlayerUnit>(()=>new AVIFilePlayerUnit(HostImpl.AdminHelper,playerStateControl,_audioMonitorUnit.GetUid(),HostImpl.MainEventChannelAccessPoint,false)));

                _playerSubcriptions.Add(playerStateControl,HostImpl.InfraServerEvents.Subscribe<InfraItemStatusArgs>(ObjectName.Parse(playerStateControl).FederalApplicationName, onStateChanged));
            }
        }

        /// <summary>
        /// Runs only on an AudioFiles change and ignores other property names; it reconciles
        /// subscriptions with the player list in two passes, first subscribing each player that
        /// lacks one, then dropping each subscription whose key no longer matches a player.
        /// </summary>
        void onPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName=="AudioFiles")
            {
                // Reading pl.Value creates any player that has not been built yet.
                foreach (var pl in _playerUnit.Players)
                {
                    if (!_playerSubcriptions.ContainsKey(pl.Value.StateControl))
                    {
                        _playerSubcriptions.Add(pl.Value.StateControl,HostImpl.InfraServerEvents.Subscribe<InfraItemStatusArgs>(ObjectName.Parse(pl.Value.StateControl).FederalApplicationName, onStateChanged));
                    }
                }
                // Iterates over a copy of the keys because entries are removed inside the loop,
                // and removing while enumerating the dictionary itself would throw.
                foreach (var subs in _playerSubcriptions.Keys.ToArray())
                {
                    if (_playerUnit.Players.Count(p=>p.Value.StateControl==subs)==0)
                    {
                        _playerSubcriptions[subs].Dispose();
                        _playerSubcriptions.Remove(subs);
                    } 
                }
            }
        }
        public override bool IsActivated
        {
            get
            {
                return _isActivated;
            }
        }

        /// <summary>
        /// Only running, stopped and restarted statuses pass the filter. A running event for the
        /// monitor's name reloads the monitor and returns without touching _isActivated. A running
        /// event for a player's name sets the flag true and reloads that player.
        /// </summary>
        void onStateChanged(object sender, InfraItemStatusArgs e)
        {
            var status = e.ItemStatus;
            if (status.Status != EStatus.esRunning && status.Status != EStatus.esStopped && status.Status != EStatus.esRestarted)
                return;
            if (string.Equals(status.ItemName, ObjectName.Parse(_audioMonitorUnit.GetUid()).FederalApplicationName))
            {
                _audioMonitorUnit.Load();
                return;
            }
            // Matches by parsing each player's uid down to its federal application name, which can
            // create players that have not been built yet.
            var player =
                _playerUnit.Players.FirstOrDefault(
                    p => string.Equals(ObjectName.Parse(p.Value.GetUid()).FederalApplicationName, status.ItemName));
            if (player !=null)
            {
                lock (_lock)
                {
                    if (status.Status == EStatus.esRunning)
                    {
                        _isActivated = true;
                    }
                    else if (status.Status==EStatus.esStopped)
                    {
                        _isActivated = false;
                    }
                }
                player.Value.Load();
            }
        }

        /// <summary>
        /// Stops and deletes each player, then the monitor. The first failure stops the loop, so
        /// objects after it are not processed; the failure is logged and rethrown as a storage
        /// exception carrying the original message and the original's inner exception.
        /// </summary>
        public void Delete()
        {
            try
            {
                foreach (var player in _playerUnit.Players)
                {
                    this.HostImpl.AdminHelper.ExecutionManager.Stop(player.Value.GetUid(), false);
                    this.HostImpl.AdminHelper.DeleteObject(player.Value.GetUid());
                }
                this.HostImpl.AdminHelper.ExecutionManager.Stop(_audioMonitorUnit.GetUid(), false);
                this.HostImpl.AdminHelper.DeleteObject(_audioMonitorUnit.GetUid());
            }
            catch (Exception e)
            {
                Log.Error(e);
                throw new StorageOperationException(e.Message, e.InnerException);
            }
        }


        /// <summary>
        /// Empty when there are no players; otherwise the first player's state-control point, which
        /// Test uses.
        /// </summary>
        public string StateControlAP
        {
            get {
                return _playerUnit.Players.Count==0?string.Empty:_playerUnit.Players.First().Value.StateControl;
            }
        }

        /// <summary>
        /// Empty when there are no players; otherwise the first player's media endpoint, paired
        /// with StateControlAP in Test.
        /// </summary>
        public string AudioSourceAP
        {
            get
            {
                return _playerUnit.Players.Count == 0 ? string.Empty : _playerUnit.Players.First().Value.MediaEndpoint;
            }
        }

        public string SinkEndpointAP
        {
            get { return _sinkEndpoint; }
        }

        /// <summary>
        /// Plays through the first player, with the monitor volume cast to short. Construction
        /// failures, including the controller's own exception, are logged and return null instead
        /// of throwing.
        /// </summary>
        public override INotifierTestControler Test(params object[] parameters)
        {
            try
            {
                return new NotifierTestControler(HostImpl, StateControlAP, AudioSourceAP, CurrentSpeakMode, (short)_audioMonitorUnit.Volume);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return null;
        }

        /// <summary>
        /// Returns null unless the activator is in core mode; in core mode the caller owns the
        /// returned connection and ends the grab by disposing it.
        /// </summary>
        public IDisposable GrabAudioFromMicrophone(int deviceIndex, int sensitivity)
        {
            if (_activatorUnit.Value.CurrentSpeakMode != HostAudioActivatorUnit.SpeakModeEnum.Core)
                return null;
            return new LiveAudioGrabConnection(HostImpl.CorbaRoot, _sinkEndpoint, deviceIndex, sensitivity);
        }

        /// <summary>
        /// Outside core mode it returns false without resolving anything. Otherwise it resolves the
        /// sink endpoint through a Robust wrapper and reports its isBusy answer; the result stays
        /// false if the call never sets it.
        /// </summary>
        public bool IsBusy
        {
            get { 
                if (_activatorUnit.Value.CurrentSpeakMode != HostAudioActivatorUnit.SpeakModeEnum.Core)
                    return false;
                var sinkEndpont = new Robust<garvito.ru.MMSS.SinkEndpoint> (() => HostImpl.AdminHelper.ResolveObject(_sinkEndpoint) as garvito.ru.MMSS.SinkEndpoint);
                bool result = false;
                sinkEndpont.ExecuteMethod((endpoint) => result = endpoint.isBusy(2));
                return result;
            }
        }

        /// <summary>
        /// Appends the activator and player units to the caller's list and returns that same list.
        /// </summary>
        protected override List<IUnit> CollectComponentUnits(List<IUnit> listToChain)
        {
            listToChain.AddRange(new IUnit[] { _activatorUnit.Value, _playerUnit });
            return listToChain;
        }

        /// <summary>
        /// Reloads the activator only if it has already been created, then the player unit, then
        /// the base class.
        /// </summary>
        protected override void Reload()
        {
            if (_activatorUnit.IsAcquired)
                _activatorUnit.Value.Load();
            _playerUnit.Load();
            base.Reload();
        }

        /// <summary>
        /// Behaves the same as Test called with no arguments.
        /// </summary>
        public IDisposable Play()
        {
            return Test();
        }

        /// <summary>
        /// Works like Test, but the given source supplies the state control and media endpoint,
        /// while speak mode and volume still come from this notifier.
        /// </summary>
        public IDisposable Play(IControlledMediaSource source)
        {
            try
            {
                return new NotifierTestControler(HostImpl, source.StateControl, source.MediaEndpoint, CurrentSpeakMode,
                                                 (short)_audioMonitorUnit.Volume);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return null;
        }

        /// <summary>
        /// Stream maps to Stream and every other activator mode maps to Core.
        /// </summary>
        public SpeakMode CurrentSpeakMode
        {
            get
            {
                var mode = _activatorUnit.Value.CurrentSpeakMode;
                if (mode == HostAudioActivatorUnit.SpeakModeEnum.Stream)
                    return SpeakMode.Stream;
                return SpeakMode.Core;
            }
            private set
            {
                if (value==SpeakMode.Stream)
                    _activatorUnit.Value.CurrentSpeakMode = HostAudioActivatorUnit.SpeakModeEnum.Stream;
                else
                    _activatorUnit.Value.CurrentSpeakMode = HostAudioActivatorUnit.SpeakModeEnum.Core;
            }
        }

        public string SinkEndpoint
        {
            get { return _sinkEndpoint; }
        }

        /// <summary>
        /// Builds a new array on each read, with one entry per player; reading Value creates any
        /// player that has not been built yet.
        /// </summary>
        public IControlledMediaSource[] AudioSources
        {
            get
            {
                return _playerUnit.Players.Select(player => new AudioSource {MediaEndpoint = player.Value.MediaEndpoint, StateControl = player.Value.StateControl, MediaFile = player.Value.AudioFile}).ToArray();
            }
        }


        /// <summary>
        /// Disposes the player subscriptions first, then the base class, then the monitor
        /// subscription and the activator.
        /// </summary>
        protected override void OnDisposing()
        {
            foreach (var subcription in _playerSubcriptions)
            {
                subcription.Value.Dispose();
            }
            
            _playerSubcriptions.Clear();
            base.OnDisposing();
            
            _monitorEventsSubsc.Dispose();
            _activatorUnit.Value.OnDisposing();
        }

        /// <summary>
        /// Removes this notifier from the host's audio notifier collection once its configuration
        /// is gone.
        /// </summary>
        protected override void OnConfigurationRemoved()
        {
            HostImpl.AudioNotifiers.Remove(this);
        }

        /// <summary>
        /// Keeps a state control switched on for the life of a test and switches it off on Dispose;
        /// in stream mode it also connects the audio endpoint live to a monitor container on the
        /// first audio channel.
        /// </summary>
        class NotifierTestControler : INotifierTestControler
        {
            bool _state;
            private SourceToMonitorBinding _clientMonitorBinding;
            private StateControl _stateControl;
            private readonly string _sccId = Guid.NewGuid().ToString();
            public NotifierTestControler(Host host, string stateControl, string audioEndpoint, SpeakMode mode, short volume)
            {
                if (mode == SpeakMode.Stream)
                {
                    _clientMonitorBinding = new SourceToMonitorBinding(new MonitorContainer(host.CorbaRoot,null), Channels.eAudio1, audioEndpoint);
                    // Volume goes into the port parameters before the connection goes live.
                    _clientMonitorBinding.SetPortParams(new garvito.ru.MMSS.MonitorR.PortParams.Audio(volume, 0));
                    _clientMonitorBinding.ConnectLive();
                }
                _stateControl = new StateControl(host.AdminHelper.ConfigContainer, stateControl, host.MultiplexerEvents, Root.ClientID, host);
                _stateControl.CurrentSwitch = CommonNotification.StateControlSwitch.scON;
                // Success is read back from the state control after switching, not assumed from
                // the assignment.
                _state = _stateControl.CurrentState == CommonNotification.StateControlSwitch.scON;
                // On failure the constructor calls Dispose to switch off and disconnect before
                // throwing; Test and Play then log the exception and return null.
                if (!_state)
                {
                    Dispose();
                    throw new ApplicationException("Can't start HostAudioNotifier test");
                }
            }


            /// <summary>
            /// Returns OK while the switch is confirmed on and Dispose has not run, and Error after
            /// that.
            /// </summary>
            public NotifierTestResult Poll()
            {
                if (!_state)
                    return NotifierTestResult.Error;
                return NotifierTestResult.OK;
            }


            /// <summary>
            /// Errors from switching off or disconnecting are logged rather than thrown. _state is
            /// cleared either way, so later polls report Error.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    _stateControl.CurrentSwitch= CommonNotification.StateControlSwitch.scOFF;
                    if (_clientMonitorBinding != null)
                    {
                        _clientMonitorBinding.Disconnect(true);
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e);
                }
                _state = false;
            }
        }
    }

    /// <summary>The viewports of the monitor the audio test plays on, which holds nothing else.</summary>
    internal static class Channels { public const int eAudio1 = 0; }
}
