/*
 * Tracks whether an I/O device channel is active, based on its rays and relays, and converts
 * joystick state from the multiplexer into StateChanged events. It also requests the unit's remote
 * settings. The constructor subscribes to each child's IsActivatedChanged and, for joystick
 * channels, to joystick state keyed by Name. OnDisposing removes these handlers. Children added
 * later must go through AddRay or AddRelay so they are subscribed too. Remote settings results
 * arrive through RequestRemoteSettingsCompleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.BusinessLayer.Impl.Generic;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;

namespace garvito.ngp.BusinessLayer.Impl
{
    using Castle.Core.Internal;
    using Drarerex.Ngp.BusinessLayer.Configuration.NGPConfiguration;

    internal sealed class IoDeviceChannel : EquipmentEventComponent<IoDeviceUnit>, IIoDeviceChannel
    {
        /// <summary>
        /// An incoming axis whose Type matches neither of these strings is dropped from the
        /// converted event.
        /// </summary>
        const string AXIS_ANALOG_TYPE = "analogType";
        const string AXIS_DISCRETE_TYPE = "discreteType";
        
        readonly EventReceiver.Subscription _joystickEventsSubscription;

        public object Clone()
        {
            // Passing null providers gives the copy its own empty ray and relay sets. If joystick
            // is supported, the copy also makes its own joystick subscription.
            return new IoDeviceChannel(ServiceComponent as IpDevice, Name, DisplayName, null, null, Unit, IsJoystickSupported);
        }

        public IoDeviceChannel(IpDevice ipDevice, string accessPoint, string friendlyNameOffer, ITypedServiceProvider<IRay> rays, ITypedServiceProvider<IRelay> relays, garvito.ngp.Common.Lazy<IoDeviceUnit> unit, bool joystickSupports)
            : base(ipDevice, accessPoint, Utils.ComplexAccessPoint2Id(accessPoint), friendlyNameOffer, unit)
        {
            // Null providers become empty ones, so ForEach, Any and Add never see null.
            Rays = rays ?? new TypedServiceProvider<IRay>();
            Relays = relays ?? new TypedServiceProvider<IRelay>();

            Rays.ForEach(ray => ray.IsActivatedChanged += childOnIsActivatedChanged);
            Relays.ForEach(relay => relay.IsActivatedChanged += childOnIsActivatedChanged);
            // This runs before IsJoystickSupported is assigned, so at construction the joystick
            // term is false and only the children decide the value.
            updateIsActivated();

            IsJoystickSupported = joystickSupports;
            if (IsJoystickSupported)
            {
                // Joystick events are filtered by this channel's Name. The subscription is kept so
                // OnDisposing can release it.
                _joystickEventsSubscription = HostImpl.MultiplexerEvents.Subscribe<JoystickStateEventArgs>(Name,
                    delegate (object sender, JoystickStateEventArgs args)
                {
                    // The handler is copied to a local first. With no subscriber, the conversion
                    // is skipped entirely.
                    var handler = StateChanged;
                    if (handler != null)
                    {
                        var newArgs = new JoystickEventArgs();
                        // Button state passes through unchanged; only axes are converted.
                        newArgs.PressedButtons = args.PressedButtons;
                        foreach (var axe in args.Axes)
                        {
                            var newAxe = new JoystickAxis();
                            if (axe.Type == AXIS_ANALOG_TYPE)
                            {
                                newAxe.Type = EAxisTypes.Analog;
                            }
                            else if (axe.Type == AXIS_DISCRETE_TYPE)
                            {
                                newAxe.Type = EAxisTypes.Discrete;
                            }
                            else
                            {
                                // An axis with any other type is omitted. For example, with two
                                // incoming axes where one is unrecognised, the event carries only
                                // one axis.
                                continue;
                            }
                            newAxe.Value = axe.Value;
                            newAxe.Name = axe.Name;
                            newArgs.Axes.Add(newAxe);
                        }

                        handler(this, newArgs);
                    }
                });
            }
        }

        public ITypedServiceProvider<IRay> Rays { get; private set; }

        public ITypedServiceProvider<IRelay> Relays { get; private set; }

        protected override void OnDisposing()
        {
            Rays.ForEach(ray => ray.IsActivatedChanged -= childOnIsActivatedChanged);
            Relays.ForEach(relay => relay.IsActivatedChanged -= childOnIsActivatedChanged);
            // The field stays null when the channel is not a joystick channel.
            if (_joystickEventsSubscription != null)
            {
                _joystickEventsSubscription.Dispose();
            }
        }

        private void childOnIsActivatedChanged(object sender, EventArgs eventArgs)
        {
            updateIsActivated();
        }

        private void updateIsActivated()
        {
            // Without joystick support, the result is true exactly when some ray or relay is
            // active; one relay going inactive as the last active child makes it false. With
            // joystick support, a true value stays true even when every child becomes inactive.
            IsActivated = (IsActivated && IsJoystickSupported) || Rays.Any(r => r.IsActivated) || Relays.Any(r => r.IsActivated);
        }

        internal void AddRay(IRay ray)
        {
            Rays.Add(ray);
            // Subscribing keeps later changes of this child feeding the recomputation. The
            // immediate update covers a child that is already active.
            ray.IsActivatedChanged += childOnIsActivatedChanged;
            updateIsActivated();
        }

        internal void AddRelay(IRelay relay)
        {
            Relays.Add(relay);
            relay.IsActivatedChanged += childOnIsActivatedChanged;
            updateIsActivated();
        }

        public bool IsJoystickSupported { get; private set; }

        public Dictionary<string, string> Axes
        {
            get
            {
                // Keys are the axis Values and values are the Names. A duplicate Value makes
                // ToDictionary throw.
                return Unit.Value.Axes.ToDictionary(a => a.Value, a => a.Name);
            }
        }

        public Dictionary<int, string> Buttons
        {
            get
            {
                // Each button Value must parse as an int, or int.Parse throws. Duplicate numbers
                // make ToDictionary throw.
                return Unit.Value.Buttons.ToDictionary(b => int.Parse(b.Value), b => b.Name);
            }
        }

        public event EventHandler<JoystickEventArgs> StateChanged;

        public void RequestRemoteSettings()
        {
            IoDeviceUnit unit = Unit.Value;
            if (unit == null)
            {
                Log.Error("RequestRemoteSettings failed - Unit doesn't exist");
                // Invalid input is reported synchronously through the completion event with
                // InputInvalid, and the helper is never called.
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.InputInvalid);
                return;
            }
            if (!unit.Enabled)
            {
                Log.Error("RequestRemoteSettings failed - trying to request settings from disabled object");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.InputInvalid);
                return;
            }
            // For example, a unit Id of 7 yields "ioDevice:7".
            string objectId = string.Format("ioDevice:{0}", unit.Id);
            Log.Debug("RequestRemoteSettings " + objectId);
            // The event's current delegate is passed by value, so only subscribers present at this
            // moment receive the helper's completion.
            RemoteSettingsHelper.RequestRemoteSettings(objectId, this, ServiceComponent as IpDevice, unit, RequestRemoteSettingsCompleted);
        }

        public event EventHandler<RequestRemoteSettingsCompletedEventArg> RequestRemoteSettingsCompleted;

        private void notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult result)
        {
            EventHandler<RequestRemoteSettingsCompletedEventArg> handler = RequestRemoteSettingsCompleted;
            if (handler != null)
            {
                handler(this, new RequestRemoteSettingsCompletedEventArg(result));
            }
        }
    }
}
