/*
 * Wraps remote media, export and notification services as business-layer components that the host
 * creates, tracks and removes. Microphone forwards almost all media, archive and export calls to
 * one MicrophoneSource, and it looks up its decoder through the trading service. ArchiveGroupWrap
 * holds one ArchiveGroup made by a Monitor. MMExportAgentProvider hands out MMExportAgentFactory,
 * whose CreateParameters must be read before Create, because Create saves the unit that this read
 * builds. Notifier serves both GSM and email: its test controllers send one JSON event when they
 * are constructed and then report progress through Poll.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ConfiguratorInterface;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using omg.org.CosTrading;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ngp.Component;
using garvito.ngp.mmss.Monitor;
using garvito.ru.MMSS;
using garvito.ru.MMSS.MonitorR;
using garvito.ru.MMSS.ExportService;
using garvito.ru.ORM;
using garvito.ru.RemoteReporting;


namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Equipment component for a microphone unit; it holds no media logic itself, and every media,
    /// archive and export call goes through the single MicrophoneSource built in the constructor.
    /// </summary>
    internal class Microphone : EquipmentEventComponent<Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel.MicrophoneUnit>, IMicrophone
    {
        /// <summary>
        /// Built once from the host and access point, and never replaced, so every forwarding
        /// member talks to the same source.
        /// </summary>
        private readonly MicrophoneSource _microphoneSource;
        /// <summary>
        /// May be null; RequestRemoteSettings checks it before doing anything else.
        /// </summary>
        private readonly IpDevice _ipDevice;

        /// <summary>
        /// Empty means no decoder has been found yet, so the trading query in DecoderAccessPoint
        /// runs again on every read until an offer turns up.
        /// </summary>
        private string _decoderAccessPoint = string.Empty;
        /// <summary>
        /// Guards both the trading query and the cache, so concurrent readers do not run duplicate
        /// lookups or race on the write.
        /// </summary>
        private object _decoderLock = new object();
		
        /// <summary>
        /// Raised with the outcome; early validation failures raise it here directly, while a
        /// request that passes validation hands the delegate to the helper.
        /// </summary>
        public event EventHandler<RequestRemoteSettingsCompletedEventArg> RequestRemoteSettingsCompleted;
        
        /// <summary>
        /// The component id is derived from the access point, and the same access point also keys
        /// the MicrophoneSource.
        /// </summary>
        public Microphone(IpDevice ipDevice, string accessPoint, string friendlyNameOffer, garvito.ngp.Common.Lazy<MicrophoneUnit> unit)
            : base(ipDevice, accessPoint, garvito.ngp.Common.Utils.ComplexAccessPoint2Id(accessPoint), friendlyNameOffer, unit)
        {
            _ipDevice = ipDevice;
		    _microphoneSource = new MicrophoneSource(HostImpl, accessPoint);
        }

        public double Gain
        {
            get { return 0; }
            set {}
        }

        public string DecoderAccessPoint
        {
            get
            {
                lock (_decoderLock)
                {
                    if (string.IsNullOrEmpty(_decoderAccessPoint))
                    {
                        // Asks the trading service for "AudioSource" application offers whose
                        // "origin" field equals this microphone's Name, and takes the first
                        // offer's access point.
                        Offer[] result = HostImpl.TradingHelper.GetApplicationOffersByFieldValue(ThOfferType.Make("AudioSource"), "origin", Name);
                        // With zero offers the cache stays empty and the property returns an empty
                        // string; the next read queries again.
                        if (result.Length > 0)
                            _decoderAccessPoint = result[0].GetAccessPoint();
                    }
                    return _decoderAccessPoint;
                }
            }
        }

        public string LiveAddress
        {
            get { return _microphoneSource.LiveAddress; }
        }
        
        /// <summary>
        /// Binding to a monitor viewport is done entirely by the source; this class adds no state
        /// of its own.
        /// </summary>
        public ISourceToMonitorBinding BindToMonitor(IMonitorContainer monitorContainer, int viewport)
        {
            return _microphoneSource.BindToMonitor(monitorContainer, viewport);
        }

        public IMediaSourceGroup CreateGroup(IMonitorContainer container, bool multithreaded)
        {
            return _microphoneSource.CreateGroup(container, multithreaded);
        }

        public IMediaSourceGroup CreateGroup(IMonitorContainer container, JitterBufferParams jitterParams, bool multithreaded)
        {
            return _microphoneSource.CreateGroup(container, jitterParams, multithreaded);
        }

        public ISourceToMonitorBinding JoinGroup(IMediaSourceGroup sourceGroup, int monitorContrainerViewport, BindingSettings settings)
        {
            return _microphoneSource.JoinGroup(sourceGroup, monitorContrainerViewport, settings);
        }

        /// <summary>
        /// The archive iterator and query overloads pass their arguments through unchanged, so
        /// range, limit and gap rules are those of MicrophoneSource.
        /// </summary>
        public IArchiveIterator CreateArchiveIterator(Archive.IArchiveDataSource archive, TimeRange range)
        {
            return _microphoneSource.CreateArchiveIterator(archive, range);
        }

        public IArchiveIterator CreateArchiveIterator(IEnumerable<Archive.IArchiveDataSource> archives, TimeRange range)
        {
            return _microphoneSource.CreateArchiveIterator(archives, range);
        }

        public IEnumerable<TimeRange> QueryArchive(Archive.IArchiveDataSource archive, TimeRange range, int limit, TimeSpan minimalGap)
        {
            return _microphoneSource.QueryArchive(archive, range, limit, minimalGap);
        }

        public IEnumerable<TimeRange> QueryArchive(IEnumerable<Archive.IArchiveDataSource> archives, TimeRange range, int limit, TimeSpan minimalGap)
        {
            return _microphoneSource.QueryArchive(archives, range, limit, minimalGap);
        }

        public EQueryArhiveResult QueryArchive2(Archive.IArchiveDataSource archive, EArchiveScanMode scanMode, TimeRange range, int limit, TimeSpan minimalGap, out IEnumerable<TimeRange> intervals)
        {
            return _microphoneSource.QueryArchive2(archive, scanMode, range, limit, minimalGap, out intervals);
        }

        public EQueryArhiveResult QueryArchive2(IEnumerable<Archive.IArchiveDataSource> archives, EArchiveScanMode scanMode, TimeRange range, int limit, TimeSpan minimalGap, out IEnumerable<TimeRange> intervals)
        {
            return _microphoneSource.QueryArchive2(archives, scanMode, range, limit, minimalGap, out intervals);
        }

        public IEnumerable<DateTime> QueryCalendar(Archive.IArchiveDataSource archive, TimeRange range)
        {
            return _microphoneSource.QueryCalendar(archive, range);
        }

        public IEnumerable<DateTime> QueryCalendar(IEnumerable<Archive.IArchiveDataSource> archives, TimeRange range)
        {
            return _microphoneSource.QueryCalendar(archives, range);
        }

        public void Export(IMonitorContainer monitor, IDictionary<string, object> exportTunes, out Stream stream, out string mimeType)
        {
            _microphoneSource.Export(monitor, exportTunes, out stream, out mimeType);
        }

        public void Export(IMonitorContainer monitor, IDictionary<string, object> exportTunes, out string mimeType)
        {
            _microphoneSource.Export(monitor, exportTunes, out mimeType);
        }

        public void Export(Archive.IArchiveDataSource archive, IMonitorContainer monitor, IDictionary<string, object> exportTunes, out Stream stream, out string mimeType)
        {
            _microphoneSource.Export(monitor, exportTunes, out stream, out mimeType);
        }

        public void Export(Archive.IArchiveDataSource archive, IMonitorContainer monitor, IDictionary<string, object> exportTunes, out string mimeType)
        {
            _microphoneSource.Export(monitor, exportTunes, out mimeType);
        }

        public void QueryArchiveSize(Archive.IArchive archive, TimeRange range, out long size, out TimeSpan duration)
        {
		    _microphoneSource.QueryArchiveSize(archive, range, out size, out duration);
        }
        
        /// <summary>
        /// Three guards run in order: an attached IP device, an existing unit, then an enabled
        /// unit. Each failure logs, raises RequestRemoteSettingsCompleted with Failed, and returns
        /// without contacting the server.
        /// </summary>
        public void RequestRemoteSettings()
        {
            if (_ipDevice == null)
            {
                garvito.ngp.Common.Logging.Log.Error("RequestRemoteSettings should not be called if microphone is not attached to IP device");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Failed);
                return;
            }

            var microphoneUnit = Unit.Value;
            if (microphoneUnit == null)
            {
                garvito.ngp.Common.Logging.Log.Error("RequestRemoteSettings failed - unit doesn't exist");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Failed);
                return;
            }

            if (!microphoneUnit.Enabled)
            {
                garvito.ngp.Common.Logging.Log.Error("RequestRemoteSettings failed - trying to request settings from disabled object");
                notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult.Failed);
                return;
            }

            // Server-side object name; for a unit whose Id is 5 this gives "audioSource:5".
            string unitOnServer = string.Format("audioSource:{0}", microphoneUnit.Id);
            // The event's current delegate value is passed, so handlers that subscribe after this
            // call are not part of this request's completion.
            garvito.ngp.BusinessLayer.Impl.Generic.RemoteSettingsHelper.RequestRemoteSettings(unitOnServer,
                this, _ipDevice, microphoneUnit, RequestRemoteSettingsCompleted);
        }

        private void notifyRequestRemoteSettingsCompleted(ERequestRemoteSettingsResult result)
        {
            // Copying to a local keeps the null check and the invocation on the same delegate,
            // even if the last handler unsubscribes in between.
            var requestCompleted = RequestRemoteSettingsCompleted;
            if (requestCompleted != null)
                requestCompleted(this, new RequestRemoteSettingsCompletedEventArg(result));
        }

    }
}



namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Owns one ArchiveGroup created from a Monitor and forwards calls to it. Destroy releases the
    /// group and clears the reference, so Destroy must be the last call on the wrapper.
    /// </summary>
    internal class ArchiveGroupWrap
    {
        private readonly Monitor _monitor;
        /// <summary>
        /// Not readonly because Destroy sets it to null.
        /// </summary>
        private ArchiveGroup _group;

        public ArchiveGroupWrap(Monitor monitor, bool multithreaded)
        {
            _monitor = monitor;
            // The multithreaded choice is fixed when the group is created and cannot be changed
            // later through this wrapper.
            _group = _monitor.CreateArchiveGroup(multithreaded);
        }

        public bool IsReverse
        {
            get { return _group.IsReverse(); }
        }

        /// <summary>
        /// Taken from the group itself rather than from the stored _monitor.
        /// </summary>
        public Monitor Parent
        {
            get { return _group.Parent; }
        }

        public void AddByObjref(ConnectByObjref[] cs)
        {
            _group.AddByObjref(cs);
        }

        public void AddByStorageEP(ConnectByStorageEP[] cs)
        {
            _group.AddByStorageEP(cs);
        }

        public void Advance()
        {
            _group.Advance();
        }

        public void Destroy()
        {
            _group.Destroy();
            _group = null;
        }

        /// <summary>
        /// The returned id is what RemoveBreakpoint expects.
        /// </summary>
        public int AddBreakpoint(string timestamp, GroupEventHandlerBase handlerBreakpoint)
        {
            return _group.AddBreakpoint(timestamp, handlerBreakpoint);
        }

        public void RemoveBreakpoint(int id)
        {
            // An id of 0 is skipped, so callers can pass an unset id without reaching the group.
            if (id != 0)
                _group.RemoveBreakpoint(id);
        }

        public void SetPlaybackSpeed(short speedMul, short speedDiv)
        {
            _group.SetPlaybackSpeed(speedMul, speedDiv);
        }

        public void Disconnect(int portIndex)
        {
            // The port index is passed through as the group's port to remove.
            _group.RemovePort(portIndex);
        }

        public void ResetPlayback(EPlayModeFlags mode, PortEndpointSetting[] settings)
        {
            // The flags enum is cast to int because the group call takes a raw integer.
            _group.ResetPlayback((int)mode, settings);
        }
    }
}



namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Service component for a remote export agent; it resolves the remote object by Name on demand
    /// and hands out export session controllers.
    /// </summary>
    internal class MMExportAgent : ServiceComponent<MMExportAgentUnit>, IMMExportAgent
    {
        /// <summary>
        /// The resolver uses an "as" cast, so an object resolved under Name that is not an export
        /// agent becomes null instead of throwing.
        /// </summary>
        private Robust<garvito.ru.MMSS.ExportService.MMExportAgent> _exportAgent;

        public MMExportAgent(Host host, string accessPoint)
            : this(host, accessPoint, null) { }

        /// <summary>
        /// The lazy unit for an existing agent passes false as its last argument, whereas the
        /// factory passes true when it builds a new one.
        /// </summary>
        public MMExportAgent(Host host, string accessPoint, string displayName)
            : base(host, accessPoint, new garvito.ngp.Common.Lazy<MMExportAgentUnit>(() => 
                new MMExportAgentUnit(accessPoint, host.AdminHelper, false)))
        {
            _exportAgent = new Robust<garvito.ru.MMSS.ExportService.MMExportAgent>(() => HostImpl.AdminHelper.ResolveObject(Name) as garvito.ru.MMSS.ExportService.MMExportAgent);
        }

        public void Delete()
        {
            try
            {
                // The agent's execution is stopped before its object is deleted; the Stop call
                // passes false.
                HostImpl.AdminHelper.ExecutionManager.Stop(ObjectName.Parse(Name).ToCosName(), false);
                HostImpl.AdminHelper.DeleteObject(ObjectName.Parse(Name).ToCosName());
            }
            catch (Exception exc)
            {
                Log.Error(exc);
                // Any failure in either step is logged and rethrown as StorageOperationException,
                // carrying the message and the caught exception's own inner exception.
                throw new StorageOperationException(exc.Message, exc.InnerException);
            }
        }

        /// <summary>
        /// Does not contact the agent now. It returns a controller over a Robust factory that,
        /// whenever it is invoked, asks the agent for a new export assistant.
        /// </summary>
        public IExportController MakeExportSession(MMExportAgentTask description)
        {
            Robust<MMExportAssistant> assistant = new Robust<MMExportAssistant>(
                () =>
                    {
                        MMExportAssistant result = null;
                        _exportAgent.ExecuteMethod(
                            exportAgent =>
                            {
                                result = exportAgent.ProvideExportAssistant();
                            },
                            e =>
                            {
                                // A failed call is logged and surfaced to the controller as
                                // ExportError with the original message.
                                Log.Error(e, "Could not make export session");
                                throw new ExportError(e.Message);
                            });
                        return result;
                    });
            return new MMExportAssistantController(assistant, description);
        }
        
        protected override void OnConfigurationRemoved()
        {
            // Drops this agent from the host's ExportAgents collection once its configuration is
            // gone.
            this.HostImpl.ExportAgents.Remove(this);
        }
    }
}


namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Factory for new export agents. Each read of CreateParameters builds a fresh unit and stores
    /// it in _unit, and Create saves whichever unit was built last.
    /// </summary>
    internal class MMExportAgentFactory :
        IConfigurableFactoryMethod
    {
        private readonly Host _host;
        /// <summary>
        /// Set only by CreateParameters; a second read replaces the unit from the first.
        /// </summary>
        private MMExportAgentUnit _unit;

        public MMExportAgentFactory(Host host)
        {
            _host = host;
        }

        public string Name { get; set; }
        public string Id { get; set; }
        public string ServerId { get; set; }

        public ISettings CreateParameters
        {
            get
            {
                // The access point is a new host uid with a fixed suffix; if CreateUid returned
                // "X", the unit's access point would be "X/ExportService".
                _unit = new MMExportAgentUnit(string.Format("{0}/ExportService", _host.CreateUid("MMExportAgent")), _host.AdminHelper, true);
                // Marked dirty before it is wrapped and handed out for editing.
                _unit.SetDirty();
                return new Settings(_unit);
            }
        }

        public void Create()
        {
            _unit.Save();
        }

        public void Create(ComponentCreationParameters callback)
        {
            Create();
        }

        public UnitCreationFlags CreationFlags
        {
            // A constant flag, the same for every unit this factory creates.
            get { return UnitCreationFlags.EmptyUidIfEventChannelUndefined; }
        }
    }
}


namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Provider for export agents. It supplies a factory, and it deletes an agent by casting to
    /// MMExportAgent, so any other IMMExportAgent implementation throws InvalidCastException.
    /// </summary>
    internal class MMExportAgentProvider : TypedServiceProvider<IMMExportAgent>
    {
        public MMExportAgentProvider(Host host)
            : base(host)
        {
        }

        public override IConfigurableFactoryMethod CreateFactoryMethod()
        {
            return new MMExportAgentFactory(HostImpl);
        }

        public override void Delete(IMMExportAgent a)
        {
            ((MMExportAgent)a).Delete();
        }
    }
}



namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// One-to-one mapping from the configuration's transport enum to the CORBA enum; any value
    /// outside the four cases throws.
    /// </summary>
    internal class NetworkTransportMapping
    {
        public static ENetworkTransport ToCorba(NetworkTransportType transport)
        {
            switch (transport)
            {
                case NetworkTransportType.Cell:
                    return ENetworkTransport.ENCell;
                case NetworkTransportType.Satellite:
                    return ENetworkTransport.ENSatellite;
                case NetworkTransportType.Leased:
                    return ENetworkTransport.ENLeased;
                case NetworkTransportType.Other:
                    return ENetworkTransport.ENOther;
                default:
                    throw new Exception("Unexpected network transport type");
            }
        }
    }
}



namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// A single component class for GSM and email notifiers; Type selects the unit class, the test
    /// routine, the host list it is removed from, and whether it follows GSM modem changes.
    /// </summary>
    internal class Notifier : ServiceNotifierBase<NgpApplicationUnit>
    {
        /// <summary>
        /// Maps a remote action state to a test result; any state other than OK, FAIL or
        /// IN_PROGRESS becomes None.
        /// </summary>
        public static NotifierTestResult Convert(EActionState raw)
        {
            switch (raw)
            {
                case EActionState.OK:
                    return NotifierTestResult.Ok;
                case EActionState.FAIL:
                    return NotifierTestResult.Failed;
                case EActionState.IN_PROGRESS:
                    return NotifierTestResult.Pending;
                default:
                    return NotifierTestResult.None;
            }
        }

        public Notifier(Host host, NotifierType type, string accessPoint) :
            base(host, type, accessPoint, new garvito.ngp.Common.Lazy<NgpApplicationUnit>(() =>
                    {
                        // The lazy unit depends on type: GSM units also receive the host's modem
                        // and serial port lists. Any other type yields a null unit.
                        if (type == NotifierType.Gsm)
                            return new GsmNotifierUnit(host.GsmModemPorts, host.SerialPorts, host.AdminHelper, accessPoint, false);
                        else if (type == NotifierType.Email)
                            return new MailNotifierUnit(host.AdminHelper, accessPoint, false);
                        return null;
                    }))
        {
            // Only GSM notifiers follow modem port changes; OnDisposing removes this same handler.
            if (type == NotifierType.Gsm)
                host.GsmModemsChanged += onGsmModemPortsChanged;
        }

        public void Delete()
        {
            try
            {
                // Unlike MMExportAgent.Delete, no stop step comes first; errors are wrapped the
                // same way.
                HostImpl.AdminHelper.DeleteObject(ObjectName.Parse(Name).ToCosName());
            }
            catch (Exception exc)
            {
                Log.Error(exc);
                throw new StorageOperationException(exc.Message, exc.InnerException);
            }
        }

        /// <summary>
        /// Types other than GSM and email get no test controller and return null.
        /// </summary>
        public override INotifierTestControler Test(params object[] parameters)
        {
            if (Type == NotifierType.Gsm)
                return testGsm(parameters);
            if (Type == NotifierType.Email)
                return testEmail(parameters);
            return null;
        }

        /// <summary>
        /// Parameter 0 overrides the unit's recipients and parameter 1 the default "Test message".
        /// A non-string or empty argument is ignored, so Test(null, "Hi") keeps the unit's To and
        /// sends "Hi".
        /// </summary>
        private INotifierTestControler testGsm(params object[] parameters)
        {
            var gsmUnit = Unit.Value as GsmNotifierUnit; // GSM notifier to be tested
            var recipients = gsmUnit != null ? gsmUnit.To : string.Empty; // phone number(s) for test
            if (parameters.Length > 0 && !string.IsNullOrEmpty(parameters[0] as string))
                recipients = parameters[0] as string; // user-defined phone number(s)

            var message = "Test message"; // test message
            if (parameters.Length > 1 && !string.IsNullOrEmpty(parameters[1] as string))
                message = parameters[1] as string; // user-defined message

            // The remote GSM notifier is found in the root container under this notifier's Name
            // plus "/NotifyService".
            var notifier = new Robust<GSMNotifier>(
                        () => HostImpl.AdminHelper.RootContainer.FindExternalObject(Name + "/NotifyService") as GSMNotifier);
            // If the unit is not a GsmNotifierUnit, an empty uid is passed as the notifier name.
            return new GSMNotifierTestControler(notifier, gsmUnit != null ? gsmUnit.GetUid() : string.Empty, recipients, message);
        }

        /// <summary>
        /// Same pattern as testGsm with three overridable positions: 0 recipients, 1 subject and 2
        /// message, each falling back when it is empty or not a string.
        /// </summary>
        private INotifierTestControler testEmail(params object[] parameters)
        {
            var emailUnit = Unit.Value as MailNotifierUnit; // Email notifier to be tested
            var recipients = emailUnit != null ? emailUnit.Recipients : string.Empty; // email receiver
            if (parameters.Length > 0 && !string.IsNullOrEmpty(parameters[0] as string))
                recipients = parameters[0] as string; // user-defined email receiver

            var subject = "Test";
            if (parameters.Length > 1 && !string.IsNullOrEmpty(parameters[1] as string))
                subject = parameters[1] as string; // user-defined subject

            var message = "Test message"; // test message
            if (parameters.Length > 2 && !string.IsNullOrEmpty(parameters[2] as string))
                message = parameters[2] as string; // user-defined message

            var notifier = new Robust<EMailNotifier>(
                        () => HostImpl.AdminHelper.RootContainer.FindExternalObject(Name + "/NotifyService") as EMailNotifier);
            return new EMailNotifierTestControler(notifier, recipients, subject, message);
        }

        /// <summary>
        /// Sends the SMS as soon as it is constructed. State becomes Pending if the send succeeds
        /// and Failed if it fails; Poll then tracks the remote action by the id the send returned.
        /// </summary>
        private class GSMNotifierTestControler : INotifierTestControler
        {
            private Robust<GSMNotifier> _notifier;
            private NotifierTestResult _state;
            private JsonEvent _sms;
            private garvito.ru.Notification.Guid _testId;

            public GSMNotifierTestControler(Robust<GSMNotifier> notifier, string notifierName, string recipient, string message)
            {
                _notifier = notifier;
                // The event carries a fresh GUID, the current UTC time as a POSIX string, the
                // notifier name as source, a JSON body built from jsonSms and an empty byte
                // payload.
                _sms = new JsonEvent(new garvito.ru.Notification.Guid(System.Guid.NewGuid().ToByteArray()), JsonEventType.NOTIFICATION,
                    new garvito.ru.Notification.DateTime(garvito.ngp.Common.Utils.ToPosixString(System.DateTime.UtcNow)),
                    notifierName,
                    Newtonsoft.Json.JsonConvert.SerializeObject(new jsonSms(new string[] {recipient}, message, 0)),
                    new byte[0]);

                _notifier.ExecuteMethod(
                    n =>
                    {
                        _testId = n.SendSMS(_sms);
                        _state = NotifierTestResult.Pending;
                    },
                    e =>
                                {
                                    _state = NotifierTestResult.Failed;
                                    Log.Error(e, "Could not test GSM notifier");
                                });
            }

            /// <summary>
            /// The remote state is queried only while Pending; after OK, Failed or None the cached
            /// result is returned without further calls.
            /// </summary>
            public NotifierTestResult Poll()
            {
                if (_state == NotifierTestResult.Pending)
                    _notifier.ExecuteMethod(
                    notifier =>
                    {
                        // A failure to reach the notifier turns the test into Failed, which also
                        // stops later polling.
                        _state = Convert(notifier.ActionState(_testId));
                    },
                    e =>
                    {
                        _state = NotifierTestResult.Failed;
                        Log.Error(e, "Could not retrieve state of GSM notifier test");
                    });
                return _state;
            }

            public void Dispose()
            {
            }
            
            /// <summary>
            /// Newtonsoft serializes these public fields under their own names, giving a body such
            /// as {"recipients":["..."],"message":"...","type":0}, so renaming a field changes the
            /// JSON sent.
            /// </summary>
            private struct jsonSms
            {
                public string[] recipients;
                public string message;
                public int type;

                public jsonSms(string[] recipients, string message, int type)
                {
                    this.recipients = recipients;
                    this.message = message;
                    this.type = type;
                }
            }
        }

        /// <summary>
        /// Same send-then-poll lifecycle as the GSM controller, but it sends an email event whose
        /// source is the literal "client".
        /// </summary>
        private class EMailNotifierTestControler : INotifierTestControler
        {
            private Robust<EMailNotifier> _notifier;
            private NotifierTestResult _state;
            private JsonEvent _email;
            private garvito.ru.Notification.Guid _testId;
            
            public EMailNotifierTestControler(Robust<EMailNotifier> notifier, string recipients, string subject,
                string message)
            {
                _notifier = notifier;

                _email = new JsonEvent(new garvito.ru.Notification.Guid(System.Guid.NewGuid().ToByteArray()), JsonEventType.NOTIFICATION,
                    new garvito.ru.Notification.DateTime(garvito.ngp.Common.Utils.ToPosixString(System.DateTime.UtcNow)), "client",
                    Newtonsoft.Json.JsonConvert.SerializeObject(new jsonEmail(recipients.Split(',', ';'), subject, message, 1, new string[0])),
                    new byte[0]);


                _notifier.ExecuteMethod(
                    n =>
                    {
                        _testId = n.SendEMail(_email);
                        _state = NotifierTestResult.Pending;
                    },
                    e =>
                    {
                        _state = NotifierTestResult.Failed;
                        Log.Error(e, "Could not test EMail notifier");
                                                       
                    });
            }

            /// <summary>
            /// Polls only while Pending, like the GSM controller.
            /// </summary>
            public NotifierTestResult Poll()
            {
                if (_state == NotifierTestResult.Pending)
                    _notifier.ExecuteMethod(
                    notifier =>
                    {
                        _state = Convert(notifier.ActionState(_testId));
                    },
                    e =>
                    {
                        _state = NotifierTestResult.Failed;
                        Log.Error(e, "Could not retrieve state of EMail notifier test");
                    });
                return _state;
            }

            public void Dispose()
            {
            }

            /// <summary>
            /// Serialized by field name, as with jsonSms, so these names form the email JSON body.
            /// </summary>
            private struct jsonEmail
            {
                public string[] recipients;
                public string message;
                public string subject;
                public int type;
                public string[] attachments;

                public jsonEmail(string[] recipients, string subject, string message, int type, string[] attachments)
                {
                    this.recipients = recipients;
                    this.subject = subject;
                    this.message = message;
                    this.type = type;
                    this.attachments = attachments;
                }
            }
        }

        protected override void OnConfigurationRemoved()
        {
            // Removes this notifier from the host list for its type; other types are in neither
            // list.
            switch (Type)
            {
                case NotifierType.Gsm: HostImpl.GsmNotifiers.Remove(this); break;
                case NotifierType.Email: HostImpl.MailNotifiers.Remove(this); break;
            }
        }

        private void onGsmModemPortsChanged(object sender, EventArgs args)
        {
            // Updates only a unit that has already been acquired, so a port change does not force
            // the unit to be created; the cast holds because only GSM notifiers subscribe.
            if (Unit.IsAcquired)
                ((GsmNotifierUnit)Unit.Value).UpdateGsmPorts(HostImpl.GsmModemPorts, HostImpl.SerialPorts);
        }

        protected override void OnDisposing()
        {
            // Removes the handler added in the constructor before base disposal runs.
            if (Type == NotifierType.Gsm)
                HostImpl.GsmModemsChanged -= onGsmModemPortsChanged;
            
            base.OnDisposing();
        }
    }
}



namespace garvito.ngp.BusinessLayer.Impl
{
    /// <summary>
    /// Shared base for notifiers; it keeps the notifier type given at construction and leaves the
    /// test routine to subclasses.
    /// </summary>
    internal abstract class ServiceNotifierBase<T> : ServiceComponent<T>, INotifier
        where T : NgpApplicationUnit
    {
        private NotifierType _type;

        /// <summary>
        /// The two constructors differ only in whether a long friendly name is passed to the base
        /// component.
        /// </summary>
        public ServiceNotifierBase(Host host, NotifierType type, string accessPoint, String friendlyNameLong, garvito.ngp.Common.Lazy<T> unit) :
            base(host, accessPoint, friendlyNameLong, unit)
        {
            _type = type;
        }

        public ServiceNotifierBase(Host host, NotifierType type, string accessPoint, garvito.ngp.Common.Lazy<T> unit) :
            base(host, accessPoint, unit)
        {
            _type = type;
        }

        public NotifierType Type
        {
            get { return _type; }
        }

        public abstract INotifierTestControler Test(params object[] parameters);
    }
}
