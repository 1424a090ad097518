/*
 * Adapts a speaker unit into a notifier whose audio comes from file players attached to one sink
 * access point. The constructor builds a multi-player unit for that sink and keeps display names
 * in sync with the speaker unit. AddAudioSource adds a lazily created player for each new state
 * control and subscribes to infra-server status for it. A completed status reloads the matching
 * player. Test, microphone grabbing and busy checks all target the same sink endpoint, and
 * OnDisposing releases the subscriptions, the player unit and the speaker-unit handlers.
 */
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class AudioNotifier : DeviceNotifierBase<SpeakerUnit>, ISpeaker, ISinkEndpointAudioNotifier, IRemoteSettingsRequester
    {
        private readonly string _sinkAccessPoint;
        private readonly MultiPlayerUnit _playerUnit;
        private readonly garvito.ngp.Common.Lazy<ActivatorUnit> _activatorUnit;
        private readonly Robust<garvito.ru.MMSS.SinkEndpoint> _sinkEndpoint;
        private readonly object _lock = new object();
        /// <summary>
        /// Holds one subscription per audio source added through AddAudioSource; OnDisposing
        /// disposes each one and then clears the list.
        /// </summary>
        private IList<EventReceiver.Subscription> _infraSubcriptions = new List<EventReceiver.Subscription>();

        public AudioNotifier(IpDevice ipDevice, Host host, string speakerAccessPoint, 
            string friendlyName, garvito.ngp.Common.Lazy<SpeakerUnit> unit)
            : base(ipDevice, NotifierType.Speaker, speakerAccessPoint, friendlyName, unit)
        {
            _sinkAccessPoint = speakerAccessPoint;
            // The player unit is created before the speaker-unit hookup below, because
            // speakerUnitAcquired reads its DisplayName.
            _playerUnit = new MultiPlayerUnit(HostImpl.AdminHelper, _sinkAccessPoint, HostImpl.MainEventChannelAccessPoint);
            // The Acquired handler covers a unit acquired later, and the direct call covers a unit
            // that is already acquired when the notifier is constructed.
            unit.Acquired += speakerUnitAcquired;
            if(unit.IsAcquired)
            {
                speakerUnitAcquired();
            }
           
            // The activator is built only on first access to Value, from CollectComponentUnits;
            // Reload checks IsAcquired so that it never forces creation.
            _activatorUnit = new garvito.ngp.Common.Lazy<ActivatorUnit>(() => new ActivatorUnit(unit.Value, _playerUnit));
            _sinkEndpoint = new Robust<garvito.ru.MMSS.SinkEndpoint>(() => host.AdminHelper.ResolveObject(_sinkAccessPoint) as garvito.ru.MMSS.SinkEndpoint);
        }

        public void AddAudioSource(string playerStateControl)
        {
            // Sources are de-duplicated by state control, so adding the same reference twice
            // leaves the players and subscriptions unchanged; the check reads Value on every
            // existing player.
            if (!_playerUnit.Players.Any(p => p.Value.StateControl == playerStateControl))
            {
                _playerUnit.Players.Add(new garvito.ngp.Common.Lazy<AVIFilePlayerUnit>(() => new AVIFilePlayerUnit(HostImpl.AdminHelper, 
                    playerStateControl, _sinkAccessPoint, HostImpl.MainEventChannelAccessPoint, false)));
                // The subscription is keyed by the federal application name parsed from the state
                // control, which is what onStateChanged later matches against.
                _infraSubcriptions.Add(HostImpl.InfraServerEvents.Subscribe<InfraItemStatusArgs>(ObjectName.Parse(playerStateControl).FederalApplicationName, onStateChanged));
            }
        }

        private void onStateChanged(object sender, InfraItemStatusArgs s)
        {
            var status = s.ItemStatus;
            // The lock keeps a reload from one status event from overlapping a reload from
            // another.
            lock (_lock)
            {
                // Only a completed item triggers a reload; every other status is ignored.
                if (status.Status == garvito.ru.InfraServer.EStatus.enItemCompleted)
                {
                    Log.Info("[PacketRevision] onConfigurationChanged name {0} revision {1}", Name, status.Changeset);
                    // A player matches when the federal name parsed from its Uid equals the item
                    // name, and a status for an unknown item changes nothing.
                    var player = _playerUnit.Players.FirstOrDefault(p => String.Equals(ObjectName.Parse(p.Value.GetUid()).FederalApplicationName, status.ItemName));
                    if (player != null)
                    {
                        player.Value.Load();
                    }
                }
            }
        }

        private void speakerUnitAcquired()
        {
            // The initial name flows from the player unit to the speaker unit inside a
            // BeginInit/FinishInit bracket.
            Unit.Value.BeginInit();
            Unit.Value.DisplayName = _playerUnit.DisplayName;
            Unit.Value.FinishInit();
            // After the initial copy, names flow the other way, from the speaker unit to the
            // player unit.
            Unit.Value.PropertyChanged += speakerUnitPropertyChanged;
        }

        private void speakerUnitAcquired(object sender, EventArgs e)
        {
            speakerUnitAcquired();
        }

        private void speakerUnitPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both names are copied whenever either of them changes, so the player unit never
            // holds a mix of old and new names.
            if("DisplayName" == e.PropertyName || "DisplayNameShort" == e.PropertyName) 
            {
                var unit = sender as SpeakerUnit;
                _playerUnit.DisplayName = unit.DisplayName;
                _playerUnit.DisplayNameShort = unit.DisplayNameShort;
            }
        }
        public string StateControlAP
        {
            get
            {
                // Only the first player is reported, and an empty string is returned when no
                // source has been added.
                return _playerUnit.Players.Count > 0 ? _playerUnit.Players.First().Value.StateControl : string.Empty;
            }
        }
        public string AudioSourceAP
        {
            get
            {
                return _playerUnit.Players.Count > 0 ? _playerUnit.Players.First().Value.MediaEndpoint : string.Empty;
            }
        }

        public string SinkEndpointAP
        {
            get
            {
                return _sinkAccessPoint;
            }
        }

        /// <summary>
        /// The controller constructor throws when the state control does not switch on, so a failed
        /// test is logged and returns null.
        /// </summary>
        public override INotifierTestControler Test(params object[] parameters)
        {
            try
            {
                return new NotifierTestControler(HostImpl, AudioSourceAP, SinkEndpointAP, StateControlAP);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
            return null;
        }

        /// <summary>
        /// The constructor connects the sink to the source, switches the state control on and
        /// starts keep-alives. Clean, run from Dispose or from a failed keep-alive, undoes all of
        /// this exactly once.
        /// </summary>
        private class NotifierTestControler : INotifierTestControler
        {
            public delegate void StateControlFunction();

            private readonly string _sccId = Guid.NewGuid().ToString();
            private readonly Robust<garvito.ru.MMSS.SinkEndpoint> _sinkEndpoint;
            private readonly object _syncState = new object();
            private int _connectionHanle;
            private Timer _keepAliveTimer;
            private bool _cleanedUp;
            private StateControl _stateControl;

            public NotifierTestControler(Host host, string sourceEndpointRef, string sinkEndpointRef, string stateControlRef)
            {
                _stateControl = new StateControl(host.AdminHelper.ConfigContainer, stateControlRef, host.MultiplexerEvents, Root.ClientID, host);
                _sinkEndpoint = new Robust<garvito.ru.MMSS.SinkEndpoint>(() => host.AdminHelper.ResolveObject(sinkEndpointRef) as garvito.ru.MMSS.SinkEndpoint);
                _keepAliveTimer = new Timer();
                _keepAliveTimer.Elapsed += handleKeepAlive;
                // The keep-alive interval is taken from the endpoint before the connection is
                // opened, and the timer only starts once the switch succeeds.
                _sinkEndpoint.ExecuteMethod(sinkEndpoint =>
                {
                    _keepAliveTimer.Interval = sinkEndpoint.KeepAliveMilliseconds;
                });
                _sinkEndpoint.ExecuteMethod(sinkEndpoint =>
                {
                    // The returned handle is needed later for both KeepAlive and Disconnect.
                    _connectionHanle = sinkEndpoint.ConnectByNameRef(sourceEndpointRef, 1);
                    Log.Info("SinkEndpoint initialized new connection. handle {0}", _connectionHanle);
                });
                _stateControl.CurrentSwitch = CommonNotification.StateControlSwitch.On;
                // If the switch does not reach On, Clean disconnects and switches off before the
                // exception propagates to Test.
                if(_stateControl.CurrentState != CommonNotification.StateControlSwitch.On)
                {
                    Clean();
                    throw new ApplicationException("Can't start SinkEndpointAudioNotifier test");
                }
                _keepAliveTimer.Start();
            }
            /// <summary>
            /// The test stays InProcess until Clean has run, either on Dispose or after a
            /// keep-alive failure.
            /// </summary>
            public NotifierTestResult Poll()
            {
                if(!_cleanedUp)
                {
                    return NotifierTestResult.InProcess;
                }
                return NotifierTestResult.Ok;
            }

            public void Dispose()
            {
                Clean();
            }

            private void Clean()
            {
                // The lock and the _cleanedUp flag make Clean idempotent, so a concurrent Dispose
                // and keep-alive failure tear down only once.
                lock (_syncState)
                {
                    if (_cleanedUp)
                        return;
                    _keepAliveTimer.Stop();
                    _keepAliveTimer.Elapsed -= handleKeepAlive;
                    _keepAliveTimer.Dispose();

                    // A disconnect error is only logged, so the switch-off and the flag still
                    // follow.
                    _sinkEndpoint.ExecuteMethod(sinkEndpoint =>
                    {
                        sinkEndpoint.Disconnect(_connectionHanle);
                    }, e =>
                    {
                        Log.Error(e, "SinkEndpoint disconnect returns error. Connection handle: {0}", _connectionHanle);
                    });
                   
                    _stateControl.CurrentSwitch = CommonNotification.StateControlSwitch.Off;
                    _cleanedUp = true;
                }
            }
            private void handleKeepAlive(object source, ElapsedEventArgs e)
            {
                _sinkEndpoint.ExecuteMethod(sinkEndpoint =>
                {
                    sinkEndpoint.KeepAlive(_connectionHanle);
                }, ex =>
                {
                    // A failed keep-alive ends the test, because Clean stops the timer and Poll
                    // then reports Ok.
                    Log.Error(ex, "SinkEndpoint KeepAlive returns error. Give up sending keep-alive any further. Connection handle: {0}", _connectionHanle);
                    Clean();
                });
            }
        }

        public void RequestRemoteSettings()
        {
            // A missing or disabled unit raises the completion event synchronously with JobFailed
            // instead of starting a request.
            SpeakerUnit unit = Unit.Value;
            if(unit == null) {
                Log.Error("RequestRemoteSettings failed - unit doesn't exist");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.JobFailed);
                return;
            }

            if(!unit.Enabled) {
                Log.Error("RequestRemoteSettings failed - trying to request settings from disabled object");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.JobFailed);
                return;
            }

            // For a unit with Id 7 this produces "audioDestination:7".
            var destinationString = string.Format("audioDestination:{0}", unit.Id);

            // Passing RequestRemoteSettingsCompleted hands over the handlers attached at this
            // moment, not the event itself.
            Generic.RemoteSettingsHelper.RequestRemoteSettings(destinationString, this, ServiceComponent as IpDevice, unit, RequestRemoteSettingsCompleted);
        }

        public event EventHandler<RequestRemoteSettingsCompletedEventArg> RequestRemoteSettingsCompleted;

        private void notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult result)
        {
            // Copying the handler first means a subscriber removed concurrently cannot cause a
            // null invocation.
            var handler = RequestRemoteSettingsCompleted;
            handler?.Invoke(this, new RequestRemoteSettingsCompletedEventArg(result));
        }

        protected override List<Drarerex.Ngp.BusinessLayer.Configuration.IUnit> CollectComponentUnits(List<Drarerex.Ngp.BusinessLayer.Configuration.IUnit> listToChain)
        {
            // Reading Value here creates the activator on first collection; the activator comes
            // first, then the player unit.
            listToChain.AddRange(new Drarerex.Ngp.BusinessLayer.Configuration.IUnit[] { _activatorUnit.Value });
            listToChain.AddRange(new Drarerex.Ngp.BusinessLayer.Configuration.IUnit[] { _playerUnit });
            return listToChain;
        }

        protected override void Reload()
        {
            // Only an activator that has already been created is reloaded, before the base reload
            // runs.
            if(_activatorUnit.IsAcquired)
            {
                _activatorUnit.Value.Load();
            }
            base.Reload();
        }

       
            public IDisposable GrabAudioFromMicrophone(int deviceId, int sensitivity)
        {
            // The returned connection ends the capture when disposed, and its constructor throws
            // when the native side returns no handle.
            return new LiveAudioGrabConnection(HostImpl.CorbaRoot, _sinkAccessPoint, deviceId, sensitivity);
        }

        public bool IsBusy
        {
            get
            {
                // A disabled unit is never reported busy, and the endpoint is not queried.
                if(!Unit.Value.Enabled)
                    return false;
                // The result stays false unless the callback runs and the endpoint reports busy.
                var result = false;
                _sinkEndpoint.ExecuteMethod(sinkEndpoint =>
                {
                    result = sinkEndpoint.isBusy(2);
                });
                return result;
            }
        }

        public string SinkEndpoint
        {
            get { return _sinkAccessPoint; }
        }

        public IControlledMediaSource[] AudioSources
        {
            get
            {
                // A new array of AudioSource snapshots is built on every read, so later changes to
                // the players are not reflected in it.
                return _playerUnit
                    .Players.Select(player => new AudioSource {
                        MediaEndpoint = player.Value.MediaEndpoint,
                        StateControl = player.Value.StateControl,
                        MediaFile = player.Value.AudioFile
                    })
                    .ToArray();
            }
        }

        protected override void OnDisposing()
        {
            // Subscriptions are removed before the player unit is disposed, so a late status event
            // does not reach a disposed player.
            foreach (var subscription in _infraSubcriptions)
            {
                subscription.Dispose();
            }
            _infraSubcriptions.Clear();
            _playerUnit.Dispose();
            Unit.Acquired -= speakerUnitAcquired;
            if(Unit.IsAcquired)
            {
                // The property handler is detached only when a unit exists, since it is attached
                // only in speakerUnitAcquired.
                Unit.Value.PropertyChanged -= speakerUnitPropertyChanged;
            }
            base.OnDisposing();
        }
    }
}
