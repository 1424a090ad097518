/*
 * Declares the contracts through which callers reach a camera and device platform's object model,
 * as interfaces only. A domain exposes hosts, cameras, archives, licensing and node management.
 * Each host exposes its device providers, notifiers, searchers, event reading and search queries.
 * Each IP device exposes an equipment holder that hands out typed providers for channels, relays,
 * storages and device nodes. A separate family of macro and rule interfaces stores conditions and
 * rules as ushort-keyed dictionaries of untyped objects, so rule sets can nest other rule objects
 * as values.
 */
namespace garvito.ngp.BusinessLayer
{
    /// <summary>
    /// Holds an enable flag, a role string and a menu flag; IMacro.Mode carries one of these for
    /// each macro.
    /// </summary>
    public interface IMacroMode
    {
        bool Enable { get; set; }
        string UserRole { get; set; }
        bool IsAddToMenu { get; set; }
    }

    /// <summary>
    /// Pairs a Guid identity and a name with two ushort-to-object dictionaries. The same dictionary
    /// shape recurs in every rule interface below, so any value may itself be another rule object,
    /// and code that walks a macro must type-test or cast each value. IDomain.LaunchMacro takes a
    /// Guid of the same type as Id.
    /// </summary>
    public interface IMacro
    {
        System.Guid Id { get; set; }
        string Name { get; set; }
        IMacroMode Mode { get; set; }
        /// <summary>
        /// IDictionary does not promise any enumeration order, so code that needs rules in key
        /// order must sort by the ushort key rather than rely on iteration order. A ushort key
        /// limits each dictionary to 65,536 distinct entries.
        /// </summary>
        System.Collections.Generic.IDictionary<ushort, object> Conditions { get; set; }
        System.Collections.Generic.IDictionary<ushort, object> EventRules { get; set; }
    }

    /// <summary>
    /// Combines the two dictionaries IMacro also has with a third, TimeoutRules, and a TimeSpan.
    /// Because all three share the ushort-to-object shape, the same traversal code can handle each
    /// branch.
    /// </summary>
    public interface IMacroWaitRule
    {
        System.Collections.Generic.IDictionary<ushort, object> Conditions { get; set; }
        System.Collections.Generic.IDictionary<ushort, object> EventRules { get; set; }
        System.Collections.Generic.IDictionary<ushort, object> TimeoutRules { get; set; }
        System.TimeSpan Timeout { get; set; }
    }

    /// <summary>
    /// The check itself is an untyped object, and the outcome selects between two separate
    /// ushort-keyed rule dictionaries.
    /// </summary>
    public interface IMacroCheckRule
    {
        object Check { get; set; }
        System.Collections.Generic.IDictionary<ushort, object> SuccessRules { get; set; }
        System.Collections.Generic.IDictionary<ushort, object> FailureRules { get; set; }
    }

    /// <summary>
    /// An untyped action, a TimeSpan limit and a dictionary of cancel conditions that uses the same
    /// ushort-to-object shape as the other rule sets.
    /// </summary>
    public interface IMacroActionRule
    {
        System.TimeSpan MaxLifeTime { get; set; }
        System.Collections.Generic.IDictionary<ushort, object> CancelConditions { get; set; }
        object Action { get; set; }
    }

    /// <summary>
    /// Has the same Timeout and TimeoutRules pair as IMacroWaitRule, but only one plain Rules
    /// dictionary in place of Conditions and EventRules.
    /// </summary>
    public interface IMacroAfterPreviousRule
    {
        System.Collections.Generic.IDictionary<ushort, object> Rules { get; set; }
        System.Collections.Generic.IDictionary<ushort, object> TimeoutRules { get; set; }
        System.TimeSpan Timeout { get; set; }
    }

    /// <summary>
    /// Carries only a TimeSpan; no rule dictionary is attached here.
    /// </summary>
    public interface IMacroTimeoutRule
    {
        System.TimeSpan Timeout { get; set; }
    }

    /// <summary>
    /// Each observable value is paired with its own notification: LicenseServiceStatus with
    /// LicenseServiceStatusChanged, IsLicenseExpiring with LicenseExpiredSoon, and the settable
    /// LeadLicenseServiceNodeName with LeadLicenseServiceNodeNameChanged. A caller that reads a
    /// value once and then subscribes can miss a change in between, so read the value again after
    /// subscribing. Key distribution and dropping report their outcome only as a bool.
    /// </summary>
    public interface ILicenseServiceClient
    {
        bool DistributeLicenseKey(string data);
        bool DropLicenseKey();
        garvito.ngp.BusinessLayer.LicenseServiceStatus LicenseServiceStatus { get; }
        bool IsLicenseExpiring { get; }
        event System.EventHandler<garvito.ngp.BusinessLayer.LicenseServiceStatusArgs> LicenseServiceStatusChanged;
        event System.EventHandler<garvito.ngp.BusinessLayer.LicenseServerRemoteStatusArgs> LicenseServerRemoteStatusChanged;
        event System.EventHandler<garvito.ngp.BusinessLayer.LicenseServerRemoteLeasesDeclinedArgs> LicenseServerRemoteLeasesDeclinedEvent;
        event System.EventHandler LicenseExpiredSoon;
        /// <summary>
        /// The quantity is a ushort, so one query can ask about at most 65,535 units; larger counts
        /// cannot be expressed through this signature.
        /// </summary>
        bool IsPossibleToLaunch(string serviceName, ushort quantity);
        bool IsSupervisorMode { get; }
        bool IsGlobalMode { get; }
        string LeadLicenseServiceNodeName { get; set; }
        event System.EventHandler LeadLicenseServiceNodeNameChanged;
        string LicenseServiceSettingsName { get; }
    }

    /// <summary>
    /// Pairs a node name with a status value from the license service package's LS_Status enum.
    /// </summary>
    public interface ILicenseServerCondition
    {
        string Node { get; set; }
        garvito.ru.InfraServer.LicenseService_package.LS_Status Status { get; set; }
    }

    /// <summary>
    /// Type is a System.Type. A caller building the parameter dictionary for
    /// IDeviceNode.ExecuteOperation can compare each value against it before the call, because that
    /// dictionary itself accepts any object.
    /// </summary>
    public interface IDeviceNodeOperationParameter : garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent
    {
        System.Type Type { get; }
    }

    /// <summary>
    /// Lists the parameters of one operation; IDeviceNode.Operations yields these.
    /// </summary>
    public interface IDeviceNodeOperation : garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent
    {
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.IDeviceNodeOperationParameter> Parameters { get; }
    }

