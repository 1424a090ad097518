/*
 * Creates configuration objects for a host from one parsed command: groups, detectors, device
 * nodes, visual elements, generic components such as archives and IP devices, archive bindings,
 * users, roles and rules. Each Handle override reads _parsedCommand, checks it and returns a
 * CommandResult. Failures found deeper inside the private helpers are thrown as
 * BadCommandException instead. Components are created through the same sequence each time: take a
 * factory from a typed service provider, fill its CreateParameters, set its Id from ObjectId when
 * one is given, call ExpectCreate on the business layer provider and then call Create. Archive
 * creation also locates or builds volume files through attachVolumes, makeRemoteFile and
 * makeArchiveFile before its factory runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.Domain;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using lorvivio.Domain;
using lorvivio.Domain.Bindings;
using lorvivio.Interfaces;
using lorvivio.Parsers;
using lorvivio.Utility;
using Group = garvito.ngp.BusinessLayer.Global.Group;

namespace lorvivio.Commands
{
    /// <summary>
    /// Its only own state is the parser. Everything else comes from the parsed command given to the
    /// base constructor and from the host and providers passed into each handler.
    /// </summary>
    internal class CreateCommand : CommandBase
    {
        /// <summary>
        /// Parameter names read from the parsed command. Where they are matched against factory
        /// property names, the comparison ignores case.
        /// </summary>
        private const string PROP_DETECTOR_TYPE = "DetectorType";
        private const string PROP_DEVICE_NODE_TYPE = "DeviceNodeType";
        private const string PROP_DETECTOR_MODULE = "DetectorModule";
        private const string PROP_VOLUMES = "Volumes";
        /// <summary>
        /// Optional parameter. After a detector is created under a matching camera, its value is
        /// added as a source to the host's first Vmda database.
        /// </summary>
        private const string PROP_DETECTOR_VMDA = "VmdaSource";
        /// <summary>
        /// Names that getSetting turns into null so setValue skips them. Volumes is filled by
        /// attachVolumes instead of being converted from text.
        /// </summary>
        private static readonly string[] SpecialParameters = new[] { PROP_VOLUMES };
        /// <summary>
        /// Turns command parameters into typed models for bindings, users, roles and rules.
        /// </summary>
        private readonly ParametersParser _parametersParser;

        public CreateCommand(ParametersParser parametersParser, ParsedCommandResult parsedCommand) : base(parsedCommand)
        {
            _parametersParser = parametersParser;
        }

        /// <summary>
        /// Builds a Group from the plain parameter dictionary and adds it through a GroupsManager
        /// transaction. ShortName and LongName must both be non-empty; otherwise the error lists
        /// the supported parameters.
        /// </summary>
        protected override CommandResult HandleGroup(IBusinessLayerProvider blProvider, IHost currentHost)
        {
            var groupsManager = blProvider.Root.Domain.GroupsManager;
            if (groupsManager == null)
            {
                return new CommandResult(ECommandResult.CriticalError, "Can't obtain GroupsManager");
            }
            var gp = new GroupParameters(_parsedCommand.ToPlainDictionary());
            Group group;
            if (!string.IsNullOrEmpty(gp.ShortName) && !string.IsNullOrEmpty(gp.LongName))
            {
                // Without an Id the group is built without a Guid. With an Id, new Guid throws
                // FormatException on text that is not a GUID, and nothing here catches it.
                if (string.IsNullOrEmpty(gp.Id))
                {
                    group = new Group(gp.ShortName, gp.LongName, gp.Description);
                }
                else
                {
                    group = new Group(new Guid(gp.Id), gp.ShortName, gp.LongName, gp.Description);
                }
            }
            else
            {
                var message = "Group parameters are not specified properly. Supported parameters are:" +
                              GroupParameters.GetParameterList();
                return new CommandResult(ECommandResult.Error, message);
            }
            // The group is only added once Commit runs. The Id reported in the result is read from
            // the group after the commit.
            var transaction = groupsManager.Begin();
            transaction.Add(group);
            transaction.Commit();

            return new CommandResult(ECommandResult.Success, string.Format("Creating group {0}", group.Id));
        }

        /// <summary>
        /// ParentId is used as a case-insensitive regular expression, not as a literal name. A
        /// pattern can therefore match several objects and create one detector under each of them.
        /// </summary>
        protected override CommandResult HandleDetectors(IBusinessLayerProvider businessLayerProvider, IHost currentHost)
        {
            var found = false;
            foreach (var camera in currentHost.Cameras)
            {
                Log.Debug("camera.Name = {0}, ParentId = {1}", camera.Name, _parsedCommand.ParentId);
                // When a camera name matches, the detector is created in the camera's own
                // Detectors provider.
                if (Regex.Match(camera.Name, _parsedCommand.ParentId, RegexOptions.IgnoreCase).Success)
                {
                    createDetector(businessLayerProvider, camera.Detectors);
                    found = true;
                    string vmdaName;
                    // A missing VmdaSource parameter leaves vmdaName null, so the Vmda step below
                    // is skipped.
                    _parsedCommand.TryGetValue(PROP_DETECTOR_VMDA, out vmdaName);
                    if (!string.IsNullOrEmpty(vmdaName))
                    {
                        // Only the first Vmda database is used. With no database, the source is
                        // not added and no error is reported.
                        var db = currentHost.VmdaDatabases.FirstOrDefault();
                        if (db != null)
                        {
                            db.AddSource(vmdaName);
                            db.GetSettings().Save();
                        }
                    }
                }
                // found is shared by the whole loop. Once anything has matched, later cameras are
                // checked only by camera name, and their microphones and detectors are skipped.
                if (!found)
                    foreach (var microphone in camera.Equipment.Microphones)
                    {
                        Log.Debug("mic.Name = {0}, camera.Name = {1}, ParentId = {2}", microphone.Name, camera.Name, _parsedCommand.ParentId);
                        if (Regex.Match(microphone.Name, _parsedCommand.ParentId, RegexOptions.IgnoreCase).Success)
                        {
                            // A microphone match still creates the detector under the owning
                            // camera's Detectors, not under the microphone.
                            createDetector(businessLayerProvider, camera.Detectors);
                            found = true;
                        }
                    }
                if (!found)
                    foreach (var detector in camera.Detectors)
                    {
                        Log.Debug("detector.Name = {0}, camera.Name = {1}, ParentId = {2}", detector.Name, camera.Name, _parsedCommand.ParentId);
                        if (Regex.Match(detector.Name, _parsedCommand.ParentId, RegexOptions.IgnoreCase).Success)
                        {
                            // A detector match nests the new detector inside that detector's own
                            // Detectors provider.
                            createDetector(businessLayerProvider, detector.Detectors);
                            found = true;
                        }
                    }
            }
            // Success needs at least one match. A BadCommandException from createDetector
            // propagates out of this method instead of becoming an error result.
            if (found)
                return new CommandResult(ECommandResult.Success);
            return new CommandResult(ECommandResult.Error, "can\'t find object to create detector");
        }

        /// <summary>
        /// Validates the command against the factory's create parameters and picks a supported
        /// detector type. It writes that type into the factory settings and then creates the
        /// component, throwing BadCommandException at the first failed check.
        /// </summary>
        private void createDetector(IBusinessLayerProvider businessLayerProvider, ITypedServiceProvider<IDetector2> provider)
        {
            string detectorType;
            string detectorModule;
            var factory = provider.CreateFactoryMethod();
            var initializationParameters = factory.CreateParameters;
            // If no parameters were passed at all, the exception lists the visible factory
            // properties plus DetectorModule, so the caller can see what to pass.
            if (!_parsedCommand.Parameters.Any())
            {
                var sb = new StringBuilder("Empty initial params passed. Supported params are:");
                var supportedParameters = getInitParams(initializationParameters).ToList();
                supportedParameters.Add(PROP_DETECTOR_MODULE);
                sb.Append(string.Join(",", supportedParameters));
                throw new BadCommandException(sb.ToString());
            }
            if (!_parsedCommand.TryGetValue(PROP_DETECTOR_TYPE, out detectorType))
            {
                throw new BadCommandException(string.Format("Property {0} is not present in initial parameters",
                                                            PROP_DETECTOR_TYPE));
            }
            // DetectorModule is optional. When it is absent, detectorModule stays null and only
            // the type Id is matched.
            _parsedCommand.TryGetValue(PROP_DETECTOR_MODULE, out detectorModule);
            var supportedTypes =
                initializationParameters.GetValuesCollectionForProperty<UnitTypeWrapper>(PROP_DETECTOR_TYPE);
            if (supportedTypes == null)
            {
                throw new BadCommandException("Can't get supported detector types list");
            }
            // Example: DetectorType=X with DetectorModule=abc picks the first supported type whose
            // Id is X and whose Driver.Name equals abc, ignoring case. Without a module, the first
            // type with Id X wins even if several drivers offer it.
            Func<UnitTypeWrapper, bool> hasType = u => u.Value.Id == detectorType;
            Func<UnitTypeWrapper, bool> hasTypeAndModule = u => u.Value.Id == detectorType &&
                                                                u.Value.Driver.Name.Equals(detectorModule,
                                                                                           StringComparison.OrdinalIgnoreCase);
            var detectorModel =
                supportedTypes.FirstOrDefault(string.IsNullOrEmpty(detectorModule) ? hasType : hasTypeAndModule);
            if (detectorModel == null)
            {
                throw new BadCommandException(
                    string.Format("Failed to create detector {0}. Type is not supported by any engines", detectorType));
            }
            ISettingsPropertyValue detectorTypeValue = null;
            // The chosen model is written into the factory's own DetectorType property value,
            // which is found by a case-insensitive name match.
            foreach (var propPair in initializationParameters.PropertiesValue)
            {
                if (propPair.Key.Name.Equals(PROP_DETECTOR_TYPE, StringComparison.OrdinalIgnoreCase))
                {
                    detectorTypeValue = propPair.Value;
                    break;
                }
            }
            if (detectorTypeValue == null)
            {
                throw new BadCommandException(
                    string.Format("Failed to create detector {0}. Factory method doesn\'t have {1} propetry",
                                  detectorType, PROP_DETECTOR_TYPE));
            }
            detectorTypeValue.Value = detectorModel;
            // When ObjectId is given, it becomes the factory Id; otherwise the factory keeps its
            // own Id.
            if (!string.IsNullOrEmpty(_parsedCommand.ObjectId))
            {
                factory.Id = _parsedCommand.ObjectId;
            }
            // ExpectCreate is called on the provider before Create. createComponentHandler then
            // sets Enabled on the new component.
            businessLayerProvider.ExpectCreate(provider);
            factory.Create(new ComponentCreationParameters(createComponentHandler));
        }

        /// <summary>
        /// Searches every IP device and, recursively, every nested device node. Each object that
        /// ObjectUtils.NeedSkipObject does not skip for ParentId gets a new child node, so one
        /// command can create several nodes.
        /// </summary>
        protected override CommandResult HandleDeviceNodes(IBusinessLayerProvider businessLayerProvider,
                                                           IHost currentHost)
        {
            var found = false;
            foreach (var device in currentHost.IpDevices)
            {
                if (!ObjectUtils.NeedSkipObject(device.Name, _parsedCommand.ParentId))
                {
                    createDeviceNode(businessLayerProvider, device.Equipment.DeviceNodes);
                    found = true;
                }
                // Children are searched whether or not the device itself matched. found is
                // combined with |=, so a match at any depth counts.
                found |= createChildDeviceNode(businessLayerProvider, device.Equipment.DeviceNodes);
            }
            if (found)
            {
                return new CommandResult(ECommandResult.Success);
            }
            return new CommandResult(ECommandResult.Error, "can't find object to create device node");
        }

        /// <summary>
        /// Depth-first walk over node trees. Returns true if a node at any level received a new
        /// child.
        /// </summary>
        private bool createChildDeviceNode(IBusinessLayerProvider businessLayerProvider,
                                           ITypedServiceProvider<IDeviceNode> nodes)
        {
            var found = false;
            foreach (var node in nodes)
            {
                if (!ObjectUtils.NeedSkipObject(node.Name, _parsedCommand.ParentId))
                {
                    createDeviceNode(businessLayerProvider, node.Nodes);
                    found = true;
                }
                found |= createChildDeviceNode(businessLayerProvider, node.Nodes);
            }
            return found;
        }

        /// <summary>
        /// Follows the same steps as createDetector, using DeviceNodeType in place of DetectorType
        /// and with no module filter.
        /// </summary>
        private void createDeviceNode(IBusinessLayerProvider businessLayerProvider,
                                      ITypedServiceProvider<IDeviceNode> provider)
        {
            string deviceNodeType;
            var factory = provider.CreateFactoryMethod();
            // A provider that gives no factory method is reported with the missing-property
            // message.
            if (factory == null)
            {
                throw new BadCommandException(string.Format("Property {0} is not present in initial parameters",
                                                            PROP_DEVICE_NODE_TYPE));
            }
            var initializationParameters = factory.CreateParameters;
            if (!_parsedCommand.Parameters.Any())
            {
                var sb = new StringBuilder("Empty initial params passed. Supported params are:");
                var supportedParameters = getInitParams(initializationParameters).ToList();
                supportedParameters.Add(PROP_DEVICE_NODE_TYPE);
                sb.Append(string.Join(",", supportedParameters));
                throw new BadCommandException(sb.ToString());
            }
            if (!_parsedCommand.TryGetValue(PROP_DEVICE_NODE_TYPE, out deviceNodeType))
            {
                throw new BadCommandException(string.Format("Property {0} is not present in initial parameters",
                                                            PROP_DEVICE_NODE_TYPE));
            }
            var supportedTypes =
                initializationParameters.GetValuesCollectionForProperty<UnitTypeWrapper>(PROP_DEVICE_NODE_TYPE);
            if (supportedTypes == null)
            {
                throw new BadCommandException("Can't get supported device node types list");
            }
            // Only the type Id is compared, and the first supported type with that Id is used.
            UnitTypeWrapper deviceNodeModel = supportedTypes.FirstOrDefault(u => u.Value.Id == deviceNodeType);
            if (deviceNodeModel == null)
            {
                throw new BadCommandException(
                    string.Format("Failed to create device node {0}. Type is not supported by any engines",
                                  deviceNodeType));
            }
            ISettingsPropertyValue deviceNodeTypeValue = null;
            foreach (var propPair in initializationParameters.PropertiesValue)
            {
                if (propPair.Key.Name.Equals(PROP_DEVICE_NODE_TYPE, StringComparison.OrdinalIgnoreCase))
                {
                    deviceNodeTypeValue = propPair.Value;
                    break;
                }
            }
            if (deviceNodeTypeValue == null)
            {
                throw new BadCommandException(
                    string.Format("Failed to create unit {0}. Factory method doesn\'t have {1} propetry", deviceNodeType,
                                  PROP_DEVICE_NODE_TYPE));
            }
            deviceNodeTypeValue.Value = deviceNodeModel;
            if (!string.IsNullOrEmpty(_parsedCommand.ObjectId))
            {
                factory.Id = _parsedCommand.ObjectId;
            }
            businessLayerProvider.ExpectCreate(provider);
            factory.Create(new ComponentCreationParameters(createComponentHandler));
        }

        /// <summary>
        /// Parameters are parsed once and applied to every detector that
        /// ObjectUtils.EnumerateDetectors yields for ObjectId and ParentId. The result is an error
        /// only if the callback never ran.
        /// </summary>
        protected override CommandResult HandleVisualElements(IHost currentHost)
        {
            var veParameters = new VisualElementParameters(_parsedCommand.ToPlainDictionary());
            var wasCreated = false;
            ObjectUtils.EnumerateDetectors(currentHost, _parsedCommand.ObjectId, _parsedCommand.ParentId, (detector, parent) =>
            {
                createVisualElement(detector, veParameters);
                wasCreated = true;
            });
            if (!wasCreated)
            {
                return new CommandResult(ECommandResult.Error, "No visual elements were created");
            }
            return new CommandResult(ECommandResult.Success);
        }

        /// <summary>
        /// Reads the detector's VisualElements setting as a unit collection. It either updates the
        /// element at a given index or adds a new one, and saves the detector settings in both
        /// cases.
        /// </summary>
        private void createVisualElement(IDetector2 detector, VisualElementParameters veParameters)
        {
            var veCollection =
                detector.GetSettings()
                        .PropertiesValue.First(x => x.Key.Name == "VisualElements")
                        .Value.Value as IUnitCollection<IVisualElement>;
            // Supported types are matched by exact TypeName. If none matches, the exception lists
            // every supported TypeName.
            var factory = veCollection.SupportedTypes.FirstOrDefault(unit => unit.TypeName == veParameters.VisualElementType);
            if (factory == null)
            {
                IEnumerable<string> types = veCollection.SupportedTypes.Select(st => st.TypeName);
                throw new BadCommandException(string.Format("Can't create visual element for detector \"{0}\". Supported types are: {1}",
                                                            _parsedCommand.ParentId, string.Join(",", types)));
            }
            // ReplaceIfExist is an index into the collection. With 3 elements, ReplaceIfExist=1
            // reapplies the settings to the second element, while ReplaceIfExist=3 falls through
            // and a new element is created.
            if (veParameters.ReplaceIfExist.HasValue)
            {
                if (veParameters.ReplaceIfExist.Value < veCollection.Count)
                {
                    var item = veCollection.ElementAt(veParameters.ReplaceIfExist.Value);
                    item.ApplySettings(veParameters);
                    detector.GetSettings().Save();
                    Log.Debug("Updated existing visual element for detector \"{0}\" with uid \"{1}\"",
                              detector.Name, item.GetUid());
                    return;
                }
            }
            // The per-type limit counts existing elements whose runtime type equals the factory's
            // DotNetType. With MaximumCount 2 and two such elements already present, a third
            // request throws.
            if (veCollection.Count(visualElement => visualElement.GetType() == factory.DotNetType) >=
                factory.MaximumCount)
            {
                throw new BadCommandException(string.Format("Can't create more than {0} visual elements with type {1}",
                                                            factory.MaximumCount,
                                                            veParameters.VisualElementType));
            }
            var visualElement = factory.CreateInstance() as IVisualElement;
            visualElement.ApplySettings(veParameters);
            // The collection is read again from GetSettings before the add, and the new element is
            // keyed by its Uid.
            var collection =
                detector.GetSettings()
                        .PropertiesValue.First(x => x.Key.Name == "VisualElements")
                        .Value.Value as IUnitCollection<IVisualElement>;
            collection.Add(visualElement.GetUid(), visualElement);
            detector.GetSettings().Save();
            Log.Debug("Created new visual element for detector \"{0}\" with uid \"{1}\"", detector.Name, visualElement.GetUid());
            
        }

        /// <summary>
        /// General path for components created through a typed provider. Archives get extra checks
        /// and volumes. Every other type is refused when a friendly-named component already has the
        /// ObjectId as its DisplayId.
        /// </summary>
        protected override CommandResult HandleServiceProvider<T>(IBusinessLayerProvider businessLayerProvider,
                                                                  ITypedServiceProvider<T> provider, IHost currentHost)
        {
            if (!(provider is ITypedServiceProvider<IArchive>) && !isUniqueComponent(provider))
            {
                return new CommandResult(ECommandResult.Error, "Object with specified id already exist");
            }
            var factory = provider.CreateFactoryMethod();
            var initializationParameters = factory.CreateParameters;
            // setValue converts each command parameter into its factory property. An unknown name
            // throws BadCommandException listing the supported ones, and Volumes is skipped here.
            foreach (var desc in _parsedCommand.Parameters)
            {
                setValue(initializationParameters, desc.Name.ToString(), desc.Value);
            }
            if (!string.IsNullOrEmpty(_parsedCommand.ObjectId))
            {
                factory.Id = _parsedCommand.ObjectId;
            }
            var archiveProvider = provider as ITypedServiceProvider<IArchive>;
            if (archiveProvider != null)
            {
                // A null result from ArchiveCreateParameters.Parse is reported as missing Volumes,
                // Name or Color.
                var parameters = ArchiveCreateParameters.Parse(_parsedCommand.ToPlainDictionary());
                if (parameters == null)
                {
                    return
                        new CommandResult(ECommandResult.Error,
                                          "Wrong archive initialization parameters. Parameters \'Volumes\', \'Name\', \'Color\' must be set");
                }
                // Archives are checked for uniqueness by display colour, not by id.
                if (!isUniqueArchive(archiveProvider))
                {
                    return new CommandResult(ECommandResult.Error, "Archive with specified color already exist");
                }
                attachVolumes(initializationParameters, currentHost, parameters.Volumes);
                businessLayerProvider.ExpectCreate(provider);
                // Archives are created without the callback, so createComponentHandler does not
                // set Enabled on them.
                factory.Create();
            }
            else
            {
                businessLayerProvider.ExpectCreate(provider);
                if (provider is ITypedServiceProvider<IIpDevice>)
                {
                    // Creating an IP device also registers an expected creation on the host's
                    // Cameras provider, in addition to the device provider.
                    businessLayerProvider.ExpectCreate(currentHost.Cameras);
                }
                factory.Create(new ComponentCreationParameters(createComponentHandler));
            }
            return new CommandResult(ECommandResult.Success, "New object is created");
        }

        protected override CommandResult HandleBindings(IHost currentHost)
        {
            var createParams = new BindingCreateParameters();
            if (!_parametersParser.Parse(_parsedCommand, createParams))
            {
                return
                    new CommandResult(ECommandResult.Error,
                                      string.Format("No valid parameters for binding. Supported parameters are {0}", _parametersParser.GetParameterList<BindingCreateParameters>()));
            }
            if (!createParams.Bind.Any())
            {
                return new CommandResult(ECommandResult.Error, "Channel list is empty. Please use 'Bind' parameter");
            }

			//VMDA WORKAROUND : Bind field will be used as ObjectId in case if objectId isn't specified
	        string bindingName = String.IsNullOrEmpty(_parsedCommand.ObjectId) ? createParams.Bind.First() : _parsedCommand.ObjectId;
            // bindingName comes from ObjectId, or from the first Bind entry when ObjectId is
            // empty. Below, it must equal a camera name exactly, case included.
            if (string.IsNullOrEmpty(bindingName))
            {
                return
                    new CommandResult(ECommandResult.Error,
                                      "Can't create binding. Object id is not set or channel list is empty");
            }
            var camera = currentHost.Cameras.FirstOrDefault(c => c.Name.Equals(bindingName, StringComparison.Ordinal));
            if (camera == null)
            {
                return new CommandResult(ECommandResult.Error, "Binding name doesn't match camera name");
            }
            // The camera settings are updated before its streaming settings are read below.
            camera.GetSettings().Update();
            // The last Bind entry that contains SourceEndpoint.video decides which stream settings
            // are inspected.
            var streamEndpoint = createParams.Bind.FindLast(bind => bind.Contains("SourceEndpoint.video"));
            if (!string.IsNullOrEmpty(streamEndpoint))
            {
                if (createParams.MaximumFramerate.HasValue)
                {
                    // An endpoint ending in 0 reads RegistrationStreamingSettings; any other
                    // ending reads RepresentaionStreamingSettings.
                    var codec = (streamEndpoint[streamEndpoint.Length - 1] == '0'
                                     ? camera.RegistrationStreamingSettings
                                     : camera.RepresentaionStreamingSettings).GetProperty("videoCodec");
                    // If the codec value does not contain jpeg in any case, MaximumFramerate
                    // becomes -1 before the settings are applied to the binding. With no
                    // videoCodec property, the requested value is kept.
                    if (codec != null && codec.Value.ToString().IndexOf("jpeg", StringComparison.OrdinalIgnoreCase) < 0)
                    {
                        createParams.MaximumFramerate = -1; // does not support maximumFramerate setting
                        Log.Debug("Remove MaximumFramerate from binding because of videoCodec == {0}", codec.Value);
                    }
                }
            }

            bool createdBinding = false;
            Func<IArchiveBindingFactory, IArchiveBinding> bindingFunction;
            // Without SourceArchive a storage binding is built; with it, a replication binding
            // from that source archive is built. Both use ArchiveWriteMode.AllData.
            if (string.IsNullOrEmpty(createParams.SourceArchive))
            {
                bindingFunction =
                    factory =>
                    factory.CreateStorageArchiveBinding(bindingName, createParams.Bind, ArchiveWriteMode.AllData);
            }
            else
            {
                bindingFunction =
                    factory =>
                    factory.CreateReplicationArchiveBinding(bindingName, createParams.SourceArchive, createParams.Bind,
                                                            ArchiveWriteMode.AllData);
            }
            // Every archive whose name matches ParentId as a case-insensitive regex gets its own
            // binding and is saved at once. If a later matched archive already has the name, an
            // error is returned after the earlier archives were already saved.
            foreach (var archive in currentHost.Archives)
            {
                if (Regex.Match(archive.Name, _parsedCommand.ParentId, RegexOptions.IgnoreCase).Success)
                {
                    if (archive.GetAllBindings().Any(b => b.Name.Equals(bindingName)))
                    {
                        return new CommandResult(ECommandResult.Error, "Binding with specified name already exists");
                    }
                    var binding = bindingFunction(archive.CreateFactory());
                    binding.ApplySettings(createParams);
                    archive.AddBinding(binding, false);
                    Log.Debug("Added binding {0} for archive {1}", _parsedCommand.ObjectId, archive.Name);
                    archive.Save();
                    // The default archive is set only if the camera had none, so the first
                    // matching archive wins.
                    if (camera.DefaultArchive == null)
                    {
                        camera.DefaultArchive = archive;
                    }
                    createdBinding = true;
                }
            }
            if (createdBinding)
            {
                return new CommandResult(ECommandResult.Success);
            }
            return new CommandResult(ECommandResult.Error, "Can't create binding, wrong archive name specified");
        }

        /// <summary>
        /// Checks run in this order: parse, name, LDAP server, role. All of them are made against
        /// one loaded security configuration before anything is written.
        /// </summary>
        protected override CommandResult HandleUser(IBusinessLayerProvider blProvider)
        {
            var securityManager = blProvider.Root.SecurityInfoProvider;

            var userParams = new FullUserModel();
            if (!_parametersParser.Parse(_parsedCommand, userParams))
            {
                return
                    new CommandResult(ECommandResult.Error,
                                      string.Format("Can't parse parameters. Supported parameters are : {0}", string.Join(",", _parametersParser.GetParameterList<FullUserModel>())));
            }
            if (string.IsNullOrEmpty(userParams.Name))
            {
                return new CommandResult(ECommandResult.Error, "User name is not set");
            }
            var securityConfig = securityManager.LoadConfiguration();
            if (!userParams.CheckLdapServer(securityConfig))
            {
                return new CommandResult(ECommandResult.Error, "LDAP server isn't present in configuration");
            }
            if (!userParams.CheckRole(securityConfig))
            {
                return new CommandResult(ECommandResult.Error, "Role isn't present in configuration");
            }
            var configPacket = new SecurityConfigPacket();

            var userInfo = userParams.BuildUserInfo();
            configPacket.AddedUsers = new[] { userInfo };
            // A Guid.Empty role means the user is added without a role assignment.
            if (!userParams.Role.Equals(Guid.Empty))
            {
                var userAssignment = new UserAssignment(userInfo.Id, userParams.Role);
                configPacket.AddedUserAssignments = new[] { userAssignment };
            }            
            // The user is added through UpdateConfig first. Its password is then set under the
            // same Id, encoded with CryptoHelper.EncodePassword.
            securityManager.UpdateConfig(configPacket);

            securityManager.SetPasswords(new[] { new KeyValuePair<Guid, string>(userInfo.Id, CryptoHelper.EncodePassword(userParams.Password)) });
            return new CommandResult(ECommandResult.Success);
        }

        /// <summary>
        /// An ObjectId that parses as a Guid becomes the role Id. Anything else, including an empty
        /// id, gets a fresh Guid, so running the same command twice without an id creates two
        /// roles.
        /// </summary>
        protected override CommandResult HandleRole(IBusinessLayerProvider blProvider)
        {
            var securityManager = blProvider.Root.SecurityInfoProvider;

            var roleParams = new RoleModel();
            if (!_parametersParser.Parse(_parsedCommand, roleParams))
            {
                return
                    new CommandResult(ECommandResult.Error,
                                      string.Format("Can't parse parameters. Supported parameters are : {0}", string.Join(",", _parametersParser.GetParameterList<RoleModel>())));
            }
            if (string.IsNullOrEmpty(roleParams.Name))
            {
                return new CommandResult(ECommandResult.Error, "Role name is not set");
            }
            Guid roleId;
            if (Guid.TryParse(_parsedCommand.ObjectId, out roleId))
            {
                roleParams.Id = roleId;
            }
            else
            {
                roleParams.Id = Guid.NewGuid();
            }
            // The role is added with empty string fields and a default Restrictions. Global
            // permissions and then entity permissions are written afterwards under the same role
            // Id.
            var configPacket = new SecurityConfigPacket
                {
                    AddedRoles = new[] { new RoleInfo(roleParams.Id, roleParams.Name, roleParams.Timezone, "", "", new Restrictions()) }
                };
            securityManager.UpdateConfig(configPacket);

            var components = roleParams.Permissions.SavePermissions().ToArray();
            securityManager.UpdateGlobalPermissions(roleParams.Id, components, new string[0]);

            roleParams.EntityPermissions.SavePermissions(blProvider);

			return new CommandResult(ECommandResult.Success);
        }

        /// <summary>
        /// Reads the shared config, stores the built macro in the macro collection under its Id and
        /// writes the whole config back. A macro built with an existing Id replaces the stored one.
        /// </summary>
        protected override CommandResult HandleRule(IBusinessLayerProvider blProvider)
        {
            var parameters = new RuleModel();
            if (!_parametersParser.Parse(_parsedCommand, parameters))
            {
                return
                    new CommandResult(ECommandResult.Error,
                                      string.Format("Can't parse parameters. Supported parameters are : {0}", string.Join(",", _parametersParser.GetParameterList<RuleModel>())));
            }
            ISharedConfig config;
            blProvider.Root.Domain.GetSharedConfig(out config);
            var macroses = config.NvrLogic.GetMacros();
            var macro = parameters.Build();
            macroses[macro.Id] = macro;
            config.NvrLogic.SetMacros(macroses);
            blProvider.Root.Domain.SetSharedConfig(config, false);

		    return new CommandResult(ECommandResult.Success);
        }

		/// <summary>
		/// Always fails, because this command does not create cameras.
		/// </summary>
		protected override CommandResult HandleCameras(IBusinessLayerProvider blProvider, IHost host)
		{
			return new CommandResult(ECommandResult.Error, "Creating cameras manually is't supported. Cameras are created automaticaly for each ip device channel.");
		}

        /// <summary>
        /// Adds one RemoteFile per volume to the factory's Volumes property, together with its
        /// NeedFormat flag. Any volume that cannot be resolved aborts the whole command with
        /// BadCommandException.
        /// </summary>
        private void attachVolumes(ISettings createParameters, IHost currentHost,
                                   IEnumerable<VolumeInitInformation> volumes)
        {
            var remoteFiles = createParameters.GetRemoteFilesProperty();
            if (remoteFiles == null)
            {
                throw new BadCommandException("Can't find \"Volumes\" property in factory method");
            }
            foreach (var volume in volumes)
            {
                var file = makeRemoteFile(volume, currentHost.FileSystem);
                if (file == null)
                {
                    throw new BadCommandException(string.Format("Can't get RemoteFile for volume {0}", volume.Volume));
                }
                remoteFiles.Add(file, volume.NeedFormat);
            }
        }

        /// <summary>
        /// A volume name that equals, by ordinal comparison, a file directly in the file-system
        /// root is treated as an existing partition and returned as is, which requires Size 0. Any
        /// other name is resolved as a path by makeArchiveFile.
        /// </summary>
        private RemoteFile makeRemoteFile(VolumeInitInformation volume, RemoteFolder fileSystem)
        {
            foreach (var file in fileSystem.Files)
            {
                if (file.Name.Equals(volume.Volume, StringComparison.Ordinal))
                {
                    if (!volume.Size.Equals(0.0d))
                    {
                        throw new BadCommandException(string.Format("Size of partition '{0}' must be set to zero", volume.Volume));
                    }
                    return file;
                }
            }
            return makeArchiveFile(volume, fileSystem);
        }

        /// <summary>
        /// Walks the volume path from the file-system root, creating missing folders and the final
        /// file as needed. It returns the file, with its size set when the file is new or a size
        /// was requested.
        /// </summary>
        private RemoteFile makeArchiveFile(VolumeInitInformation volume, RemoteFolder fileSystem)
        {
            var pattern = new[] {'/', '\\'}; //split string by backward and forward slashes
            // Example: D:\arch/vol1 splits into D:, arch and vol1. The last element is the file,
            // and every earlier element is a folder.
            var folderNames = volume.Volume.Split(pattern).ToList();
            var currentDir = fileSystem; //start search from root
            var created = false;
            RemoteFile outFile = null;
            for (var level = 0; level < folderNames.Count; ++level)
            {
                var fsElement = folderNames[level];
                if (level == folderNames.Count - 1)
                {
                    outFile = currentDir.GetFileByName(fsElement);
                    created = outFile == null;
                    if (created)
                    {
                        outFile = currentDir.Files.Create(fsElement);
                    }
                    break;
                }
                // Folder names are compared ordinally, except where PathHelper.IsDriveLetter holds
                // for the level and name; there the comparison ignores case.
                var tmp =
                    currentDir.Folders.FirstOrDefault(
                        rf =>
                        rf.Name.Equals(fsElement,
                                       PathHelper.IsDriveLetter(level, fsElement)
                                           ? StringComparison.OrdinalIgnoreCase
                                           : StringComparison.Ordinal));
                // Missing folders are created at every level except the first, so the first path
                // element must already exist under the root.
                if ((tmp == null) && (level > 0))
                {
                    tmp = currentDir.Folders.Create(fsElement);
                }
                if (tmp == null)
                {
                    throw new BadCommandException(string.Format("Wrong path to archive file '{0}'", volume.Volume));
                }
                currentDir = tmp;
            }
            if (outFile != null)
            {
                // A newly created file, or an existing one given a nonzero Size, requires
                // NeedFormat. Its size is then set in bytes from gigabytes: 1.5 gives round(1.5 ×
                // 1073741824) = 1610612736.
                if (created || !volume.Size.Equals(0.0d))
                {
                    if (!volume.NeedFormat)
                    {
                        throw new BadCommandException(string.Format("Can't attach volume '{0}'. Volume must be formatted",
                                                                    volume.Volume));
                    }
                    outFile.Size = Convert.ToInt64(Math.Round(1024.0*1024.0*1024.0*volume.Size));
                }
            }
            return outFile;
        }

        /// <summary>
        /// Creation callback passed to factory.Create. It marks each component created with it as
        /// enabled and logs its display name and type.
        /// </summary>
        private static void createComponentHandler(IComponentCreationParameters p)
        {
            p.Enabled = true;
            Log.Debug("ComponentCreationParameters callback - new object: DisplayName={0},  type={1}", p.DisplayName,
                      p.Type.FullName);
        }

        /// <summary>
        /// Returns null for special names so the caller skips them. Any other name must be a key of
        /// the factory's settings descriptor, or the exception lists the visible parameters.
        /// </summary>
        private static ISettingsProperty getSetting(ISettings createParameters, string settingName)
        {
            if (SpecialParameters.Contains(settingName)) return null; // filled by attachVolumes, not from its text
            if (!createParameters.SettingsDescriptor.Properties.ContainsKey(settingName))
            {
                throw new BadCommandException(string.Format("Unrecognized init parameter passed: {0}. Supported params are: {1}", settingName, string.Join(",", getInitParams(createParameters))));
            }
            return createParameters.SettingsDescriptor.Properties[settingName];
        }

        /// <summary>
        /// Converts the text with the property type's TypeConverter in the invariant culture, for
        /// example 10 for an int or true for a bool. Conversion failures are not caught here.
        /// </summary>
        private static void setValue(ISettings createParameters, string settingName, string value)
        {
            var setting = getSetting(createParameters, settingName);
            if (setting == null)
            {
                return;
            }
            var settingValue = createParameters.PropertiesValue[setting];
            var converter = TypeDescriptor.GetConverter(setting.PropertyType);
            settingValue.Value = converter.ConvertFromInvariantString(value);
        }

        /// <summary>
        /// Lists only the visible property names, for use in error messages.
        /// </summary>
        private static string[] getInitParams(ISettings createParameters)
        {
            var properties = createParameters.SettingsDescriptor.Properties;
            return
                properties.Keys.Where(key => properties[key].IsVisible()).ToArray();
        }

        /// <summary>
        /// Builds a System.Drawing.Color from the name given in the Color parameter. Returns true
        /// only if no existing archive has that DisplayColor.
        /// </summary>
        private bool isUniqueArchive(ITypedServiceProvider<IArchive> provider)
        {
            var colorParam = _parsedCommand.Parameters.FirstOrDefault(pd => pd.Name.ToString().Equals("Color", StringComparison.Ordinal));
            var color = System.Drawing.Color.FromName(colorParam.Value);
            return provider.All(arch => arch.DisplayColor != color);
        }

        /// <summary>
        /// Only components that implement IFriendlyNamedComponent are checked. Returns true when
        /// none has a DisplayId equal to ObjectId, so an empty provider passes.
        /// </summary>
        private bool isUniqueComponent<T>(ITypedServiceProvider<T> provider) where T : IComponent
        {
            return provider.OfType<IFriendlyNamedComponent>().All(component => !component.DisplayId.Equals(_parsedCommand.ObjectId));
        }
    }
}
