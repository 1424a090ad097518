/*
 * Exposes one relay output of an IP device as a component whose switch state is driven through a
 * StateControl created for its access point. State changes from the StateControl are re-raised
 * with the relay as sender. A remote settings request is handed to a shared helper together with
 * the completion event. The StateControl is subscribed in the constructor and is unsubscribed and
 * disposed in OnDisposing, before the base class tears down.
 */
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using System;
using garvito.ngp.BusinessLayer;
using CommonNotification;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class Relay : EquipmentEventComponent<RelayUnit>, IRelay
    {
        IpDevice _ipDevice;
        /// <summary>
        /// Cached display id, built on the first read of DisplayId.
        /// </summary>
        string _displayId;
        private StateControl _stateControl;

        public Relay(
            IpDevice ipDevice, 
            string accessPoint, 
            string friendlyNameOffer,
            garvito.ngp.Common.Lazy<RelayUnit> lazyRelayUnit)
            :
            base(
            ipDevice,
            accessPoint,
            Utils.ComplexAccessPoint2Id(accessPoint),
            friendlyNameOffer,
            lazyRelayUnit)
        {
            _ipDevice = ipDevice;
            // The StateControl is created per access point and owned by this relay; OnDisposing
            // disposes it.
            _stateControl = new StateControl(HostImpl.AdminHelper.ConfigContainer, accessPoint, HostImpl.MultiplexerEvents, Root.ClientID, HostImpl);
            _stateControl.StateChanged += onStateChanged;
        }

        /// <summary>
        /// Переключить реле в новое состояние через контрол состояния
        /// </summary>
        public CommonNotification.StateControlSwitch SwitchState
        {
            set
            {
                // A switch is requested by setting the StateControl's default state; the property
                // has no getter.
                _stateControl.DefaultState = value;
            }
        }

        /// <summary>
        /// Текущее состояние реле.
        /// </summary>
        public CommonNotification.StateControlSwitch CurrentState
        {
            get
            {
                // A disabled unit always reports Off, whatever state the StateControl holds.
                if (Unit.Value == null || !Unit.Value.Enabled)
                {
                    return StateControlSwitch.Off;
                }
                return _stateControl.CurrentState;
            }
        }

        /// <summary>
        /// Событие состояния реле.
        /// </summary>
        public event EventHandler<StateChangeEventArgs> StateChanged;

        /// <summary>
        /// Обработчик событий от контрола состояния.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onStateChanged(object sender, StateChangeEventArgs e)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null invocation.
            EventHandler<StateChangeEventArgs> handler = StateChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Запустить запрос на получения настроек оборудования.
        /// </summary>
        public void RequestRemoteSettings()
        {
            RelayUnit unit = this.Unit.Value;
            if (unit == null)
            {
                Log.Error("RequestRemoteSettings failed - unit doesn't exist");
                // Both failure paths raise the completion event synchronously with
                // UnexpectedError, so subscribers still get a result for the request.
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.UnexpectedError);
                return;
            }
            if (!unit.Enabled)
            {
                Log.Error("RequestRemoteSettings failed - trying to request settings from disabled object");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.UnexpectedError);
                return;
            }

            string ioDeviceId = string.Format("ioDevice:{0}", unit.IoDeviceId);
            Log.Debug(string.Format("RequestRemoteSettings {0} relay:{1}", ioDeviceId, unit.Id)); 
            // Inside the class, the event name yields its current delegate. The helper therefore
            // receives the subscribers present at this moment, so handlers must be attached before
            // the call.
            Generic.RemoteSettingsHelper.RequestRemoteSettings(ioDeviceId, this, _ipDevice, unit, RequestRemoteSettingsCompleted);

        }

        /// <summary>
        /// Событие об окончании запроса на получение настроек от оборудования
        /// </summary>
        public event EventHandler<RequestRemoteSettingsCompletedEventArg> RequestRemoteSettingsCompleted;

        private void notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult result)
        {
            EventHandler<RequestRemoteSettingsCompletedEventArg> handler = RequestRemoteSettingsCompleted;
            if (handler != null)
            {
                handler(this, new RequestRemoteSettingsCompletedEventArg(result));
            }
        }

        protected override void OnDisposing()
        {
            // Unsubscribing before disposal stops late state changes from reaching a relay that is
            // being torn down.
            _stateControl.StateChanged -= onStateChanged;
            _stateControl.Dispose();
            base.OnDisposing();
        }

        public override string DisplayId
        {
            get
            {
                // The id is built once and reused; a blank result is rebuilt on the next read.
                if (string.IsNullOrWhiteSpace(_displayId))
                {
                    // The id joins the service component id and two values derived from Name with
                    // dots. For example, parts "a", "b" and "c" give "a.b.c".
                    _displayId = string.Join(
                        ".", 
                        ServiceComponent.DisplayId, 
                        Utils.RelayAccessPoint2IODeviceId(Name), 
                        Utils.ComplexAccessPoint2Id(Name));
                }
                return _displayId;
            }
        }

    }

}