    /// <summary>
    /// Names the event supplier and its NotificationPhaseType; IDeviceNode.Events yields these.
    /// </summary>
    public interface IDeviceNodeEvent : garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent
    {
        string EventSupplierName { get; }
        garvito.ngp.BusinessLayer.NotificationPhaseType PhaseType { get; }
    }

    /// <summary>
    /// Most equipment interfaces in this namespace build on this one. It adds a Host back-reference
    /// to the naming, activation and configuration contracts, so any device component can reach its
    /// IHost and, through IHost.Domain, the domain.
    /// </summary>
    public interface IDeviceComponent : garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent, garvito.ngp.BusinessLayer.IActivatedComponent, Drarerex.Ngp.BusinessLayer.Configuration.IConfigurable
    {
        garvito.ngp.BusinessLayer.IHost Host { get; }
    }

    /// <summary>
    /// Forms a tree: Parent points upward, and Nodes is a typed provider of child IDeviceNode
    /// instances. Each node also publishes its Events and its Operations, and ExecuteOperation runs
    /// an operation by string id. StatesLoaded and VisualisationLoaded are separate flags, so a
    /// node can report one kind of data as loaded before the other.
    /// </summary>
    public interface IDeviceNode : garvito.ngp.BusinessLayer.IDeviceComponent, garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent, garvito.ngp.BusinessLayer.IActivatedComponent, Drarerex.Ngp.BusinessLayer.Configuration.IConfigurable, garvito.ngp.BusinessLayer.IMultiState
    {
        garvito.ngp.BusinessLayer.IDeviceNode Parent { get; }
        garvito.ngp.BusinessLayer.IIconVisualisation TreeVisualisation { get; }
        garvito.ngp.BusinessLayer.VisualisationInfo MapVisualisation { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IDeviceNode> Nodes { get; }
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.IDeviceNodeEvent> Events { get; }
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.IDeviceNodeOperation> Operations { get; }
        /// <summary>
        /// The parameters are keyed by string and carry untyped values; the matching
        /// IDeviceNodeOperation lists each parameter with its System.Type, and nothing in the
        /// signature checks values against those types.
        /// </summary>
        void ExecuteOperation(string id, System.Collections.Generic.IDictionary<string, object> parameters);
        void RemoveUnits(string uids);
        string TypeName { get; }
        string FullLocalName { get; }
        bool IsLastNode { get; }
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.ACFAEventDetail> Details { get; }
        bool StatesLoaded { get; }
        bool VisualisationLoaded { get; }
    }

    /// <summary>
    /// Carries the same supplier name and phase type as IDeviceNodeEvent, but it also acts as an
    /// IAutomaticRulesTrigger and adds LocalizedName instead of deriving from
    /// IFriendlyNamedComponent.
    /// </summary>
    public interface IDetector2Event : garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent, garvito.ngp.BusinessLayer.IAutomaticRulesTrigger
    {
        string EventSupplierName { get; }
        garvito.ngp.BusinessLayer.NotificationPhaseType PhaseType { get; }
        string LocalizedName { get; }
    }

    /// <summary>
    /// Matches on an event type string, a source string, an EAlertState and an array of special
    /// filters. Details is an array, so it may be null or empty, and code that reads it has to
    /// handle both.
    /// </summary>
    public interface IDetectorMacroCondition
    {
        string EventType { get; set; }
        string Source { get; set; }
        garvito.ru.MMSS.EAlertState State { get; set; }
        garvito.ngp.BusinessLayer.ISpecialFilter[] Details { get; set; }
    }

    /// <summary>
    /// Combines a device name, an EIpDeviceState and an int Threshold. Nothing in the interface
    /// restricts Threshold to non-negative values.
    /// </summary>
    public interface IDeviceMacroCondition
    {
        string Device { get; set; }
        garvito.ru.Equipment.EIpDeviceState State { get; set; }
        int Threshold { get; set; }
    }

    /// <summary>
    /// Refers to one list by Guid and to specific entries by a Guid array, with Presence as a bool
    /// alongside them.
    /// </summary>
    public interface IFaceMacroCondition
    {
        string Camera { get; set; }
        System.Guid List { get; set; }
        System.Guid[] Objects { get; set; }
        bool Presence { get; set; }
    }

