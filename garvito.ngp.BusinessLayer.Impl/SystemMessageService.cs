/*
 * Gives clients one view of system messages from either a single host or every host in a domain.
 * It keeps a map from stored event type to converter and another from event type to a paged
 * database query, and both are filled once in InitManagers. Live events arrive through each host's
 * consumer, are converted and raised through MessageReceived on thread-pool threads. History
 * requests build one DatabaseEnumerator per database and event type and hand them to a
 * consolidating enumerator, while RemoveOldMessages cleans every database.
 */
using System;
using System.Collections.Generic;
using System.Text;
using garvito.ru.ORM;
using CommonNotification;
using garvito.ngp.Common;
using ConfiguratorInterface;
using System.Threading;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal class SystemMessageService : ISystemMessageService
    {
        /// <summary>
        /// Eleven converters keyed by the exact runtime type of incoming and stored events.
        /// </summary>
        private Dictionary<Type, IMessageConverter> _converterMap;
        /// <summary>
        /// Ten query delegates: AlertState has a converter but no query, so it is only raised live
        /// and never read from the database.
        /// </summary>
        private Dictionary<Type, QueryDataDelegate> _dataGettersMap;
		/// <summary>
		/// One database wrapper per served host, in the order the constructor added them.
		/// </summary>
		private List<Robust<AsipDatabase>> _ormList = new List<Robust<AsipDatabase>>();

        private IAdminClientHelper _helper;

        private readonly Host _host;
        private readonly Domain _domain;

        /// <summary>
        /// Single-host mode: _domain stays null, which is how Consumer_Receive tells the two modes
        /// apart.
        /// </summary>
        public SystemMessageService(IAdminClientHelper helper, Host host)
        {
            _helper = helper;
            _host = host;
            _domain = null;

            InitManagers(null, _host);
            _ormList.Add(_host.AsipDatabase);
            _host.EventReceiver.Consumer.Receive += new CommonNotification.ReceiveDelegate(Consumer_Receive);
        }

        /// <summary>
        /// Domain mode: every host present at construction gets its database listed and its
        /// consumer subscribed.
        /// </summary>
        public SystemMessageService(IAdminClientHelper helper, Domain domain)
        {
            _helper = helper;
            _host = null;
            _domain = domain;

            InitManagers(_domain, null);
            foreach (Host h in _domain.Hosts)
            {
                _ormList.Add(h.AsipDatabase);
                h.EventReceiver.Consumer.Receive += new CommonNotification.ReceiveDelegate(Consumer_Receive);
            }
        }

        private void InitManagers(Domain domain, Host host)
        {
            _converterMap = new Dictionary<Type, IMessageConverter>();
            _converterMap.Add(typeof(garvito.ru.MMSS.DetectorEvent), new DetectorEventConverter());
            _converterMap.Add(typeof(garvito.ru.Notification.StateEvent), new StateEventConverter());
            _converterMap.Add(typeof(garvito.ru.NotificationService.SMS), new SmsNotificationConverter());
            _converterMap.Add(typeof(garvito.ru.NotificationService.EMail), new MailNotificationConverter());
            _converterMap.Add(typeof(garvito.ru.NVRBL.Alert), new AlertConverter());
            _converterMap.Add(typeof(garvito.ru.NVRBL.ActionExecutionEvent), new RuleActionConverter());
            _converterMap.Add(typeof(garvito.ru.Equipment.PtzEvent), new PtzEventConveter());
            _converterMap.Add(typeof(garvito.ru.NVRBL.AlertState), new AlertStateConverter());
            _converterMap.Add(typeof(garvito.ru.Equipment.IpDeviceStateEvent), new IpDeviceStateEventConverter());
            _converterMap.Add(typeof(garvito.ru.NVRBL.UserComment), new UserCommentConverter());
            _converterMap.Add(typeof(garvito.ru.MMSS.FileError), new FileErrorConverter());

            _dataGettersMap = new Dictionary<Type, QueryDataDelegate>();
            _dataGettersMap[typeof(garvito.ru.MMSS.DetectorEvent)] = delegate(garvito.ru.ORM.AsipDatabase orm, 
                TimeRange range, int portionSize, int offset) 
            { return orm.QueryDetectorEventsPortion(range, portionSize, offset); };
            _dataGettersMap[typeof(garvito.ru.Notification.StateEvent)] = delegate(garvito.ru.ORM.AsipDatabase orm,
                TimeRange range, int portionSize, int offset)
            { return orm.QueryStateEventsPortion(range, portionSize, offset); };
            _dataGettersMap[typeof(garvito.ru.NotificationService.SMS)] = delegate(garvito.ru.ORM.AsipDatabase orm,
                TimeRange range, int portionSize, int offset)
            { return orm.QuerySMSPortion(range, portionSize, offset); };
            _dataGettersMap[typeof(garvito.ru.NotificationService.EMail)] = delegate(garvito.ru.ORM.AsipDatabase orm,
                TimeRange range, int portionSize, int offset)
            { return orm.QueryEMailPortion(range, portionSize, offset); };
            _dataGettersMap[typeof(garvito.ru.NVRBL.Alert)] = delegate(garvito.ru.ORM.AsipDatabase orm,
                TimeRange range, int portionSize, int offset)
            { return orm.QueryAlertsPortion(range, portionSize, offset); };
            _dataGettersMap[typeof(garvito.ru.NVRBL.ActionExecutionEvent)] = delegate(garvito.ru.ORM.AsipDatabase orm,
                TimeRange range, int portionSize, int offset)
            { return orm.QueryActionExecutionEventsPortion(range, portionSize, offset); };
            _dataGettersMap[typeof(garvito.ru.Equipment.PtzEvent)] = delegate(garvito.ru.ORM.AsipDatabase orm,
                TimeRange range, int portionSize, int offset)
            { return orm.QueryPtzEventsPortion(range, portionSize, offset); };
            _dataGettersMap[typeof(garvito.ru.Equipment.IpDeviceStateEvent)] = delegate(garvito.ru.ORM.AsipDatabase orm,
                TimeRange range, int portionSize, int offset)
            { return orm.QueryIpDeviceStateEventsPortion(range, portionSize, offset); };
            _dataGettersMap[typeof(garvito.ru.NVRBL.UserComment)] = delegate(garvito.ru.ORM.AsipDatabase orm,
                TimeRange range, int portionSize, int offset)
            { return orm.QueryUserCommentPortion(range, portionSize, offset); };
            _dataGettersMap[typeof(garvito.ru.MMSS.FileError)] = delegate(garvito.ru.ORM.AsipDatabase orm,
                TimeRange range, int portionSize, int offset)
            { return orm.QueryVolumeErrorPortion(range, portionSize, offset); };
        }

        /// <summary>
        /// Matches the sender by reference against the host consumers subscribed earlier; events
        /// from any other sender are ignored.
        /// </summary>
        void Consumer_Receive(object sender, object[] events)
        {
            Host eventHost = null;
            if (_host != null)
            {
                if (sender == _host.EventReceiver.Consumer)
                {
                    eventHost = _host;
                }
            }
            else
            {
                foreach (Host h in _domain.Hosts)
                {
                    if (h.EventReceiver.Consumer == sender)
                    {
                        eventHost = h;
                        break;
                    }
                }
            }

            if (eventHost == null)
            {
                return;
            }

			{
				// A null database reference drops the batch even though the database is not
				// otherwise used here.
				garvito.ru.ORM.AsipDatabase asipDatabase = eventHost.AsipDatabase.Ref;
				// The subscriber list is copied before the check, so an unsubscribe on another
				// thread cannot leave the queued work calling null.
				EventHandler<MessageReceivedEventArgs> handler = MessageReceived;
				if ((asipDatabase == null) || (handler == null))
				{
					return;
				}
				foreach (object obj in events)
				{
					// Declared inside the loop so each queued delegate captures its own result and
					// not the last event's.
					IEnumerable<ISystemMessage> messages;
					// Events with no converter for their exact type are skipped silently.
					if (!_converterMap.ContainsKey(obj.GetType()))
						continue;
					messages = _converterMap[obj.GetType()].Convert(obj, _helper);
					// Each event is handled in its own pool work item, so listeners may get
					// messages from one batch out of order and on different threads, and they get
					// enumeration of the converted result as well.
					ThreadPool.QueueUserWorkItem(
					delegate(object state)
					{
						foreach (ISystemMessage message in messages)
						{
							if (message != null)
							{
								handler(this, new MessageReceivedEventArgs(message));
							}
						}
					});
				}
			}
        }

        /// <summary>
        /// Lazy iterator: databases are opened and enumerators built only as the consumer walks the
        /// sequence.
        /// </summary>
        private IEnumerable<ISystemMessageEnumerator> GetSubEnumerators(SystemMessageFilter filter, 
            int maxPortionSize)
        {
            foreach (var orm in _ormList)
            {
				garvito.ru.ORM.AsipDatabase asipDatabase = null;
                try
                {
                    // A database whose reference throws is skipped, and the remaining ones are
                    // still served.
                    asipDatabase = orm.Ref;
                }
                catch
                {
                    continue;
                }

                DatabaseEnumerator enumerator = null;
                string logMessage = "An error occurred while creating DatabaseEnumerator: {0}";

                // With explicit event types, only those types are queried and the severity filter
                // plays no part in choosing enumerators.
                if (filter.SystemEventTypes != null)
                {
                    // Several filter values share one stored type, such as the three
                    // camera-detector values all mapping to DetectorEvent, so this list gives one
                    // enumerator per type and database; it is rebuilt for each database.
                    List<Type> usedTypes = new List<Type>();
                    // Iterates a copy of the filter's list.
                    foreach (SystemEventType et in new List<SystemEventType>(filter.SystemEventTypes))
                    {
                        enumerator = null;
                        // A type without a query delegate, such as AlertState, throws on the
                        // lookup, and that enumerator is logged and left out.
                        try
                        {
                            Type type = convertSystemEventTypeToBlType(et);
                            // Filter values with no mapping come back null and are skipped.
                            if (type == null || usedTypes.Contains(type))
                                continue;
                            usedTypes.Add(type);
                            enumerator = new DatabaseEnumerator(_helper, asipDatabase,
                                _converterMap[type], filter, maxPortionSize, _dataGettersMap[type]);
                        }
                        catch (Exception ex)
                        {
                            Utils.Log(logMessage, ex);
                        }
                        if (enumerator == null)
                            continue;
                        yield return enumerator;
                    }
                }
                else foreach (IMessageConverter conv in _converterMap.Values)
                {
                    if (!_dataGettersMap.ContainsKey(conv.EventType))
                        continue;
                    if (filter.Severity.HasValue && conv.MaxSeverity < filter.Severity)
                        continue;
                    enumerator = null;
                    try
                    {
                        enumerator = new DatabaseEnumerator(_helper,
                            asipDatabase,
                            conv,
                            filter,
                            maxPortionSize,
                            _dataGettersMap[conv.EventType]);
                    }
                    catch (Exception ex)
                    {
                        Utils.Log(logMessage, ex);
                    }
                    if (enumerator == null)
                        continue;
                    yield return enumerator;
                }
            }
        }

        /// <summary>
        /// Nothing is queried here; the lazy sequence and the same page size are passed on to the
        /// consolidating enumerator.
        /// </summary>
        public ISystemMessageEnumerator GetMessageEnumerator(SystemMessageFilter filter, int maxPortionSize)
        {
            return new SystemMessageConsolidedEnumerator(GetSubEnumerators(filter, maxPortionSize), maxPortionSize);
        }

        public void RemoveOldMessages(DateTime time)
        {
            // Each database is cleaned with the same cutoff.
            foreach (var orm in _ormList)
            {
                AsipDatabase db = orm.Ref;
                if (db != null)
                {
                    try
                    {
                        // Only DBError is caught and logged, so the loop goes on with the next
                        // database; any other exception ends the loop.
                        db.CleanUp(DTConverter.Undescribe(time));
                    }
                    catch (DBError err)
                    {
                        Utils.Log("Could not cleanup old messages: " + err.ErrorMessage);
                        continue;
                    }
                }
            }
        }

        public event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Maps many filter values onto one stored event type, and a value not listed returns null,
        /// which GetSubEnumerators skips.
        /// </summary>
        private Type convertSystemEventTypeToBlType(SystemEventType type)
        {
            switch (type)
            {
                case SystemEventType.BL_AttachedActiveStateEvent:
                    return typeof(garvito.ru.Notification.StateEvent);
                case SystemEventType.BL_AttachedActiveStateEventReset:
                    return typeof(garvito.ru.Notification.StateEvent);
                case SystemEventType.BL_AttachedAlertState:
                    return typeof(garvito.ru.NVRBL.AlertState);
                case SystemEventType.BL_CameraDetectorMotion:
                    return typeof(garvito.ru.MMSS.DetectorEvent);
                case SystemEventType.BL_CameraDetectorMotionReset:
                    return typeof(garvito.ru.MMSS.DetectorEvent);
                case SystemEventType.BL_CameraDetectorNoMotion:
                    return typeof(garvito.ru.MMSS.DetectorEvent);
                case SystemEventType.BL_CommonDeviceActivationEvent:
                    return typeof(garvito.ru.NotificationService.EMail);
                case SystemEventType.BL_CommonDeviceConnected:
                    return typeof(garvito.ru.Equipment.IpDeviceStateEvent);
                case SystemEventType.BL_CommonDeviceConnecting:
                    return typeof(garvito.ru.Equipment.IpDeviceStateEvent);
                case SystemEventType.BL_CommonDeviceFrozen:
                    return typeof(garvito.ru.Equipment.IpDeviceStateEvent);
                case SystemEventType.BL_CommonDeviceInitializing:
                    return typeof(garvito.ru.Equipment.IpDeviceStateEvent);
                case SystemEventType.BL_CommonDeviceNotActive:
                    return typeof(garvito.ru.Equipment.IpDeviceStateEvent);
                case SystemEventType.BL_CommonDeviceNotConnected:
                    return typeof(garvito.ru.Equipment.IpDeviceStateEvent);
                case SystemEventType.BL_CommonDeviceNotInitialized:
                    return typeof(garvito.ru.Equipment.IpDeviceStateEvent);
                case SystemEventType.BL_CommonDeviceReconnect:
                    return typeof(garvito.ru.Equipment.IpDeviceStateEvent);
                case SystemEventType.BL_CommonDeviceUnknown:
                    return typeof(garvito.ru.Equipment.IpDeviceStateEvent);
                case SystemEventType.BL_CommonDeviceWaitingForInitialization:
                    return typeof(garvito.ru.Equipment.IpDeviceStateEvent);
                case SystemEventType.BL_PtzMessage:
                    return typeof(garvito.ru.Equipment.PtzEvent);
                case SystemEventType.BL_PtzStateChanged:
                    return typeof(garvito.ru.Equipment.PtzEvent);
                case SystemEventType.BL_RelayDeactivated:
                    return typeof(garvito.ru.Notification.StateEvent);
                case SystemEventType.BL_RelayStarted:
                    return typeof(garvito.ru.Notification.StateEvent);
                case SystemEventType.NL_AlarmPeriodFinished:
                    return typeof(garvito.ru.NVRBL.Alert);
                case SystemEventType.NL_ExecuteActionFinished:
                    return typeof(garvito.ru.NVRBL.ActionExecutionEvent);
                case SystemEventType.NL_ExecuteActionStarted:
                    return typeof(garvito.ru.NVRBL.ActionExecutionEvent);
                case SystemEventType.NL_ExecuteMessageAction:
                    return typeof(garvito.ru.NVRBL.ActionExecutionEvent);
                case SystemEventType.NL_MailSent:
                    return typeof(garvito.ru.NotificationService.EMail);
                case SystemEventType.NL_NewDetectorDetection:
                    return typeof(garvito.ru.NVRBL.Alert);
                case SystemEventType.NL_UserComment:
                    return typeof(garvito.ru.NVRBL.UserComment);
                case SystemEventType.BL_AttachedCellularConnected:
                    return typeof(garvito.ru.Notification.StateEvent);
                default:
                    return null;
            }
        }
    }
}
