/*
 * Turns incoming events into SystemMessage objects: detector, state-control, SMS and mail
 * notifications, alerts and alert states, rule actions, PTZ, IP device state, user comments and
 * file errors. Each IMessageConverter names the event type it accepts and a MaxSeverity value. Its
 * Convert casts the object, then picks the message type and severity from the event's state, phase
 * or reason. Parameters are not added during Convert. Each converter queues lambdas in
 * ParamsGetters that call AddParameter on the captured message when they are run, and the storage
 * state lambda queries the trading service through the admin helper. Several converters throw
 * MessageConvertError for a state they don't handle.
 */
using System;
using System.Collections.Generic;

using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration;
using garvito.ru.MMSS;
using garvito.ru.NVRBL;
using garvito.ru.Notification;
using Equip = garvito.ru.Equipment;
using Nfsrv = garvito.ru.NotificationService;
using Nvrbl = garvito.ru.NVRBL;
using omg.org.CosTrading;
using garvito.ngp.Common;
using garvito.ngp.Component;

namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Thrown by the converters below when an event carries a state or source they don't map; it
    /// carries only a message.
    /// </summary>
    class MessageConvertError : Exception
    {
        public MessageConvertError(string message) : base (message) { }
    }

    //Detector events
    class DetectorEventConverter : IMessageConverter
    {
        public Type EventType { get { return typeof(DetectorEvent); } }
        public SystemMessageSeverity MaxSeverity { get { return SystemMessageSeverity.MAJOR; } }
        /// <summary>
        /// Start, Finish and Aggregated map to detector on, off and aggregated messages, all MAJOR.
        /// Any other alert value throws with the value, event type and timestamp. A
        /// non-DetectorEvent argument fails the cast.
        /// </summary>
        public IEnumerable<ISystemMessage> Convert(Object obj, IAdminClientHelper adminHelper)
        {
            DetectorEvent e = (DetectorEvent)obj;

            SystemMessage msg;
            switch (e.Alert)
            {
                case EAlertState.EAlertState_Start:
                    msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MAJOR,
                        SystemEventType.DetectorAlertDetectorOn);
                    break;
                case EAlertState.EAlertState_Finish:
                    msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MAJOR,
                        SystemEventType.DetectorAlertDetectorOff);
                    break;
                case EAlertState.EAlertState_Aggregated:
                    msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MAJOR,
                        SystemEventType.DetectorAlertAggregated);
                    break;
                default:
                    throw new MessageConvertError(string.Format("Unknown EAlertState: {0} of {1}, happend at {2}",
                        e.Alert, e.GetType(), e.TimeStamp));
            }

            // This runs only when ParamsGetters is invoked, reading the captured event then. It
            // records origin, source as access point, detector type and the detector id as text.
            msg.ParamsGetters.Add(() =>
                {
                    msg.AddParameter(SystemEventParameterType.OriginId, e.OriginId);
                    msg.AddParameter(SystemEventParameterType.AccessPointId, e.SourceId);
                    msg.AddParameter(SystemEventParameterType.DetectorType, e.Type);
                    msg.AddParameter(SystemEventParameterType.DetectorId, e.DetectorId.ToString());
                });

            return new SystemMessage[] { msg };
        }
    }

    //State events
    class StateEventConverter : IMessageConverter
    {
        public Type EventType { get { return typeof(StateEvent); } }
        public SystemMessageSeverity MaxSeverity { get { return SystemMessageSeverity.MAJOR; } }

        /// <summary>
        /// Only the lowercase names of these members are used, as substrings or prefixes matched
        /// against the parsed source id.
        /// </summary>
        private enum EStateControlImplementors
        {
            MultimediaStorage,
            AVIFilePlayer,
            Relay
        }

        /// <summary>
        /// Builds the text shared by the state-change errors.
        /// </summary>
        private string errorMessage(string entity, string state, string eventName, string timestamp)
        {
            return string.Format("Unknown {0} state: {1} of event {2}, happend at {3}",
                entity, state, eventName, timestamp);
        }

        /// <summary>
        /// The source id is parsed once and then tested in a fixed order, where the first match
        /// wins: object type containing "multimediastorage", object type containing
        /// "avifileplayer", then access point id starting with "relay". Matching ignores case. An
        /// object type of "MultimediaStorage" therefore takes the storage branch even if its access
        /// point starts with "Relay". A source that matches none of the three throws.
        /// </summary>
        public IEnumerable<ISystemMessage> Convert(Object obj, IAdminClientHelper adminHelper)
        {
            StateEvent e = (StateEvent)obj;

            ObjectName sourceId = ObjectName.Parse(e.SourceId);
            //Storage
            if (sourceId.ObjectType.ToLower().Contains(EStateControlImplementors.MultimediaStorage.ToString().ToLower()))
            {
                SystemMessage msg = null;
                // Only OnLine and OffLine are mapped in each branch; any other change throws.
                switch (e.Change)
                {
                    case EStateControlChange.EStateControlChange_OnLine:
                        msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MAJOR,
                            SystemEventType.StorageStateChangeOnLine);
                        break;
                    case EStateControlChange.EStateControlChange_OffLine:
                        msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MAJOR,
                            SystemEventType.StorageStateChangeOffLine);
                        break;
                    default:
                        throw new MessageConvertError(
                            errorMessage(
                                typeof(EStateControlChange).ToString(), e.Change.ToString(), e.GetType().ToString(), e.TimeStamp.value));
                }
                msg.ParamsGetters.Add(() =>
                {
                    // StorageId is the source name with its access point replaced by
                    // "MultimediaStorage", so it is always added, even when no offer is found.
                    msg.AddParameter(SystemEventParameterType.StorageId, sourceId.ReplaceAccessPoint("MultimediaStorage").ToString());
                    // The trading query is made when the lambda runs, not during Convert. It asks
                    // for StorageSource offers whose access_point equals the raw SourceId. With no
                    // offer only StorageId is set; otherwise origin and mimetype are read from the
                    // first offer.
                    Offer[] offers = adminHelper.FindOffers("StorageSource", string.Format("access_point=='{0}'", e.SourceId));
                    if (offers.Length == 0)
                        return;

                    msg.AddParameter(SystemEventParameterType.OriginId,
                                    (string)Trading.ExtractProperties(offers[0])["origin"]);
                    msg.AddParameter(SystemEventParameterType.StreamMime,
                                    (string)Trading.ExtractProperties(offers[0])["mimetype"]);
                });
                return new SystemMessage[] { msg };
            }

            if (sourceId.ObjectType.ToLower().Contains(EStateControlImplementors.AVIFilePlayer.ToString().ToLower()))
            { 
                //AVI player
                SystemMessage msg = null;
                switch (e.Change)
                {
                    case EStateControlChange.EStateControlChange_OnLine:
                        msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MAJOR,
                            SystemEventType.AviPlayerStateChangeOnLine);
                        break;
                    case EStateControlChange.EStateControlChange_OffLine:
                        msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MAJOR,
                            SystemEventType.AviPlayerStateChangeOffLine);
                        break;
                    default:
                        throw new MessageConvertError(
                            errorMessage(
                                typeof(EStateControlChange).ToString(), e.Change.ToString(), e.GetType().ToString(), e.TimeStamp.value));
                }
                msg.ParamsGetters.Add(() =>
                {
                    // The AVI player message uses the raw SourceId string as the unit name.
                    msg.AddParameter(SystemEventParameterType.UnitName, e.SourceId);
                });
                return new SystemMessage[] { msg };
            }

            //Relay
            if (sourceId.AccessPointId.ToLower().StartsWith(EStateControlImplementors.Relay.ToString().ToLower()))
            {
                SystemMessage msg = null;
                switch (e.Change)
                {
                    case EStateControlChange.EStateControlChange_OnLine:
                        msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MAJOR,
                            SystemEventType.RelayStateChangeOnLine);
                        break;
                    case EStateControlChange.EStateControlChange_OffLine:
                        msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MAJOR,
                            SystemEventType.RelayStateChangeOffLine);
                        break;
                    default:
                        throw new MessageConvertError(
                            errorMessage(
                                typeof(EStateControlChange).ToString(), e.Change.ToString(), e.GetType().ToString(), e.TimeStamp.value));
                }
                msg.ParamsGetters.Add(() =>
                {
                    // The relay message uses the parsed name converted back to a string, rather
                    // than the raw SourceId.
                    msg.AddParameter(SystemEventParameterType.UnitName, sourceId.ToString());
                });
                return new SystemMessage[] { msg };
            }

            // Reached when the source is neither storage, AVI player nor relay; the source name
            // itself is placed where the entity type would be.
            throw new MessageConvertError(
                errorMessage(
                    sourceId.ToString(), e.Change.ToString(), e.GetType().ToString(), e.TimeStamp.value));
        }
    }

    class SmsNotificationConverter : IMessageConverter
    {
        public Type EventType { get { return typeof(Nfsrv.SMS); } }
        public SystemMessageSeverity MaxSeverity { get { return SystemMessageSeverity.MINOR; } }
        public IEnumerable<ISystemMessage> Convert(Object obj, IAdminClientHelper adminHelper)
        {
            Nfsrv.SMS sms = (Nfsrv.SMS)obj;
            // Timestamped with the send time; the message is always MINOR.
            SystemMessage msg = new SystemMessage(sms.SendTime, SystemMessageSeverity.MINOR, SystemEventType.NotificationServiceSms);
            msg.ParamsGetters.Add(() =>
                {
                    msg.AddParameter(SystemEventParameterType.NotificationMsgRecipient, sms.Recipient);
                });
            return new SystemMessage[] { msg };
        }
    }

    class MailNotificationConverter : IMessageConverter
    {
        public Type EventType { get { return typeof(Nfsrv.EMail); } }
        public SystemMessageSeverity MaxSeverity { get { return SystemMessageSeverity.MINOR; } }
        public IEnumerable<ISystemMessage> Convert(Object obj, IAdminClientHelper adminHelper)
        {
            Nfsrv.EMail eMail = (Nfsrv.EMail)obj;
            SystemMessage msg = new SystemMessage(eMail.MessageTime, SystemMessageSeverity.MINOR, SystemEventType.NotificationServiceMail);
            msg.ParamsGetters.Add(() =>
                {
                    // One NotificationMsgRecipient parameter is added per recipient, so the same
                    // parameter type can repeat; an empty list adds none.
                    foreach (string s in eMail.Recipients)
                        msg.AddParameter(SystemEventParameterType.NotificationMsgRecipient, s);
                });
            return new SystemMessage[] { msg };
        }
    }

    class AlertConverter : IMessageConverter
    {
        /// <summary>
        /// Always returns two messages: the alert raise message, then a state-change message built
        /// from the alert's embedded state.
        /// </summary>
        public IEnumerable<ISystemMessage> Convert(Object obj, IAdminClientHelper adminHelper)
        {
            Nvrbl.Alert a = (Nvrbl.Alert)obj;
            List<ISystemMessage> l = new List<ISystemMessage>();
            SystemMessage msg;

            // An empty or null user id marks an automatic raise, which carries detector details.
            // Otherwise it is a raise on request, which carries only the user id.
            if (string.IsNullOrEmpty(a.UserInfo.UserId))
            {
                msg = new SystemMessage(a.RaisedAt, SystemMessageSeverity.MINOR, SystemEventType.AlertRaise);
                msg.ParamsGetters.Add(() =>
                    {
                        msg.AddParameter(SystemEventParameterType.AccessPointId, a.DetectorEv.SourceId);
                        msg.AddParameter(SystemEventParameterType.DetectorType, a.DetectorEv.Type);
                        msg.AddParameter(SystemEventParameterType.DetectorId, a.DetectorEv.DetectorId.ToString());
                    });
            }
            else
            {
                msg = new SystemMessage(a.RaisedAt, SystemMessageSeverity.MINOR, SystemEventType.AlertRaiseOnRequest);
                msg.ParamsGetters.Add(() => msg.AddParameter(SystemEventParameterType.UserId, a.UserInfo.UserId));
            }

            // This second getter runs after the branch-specific one, because both go into the same
            // ParamsGetters list.
            msg.ParamsGetters.Add(() =>
                {
                    msg.AddParameter(SystemEventParameterType.OriginId, a.Zone);
                    // The comment text is added only when the comment id parses to a non-empty
                    // Guid. A malformed id makes the Guid constructor throw FormatException when
                    // the getter runs, not during Convert.
                    if (new Guid(a.Comment.Id.value) != Guid.Empty)
                        msg.AddParameter(SystemEventParameterType.AlertComment, a.Comment.CommentText);
                });

            l.Add(msg);

            AlertStateConverter asc = new AlertStateConverter();
            // Takes the first element of the state conversion; AlertStateConverter always returns
            // exactly one message.
            l.Add(new List<ISystemMessage>(asc.Convert(a.State, adminHelper))[0]);

            return l;
        }

        public Type EventType { get { return typeof(Nvrbl.Alert); } }
        public SystemMessageSeverity MaxSeverity { get { return SystemMessageSeverity.MINOR; } }
    }

    class AlertStateConverter : IMessageConverter
    {
        public IEnumerable<ISystemMessage> Convert(Object obj, IAdminClientHelper adminHelper)
        {
            Nvrbl.AlertState a = (Nvrbl.AlertState)obj;
            SystemMessage msg = new SystemMessage(a.ChangedAt, SystemMessageSeverity.MINOR, SystemEventType.AlertChangeState);
            // The state is transformed during Convert, so its value is fixed before any parameter
            // getter runs.
            AlertState state = EventTypes.Transform(a);
            msg.ParamsGetters.Add(() =>
                {
                    msg.AddParameter(SystemEventParameterType.UserId, a.ChangedBy);
                    msg.AddParameter(SystemEventParameterType.AlertState, state.ToString());
                    msg.AddParameter(SystemEventParameterType.OriginId, a.AlertZone);
                    // Severity is attached only for an acknowledgement; other states carry user,
                    // state and zone.
                    if (state == AlertState.Acknowledgement)
                        msg.AddParameter(SystemEventParameterType.AlertSeverity, Alert.SeverityIdlToBL(a.Severity).ToString());
                });
            return new SystemMessage[] { msg };
        }

        public Type EventType { get { return typeof(Nvrbl.AlertState); } }
        public SystemMessageSeverity MaxSeverity { get { return SystemMessageSeverity.MINOR; } }
    }

    class RuleActionConverter : IMessageConverter
    {
        public IEnumerable<ISystemMessage> Convert(Object obj, IAdminClientHelper adminHelper)
        {
            ActionExecutionEvent a = (ActionExecutionEvent)obj;
            SystemMessage msg;
            // Begin maps to a begin message. Failed and Succeeded both map to the same end message
            // at INFO, so the outcome is not kept in the message type. Any other phase becomes a
            // skipped message at WARNING.
            if (a.Phase == ActionExecutionPhase.AEPhase_Begin)
                msg = new SystemMessage(a.RaisedAt, SystemMessageSeverity.INFO, SystemEventType.AAExecutionBegin);
            else if (a.Phase == ActionExecutionPhase.AEPhase_Failed)
                msg = new SystemMessage(a.RaisedAt, SystemMessageSeverity.INFO, SystemEventType.AAExecutionEnd);
            else if (a.Phase == ActionExecutionPhase.AEPhase_Succeeded)
                msg = new SystemMessage(a.RaisedAt, SystemMessageSeverity.INFO, SystemEventType.AAExecutionEnd);
            else
                msg = new SystemMessage(a.RaisedAt, SystemMessageSeverity.WARNING, SystemEventType.AAExecutionSkipped);
            msg.ParamsGetters.Add(() =>
                {
                    msg.AddParameter(SystemEventParameterType.OriginId, a.DetectorEv.OriginId);
                    msg.AddParameter(SystemEventParameterType.AccessPointId, a.DetectorEv.SourceId);
                    msg.AddParameter(SystemEventParameterType.DetectorType, a.DetectorEv.Type);
                    msg.AddParameter(SystemEventParameterType.DetectorId, a.DetectorEv.DetectorId.ToString());
                    // The action type is converted when the getter runs.
                    msg.AddParameter(SystemEventParameterType.AAType, ConvertRuleActionType(a.ActionType).ToString());
                });

            return new SystemMessage[] { msg };
        }

        /// <summary>
        /// Listed action types map one to one; any other value, including unlisted ones, becomes
        /// Custom.
        /// </summary>
        private AutoRuleActionType ConvertRuleActionType(RuleActionType ruleActionType)
        {
            switch (ruleActionType)
            {
                case RuleActionType.RuleActionType_CreateArchive:
                    return AutoRuleActionType.CreateArchive;
                case RuleActionType.RuleActionType_GoToPresetOperation:
                    return AutoRuleActionType.GoToPresetOperation;
                case RuleActionType.RuleActionType_MakePhoto:
                    return AutoRuleActionType.MakePhoto;
                case RuleActionType.RuleActionType_MakePhotoOperation:
                    return AutoRuleActionType.MakePhotoOperation;
                case RuleActionType.RuleActionType_PlayVideo:
                    return AutoRuleActionType.PlayVideo;
                case RuleActionType.RuleActionType_PlayVideoOperation:
                    return AutoRuleActionType.PlayVideoOperation;
                case RuleActionType.RuleActionType_ShowAlert:
                    return AutoRuleActionType.ShowAlert;
                default:
                    return AutoRuleActionType.Custom;
            }
        }

        public Type EventType { get { return typeof(ActionExecutionEvent); } }
        public SystemMessageSeverity MaxSeverity { get { return SystemMessageSeverity.WARNING; } }
    }

    class PtzEventConveter : IMessageConverter
    {
        public IEnumerable<ISystemMessage> Convert(Object obj, IAdminClientHelper adminHelper)
        {
            Equip.PtzEvent e = (Equip.PtzEvent)obj;
            SystemMessage msg;
            // Operative gives a MAJOR message and Failed a WARNING one. Any other reason falls
            // back to a MAJOR status-change message instead of throwing.
            if (e.Reason == Equip.PtzEventReason.PtzChangeDomeState_Operative)
                msg = new SystemMessage(e.RaisedAt, SystemMessageSeverity.MAJOR, SystemEventType.PTZOperativeChangeState);
            else if (e.Reason == Equip.PtzEventReason.PtzChangeDomeState_Failed)
                msg = new SystemMessage(e.RaisedAt, SystemMessageSeverity.WARNING, SystemEventType.PTZFailureChangeState);
            else
                msg = new SystemMessage(e.RaisedAt, SystemMessageSeverity.MAJOR, SystemEventType.PTZStatusChangeState);
            msg.ParamsGetters.Add(() =>
                {
                    msg.AddParameter(SystemEventParameterType.UnitName, e.PtzControl);
                    msg.AddParameter(SystemEventParameterType.PresetNumber, e.PresetNumber.ToString());
                });
            return new SystemMessage[] { msg };
        }

        public Type EventType { get { return typeof(Equip.PtzEvent); } }
        public SystemMessageSeverity MaxSeverity { get { return SystemMessageSeverity.WARNING; } }
    }

    class IpDeviceStateEventConverter : IMessageConverter
    {
        public IEnumerable<ISystemMessage> Convert(Object obj, IAdminClientHelper adminHelper)
        {
            Equip.IpDeviceStateEvent e = (Equip.IpDeviceStateEvent)obj;
            SystemMessage msg;
            // Each known device state has its own message type; severities differ per state, and
            // an unknown state throws.
            switch (e.State)
            {
                case Equip.EIpDeviceState.EIpDeviceState_Full_Operative:
                    msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MAJOR,
                        SystemEventType.IpDeviceStateFullOperative);
                    break;
                case Equip.EIpDeviceState.EIpDeviceState_Full_Operative_Other:
                    msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MAJOR,
                        SystemEventType.IpDeviceStateFullOperativeOther);
                    break;
                case Equip.EIpDeviceState.EIpDeviceState_Partially_Operative1:
                    msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MINOR,
                        SystemEventType.IpDeviceStatePartiallyOperative1);
                    break;
                case Equip.EIpDeviceState.EIpDeviceState_Partially_Operative2:
                    msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.WARNING,
                        SystemEventType.IpDeviceStatePartiallyOperative2);
                    break;
                case Equip.EIpDeviceState.EIpDeviceState_Partially_Operative3:
                    msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.WARNING,
                        SystemEventType.IpDeviceStatePartiallyOperative3);
                    break;
                case Equip.EIpDeviceState.EIpDeviceState_Partially_Operative4:
                    msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.WARNING,
                        SystemEventType.IpDeviceStatePartiallyOperative4);
                    break;
                case Equip.EIpDeviceState.EIpDeviceState_Partially_Operative5:
                    msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MAJOR,
                        SystemEventType.IpDeviceStatePartiallyOperative5);
                    break;
                case Equip.EIpDeviceState.EIpDeviceState_Partially_Operative6:
                    msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MAJOR,
                        SystemEventType.IpDeviceStatePartiallyOperative6);
                    break;
                case Equip.EIpDeviceState.EIpDeviceState_Not_Operative:
                    msg = new SystemMessage(e.TimeStamp, SystemMessageSeverity.MINOR,
                        SystemEventType.IpDeviceStateNotOperative);
                    break;
                default:
                    throw new MessageConvertError(
                        string.Format("Unknown {0} state: {1} of event {2}, happend at {3}", 
                        e.State.GetType(), e.State, e.GetType(), e.TimeStamp.value));
            }

            msg.ParamsGetters.Add(() =>
                {
                    msg.AddParameter(SystemEventParameterType.UnitName, e.UnitId);
                    // The access point is lowercased and tested for stream names in a fixed order:
                    // primary, JPEG, audio 1, audio 2. The first substring found wins, and a
                    // non-empty path with no match is marked Unknown. An empty access point adds
                    // no stream parameter at all.
                    string path = ObjectName.Parse(e.UnitId).AccessPoint.ToLower();
                    if (!string.IsNullOrEmpty(path))
                    {
                        if (path.Contains(IpDeviceStream.PrimaryStream.ToString().ToLower()))
                            msg.AddParameter(SystemEventParameterType.IpDeviceStream, IpDeviceStream.PrimaryStream.ToString());
                        else if (path.Contains(IpDeviceStream.JpegStream.ToString().ToLower()))
                            msg.AddParameter(SystemEventParameterType.IpDeviceStream, IpDeviceStream.JpegStream.ToString());
                        else if (path.Contains(IpDeviceStream.Audio1.ToString().ToLower()))
                            msg.AddParameter(SystemEventParameterType.IpDeviceStream, IpDeviceStream.Audio1.ToString());
                        else if (path.Contains(IpDeviceStream.Audio2.ToString().ToLower()))
                            msg.AddParameter(SystemEventParameterType.IpDeviceStream, IpDeviceStream.Audio2.ToString());
                        else
                            msg.AddParameter(SystemEventParameterType.IpDeviceStream, IpDeviceStream.Unknown.ToString());
                    }
                 });

            return new SystemMessage[] { msg };
        }

        public Type EventType { get { return typeof(Equip.IpDeviceStateEvent); } }
        public SystemMessageSeverity MaxSeverity { get { return SystemMessageSeverity.WARNING; } }
    }

    class UserCommentConverter : IMessageConverter
    {
        public IEnumerable<ISystemMessage> Convert(Object obj, IAdminClientHelper adminHelper)
        {
            UserComment uc = (UserComment)obj;
            SystemMessage msg = new SystemMessage(uc.IssuedAt, SystemMessageSeverity.MAJOR,
                SystemEventType.AddCommentVMDA);
            msg.ParamsGetters.Add(() =>
                {
                    msg.AddParameter(SystemEventParameterType.OriginId, uc.Source);
                    msg.AddParameter(SystemEventParameterType.UserId, uc.User);
                    msg.AddParameter(SystemEventParameterType.AlertComment, uc.CommentText);
                    msg.AddParameter(SystemEventParameterType.StorageId, uc.Storage);
                    // EventTime is the comment's start time converted through Utils.ParsePosixTime
                    // and rendered as a string.
                    msg.AddParameter(SystemEventParameterType.EventTime, Utils.ParsePosixTime(uc.BeginsAt.value).ToString());
                });
            return new SystemMessage[] { msg };
        }

        public Type EventType { get { return typeof(UserComment); } }
        public SystemMessageSeverity MaxSeverity { get { return SystemMessageSeverity.MAJOR; } }
    }

    class FileErrorConverter : IMessageConverter
    {
        public IEnumerable<ISystemMessage> Convert(Object obj, IAdminClientHelper adminHelper)
        {
            FileError fe = (FileError)obj;
            // File errors are always WARNING and name the storage and the volume.
            SystemMessage msg = new SystemMessage(fe.IssuedAt, SystemMessageSeverity.WARNING,
                SystemEventType.FileError);
            msg.ParamsGetters.Add(() =>
                {
                    msg.AddParameter(SystemEventParameterType.StorageId, fe.Storage);
                    msg.AddParameter(SystemEventParameterType.VolumeName, fe.Volume);
                });
            return new SystemMessage[] { msg };
        }

        public Type EventType { get { return typeof(FileError); } }
        public SystemMessageSeverity MaxSeverity { get { return SystemMessageSeverity.WARNING; } }
    }
}