    /// <summary>
    /// The root of the model. Cameras and Archives are plain enumerables, while Hosts is a typed
    /// container. Node membership changes through AddNode, the two TryAdd variants, DropNode and
    /// HintNodeEndpoints. Shared configuration follows a get, set and notify cycle through
    /// GetSharedConfig, SetSharedConfig and SharedConfigChanged. Hid has the same
    /// string-to-List&lt;HardwarePiece&gt; shape as ILicense.Hid.
    /// </summary>
    public interface IDomain : garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent, garvito.ngp.BusinessLayer.IFriendlyNamedComponentSetter
    {
        [System.ComponentModel.CategoryAttribute("General")]
        [System.ComponentModel.DescriptionAttribute("Collection of logical cameras within this domain")]
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.ICamera> Cameras { get; }
        [System.ComponentModel.CategoryAttribute("General")]
        [System.ComponentModel.DescriptionAttribute("Access to collection of server hosts within this domain")]
        garvito.ngp.BusinessLayer.ITypedContainer<garvito.ngp.BusinessLayer.IHost> Hosts { get; }
        [System.ComponentModel.CategoryAttribute("General")]
        [System.ComponentModel.DescriptionAttribute("Copy of the collection of server hosts within this domain")]
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.IHost> CloneableHosts { get; }
        [System.ComponentModel.CategoryAttribute("General")]
        [System.ComponentModel.DescriptionAttribute("Collection of server archives within this domain")]
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.Archive.IArchive> Archives { get; }
        garvito.ngp.BusinessLayer.SharedKeyValue.IStorage GetSharedStorage(string parent);
        string CurrentUser { get; set; }
        System.Collections.Generic.IDictionary<string, System.Collections.Generic.List<garvito.ngp.BusinessLayer.HardwarePiece>> Hid { get; }
        /// <summary>
        /// The config comes back through an out parameter, which the language requires every
        /// implementation to assign before it returns normally.
        /// </summary>
        void GetSharedConfig(out garvito.ngp.BusinessLayer.ISharedConfig config);
        /// <summary>
        /// The default for silently is compiled into each call site. If it is changed here, callers
        /// that omit the argument keep the old value until they are recompiled.
        /// </summary>
        void SetSharedConfig(garvito.ngp.BusinessLayer.ISharedConfig config, bool silently = false);
        event garvito.ngp.BusinessLayer.SharedConfigChangedDelegate SharedConfigChanged;
        garvito.ngp.Common.ObservableList<garvito.ngp.BusinessLayer.SHostStatus> HostStatuses { get; }
        /// <summary>
        /// AddNode takes a name, an address and a port together; the two TryAdd methods below each
        /// take only one way of identifying a node.
        /// </summary>
        void AddNode(string nodeName, string address, int port);
        void TryAddNodeByAddress(string address, int port);
        void TryAddNodeByName(string nodeName);
        void DropNode(string nodeName);
        garvito.ngp.BusinessLayer.IHost SponsorNode { get; }
        garvito.ngp.BusinessLayer.Global.IGroupsManager GroupsManager { get; }
        garvito.ngp.BusinessLayer.Global.IManager<garvito.ngp.BusinessLayer.Global.Timezone> TimezonesManager { get; }
        garvito.ngp.BusinessLayer.ICloudClient CloudClient { get; }
        /// <summary>
        /// After the first address and port, any further endpoints go through params object[] more.
        /// No extras yields an empty array, and the compiler cannot check that the extra values
        /// come in matching address and port pairs.
        /// </summary>
        void HintNodeEndpoints(string nodeName, string address0, int port0, params object[] more);
        void LaunchMacro(System.Guid macroId, string userName);
        /// <summary>
        /// Marked Obsolete without the error flag, so calls still compile but raise a warning. The
        /// newer overload replaces the dictionary of video components to archive sources with a
        /// list of ExportContext.
        /// </summary>
        [System.Obsolete("Should use new version of CreateExportController")]
        garvito.ngp.BusinessLayer.IExportController CreateExportController(System.Collections.Generic.IDictionary<garvito.ngp.BusinessLayer.IVideoComponent, garvito.ngp.BusinessLayer.Archive.IArchiveDataSource> sources, garvito.ngp.mmss.Monitor.IMonitorContainer monitor, System.Collections.Generic.IDictionary<string, object> exportTunes);
        /// <summary>
        /// Returns an IExportController, which is IDisposable; the caller owns the returned
        /// controller and should dispose it when done with it.
        /// </summary>
        garvito.ngp.BusinessLayer.IExportController CreateExportController(System.Collections.Generic.IList<garvito.ngp.BusinessLayer.ExportContext> contexts, garvito.ngp.mmss.Monitor.IMonitorContainer monitor, System.Collections.Generic.IDictionary<string, object> tunes);
        garvito.ngp.BusinessLayer.ILicense License { get; }
        garvito.ngp.BusinessLayer.ILicenseRestrictionChecker LicenseRestrictionChecker { get; }
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.ICounterAgent> Counters { get; }
    }

    /// <summary>
    /// List management is Guid-based. CreateLPRList returns the list id that Rename, Remove and
    /// AddLPRToList take, and AddLPRToList returns a plate id that RemoveLPRFromList and
    /// GetListedPlate take. GetLPRLists is a property despite its verb-like name. GetListedPlates
    /// returns a map from plate id to plate string and is bounded by its limit argument.
    /// </summary>
    public interface ILPRSearcher : garvito.ngp.BusinessLayer.IOnlineSearcher, garvito.ngp.BusinessLayer.IServiceComponent, garvito.ngp.BusinessLayer.IDeviceComponent, garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent, garvito.ngp.BusinessLayer.IActivatedComponent, Drarerex.Ngp.BusinessLayer.Configuration.IConfigurable, System.IDisposable
    {
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.SLPRList> GetLPRLists { get; }
        System.Guid CreateLPRList(string name);
        void RenameLPRList(System.Guid listId, string name);
        void RemoveLPRList(System.Guid listId);
        System.Guid AddLPRToList(System.Guid listId, string plate);
        void RemoveLPRFromList(System.Guid listId, System.Guid plateId);
        /// <summary>
        /// Takes an enumerable of plate ids, so a caller can remove several plates in one call
        /// instead of calling RemoveLPRFromList once per plate.
        /// </summary>
        void RemoveLPRsFromList(System.Guid listId, System.Collections.Generic.IEnumerable<System.Guid> plateIds);
        System.Collections.Generic.IDictionary<System.Guid, string> GetListedPlates(System.Guid listId, string filter, int limit);
        string GetListedPlate(System.Guid plateId);
        event System.EventHandler<garvito.ngp.BusinessLayer.DetectorEventArgs> ListedLPRDetectedEvent;
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.ICamera> LPRCameras { get; }
    }

