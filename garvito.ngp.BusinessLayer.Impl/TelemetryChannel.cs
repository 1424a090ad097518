/*
 * Exposes one telemetry channel to the business layer. Session, position, preset, tour and
 * auxiliary-operation calls go to a remote Telemetry object resolved lazily through Robust, and
 * tag-and-track commands go to an Observer found through trading offers. The constructor reads
 * capabilities from the first TelemetryControl offer and optionally creates a patrol StateControl.
 * It also hooks the configuration unit's acquisition and subscribes to multiplexer track and
 * equipment events. Once the unit is acquired, its saves push tag-and-track mode and frequency to
 * the observer, and equipment events keep a lock-guarded tour-state map and raise tour events;
 * OnDisposing detaches all of this. TelemetryValueStorage is a small change detector for pan,
 * tilt, zoom, iris and focus readings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer.Impl.Generic;
using omg.org.CosTrading;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ngp.BusinessLayer.Impl.Generic;
using garvito.ngp.BusinessLayer.Oam;
using garvito.ngp.Common;
using garvito.ngp.Component;
using garvito.ru.Equipment;
using garvito.ru.Equipment.Telemetry_package;
using garvito.ru.Notification.StateControl_package;
using ConfiguratorInterface;
using Logging = garvito.ngp.Common.Logging;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Description of ITelemetry.
    /// </summary>
    internal class TelemetryChannel : EquipmentEventComponent<TelemetryUnit>, ITelemetry
    {
        /// <summary>
        /// Kept only to hand to RemoteSettingsHelper when remote settings are requested.
        /// </summary>
        private readonly IpDevice _ipDevice;
        /// <summary>
        /// Wraps a deferred lookup of the remote Telemetry by access point; the lambda runs inside
        /// Robust, and the "as" cast yields null if the found object is not a Telemetry.
        /// </summary>
        private readonly Robust<Telemetry> _telemetry;
        /// <summary>
        /// Stays null when no TelemetryControl offer exists; unitAcquired checks for null and then
        /// hides the save-presets-on-device option.
        /// </summary>
        private readonly TelemetryCapablities _telemetryCapabilities;
        /// <summary>
        /// Kept so OnDisposing can end the multiplexer subscriptions created at the end of the
        /// constructor.
        /// </summary>
        private readonly EventReceiver.Subscription _trackChangedSubscr;
        private readonly EventReceiver.Subscription _equipmentChangeSubscr;

        /// <summary>
        /// Fresh GUID used as the patrol StateControl id; set only when a PTZ access point is
        /// given, and written to the logs on creation and disposal.
        /// </summary>
        private string _patrolModeID;
        /// <summary>
        /// Null when no PTZ access point was given, and reset to null on disposal, so Patrol can
        /// return null.
        /// </summary>
        private StateControl _patrolMode;
        /// <summary>
        /// Built on first access of Observer; unitSaved sets it back to null when the tracker list
        /// is empty so the offer search runs again.
        /// </summary>
        private Robust<Observer> _observer;
        /// <summary>
        /// Tour name to last reported state, filled only by tour_state_changed events; GetTourState
        /// and onEquipmentChanged both lock on the dictionary itself.
        /// </summary>
        private Dictionary<string, ETourState> _tourStates = new Dictionary<string, ETourState>();
        /// <summary>
        /// Serializes reads and writes of TagTrackTrackers so an assignment and its Save are not
        /// interleaved with another access.
        /// </summary>
        private object _trackerLock = new object();

        public TelemetryChannel(IpDevice ipDevice, string accessPoint, string friendlyName, string accessPointPtz, Common.Lazy<TelemetryUnit> unit)
            : base(ipDevice, accessPoint, Utils.SimpleAccessPoint2Id(accessPoint), friendlyName, unit)
        {
            _ipDevice = ipDevice;
            _telemetry = new Robust<Telemetry>(() => HostImpl.AdminHelper.ConfigContainer.FindExternalObject(accessPoint) as Telemetry);

            // Only the first matching offer is used for capabilities; further offers for the same
            // access point are ignored.
            Offer[] offers = HostImpl.TradingHelper.GetApplicationOffersByAccessPoint(ThOfferType.Make("TelemetryControl"), accessPoint);
            if (offers.Any())
            {
                _telemetryCapabilities = new TelemetryCapablities(offers[0]);
            }
            else
            {
                Logging.Log.Info("Can't create telemetry capabilities. No telemetry offers found");
            }

            // A null or empty PTZ access point leaves both patrol fields null.
            if (!string.IsNullOrEmpty(accessPointPtz))
            {
                _patrolModeID = Guid.NewGuid().ToString();
                Logging.Log.Debug("_patrolMode created with id: {0}", _patrolModeID);
                _patrolMode = new StateControl(HostImpl.AdminHelper.ConfigContainer, accessPointPtz, HostImpl.MultiplexerEvents, _patrolModeID, EPriority.ePR_MEDIUM, true);
            }

            // Handles both orders: if the unit is already acquired the setup runs now, otherwise
            // the Acquired event runs it later.
            unit.Acquired += unitAcquired;
            if (unit.IsAcquired)
            {
                unitAcquired();
            }

            // Name from the base component is used as the subscription key; both subscriptions
            // live until OnDisposing.
            _trackChangedSubscr = HostImpl.MultiplexerEvents.Subscribe<TrackChangedEventArgs>(Name, onTagTrackChanged);
            _equipmentChangeSubscr = HostImpl.MultiplexerEvents.Subscribe<EquipmentStateControlChangeEventArgs>(Name, onEquipmentChanged);
        }

        public ETourState GetTourState(string name)
        {
            lock (_tourStates)
            {
                // For a tour never reported by an event the result is the zero value of
                // ETourState.
                ETourState result = 0;
                _tourStates.TryGetValue(name, out result);
                return result;
            }
        }

        public Robust<Observer> Observer
        {
            get
            {
                // Not locked, so concurrent first accesses may each build a wrapper; the offer
                // search itself is deferred into the Robust factory.
                if (_observer == null)
                {
                    _observer = new Robust<Observer>(() =>
                    {
                        // Picks TagAndTrackPro offers whose telemetry_control property equals this
                        // channel's Name, then resolves the first one's access_point to an
                        // Observer.
                        Offer[] offers = HostImpl.TradingHelper.GetApplicationOffersByPredicate(
                            ThOfferType.Make("TagAndTrackPro"),
                            offer => offer.GetPropertyValue("telemetry_control", false) as string == Name);

                        if (offers.Any())
                        {
                            return HostImpl.AdminHelper.ConfigContainer.FindExternalObject(offers[0].GetPropertyValue("access_point", false) as string) as Observer;
                        }

                        // With no matching offer the factory returns null and the failure is only
                        // logged at info level.
                        Logging.Log.Info("[TelemetryChannel]: TelemetryChannel - can't create tag and track observer. No telemetry offers found");
                        return null;
                    });
                }
                return _observer;
            }
        }

        /// <summary>
        /// Raised from unitPropertyChanged whenever the unit reports a change of its Presets
        /// property.
        /// </summary>
        public event EventHandler PresetCollectionUpdated;

        /// <summary>
        /// Re-raised with this channel as sender for each TrackChangedEventArgs delivered to the
        /// subscription made in the constructor.
        /// </summary>
        public event EventHandler<TrackChangedEventArgs> TagTrackChanged;

        /// <summary>
        /// событие изменения состояния тура
        /// </summary>
        public event EventHandler<TourChangedEventArgs> TourChanged;
        /// <summary>
        /// Raised for telemetry equipment events whose "event" value is "tour_list_changed",
        /// passing the original equipment event args.
        /// </summary>
        public event EventHandler TourListChanged;

        public TelemetrySessionAvailableResult IsSessionAvailable(int priority)
        {
            // usi and isAvailable keep these initial values when the remote call does not
            // complete, and the result is built from them regardless.
            UserSessionInformation usi = default(UserSessionInformation);
            bool isAvailable = false;
            _telemetry.ExecuteMethod<bool>(telemetry => isAvailable = telemetry.IsSessionAvailable(priority, out usi));
            Logging.Log.Debug("IsSessionAvailable prior={0}, uname={1}, nname={2}, isAvail={3}",
                              priority, usi.userName, usi.hostName, isAvailable);

            // The owner is reported even when the session is available, giving the caller the
            // current holder's user and host names.
            return new TelemetrySessionAvailableResult(isAvailable, new TelemetrySessionOwner(usi.userName, usi.hostName));
        }

        public AcquireTelemetrySessionResult AcquireSession(int priority)
        {
            // Starts as EC_ERROR so that a failed remote call leads to the owner result rather
            // than a session.
            ErrorCode acquiringSessionResult = ErrorCode.EC_ERROR;
            int sessionId = 0;
            UserSessionInformation usi = default(UserSessionInformation);

            // Identifies this client to the device by the current domain user and this host's
            // name.
            var newSession = new UserSessionInformation();
            newSession.userName = HostImpl.Domain.CurrentUser;
            newSession.hostName = HostImpl.AdminHelper.HostName;

            _telemetry.ExecuteMethod(telemetry => acquiringSessionResult = (ErrorCode) telemetry.AcquireSessionId(newSession, priority, out sessionId, out usi), 
                                     e =>
                                         {
                                             Logging.Log.Error(e, "can't acquire session id");
                                         });
            Logging.Log.Debug("AcquireSession prior={0}, uname={1}, nname={2}, result={3}"
                                , priority, newSession.userName, newSession.hostName, acquiringSessionResult);

            // On success the session wraps the device's session id and shares this channel's
            // Robust telemetry; otherwise only the competing owner from usi is returned.
            if (acquiringSessionResult == ErrorCode.EC_NO_ERROR)
            {
                return new AcquireTelemetrySessionResult(new TelemetryControlSession(sessionId, this, _telemetry), null);
            }
            return new AcquireTelemetrySessionResult(null, new TelemetrySessionOwner(usi.userName, usi.hostName));
        }

        public ITelemetryCapabilities TelemetryCapablities
        {
            get { return _telemetryCapabilities; }
        }

        public AbsolutePositionInformation GetAbsolutePositionInformation()
        {
            AbsolutePosition pos;
            pos = default(AbsolutePosition);
            ErrorCode res = ErrorCode.EC_NO_ERROR;

            // The error delegate forces EC_ERROR, so any failure ends in the zero-position branch
            // below.
            _telemetry.ExecuteMethod(telemetry => res = (ErrorCode)telemetry.GetPositionInformation(out pos),
                                        ex =>
                                        {
                                            Logging.Log.Error("Can't get telemetry position {0}", ex);
                                            res = ErrorCode.EC_ERROR;
                                        });

            // Any code other than EC_NO_ERROR yields (0, 0, 0, 0); e.g. a device code mapping to
            // EC_ERROR never exposes a partially filled pos.
            return res != ErrorCode.EC_NO_ERROR
                    ? new AbsolutePositionInformation(0, 0, 0, 0)
                    : new AbsolutePositionInformation(pos.pan, pos.tilt, pos.zoom, pos.mask);
        }

        public IList<garvito.ru.Equipment.Observer_package.Tracker> TagTrackTrackers
        {
            get
            {
                lock (_trackerLock)
                {
                    return Unit.Value.TagTrackTrackers;
                }
            }
            set
            {
                // Saving inside the lock raises the unit's Saved event, which (once the unit is
                // acquired) runs unitSaved and reconfigures the observer.
                lock (_trackerLock)
                {
                    Unit.Value.TagTrackTrackers = value;
                    Unit.Value.Save();
                }
            }
        }

        public TagTrackPriority TagTrackPriority
        {
            // Read straight from the configuration unit; unitSaved maps this value to an observer
            // mode.
            get { return Unit.Value.TagTrackPriority; }
        }

        public void FollowTrack(string corbaName, int trackId)
        {
            // Goes through the Observer property, so the first call triggers the offer search;
            // failures are only logged.
            Observer.ExecuteMethod(o => o.FollowTrack(corbaName, trackId),
                        e =>
                        {
                            Logging.Log.Error(e, "can't follow the track: {0}:{1}", corbaName, trackId);
                        });
        }

        public void MoveToCoords(string corbaName, float x, float y)
        {
            // Same path as FollowTrack: offer-based observer lookup, with errors logged and not
            // rethrown.
            Observer.ExecuteMethod(o => o.MoveToCoords(corbaName, x, y),
                        e => Logging.Log.Error(e, "Move to coordinates {0}:{1} for track {2} failed", x, y, corbaName));
        }

        public int GetMaxPresetsCount()
        {
            int presetCount = 0;

            _telemetry.ExecuteMethod(
                telemetry =>
                    {
                        // A non-success code resets the count to 0, so callers see 0 both for
                        // device errors and for a count that was never read.
                        var res = (ErrorCode) telemetry.GetMaxPresetsCount(out presetCount);
                        if (res != ErrorCode.EC_NO_ERROR)
                        {
                            Logging.Log.Info("GetMaxPresetsCount failed with error code {0}", res);
                            presetCount = 0;
                        }
                    });

            return presetCount;
        }

        public IDictionary<int, string> GetPresets()
        {
            var res = new Dictionary<int, string>();
            _telemetry.ExecuteMethod(
                    telemetry =>
                        {
                            // The device list replaces the cached presets only if it has at least
                            // one entry; an empty list or a failed call leaves the cache as it
                            // was.
                            PresetInfo[] presets = telemetry.GetPresetsInfo();
                            if (presets.Count() > 0)
                            {
                                Unit.Value.Presets.Clear();
                            }
                            foreach (PresetInfo pr in presets)
                            {
                                DeviceConfiguration.PresetInfo newPI = new DeviceConfiguration.PresetInfo();
                                newPI.label = pr.name;
                                newPI.SavedOnDevice = pr.savedOnDevice;
                                // Absolute pan, tilt and zoom are copied only for presets kept
                                // locally; presets stored on the device carry only their label.
                                if (!newPI.SavedOnDevice)
                                {
                                    newPI.absolutePan = pr.absolutePan;
                                    newPI.absoluteTilt = pr.absoluteTilt;
                                    newPI.absoluteZoom = pr.absoluteZoom;
                                }
                                Unit.Value.Presets.Add(pr.pos, newPI);
                            }
                        },
                        ex => Logging.Log.Info($"GetPresets: {ex.Message}"));

            // The result is always built from the unit's cache, so it reflects the device list
            // when that was fetched and the earlier cache otherwise.
            foreach (var pr in Unit.Value.Presets)
            {
                res.Add(pr.Key, pr.Value.label);
            }
            return res;
        }

        public IList<string> GetAuxiliaryOperations()
        {
            var result = new List<string>();
            // Returns an empty list when the remote call does not run to completion.
            _telemetry.ExecuteMethod(telemetry => result.AddRange(telemetry.GetAuxiliaryOperations()));
            return result;
        }

        public IDictionary<string, ETourState> GetTours()
        {
            var result = new Dictionary<string, ETourState>();
            _telemetry.ExecuteMethod(telemetry =>
                                        {
                                            // Tours are keyed by name; duplicate tour names from
                                            // the device make ToDictionary throw inside the
                                            // delegate.
                                            result = telemetry.GetTours().ToDictionary(t => t.name, t => (ETourState)t.state);
                                        },
                                        ex =>
                                            {
                                                // Null signals failure, distinct from the empty
                                                // dictionary of a device that has no tours.
                                                result = null;
                                                Logging.Log.Info($"GetTours: {ex.Message}");
                                            });

            return result;
        }

        public IDictionary<int, string> GetTourPoints(string tourName)
        {
            var result = new Dictionary<int, string>();
            _telemetry.ExecuteMethod(telemetry =>
            {
                PresetInfo[] points = telemetry.GetTourPoints(tourName);
                foreach (PresetInfo tp in points)
                {
                    // Points are keyed by position, so a repeated position from the device makes
                    // Dictionary.Add throw inside the delegate.
                    result.Add(tp.pos, tp.name);
                }
            },
                                        ex =>
                                        {
                                            // As in GetTours, null marks a failed call while an
                                            // empty dictionary means a tour without points.
                                            result = null;
                                            Logging.Log.Info($"GetTourPoints: {ex.Message}");
                                        });

            return result;
        }

        public string GetPresetLabel(int i)
        {
            // Reads only the local cache filled by GetPresets or AddPresetToConfiguration; it does
            // not query the device.
            return Unit.Value.Presets[i].label;
        }

        public IStateControl Patrol
        {
            get
            {
                return _patrolMode;
            }
        }

        public void AddPresetToConfiguration(int presetIndex, PresetDescription presetDescription)
        {
            var pi = new DeviceConfiguration.PresetInfo();
            pi.label = presetDescription.Label;
            // A null AbsolutePosition means the device stores the position itself; otherwise pan,
            // tilt and zoom are kept in the configuration and sent to the device.
            pi.SavedOnDevice = (presetDescription.AbsolutePosition == null);
            if (!pi.SavedOnDevice)
            {
                pi.absolutePan = presetDescription.AbsolutePosition.Pan;
                pi.absoluteTilt = presetDescription.AbsolutePosition.Tilt;
                pi.absoluteZoom = presetDescription.AbsolutePosition.Zoom;
            }

            // The configuration is saved before the device is told, so a failing ConfigurePreset
            // call still leaves the preset in the saved configuration.
            Unit.Value.SetPreset(presetIndex, pi);
            Unit.Value.Save();

            var sp = new SPreset();
            sp.label = presetDescription.Label;
            sp.savedOnDevice = pi.SavedOnDevice;
            if (!sp.savedOnDevice)
            {
                sp.absolutePan = presetDescription.AbsolutePosition.Pan;
                sp.absoluteTilt = presetDescription.AbsolutePosition.Tilt;
                sp.absoluteZoom = presetDescription.AbsolutePosition.Zoom;
            }

            _telemetry.ExecuteMethod(telemetry => telemetry.ConfigurePreset(presetIndex, sp),
                                     ex => Logging.Log.Error(ex, "Error while configuring preset"));
        }

        public void RequestRemoteSettings()
        {
            var unit = Unit.Value;
            // A missing or disabled unit reports RequestNotPerformed synchronously through the
            // event instead of contacting the device.
            if (unit == null)
            {
                Logging.Log.Error("RequestRemoteSettings failed - unit doesn't exist");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.RequestNotPerformed);
                return;
            }

            if (!unit.Enabled)
            {
                Logging.Log.Error("RequestRemoteSettings failed - trying to request settings from disabled object");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.RequestNotPerformed);
                return;
            }

            string name = string.Format("telemetry:{0}", unit.Id);
            // The request is named "telemetry:" plus the unit id; passing the event field hands
            // over its current delegate, so handlers added later are not included.
            RemoteSettingsHelper.RequestRemoteSettings(name, this, _ipDevice, unit, RequestRemoteSettingsCompleted);
        }
        public event EventHandler<RequestRemoteSettingsCompletedEventArg> RequestRemoteSettingsCompleted;

        private void notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult result)
        {
            // Skipped when nobody subscribed.
            if (RequestRemoteSettingsCompleted != null)
            {
                RequestRemoteSettingsCompleted(this, new RequestRemoteSettingsCompletedEventArg(result));
            }
        }

        /// <summary>
        /// Adapts the Acquired event signature to the parameterless setup below.
        /// </summary>
        private void unitAcquired(object sender, EventArgs e)
        {
            unitAcquired();
        }

        private void unitAcquired()
        {
            Unit.Value.BeginInit();
            // BeginInit and FinishInit bracket the assignment; the option is shown only when
            // capabilities exist and report move or zoom support.
            Unit.Value.SavePresetsOnDeviceVisibility = _telemetryCapabilities != null
                && (_telemetryCapabilities.IsMoveSupported() || _telemetryCapabilities.IsZoomSupported());
            Unit.Value.FinishInit();
            // These handlers are attached only here, which is why OnDisposing detaches them only
            // when the unit is acquired.
            Unit.Value.PropertyChanged += unitPropertyChanged;

            Unit.Value.Saved += unitSaved;
        }


        private void unitSaved(object sender, EventArgs args)
        {
            // reinitialize tag and track observer
            if (Unit.Value.TagTrackTrackers.Count == 0)
            {
                // Dropping the cached wrapper makes the Observer access below build a new one and
                // search the offers again.
                _observer = null;
            }

            // Any priority not listed in the switch keeps eobs_disabled; e.g. Medium maps to
            // eobs_medium and None to eobs_disabled.
            garvito.ru.Equipment.Observer_package.EMode mode = garvito.ru.Equipment.Observer_package.EMode.eobs_disabled;
            switch (Unit.Value.TagTrackPriority)
            {
                case TagTrackPriority.None:
                    mode = garvito.ru.Equipment.Observer_package.EMode.eobs_disabled;
                    break;
                case TagTrackPriority.Low:
                    mode = garvito.ru.Equipment.Observer_package.EMode.eobs_low;
                    break;
                case TagTrackPriority.Medium:
                    mode = garvito.ru.Equipment.Observer_package.EMode.eobs_medium;
                    break;
                case TagTrackPriority.High:
                    mode = garvito.ru.Equipment.Observer_package.EMode.eobs_high;
                    break;
                case TagTrackPriority.VeryHigh:
                    mode = garvito.ru.Equipment.Observer_package.EMode.eobs_very_high;
                    break;
            }

            // Mode and switching frequency are sent in two separate calls, each with its own error
            // logger.
            Observer.ExecuteMethod(o => o.SetMode(mode),
                        e =>
                        {
                            Logging.Log.Error(e, "can't set mode for observer of {0} telemetry", Name);
                        });
            Observer.ExecuteMethod(o => o.SetSwitchingFrequency(Unit.Value.TagTrackFrequency),
                        e =>
                        {
                            Logging.Log.Error(e, "can't set switching frequency for observer of {0} telemetry", Name);
                        });
        }

        private void unitPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to the Presets property are forwarded; all other property names are
            // ignored.
            if ("Presets" == e.PropertyName)
            {
                onPresetCollectionUpdated();
            }
        }

        private void onPresetCollectionUpdated()
        {
            if (PresetCollectionUpdated != null)
            {
                PresetCollectionUpdated(this, EventArgs.Empty);
            }
        }

        private void onTagTrackChanged(object sender, TrackChangedEventArgs e)
        {
            if (TagTrackChanged != null)
            {
                TagTrackChanged(this, e);
            }
        }

        private void onEquipmentChanged(object sender, EquipmentStateControlChangeEventArgs e)
        {
            // Only telemetry events carrying an "event" key are handled; other event values fall
            // through both branches with no effect.
            if (e.Type == EEquipmentEventType.telemetry && e.Data.ContainsKey("event"))
            {
                if (e.Data["event"].ToString() == "tour_list_changed")
                {
                    if (TourListChanged != null)
                    {
                        TourListChanged(this, e);
                    }
                }
                else if(e.Data["event"].ToString() == "tour_state_changed")
                {
                    // tour_state_changed events must carry "name" and "status"; status is parsed
                    // as an int, so "2" becomes (ETourState)2 and non-numeric text makes int.Parse
                    // throw.
                    string name = e.Data["name"].ToString();
                    var status = int.Parse(e.Data["status"].ToString());
                    ETourState state = (ETourState) status;
                    lock (_tourStates)
                    {
                        // Adds unseen tour names, then the assignment records the latest state for
                        // both new and known names.
                        if (!_tourStates.ContainsKey(name))
                        {
                            _tourStates.Add(name, state);
                        }
                        _tourStates[name] = state;
                    }

                    // TourChanged is raised after the lock is released, with the tour name and the
                    // state just stored.
                    if (TourChanged != null)
                    {
                        TourChanged(this, new TourChangedEventArgs(e.Data["name"].ToString(), state));
                    }
                }
            }
        }

        protected override void OnDisposing()
        {
            Logging.Log.Debug("OnDisposing telemetry");
            // Acquired is always detached; Saved and PropertyChanged are detached only when the
            // unit is acquired, because only then were they attached.
            Unit.Acquired -= unitAcquired;
            if (Unit.IsAcquired)
            {
                Unit.Value.Saved -= unitSaved;
                Unit.Value.PropertyChanged -= unitPropertyChanged;
            }

            if (_patrolMode != null)
            {
                // Nulling the field after disposal makes Patrol return null from then on.
                _patrolMode.Dispose();
                _patrolMode = null;
                Logging.Log.Debug("patrolMode  with id = {0} has been disposed", _patrolModeID);
            }

            // Ending both subscriptions stops track and equipment events before the base component
            // is torn down.
            _trackChangedSubscr.Dispose();
            _equipmentChangeSubscr.Dispose();

            base.OnDisposing();
        }

        public bool DiscreteOverContinous
        {
            // Read directly from the configuration unit on every access.
            get { return Unit.Value.DiscreteOverContinous; }
        }

    }

    /// <summary>
    /// Remembers the last pan, tilt, zoom, iris and focus values; each Is*Changed method returns
    /// true and stores the new value when it differs from the stored one, and false otherwise.
    /// </summary>
    internal class TelemetryValueStorage
    {
        /// <summary>
        /// int.MaxValue marks "nothing seen yet", so the first call reports a change unless the
        /// value is int.MaxValue itself; e.g. IsZoomChanged(5) is true, a second IsZoomChanged(5)
        /// is false, and IsZoomChanged(7) is true.
        /// </summary>
        private int _pan = int.MaxValue;
        private int _tilt = int.MaxValue;
        private int _zoom = int.MaxValue;
        private int _iris = int.MaxValue;
        private int _focus = int.MaxValue;

        public bool IsPanTiltChanged(int pan, int tilt)
        {
            // Pan and tilt are compared as a pair: a change in either one stores both and returns
            // true.
            if (_pan == pan && _tilt == tilt)
            {
                return false;
            }

            _pan = pan;
            _tilt = tilt;
            return true;
        }

        public bool IsZoomChanged(int zoom)
        {
            if (_zoom == zoom)
            {
                return false;
            }

            _zoom = zoom;
            return true;
        }

        public bool IsIrisChanged(int iris)
        {
            if (_iris == iris)
            {
                return false;
            }

            _iris = iris;
            return true;
        }

        public bool IsFocusChanged(int focus)
        {
            if (_focus == focus)
            {
                return false;
            }

            _focus = focus;
            return true;
        }
    }
}
