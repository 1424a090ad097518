/*
 * Periodically removes events older than a configured maximum age from one host's event database
 * and announces each automatic run on the event channel. The constructor subscribes to
 * shared-configuration changes, opens the sink connection and builds a timer from the current
 * cleanup period; every period change replaces the timer. RemoveMessages, ResetSwitcher and
 * Dispose share one lock and a disposed flag, so a timer callback or configuration event that
 * arrives after disposal does nothing.
 */
using System;
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ru.ORM;
using CommonNotification;
using garvito.ngp.Common;
using garvito.ru.NVRBL;
using garvito.ru.Notification;
using DateTime = System.DateTime;
using TimeSpan = System.TimeSpan;
using ConfiguratorInterface;

namespace garvito.ngp.BusinessLayer.Impl.ServerSide
{
    internal class EventsCleaner : IDisposable
    {
        private readonly string _hostName;

        private SharedConfigHelper _sharedConfigHelper;
        private AsipDatabase _database;
        private SinkConnection _sinkConnection;

        /// <summary>
        /// Last applied cleanup period; starting at zero means a configured zero period builds no
        /// timer until the period changes.
        /// </summary>
        private TimeSpan _period = TimeSpan.Zero;
        private readonly object _lockThis = new object();
        private TimeoutSwitcher _timeoutSwitcher;

        private bool _disposed = false;

        public EventsCleaner(AsipDatabase database, IAdminClientHelper adminHelper, string hostName, SharedConfigHelper sharedConfigHelper)
        {
            _database = database;
            _hostName = hostName;
            _sharedConfigHelper = sharedConfigHelper;
            _sharedConfigHelper.ConfigEvent += new ConfigHelper<SharedConfig>.ConfigEventDelegate(SharedConfigChanged);

            InitSinkConnection(adminHelper);
            ResetSwitcher(Config);
        }

        /// <summary>
        /// Called through the ConfigEvent subscription made in the constructor; Dispose removes the
        /// subscription.
        /// </summary>
        private void SharedConfigChanged(SharedConfig newConfig)
        {
            ResetSwitcher(newConfig.NvrLogic);
        }

        private void ResetSwitcher(INvrLogicConfig config)
        {
            lock (_lockThis)
            {
                if (_disposed) return;
                // An unchanged period keeps the running timer, so configuration edits that do not
                // touch the period do not restart it.
                if (config.EventCleanupPeriod == _period)
                    return;
                _period = config.EventCleanupPeriod;
                if (_timeoutSwitcher != null)
                    _timeoutSwitcher.Dispose();
                // Given half the period and the full period as its two intervals, for example 12
                // and 24 hours for a 24-hour period.
                _timeoutSwitcher = new TimeoutSwitcher(
                    TimeSpan.FromTicks(_period.Ticks/2),
                    _period,
                    RemoveMessages);
            }
        }

        private void RemoveMessages()
        {
            lock (_lockThis)
            {
                if (_disposed) return;

                // One timestamp is used both for the announcement and as the base of the cutoff,
                // so both refer to the same moment.
                var now = DateTime.UtcNow;
                var e = new EventsCleanupState
                    {
                        Host = _hostName,
                        Timestamp = new ru.Notification.DateTime(Utils.ToPosixString(now)),
                        AutomaticMode = true
                    };
                // The announcement goes out before the cleanup and outside the try, so a send
                // failure skips the cleanup for this run.
                _sinkConnection.SendEvents(new object[] {e});

                try
                {
                    // The cutoff is now minus MaxEventAge, read from the latest configuration:
                    // with a 30-day age, events older than 30 days before this run are removed.
                    _database.CleanUp(new ru.Notification.DateTime(Utils.ToPosixString(now - Config.MaxEventAge)));
                }
                catch (Exception ex)
                {
                    // Cleanup errors are only logged, so the timer goes on and the next run tries
                    // again.
                    Utils.Log("Could not remove old messages, an error occured: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Fetches the shared configuration on every access instead of caching it, so each run sees
        /// the current values.
        /// </summary>
        private INvrLogicConfig Config
        {
            get
            {
                SharedConfig sharedConfig = null;
                _sharedConfigHelper.GetConfig(out sharedConfig);
                return sharedConfig.NvrLogic;
            }
        }

        private void InitSinkConnection(IAdminClientHelper adminHelper)
        {
            omg.org.CORBA.TypeCode msgTypeCode =
                omg.org.CORBA.OrbServices.GetSingleton().create_tc_for_type(typeof (EventsCleanupState));
            _sinkConnection = new SinkConnection(adminHelper.ConfigContainer, "ExecutionManager/EventChannel");
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Only the flag is set under the lock; once it is set, any callback that enters later
            // returns at once, and a second Dispose returns before releasing anything again.
            lock (_lockThis)
            {
                if (_disposed) return;
                _disposed = true;
            }
            if (_timeoutSwitcher != null)
                _timeoutSwitcher.Dispose();
            _sinkConnection.Dispose();
            _sharedConfigHelper.ConfigEvent -= new ConfigHelper<SharedConfig>.ConfigEventDelegate(SharedConfigChanged);
        }

        #endregion
    }
}