    /// <summary>
    /// Offers two lookup routes. The untyped IServiceProvider.GetService(Type) returns object and
    /// needs a cast. GetProvider&lt;T&gt; and the named properties return typed providers for each
    /// kind of equipment.
    /// </summary>
    public interface IEquipmentHolder : System.ComponentModel.IComponent, System.IServiceProvider
    {
        /// <summary>
        /// The where clause limits T to IComponent types at compile time; asking for any other type
        /// does not compile, whereas GetService accepts any Type.
        /// </summary>
        garvito.ngp.BusinessLayer.ITypedServiceProvider<T> GetProvider<T>() where T : System.ComponentModel.IComponent;
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IGrabberChannel> VideoChannels { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IMicrophone> Microphones { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.ISpeaker> Speakers { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.ITelemetry> PTZs { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IIoDeviceChannel> IoDeviceChannels { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.ITextEventSource> TextEventSources { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IEmbeddedStorage> EmbeddedStorages { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IRay> Rays { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IRelay> Relays { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IDeviceNode> DeviceNodes { get; }
    }

    /// <summary>
    /// Exposes the most recent event type as state alongside the event itself, so a late subscriber
    /// can read TypeLastEquipmentEvent to see what it missed.
    /// </summary>
    public interface IEquipmentEvent
    {
        garvito.ngp.BusinessLayer.EEquipmentEventType TypeLastEquipmentEvent { get; }
        event System.EventHandler<garvito.ngp.BusinessLayer.EquipmentEventArgs> EquipmentEvent;
    }

    /// <summary>
    /// Adds a ServiceComponent reference on top of device component and equipment event behaviour.
    /// </summary>
    public interface IEquipmentEventComponent : garvito.ngp.BusinessLayer.IDeviceComponent, garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent, garvito.ngp.BusinessLayer.IActivatedComponent, Drarerex.Ngp.BusinessLayer.Configuration.IConfigurable, garvito.ngp.BusinessLayer.IEquipmentEvent
    {
        garvito.ngp.BusinessLayer.IServiceComponent ServiceComponent { get; }
    }

    /// <summary>
    /// Every reader takes a from and to DateTime and an enumerable of SearchFilter, returns events
    /// as strings, and takes int limit and offset arguments for paging. ReadCount takes the same
    /// range and filters without limit or offset, and ReadLprEvents adds a searchPredicate string.
    /// </summary>
    public interface IEventReader
    {
        System.Collections.Generic.IEnumerable<string> ReadEvents(System.DateTime from, System.DateTime to, System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.SearchFilter> filters, int limit, int offset);
        System.Collections.Generic.IEnumerable<string> ReadTextEvents(System.DateTime from, System.DateTime to, System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.SearchFilter> filters, int limit, int offset);
        System.Collections.Generic.IEnumerable<string> ReadLprEvents(System.DateTime from, System.DateTime to, System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.SearchFilter> filters, string searchPredicate, int limit, int offset);
        int ReadCount(System.DateTime from, System.DateTime to, System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.SearchFilter> filters);
        event System.EventHandler<garvito.ngp.BusinessLayer.GrpcEventReceivedEventArgs> GrpcEventReceived;
    }

    /// <summary>
    /// General interface for a fabric
    /// </summary>
    public interface IFactory<T> where T : System.ComponentModel.IComponent
    {
        /// <summary>
        /// CreateFactoryMethod returns the same IConfigurableFactoryMethod type that
        /// IDiscoveryProvider.FactoryMethods yields. Create identifies instances by name and takes
        /// untyped params arguments, while Delete accepts either that name or a typed T instance.
        /// </summary>
        garvito.ngp.BusinessLayer.IConfigurableFactoryMethod CreateFactoryMethod();
        garvito.ngp.BusinessLayer.IDiscoveryProvider DiscoveryProvider { get; }
        void Create(string name, params object[] createParams);
        void Delete(string name);
        void Delete(T instance);
    }

    /// <summary>
    /// Object with possibity of change its friendly name
    /// </summary>
    public interface IFriendlyNamedComponentSetter : garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent
    {
        /// <summary>
        /// The new modifier hides the read-only DisplayName of IFriendlyNamedComponent. A class
        /// with one public DisplayName property satisfies both members, but explicit
        /// implementations could return different values depending on the reference type a caller
        /// holds.
        /// </summary>
        new string DisplayName { get; set; }
    }

    /// <summary>
    /// Logical surveillance device, connected to a channel of some video server
    /// </summary>
    public interface IGrabberChannel : garvito.ngp.BusinessLayer.IMediaSource, garvito.ngp.BusinessLayer.IMediaArchive, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent
    {
        /// <summary>
        /// A nullable struct: check HasValue before reading Value, because reading Value when the
        /// property is null throws InvalidOperationException.
        /// </summary>
        garvito.ngp.BusinessLayer.VideoSteamingDetails? VideoStreamingDetails { get; }
        string ChannelAccessPoint { get; }
        string DecoderAccessPoint { get; }
        bool Enabled { get; }
    }

    /// <summary>
    /// Sources are registered by name with an int width and height through AddSource and dropped
    /// with RemoveSource. Both build methods return a bool and deliver the map through an out int
    /// array.
    /// </summary>
    public interface IHeatMapBuilder : garvito.ngp.BusinessLayer.IServiceComponent, garvito.ngp.BusinessLayer.IDeviceComponent, garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent, garvito.ngp.BusinessLayer.IActivatedComponent, Drarerex.Ngp.BusinessLayer.Configuration.IConfigurable
    {
        /// <summary>
        /// The language makes the out array assigned on every normal return, but the signature does
        /// not fix its length or layout, and it says nothing about its contents when the method
        /// returns false, so check the bool before using the array.
        /// </summary>
        bool BuildHeatMap(string source, garvito.ngp.BusinessLayer.TimeRange timeRange, out int[] heatMap);
        bool BuildEventsHeatMap(garvito.ngp.BusinessLayer.TimeRange timeRange, System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.SearchFilter> filters, out int[] heatMap);
        void AddSource(string source, int width, int height);
        void RemoveSource(string source);
    }

    public interface IHost : garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent, garvito.ngp.BusinessLayer.IFriendlyNamedComponentSetter
    {
        [System.ComponentModel.CategoryAttribute("General")]
        [System.ComponentModel.DescriptionAttribute("Platform description")]
        System.Collections.Generic.Dictionary<string, string> PlatformInfo { get; }
        [System.ComponentModel.CategoryAttribute("General")]
        [System.ComponentModel.DescriptionAttribute("System resource usage")]
        garvito.ngp.BusinessLayer.PlatformStat PlatformStat { get; }
        [System.ComponentModel.CategoryAttribute("General")]
        [System.ComponentModel.DescriptionAttribute("Collection of network interface addresses available on this host")]
        garvito.ngp.BusinessLayer.IpInterfaceAddress[] Interfaces { get; }
        [System.ComponentModel.CategoryAttribute("General")]
        [System.ComponentModel.DescriptionAttribute("Collection of logical cameras which are serviced by this host")]
        garvito.ngp.BusinessLayer.ITypedContainer<garvito.ngp.BusinessLayer.ICamera> Cameras { get; }
        [System.ComponentModel.CategoryAttribute("Equipment")]
        [System.ComponentModel.DescriptionAttribute("Network hardware serviced by (logically connected to) this host")]
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IIpDevice> IpDevices { get; }
        [System.ComponentModel.CategoryAttribute("General")]
        [System.ComponentModel.DescriptionAttribute("Collection of server archives within this domain")]
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.Archive.IArchive> Archives { get; }
        [System.ComponentModel.CategoryAttribute("General")]
        [System.ComponentModel.DescriptionAttribute("Collection of server VMDA databases")]
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IVmdaDatabase> VmdaDatabases { get; }
        /// <summary>
        /// BrowsableAttribute(false) hides this property from designer property grids; code can
        /// still read it as usual.
        /// </summary>
        [System.ComponentModel.BrowsableAttribute(false)]
        garvito.ngp.BusinessLayer.RemoteFolder FileSystem { get; }
        garvito.ngp.BusinessLayer.IEventReader EventReader { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IHostSpeaker> AudioNotifiers { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.INotifier> GsmNotifiers { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.INotifier> MailNotifiers { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IMMExportAgent> ExportAgents { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.INTPSynchronizer> NTPSynchronizers { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IRecognizerExternal> ExternalFaceRecognizers { get; }
        garvito.ngp.BusinessLayer.IHeatMapBuilder HeatMapBuilder { get; }
        garvito.ngp.BusinessLayer.IDomain Domain { get; }
        bool IsDisconnected { get; }
        void InsertUserComment(garvito.ngp.BusinessLayer.UserComment comment);
        void InsertAuditEvent(garvito.ngp.BusinessLayer.AuditEvent e);
        /// <summary>
        /// Takes a single source string; the overload below takes an enumerable of sources, so a
        /// caller can query several in one request.
        /// </summary>
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.UserComment> QueryUserComments(garvito.ngp.BusinessLayer.TimeRange range, string source, string storage, string commentText);
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.UserComment> QueryUserComments(garvito.ngp.BusinessLayer.TimeRange range, System.Collections.Generic.IEnumerable<string> sources, string storage, string commentText);
        System.Collections.Generic.List<garvito.ngp.BusinessLayer.SEndpointArchiveStatistics> QueryRecordingStates(System.Collections.Generic.List<garvito.ngp.BusinessLayer.SEndpointArchiveStatisticsRequest> request, garvito.ngp.BusinessLayer.TimeRange range);
        /// <summary>
        /// The search methods come in pairs: one takes an Image, the other a precomputed vector.
        /// The results map DetectorEventArgs to float scores, and minimalScore is the float
        /// argument that bounds those scores.
        /// </summary>
        System.Collections.Generic.IDictionary<garvito.ngp.BusinessLayer.DetectorEventArgs, float> FindAppropriateFaces(System.Drawing.Image image, garvito.ngp.BusinessLayer.TimeRange range, float minimalScore, System.Collections.Generic.IEnumerable<string> cameraNames, System.Collections.Generic.IEnumerable<System.Guid> faceIds);
        /// <summary>
        /// QueryFaceVector returns the byte[] type this overload accepts, so a vector read for one
        /// instant can be fed straight back in to search.
        /// </summary>
        System.Collections.Generic.IDictionary<garvito.ngp.BusinessLayer.DetectorEventArgs, float> FindAppropriateFaces(byte[] faceVector, garvito.ngp.BusinessLayer.TimeRange range, float minimalScore, System.Collections.Generic.IEnumerable<string> cameraNames);
        /// <summary>
        /// pageToken is passed by ref: the caller must supply an assigned DateTime variable, and
        /// the method may overwrite it. The caller can then pass the same variable to the next
        /// call, together with limit, to page through the results.
        /// </summary>
        System.Collections.Generic.IEnumerable<string> FindContacts(System.Drawing.Image image, garvito.ngp.BusinessLayer.TimeRange range, float minimalScore, System.Collections.Generic.IEnumerable<string> cameraNames, System.Collections.Generic.IEnumerable<System.Guid> objectIds, garvito.ngp.BusinessLayer.ObjectVector objectVector, int limit, ref System.DateTime pageToken, int contactInterval);
        byte[] QueryFaceVector(System.DateTime faceTime);
        /// <summary>
        /// FindAlienFaces has the same parameters as the first FindAppropriateFaces overload and
        /// differs only in its name.
        /// </summary>
        System.Collections.Generic.IDictionary<garvito.ngp.BusinessLayer.DetectorEventArgs, float> FindAlienFaces(System.Drawing.Image image, garvito.ngp.BusinessLayer.TimeRange range, float minimalScore, System.Collections.Generic.IEnumerable<string> cameraNames, System.Collections.Generic.IEnumerable<System.Guid> faceIds);
        System.Collections.Generic.IDictionary<garvito.ngp.BusinessLayer.DetectorEventArgs, float> FindAppropriateObjects(bool isFace, System.Drawing.Image image, garvito.ngp.BusinessLayer.TimeRange range, float minimalScore, System.Collections.Generic.IEnumerable<string> cameraNames, System.Collections.Generic.IEnumerable<System.Guid> objectIds);
        /// <summary>
        /// The vector overload takes the ObjectVector type that QueryObjectVector returns, with the
        /// isFace flag kept alongside it; FindContacts takes that vector as well.
        /// </summary>
        System.Collections.Generic.IDictionary<garvito.ngp.BusinessLayer.DetectorEventArgs, float> FindAppropriateObjects(bool isFace, garvito.ngp.BusinessLayer.ObjectVector objectVector, garvito.ngp.BusinessLayer.TimeRange range, float minimalScore, System.Collections.Generic.IEnumerable<string> cameraNames);
        garvito.ngp.BusinessLayer.ObjectVector QueryObjectVector(bool isFace, System.DateTime time);
        System.Collections.Generic.IDictionary<garvito.ngp.BusinessLayer.DetectorEventArgs, float> FindAlienObjects(bool isFace, System.Drawing.Image image, garvito.ngp.BusinessLayer.TimeRange range, float minimalScore, System.Collections.Generic.IEnumerable<string> cameraNames, System.Collections.Generic.IEnumerable<System.Guid> objectIds);
        event System.EventHandler<garvito.ngp.BusinessLayer.EventsCleanupArgs> EventsCleanup;
        event System.EventHandler<garvito.ngp.BusinessLayer.PowerChangedEventArgs> PowerChanged;
        /// <summary>
        /// Holds the current power state, paired with the PowerChanged event.
        /// </summary>
        garvito.ngp.BusinessLayer.EPowerChanged PowerCurrentState { get; }
        /// <summary>
        /// TimeZone is a single TimeSpan, while GetTimeZoneOffset takes a DateTime, so it can
        /// report a different offset for different instants.
        /// </summary>
        System.TimeSpan TimeZone { get; }
        System.TimeSpan GetTimeZoneOffset(System.DateTime time);
        event garvito.ngp.BusinessLayer.GuiActionHandler GuiActionEvent;
        garvito.ngp.BusinessLayer.IWebServer WebServerEx { get; }
        System.Collections.Generic.List<garvito.ngp.BusinessLayer.IVidewallCoordinator> VideowallCoordinators { get; }
        /// <summary>
        /// Both permission loaders are keyed by object name and then by Guid. This one returns Guid
        /// arrays and the one below returns Lists, so code that switches between them has to change
        /// how it handles the collections.
        /// </summary>
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<System.Guid, System.Guid[]>> LoadChildsPermissions(string[] objectNames);
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<System.Guid, System.Collections.Generic.List<System.Guid>>> LoadAllChildsPermissions(string[] objectNames);
        garvito.ngp.BusinessLayer.ILicenseServiceClient LicenseServiceClient { get; }
        string Addresses { get; }
        /// <summary>
        /// The host keeps its own ITypedContainer of text event sources, separate from the
        /// ITypedServiceProvider that IEquipmentHolder exposes for the same element type.
        /// </summary>
        [System.ComponentModel.CategoryAttribute("General")]
        [System.ComponentModel.DescriptionAttribute("Collection of logical textventsources which are serviced by this host")]
        garvito.ngp.BusinessLayer.ITypedContainer<garvito.ngp.BusinessLayer.ITextEventSource> TextEventSources { get; }
        /// <summary>
        /// Yields IReplicationSource, which IEmbeddedStorage implements, so embedded storages can
        /// appear among the results.
        /// </summary>
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.Archive.IReplicationSource> GetReplicationSources();
        void StartUpdateIpDevices();
        System.Collections.Generic.IEnumerable<string> GetUserScripts();
        /// <summary>
        /// The default of an empty string for args is compiled into each call site, so changing it
        /// affects only callers that are recompiled. Success is reported only as a bool.
        /// </summary>
        bool LaunchScript(string name, string args = "");
        garvito.ngp.BusinessLayer.IEndpointsStatistics EndpointStatistics { get; }
        garvito.ngp.BusinessLayer.IFaceSearcher FaceSearcher { get; }
        garvito.ngp.BusinessLayer.ILPRSearcher LPRSearcher { get; }
        event garvito.ngp.BusinessLayer.LogicConfigChangedDelegate LogicConfigChanged;
        /// <summary>
        /// The config is settable, and the LogicConfigChanged event sits beside it.
        /// </summary>
        garvito.ngp.BusinessLayer.ILogicServiceConfig LogicServiceConfig { get; set; }
        /// <summary>
        /// Each link and membership method has one overload for ICamera and one for IIpDevice,
        /// chosen at compile time by the argument's static type. An argument whose static type
        /// implements both interfaces makes the call ambiguous, so it must first be cast to one of
        /// them.
        /// </summary>
        void AddLink(garvito.ngp.BusinessLayer.ICamera camera, garvito.ngp.BusinessLayer.INamedComponent component);
        void AddLink(garvito.ngp.BusinessLayer.IIpDevice device, garvito.ngp.BusinessLayer.INamedComponent component);
        void DeleteLink(garvito.ngp.BusinessLayer.ICamera camera, garvito.ngp.BusinessLayer.INamedComponent component);
        void DeleteLink(garvito.ngp.BusinessLayer.IIpDevice device, garvito.ngp.BusinessLayer.INamedComponent component);
        void AddMembership(garvito.ngp.BusinessLayer.ICamera camera, System.Guid group);
        void AddMembership(garvito.ngp.BusinessLayer.IIpDevice device, System.Guid group);
        void RemoveMembership(garvito.ngp.BusinessLayer.ICamera camera, System.Guid group);
        void RemoveMembership(garvito.ngp.BusinessLayer.IIpDevice device, System.Guid group);
        /// <summary>
        /// Takes no group Guid, unlike RemoveMembership, so it applies to every membership of the
        /// given camera or device.
        /// </summary>
        void RemoveAllMemberships(garvito.ngp.BusinessLayer.ICamera camera);
        void RemoveAllMemberships(garvito.ngp.BusinessLayer.IIpDevice device);
        garvito.ngp.BusinessLayer.IAlertsManager AlertsManager { get; }
    }

    /// <summary>
    /// Both methods take a TimeSpan delay. The first returns string pairs and the second returns
    /// NgpNodeHostDiscovered values under the same string keys. The discoverer is IDisposable, so
    /// dispose it when discovery is finished.
    /// </summary>
    public interface IHostDiscoverer : System.IDisposable
    {
        System.Collections.Generic.IDictionary<string, string> DiscoverHosts(System.TimeSpan delay);
        System.Collections.Generic.IDictionary<string, garvito.ngp.BusinessLayer.NgpNodeHostDiscovered> DiscoverHosts2(System.TimeSpan delay);
    }

    /// <summary>
    /// Host, that can contains external speaker and control speaker mode.
    /// </summary>
    public interface IHostSpeaker : garvito.ngp.BusinessLayer.ISpeaker, garvito.ngp.BusinessLayer.INotifier, garvito.ngp.BusinessLayer.IServiceComponent, garvito.ngp.BusinessLayer.IDeviceComponent, garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent, garvito.ngp.BusinessLayer.IActivatedComponent, Drarerex.Ngp.BusinessLayer.Configuration.IConfigurable
    {
        /// <summary>
        /// Both Play overloads return an IDisposable that the caller owns; a using block ties that
        /// handle's lifetime to a scope. The second overload takes an IControlledMediaSource as its
        /// input.
        /// </summary>
        garvito.ngp.BusinessLayer.SpeakMode CurrentSpeakMode { get; }
        System.IDisposable Play();
        System.IDisposable Play(garvito.ngp.BusinessLayer.IControlledMediaSource source);
    }

    public interface IIconVisualisation
    {
        /// <summary>
        /// Stream is IDisposable, and the property does not say whether each read returns a new
        /// stream or a shared one.
        /// </summary>
        System.IO.Stream Icon { get; }
    }

    /// <summary>
    /// Input/output device with strictly defined number of inputs and outputs
    /// </summary>
    public interface IIoDeviceChannel : garvito.ngp.BusinessLayer.IDeviceComponent, garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent, garvito.ngp.BusinessLayer.IActivatedComponent, Drarerex.Ngp.BusinessLayer.Configuration.IConfigurable, garvito.ngp.BusinessLayer.IJoystickComponent
    {
        /// <summary>
        /// Uses the same provider types for rays and relays as IEquipmentHolder. Because this
        /// interface also includes IJoystickComponent, every IO channel carries joystick members as
        /// well.
        /// </summary>
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IRay> Rays { get; }
        garvito.ngp.BusinessLayer.ITypedServiceProvider<garvito.ngp.BusinessLayer.IRelay> Relays { get; }
    }

    /// <summary>
    /// Physical surveillance device with network interface
    /// </summary>
    public interface IIpDevice : garvito.ngp.BusinessLayer.IServiceComponent, garvito.ngp.BusinessLayer.IDeviceComponent, garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent, garvito.ngp.BusinessLayer.IActivatedComponent, Drarerex.Ngp.BusinessLayer.Configuration.IConfigurable
    {
        /// <summary>
        /// Hardware is reached through Equipment, which returns an IEquipmentHolder. Optional
        /// capabilities come as support flags paired with their members:
        /// IsBlockingConfigurationSupported with BlockingConfiguration, IsDeviceNodesSupported with
        /// DeviceNode, and IsJoystickSupported. IsJoystickSupported is declared directly here,
        /// because this interface does not include IJoystickComponent.
        /// </summary>
        [System.ComponentModel.CategoryAttribute("General")]
        [System.ComponentModel.DescriptionAttribute("Hardware connected to this IpDevice")]
        garvito.ngp.BusinessLayer.IEquipmentHolder Equipment { get; }
        bool IsConfigurationLoaded { get; }
        bool IsGeneric { get; }
        void ResetToDefaultProperties();
        Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel.EDeviceConfigurationStatus DeviceConfigurationStatus { get; }
        bool BlockingConfiguration { get; set; }
        bool IsBlockingConfigurationSupported { get; }
        bool IsJoystickSupported { get; }
        bool IsDeviceNodesSupported { get; }
        /// <summary>
        /// Returns void, so the outcome can only come back through RequestActualFirmwareCompleted;
        /// subscribe before calling, or the completion may be missed.
        /// </summary>
        void RequestActualFirmware();
        event System.EventHandler<garvito.ngp.BusinessLayer.RequestActualFirmwareEventArgs> RequestActualFirmwareCompleted;
        void ResetEquipment();
        Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.IConnectionInfo ConnectionInfo { get; }
        string MACAddress { get; }
        string IPAddress { get; }
        /// <summary>
        /// A ushort, so the value is always in the range 0 to 65,535.
        /// </summary>
        ushort IPPort { get; }
        string Vendor { get; }
        string Model { get; }
        garvito.ngp.BusinessLayer.IACFADevice ACFADevice { get; }
        garvito.ngp.BusinessLayer.IDeviceNode DeviceNode { get; }
    }

    /// <summary>
    /// Platform Discovery Service interface
    /// </summary>
    public interface IDiscovery
    {
        /// <summary>
        /// Search returns nothing; its results appear through the Devices property. Autodetect
        /// instead returns its device list directly for a given connectInfo and brand.
        /// </summary>
        void Search();
        System.Collections.Generic.IEnumerable<Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.IDeviceInfo> Devices { get; }
        System.Collections.Generic.IEnumerable<Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.IDeviceInfo> Autodetect(string connectInfo, string brand);
    }

    /// <summary>
    /// Axes are keyed by string and Buttons by int, and the StateChanged event is declared
    /// alongside them.
    /// </summary>
    public interface IJoystickComponent
    {
        bool IsJoystickSupported { get; }
        event System.EventHandler<garvito.ngp.BusinessLayer.JoystickEventArgs> StateChanged;
        System.Collections.Generic.Dictionary<string, string> Axes { get; }
        System.Collections.Generic.Dictionary<int, string> Buttons { get; }
    }

    public interface IKludge_ACR_36878
    {
        /// <summary>
        /// Maps each DetectorType to an array of strings; the array for a type may be empty, so
        /// iterate it rather than index into it.
        /// </summary>
        System.Collections.Generic.IDictionary<Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo.DetectorType, string[]> SupportedDetectorTypes { get; }
    }

    public interface IDiscoveryProvider
    {
        /// <summary>
        /// StartSearch returns void, and progress comes only through SearchProgressChanged.
        /// FactoryMethods has the same element type that IFactory.CreateFactoryMethod returns.
        /// </summary>
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.IConfigurableFactoryMethod> FactoryMethods { get; }
        void StartSearch();
        event System.EventHandler<garvito.ngp.BusinessLayer.SearchProgressChangedEventArgs> SearchProgressChanged;
    }

    public interface IEmbeddedStorage : garvito.ngp.BusinessLayer.IEquipmentEventComponent, garvito.ngp.BusinessLayer.IDeviceComponent, garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent, garvito.ngp.BusinessLayer.IActivatedComponent, Drarerex.Ngp.BusinessLayer.Configuration.IConfigurable, garvito.ngp.BusinessLayer.IEquipmentEvent, garvito.ngp.BusinessLayer.Archive.IReplicationSource
    {
        /// <summary>
        /// Errors arrive through this event, separate from the EquipmentEvent stream inherited from
        /// IEquipmentEvent.
        /// </summary>
        event System.EventHandler<garvito.ngp.BusinessLayer.EmbeddedStorageErrorEventArgs> NotifyError;
    }

    public interface IEndpointsStatistics
    {
        /// <summary>
        /// Looks statistics up by endpoint name, and Clear takes the same kind of enumerable.
        /// EndpointStatisticsChanged is declared beside them.
        /// </summary>
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.SEndpointStatistics> TryGetEndpointStatistics(System.Collections.Generic.IEnumerable<string> endpoints);
        void Clear(System.Collections.Generic.IEnumerable<string> endpoints);
        event System.EventHandler<garvito.ngp.BusinessLayer.EndpointStatisticsEventArgs> EndpointStatisticsChanged;
    }

    /// <summary>
    /// The controller is IDisposable, and the code that created it owns it. Start and Stop drive
    /// it, State and LastError report on it, and LastFrame is a DateTime. GetResult takes an int
    /// start index and a completeOnly flag and returns an IList of MMYieldFile.
    /// </summary>
    public interface IExportController : System.IDisposable
    {
        void Start();
        void Stop();
        string LastError { get; }
        System.DateTime LastFrame { get; }
        garvito.ngp.BusinessLayer.EExportControllerState State { get; }
        System.Collections.Generic.IList<garvito.ngp.BusinessLayer.MMYieldFile> GetResult(int startIndex, bool completeOnly);
    }

    /// <summary>
    /// Works like the plate searcher, with Guid-identified lists and entries and a detection event
    /// for listed matches. It adds a float online minimal score per list, read with
    /// GetOnlineMinimalScore and written with SetOnlineMinimalScore, which reports success as a
    /// bool.
    /// </summary>
    public interface IFaceSearcher : garvito.ngp.BusinessLayer.IOnlineSearcher, garvito.ngp.BusinessLayer.IServiceComponent, garvito.ngp.BusinessLayer.IDeviceComponent, garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent, garvito.ngp.BusinessLayer.IActivatedComponent, Drarerex.Ngp.BusinessLayer.Configuration.IConfigurable, System.IDisposable
    {
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.SFaceList> GetFaceLists { get; }
        System.Guid CreateFaceList(string name);
        void RenameFaceList(System.Guid listId, string name);
        void RemoveFaceList(System.Guid listId);
        /// <summary>
        /// Each add or change method returns a bool and also fills an out enumerable of Guids. The
        /// language makes the out value assigned on normal return, but it may be empty, so check
        /// both the bool and the enumerable's contents.
        /// </summary>
        bool AddFacesToList(System.Guid listId, System.Collections.Generic.IDictionary<garvito.ngp.BusinessLayer.SFace, System.Drawing.Image> faceItems, out System.Collections.Generic.IEnumerable<System.Guid> notVerifiedImages);
        bool AddFacesToList(System.Guid listId, System.Collections.Generic.IDictionary<System.Guid, System.Drawing.Image> images, out System.Collections.Generic.IEnumerable<System.Guid> notVerifiedImages);
        bool ChangeFaces(System.Guid listId, System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.SFace> faceItems, out System.Collections.Generic.IEnumerable<System.Guid> notVerifiedFaces);
        bool ChangeFaceImage(System.Guid faceId, System.Drawing.Image image);
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.SFace> GetListedFaces(System.Guid listId, string filter, int limit);
        garvito.ngp.BusinessLayer.SFace GetListedFace(System.Guid faceId);
        byte[] GetListedImage(System.Guid listId, System.Guid faceId);
        void RemoveFacesFromList(System.Guid listId, System.Collections.Generic.IEnumerable<System.Guid> faceIds);
        event System.EventHandler<garvito.ngp.BusinessLayer.DetectorEventArgs> ListedFaceDetectedEvent;
        float GetOnlineMinimalScore(System.Guid listId);
        bool SetOnlineMinimalScore(System.Guid listId, float score);
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.ICamera> FaceCameras { get; }
    }

    /// <summary>
    /// Object, that can provide friendly name
    /// </summary>
    public interface IFriendlyNamedComponent : garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent
    {
        /// <summary>
        /// DisplayNameChanged is an EventHandler without a payload, so a handler must read
        /// DisplayName again to get the new value.
        /// </summary>
        string DisplayName { get; }
        string DisplayId { get; }
        event System.EventHandler DisplayNameChanged;
    }

    public interface ILicenseRestrictionChecker : System.IDisposable
    {
        /// <summary>
        /// In every query the vendor argument is an optional string that defaults to null, and that
        /// default is compiled into each call site. Whole-domain queries return dictionaries, and
        /// the node variants take a node name and return a single restriction or a list.
        /// </summary>
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<garvito.ngp.BusinessLayer.IRestriction>> LicensedFeatures(string vendor = null);
        System.Collections.Generic.Dictionary<string, garvito.ngp.BusinessLayer.IRestriction> LicensedFeature(garvito.ngp.BusinessLayer.LicensedFeatureType feature, string vendor = null);
        System.Collections.Generic.List<garvito.ngp.BusinessLayer.IRestriction> LicensedFeaturesNode(string nodeName, string vendor = null);
        garvito.ngp.BusinessLayer.IRestriction LicensedFeatureNode(string nodeName, garvito.ngp.BusinessLayer.LicensedFeatureType feature, string vendor = null);
        event System.EventHandler<garvito.ngp.BusinessLayer.RestrictionsViolationDetectedArgs> RestrictionViolationDetected;
        /// <summary>
        /// Events do not replay. A caller that subscribes to Started after Start has already run
        /// will not see it, so read IsStarted after subscribing.
        /// </summary>
        event System.EventHandler Started;
        event System.EventHandler<garvito.ngp.BusinessLayer.NodeLicenseRestrictionsCountedArgs> Recounted;
        bool IsStarted { get; }
        void Start();
    }

    public interface ILicense
    {
        string LicenseKey { get; }
        string GetKeyAttributeValue(string attribute);
        /// <summary>
        /// The same string-to-List&lt;IRestriction&gt; shape that
        /// ILicenseRestrictionChecker.LicensedFeatures returns, except that here it is typed as
        /// IDictionary.
        /// </summary>
        System.Collections.Generic.IDictionary<string, System.Collections.Generic.List<garvito.ngp.BusinessLayer.IRestriction>> Restrictions { get; }
        System.Collections.Generic.List<string> Vendors { get; }
        System.Collections.Generic.IDictionary<string, System.Collections.Generic.List<garvito.ngp.BusinessLayer.HardwarePiece>> Hid { get; }
        /// <summary>
        /// Takes a List&lt;HardwarePiece&gt;, the value type of the Hid dictionary, so any one
        /// entry from Hid can be passed in to look up a node name.
        /// </summary>
        string NodeNameByHid(System.Collections.Generic.List<garvito.ngp.BusinessLayer.HardwarePiece> hid);
        System.DateTime EndsAt { get; }
        bool IsSupevisorMode { get; }
        bool IsDemo { get; }
        System.Collections.Generic.IEnumerable<garvito.ngp.BusinessLayer.IRestriction> RestrictionsGlobal { get; }
    }

    /// <summary>
    /// The event retention settings are both TimeSpans and sit beside the string settings for the
    /// event sink, source and database; versioning comes from IVersionableConfig.
    /// </summary>
    public interface ILogicServiceConfig : garvito.ngp.BusinessLayer.IVersionableConfig
    {
        string EventSink { get; set; }
        string EventSource { get; set; }
        string EventDatabase { get; set; }
        System.TimeSpan MaxEventAge { get; set; }
        System.TimeSpan EventCleanupPeriod { get; set; }
    }

    public interface IMMExportAgent : garvito.ngp.BusinessLayer.IServiceComponent, garvito.ngp.BusinessLayer.IDeviceComponent, garvito.ngp.BusinessLayer.IFriendlyNamedComponent, garvito.ngp.BusinessLayer.INamedComponent, System.ComponentModel.IComponent, garvito.ngp.BusinessLayer.IActivatedComponent, Drarerex.Ngp.BusinessLayer.Configuration.IConfigurable
    {
        /// <summary>
        /// Returns the same IExportController type that IDomain.CreateExportController returns, so
        /// the caller owns the session and disposes it in the same way.
        /// </summary>
        garvito.ngp.BusinessLayer.IExportController MakeExportSession(garvito.ngp.BusinessLayer.MMExportAgentTask description);
    }
}
