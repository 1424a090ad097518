/*
 * Switches masked-event delivery on or off for one session by sending a single property to the
 * application unit's configurable. Enabling sends "{group}/enabledMaskEvents" carrying the session
 * id as a string. Disabling sends "{group}/{sessionId}" carrying bool "0"; with the default empty
 * group the keys start with "/". While enabled, a 10-second timer keeps re-sending the enable
 * property. The flag, the timer and every send happen under _lock.
 */
using System;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using omg.org.CosTrading;
using omg.org.CORBA;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using System.Timers;


namespace garvito.ngp.BusinessLayer.Impl
{
    internal class MaskedEventGetter : IDisposable
    {
        private Timer _timer;
        private string _group;
        private string _sessionId;
        private Common.Lazy<NgpApplicationUnit> _unit;
        
        public MaskedEventGetter(Common.Lazy<NgpApplicationUnit> unit, string sessionId) :this(unit, sessionId, string.Empty) { }

        public MaskedEventGetter(Common.Lazy<NgpApplicationUnit> unit, string sessionId, string group)
        {
            _unit = unit;
            _group = group;
            _sessionId = sessionId;
        }

        private object _lock = new object();

        /// <summary>
        /// Written only under _lock, by GetMaskEvents and Dispose.
        /// </summary>
        internal bool MaskedEventsIsEnabled { get; private set; }

        private bool sendEnabledMaskEvent(bool value)
        {
            // The _unit value is resolved on every send, not when the object is constructed.
            var pr = value ?
                new _Property
                (
                    string.Format(@"{0}/enabledMaskEvents", _group),
                    new Any(new garvito.ru.InfraServer.StructuredConfig.DrarerexParam("string", _sessionId))
                ) :
                new _Property
                (
                    string.Format(@"{0}/{1}", _group, _sessionId),
                    new Any(new garvito.ru.InfraServer.StructuredConfig.DrarerexParam("bool", "0"))
                );

            bool success = _unit.Value.SendToConfigurable(new[] { pr }, true);
            if (!success) Log.Warn("maskedTimerElapsed: Can't set enabledMaskEvents setting to {0}!", value);
            return success;
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a pool thread, possibly just after Stop. The lock
        /// and the flag check keep a late tick from re-enabling after a disable.
        /// </summary>
        private void maskedTimerElapsed(object sender, ElapsedEventArgs e)
        {
            lock (_lock)
            {
                if (MaskedEventsIsEnabled) sendEnabledMaskEvent(true);
            }
        }

        /// <summary>
        /// The timer is created on the first enable and reused afterwards. Disabling can rely on it
        /// existing, because the flag is true only after an enable. The flag takes the requested
        /// value even when the send fails. The method returns true only if a send happened and
        /// succeeded, so a repeated call returns false.
        /// </summary>
        public bool GetMaskEvents(bool enabled)
        {
            bool success = false;
            lock (_lock)
            {
                if (enabled && !MaskedEventsIsEnabled)
                {
                    if (_timer == null)
                    {
                        _timer = new Timer(10000);
                        _timer.Elapsed += maskedTimerElapsed;
                    }
                    success = sendEnabledMaskEvent(true);
                    _timer.Start();
                }
                else if (!enabled && MaskedEventsIsEnabled)
                {
                    _timer.Stop();
                    success = sendEnabledMaskEvent(false);
                }
                else Log.Warn("Annoying call! enabled is <{0}>, maskedEventIsEnabled is <{1}>", enabled, MaskedEventsIsEnabled);

                MaskedEventsIsEnabled = enabled;
            }
            return success;
        }

        /// <summary>
        /// Does nothing if the timer was never created. Otherwise it sends the disable property
        /// even if events were already off.
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                if (_timer != null)
                {
                    _timer.Stop();
                    _timer.Elapsed -= maskedTimerElapsed;
                    sendEnabledMaskEvent(false);
                    MaskedEventsIsEnabled = false;
                    _timer.Dispose();
                }
            }
        }
    }
}
