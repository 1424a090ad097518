/*
 * Represents one node in a device tree, exposing child nodes, map and tree visuals, events, on/off
 * states and executable operations. Most data is built lazily on first access and comes from the
 * ACFA device object when the owning IpDevice has one, otherwise from the configuration unit. Two
 * multiplexer subscriptions keyed by the node name keep states in step with detector events and
 * drop tracked operations when their completion events arrive. Activation is the OR of the
 * children's activation, except that an access point containing "ACFA" forces it on.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Castle.Core.Internal;

using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using Drarerex.Ngp.BusinessLayer.Configuration.Parser.DeviceInfo;

using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using garvito.ru.Equipment;
using ConfiguratorInterface;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal sealed class DeviceNode : EquipmentEventComponent<DeviceNodeUnit>, IDeviceNode
    {
        /// <summary>
        /// When true, a detector event re-reads all current states instead of updating only the
        /// matching one.
        /// </summary>
        private static readonly bool REQUEST_STATES_ON_EVENT;
        
        private const string ACFA = "ACFA";
        
        private readonly string _displayId;
        private readonly EventReceiver.Subscription _subscription;
        private readonly EventReceiver.Subscription _subscriptionOperation;
        /// <summary>
        /// Operations started through the provider, keyed by the id returned from StartOperation;
        /// guarded by locking the dictionary itself because completion events arrive in the
        /// subscription callback.
        /// </summary>
        private readonly Dictionary<string, IDeviceNodeOperation> _executingOperations = new Dictionary<string, IDeviceNodeOperation>();
        private DeviceNodeState[] _states;
        private VisualisationInfo _mapVisualisation;
        public IIconVisualisation _treeVisualisation;
        private IEnumerable<IDeviceNodeEvent> _events;
        private IEnumerable<ACFAEventDetail> _eventsDetails;

        private readonly Robust<garvito.ru.Equipment.DeviceNodeOperation> _operationProvider;
        private List<IDeviceNodeOperation> _operations;

        public DeviceNode(IpDevice ipDevice, string accessPoint, string friendlyNameOffer, IDeviceNode parent, garvito.ngp.Common.Lazy<DeviceNodeUnit> lazyNodeUnit, bool isLast = true) : base(ipDevice, accessPoint, Utils.ComplexAccessPoint2Id(accessPoint), friendlyNameOffer, lazyNodeUnit)
        {
            IsLastNode = isLast;
            // The display id is the parent's display id, or the device's for a top node, joined
            // with a dot to the id derived from this node's name.
            _displayId = string.Join(".", (parent != null ? parent.DisplayId : ipDevice.DisplayId), Utils.ComplexAccessPoint2Id(Name));
            Parent = parent;
            // The root node reuses the device's own node collection; other nodes get a provider
            // built from their unit.
            Nodes = isRoot ? ipDevice.Equipment.DeviceNodes : new DeviceNodeServiceProvider(ipDevice, lazyNodeUnit.Value);
            // Child activation changes are forwarded so this node's IsActivated stays the OR of
            // theirs; these handlers are detached in OnDisposing.
            Nodes.ForEach(u => u.IsActivatedChanged += childOnIsActivatedChanged);
            // The factory looks up the external operation object by access point; it is used only
            // on the non-ACFA path of ExecuteOperation.
            _operationProvider = new Robust<garvito.ru.Equipment.DeviceNodeOperation>(() => HostImpl.AdminHelper.ConfigContainer.FindExternalObject(accessPoint) as garvito.ru.Equipment.DeviceNodeOperation);

            updateIsActivated();
            // Runs after updateIsActivated, so an access point containing "ACFA" always ends
            // activated even with no activated children.
            if (accessPoint.Contains(ACFA)) acfaActivated();

            _subscription = HostImpl.MultiplexerEvents.Subscribe<DetectorEventArgs>(Name, (s, args) =>
            {
                if (REQUEST_STATES_ON_EVENT)
                {
                    updateStates();
                    return;
                }

                // The state is matched by event name, or by the event type's text when no name is
                // given; events arriving before states are loaded are ignored.
                if (_states != null && _states.FirstOrDefault(o => o.Info.Name == (args.EventName ?? args.Type.ToString())) is { } state)
                {
                    // Only Active and Inactive change the flag; any other alert state leaves it as
                    // it was.
                    if (args.State == DetectorEventArgs.AlertState.Active || args.State == DetectorEventArgs.AlertState.Inactive)
                        state.IsOn = !(args.State == DetectorEventArgs.AlertState.Inactive);
                }
            });

            _subscriptionOperation = HostImpl.MultiplexerEvents.Subscribe<DeviceNodeOperationEventArgs>(Name, (s, args) =>
            {
                bool removed;
                // Remove returns false for ids not started through the provider, which is logged
                // as an error; the completion is logged either way.
                lock (_executingOperations) removed = _executingOperations.Remove(args.Id);
                if (!removed)
                    Log.Error("Operation {0} with execute id {1} not supported", args.Name, args.Id);

                Log.Debug("Operation {0} completed with result {1}", args.Name, args.Result);
            });
        }

        public IDeviceNode Parent { get; private set; }

        public string FullLocalName => CorbaHelpers.GetFullLocalName(Name);

        public bool IsLastNode { get; private set; }
        /// <summary>
        /// A node is the root when its name equals the owning service component's name.
        /// </summary>
        private bool isRoot => ServiceComponent.Name == Name;
        public string TypeName => isRoot ? ACFA : Unit.Value.TypeId ?? string.Empty;

        public override string DisplayName => isRoot ? ServiceComponent.DisplayName : base.DisplayName;

        /// <summary>
        /// Builds one visualisation keyed by the type's id and fills it with one item per element,
        /// created by the supplied factory.
        /// </summary>
        private Visualisation<T> createVisualisation<T>(KeyValuePair<VisualisationType, string> type, Func<VisualisationElementType, T> creator)
        {
            var visualisation = new Visualisation<T>(type.Key.Id, type.Value, type.Key.Id);
            foreach (var element in type.Key.Elements)
            {
                var item = creator(element.Value);
                visualisation.Add(element.Key, item);
            }
            return visualisation;
        }

        public ITypedServiceProvider<IDeviceNode> Nodes { get; private set; }

        public IIconVisualisation TreeVisualisation
        {
            get
            {
                // Created once from the unit's icon and then cached.
                if (_treeVisualisation == null)
                {
                    _treeVisualisation = new IconVisualisation(Unit.Value.Icon);
                }

                return _treeVisualisation;
            }
        }

        public VisualisationInfo MapVisualisation
        {
            get
            {
                if (_mapVisualisation == null)
                {
                    // With an ACFA device the whole map visual comes from it; otherwise icon and
                    // polyline visuals are built from the unit's visualisations of those two
                    // types, and other types are skipped.
                    if (_acfaDevice is ACFADeviceBase acfaDeviceBase)
                    {
                        _mapVisualisation = acfaDeviceBase.GetVisualisation(FullLocalName);
                    }
                    else
                    {
                        var icons = Unit.Value.Visualisations.Where(v => v.Key.Type == EVisualizationTypes.Icon).Select(v =>
                                                                                      createVisualisation<IIconVisualisation>(
                                                                                                                              v, i => new IconVisualisation(i.Image))).ToList();
                        var lines = Unit.Value.Visualisations.Where(v => v.Key.Type == EVisualizationTypes.Polyline).Select(v =>
                                                                                          createVisualisation<PolylineVisualisation>(
                                                                                                                                     v, i => new PolylineVisualisation(i.Width, i.Color, i.Style))).ToList();
                        _mapVisualisation = new VisualisationInfo(icons, lines);
                    }
                }

                return _mapVisualisation;
            }
        }

        /// <summary>
        /// True once MapVisualisation has been read, letting callers check without triggering the
        /// build.
        /// </summary>
        public bool VisualisationLoaded => _mapVisualisation != null;

        protected override void OnDisposing()
        {
            Nodes.ForEach(u => u.IsActivatedChanged -= childOnIsActivatedChanged);
            _subscription?.Dispose();
            _subscriptionOperation?.Dispose();
        }

        private void childOnIsActivatedChanged(object sender, EventArgs eventArgs)
        {
            updateIsActivated();
        }

        private void updateIsActivated()
        {
            var isActivated = false;
            // With no children the result is false.
            Nodes.ForEach(u => isActivated |= u.IsActivated);
            IsActivated = isActivated;
        }

        private void acfaActivated()
        {
            IsActivated = true;
        }

        public override string DisplayId => _displayId;

        public override bool Enabled => Unit.Value.Enabled;

        public IEnumerable<IDeviceNodeEvent> Events
        {
            get
            {
                if (_events == null)
                {
                    // Built once from the unit's events, each with this node's name as supplier
                    // and an undefined phase type.
                    _events = Unit.Value.Events.Select(e => new DeviceNodeEvent(e.Key, e.Value, Name, NotificationPhaseType.PhaseType_Undefined)).ToList();
                }
                return _events;
            }
        }

        public IEnumerable<ACFAEventDetail> Details
        {
            get
            {
                // Returns null, not an empty list, when the device has no ACFA object; otherwise
                // details are fetched once and cached.
                if (_acfaDevice is ACFADeviceBase acfaDeviceBase)
                {
                    if (_eventsDetails == null)
                    {
                        _eventsDetails = acfaDeviceBase.GetEventsDetails(Name);
                    }

                    return _eventsDetails;
                }

                return null;
            }
        }

        /// <summary>
        /// Only states currently on are returned; reading this triggers the lazy state load.
        /// </summary>
        public IEnumerable<StateInfo> States => getStates().Where(s => s.IsOn).Select(s => s.Info).ToList();

        public bool StatesLoaded => _states != null;

        private void stateChanged(object sender, StateChangeEventArgs stateChangeEventArgs)
        {
            StatesChanged.Call(this);
        }

        private DeviceNodeState[] getStates()
        {
            if (_states == null)
            {
                if (_acfaDevice is ACFADeviceBase acfaDeviceBase)
                {
                    // ACFA devices supply the state list; otherwise one local state is made per
                    // event.
                    _states = acfaDeviceBase.GetStates(FullLocalName).Select(info => new DeviceNodeState { Info = info }).ToArray();
                }
                else
                {
                    _states = Events.Select(e => new DeviceNodeState
                    {
                        Info = new StateInfo(e.Name, e.DisplayName, EProcessingTypes.Local),
                    }).ToArray();
                }
                // Current on/off values are filled in before the StateChanged handlers are
                // attached, so this initial fill does not go through stateChanged.
                updateStates();

                _states.ForEach(s => s.StateChanged += stateChanged);
            }
            return _states;
        }

        private void updateStates()
        {
            // Does nothing without an ACFA device or before states are loaded; each state is on
            // exactly when its name appears among the device's current states.
            if (_acfaDevice is ACFADeviceBase acfaDeviceBase && _states != null)
            {
                var states = acfaDeviceBase.GetCurrentStates(FullLocalName).ToArray();
                _states.ForEach(state => state.IsOn = states.Contains(state.Info.Name));
            }
        }

        public event EventHandler StatesChanged;

        /// <summary>
        /// Assumes ServiceComponent is an IpDevice.
        /// </summary>
        private IACFADevice _acfaDevice => (ServiceComponent as IpDevice).ACFADevice;

        public IEnumerable<IDeviceNodeOperation> Operations
        {
            get
            {
                if (_operations == null)
                {
                    if (_acfaDevice is ACFADeviceBase acfaDeviceBase)
                    {
                        // Fetched once; the non-ACFA path builds entries with null Parameters from
                        // the unit's operations.
                        _operations = acfaDeviceBase.GetOperations(FullLocalName);
                    }
                    else
                    {
                        _operations = Unit.Value.Operations.Select(o => new DeviceNodeOperation(o.Key, o.Value, null))
                                           .OfType<IDeviceNodeOperation>().ToList();
                    }
                }

                return _operations;
            }
        }

        public void RemoveUnits(string uids)
        {
            // Only ACFA devices handle removal; for other devices the call has no effect.
            if (_acfaDevice is ACFADeviceBase acfaDeviceBase)
            {
                acfaDeviceBase.RemoveUnits(uids);
                return;
            }
        }

        public void ExecuteOperation(string operationId, IDictionary<string, object> parameters)
        {
            // The id must match an operation's Name in Operations; unknown ids are logged and
            // ignored.
            var operation = Operations.FirstOrDefault(o => o.Name == operationId);
            if (operation == null)
            {
                Log.Error("Operation {0} not supported", operationId);
                return;
            }

            if (_acfaDevice is ACFADeviceBase acfaDeviceBase)
            {
                // ACFA execution goes straight to the device and is not tracked in
                // _executingOperations.
                acfaDeviceBase.ExecuteOperation(FullLocalName, operationId, parameters);
                return;
            }

            // Otherwise the operation starts through the external object; its returned id is
            // recorded under the lock so the completion subscription can remove it, and failures
            // go to the error callback.
            _operationProvider.ExecuteMethod(o =>
                                             {
                                                 var id = o.StartOperation(operationId).ToString();
                                                 lock (_executingOperations) _executingOperations.Add(id, operation);
                                                 Log.Info("Operation {0} started with id {1}", operationId, id);
                                             }, e => Log.Error(e, "Execute operation {0} failed", operationId));
        }
    }
}
