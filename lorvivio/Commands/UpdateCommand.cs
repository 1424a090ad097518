/*
 * Applies an update command to whichever kind of object the parsed command targets: IP devices and
 * their equipment, archive bindings, detectors, visual elements, groups, the web server, users,
 * roles, rules and cameras. Each handler override finds its targets, often by treating the
 * command's object id as a case-insensitive regular expression, applies the parsed parameters,
 * persists the change and returns a CommandResult. The result separates success, nothing matched
 * and bad input. For IP devices, enumerateConfigurableObjects flattens each device into one
 * name-keyed map of settings wrappers, so one pattern can reach a device, its channels and
 * streams, microphones, PTZs, IO channels and nested nodes. Preset additions draw named models out
 * of the shared model object container.
 */
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using log4net;
using lorvivio.Domain;
using lorvivio.Domain.Bindings;
using lorvivio.Interfaces;
using lorvivio.Parsers;
using lorvivio.Utility;
using Group = garvito.ngp.BusinessLayer.Global.Group;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace lorvivio.Commands
{
    /// <summary>
    /// Each Handle override serves one target kind; all of them read the parsed command held by the
    /// base class, and some use the two fields below.
    /// </summary>
    internal class UpdateCommand : CommandBase
    {
        /// <summary>
        /// Read only by handleAddPresets, which fetches preset models by name through Pop.
        /// </summary>
        private readonly IModelObjectContainer _modelObjectContainer;
        /// <summary>
        /// Fills typed parameter models (bindings, users, roles, rules, cameras) from the parsed
        /// command, and lists the supported parameter names for error messages.
        /// </summary>
        private readonly ParametersParser _parametersParser;

        public UpdateCommand(ParametersParser parametersParser, IModelObjectContainer modelObjectContainer, ParsedCommandResult parsedCommand)
            : base(parsedCommand)
        {
            _parametersParser = parametersParser;
            _modelObjectContainer = modelObjectContainer;
        }

        /// <summary>
        /// Builds a name-to-wrapper map of everything the provider exposes, then updates every
        /// entry whose key matches the object id pattern.
        /// </summary>
        protected override CommandResult HandleServiceProvider<T>(IBusinessLayerProvider businessLayerProvider, ITypedServiceProvider<T> provider, IHost currentHost)
        {
            Dictionary<string, ISettingsWrapper> settingsMap;
            // IP device providers get the deep enumeration that also reaches channels, streams and
            // sub-equipment; other providers contribute only their top-level items.
            if (provider is ITypedServiceProvider<IIpDevice>)
                settingsMap = enumerateConfigurableObjects((ITypedServiceProvider<IIpDevice>)provider, businessLayerProvider.NeedLoadConfiguration);
            else
            {
                settingsMap = new Dictionary<string, ISettingsWrapper>();
                // Items that are not IConfigurable, or that have no INamedComponent name, are
                // skipped; a later item with the same name replaces the earlier one in the map.
                foreach (var configurable in provider.OfType<IConfigurable>())
                {
                    var namedComponent = configurable as INamedComponent;
                    if (namedComponent != null)
                        settingsMap[namedComponent.Name] = new ConfigurableSettingsWrapper(configurable, businessLayerProvider.NeedLoadConfiguration);
                }
            }

            bool updated = false;
            bool objectsFound = false;
            // Flattened once and reused, so every matched object receives the same parameter set.
            var paramsDictionary = _parsedCommand.ToPlainDictionary();

            foreach (var pair in settingsMap)
            {
                // Regex.Match searches anywhere in the key, so ObjectId "Cam1" matches both "Cam1"
                // and "MyCAM10"; anchors are needed for an exact name.
                if (Regex.Match(pair.Key, _parsedCommand.ObjectId, RegexOptions.IgnoreCase).Success)
                {
                    objectsFound = true;
                    Log.Debug("Updating object {0}", pair.Key);
                    // The non-short-circuit |= still calls UpdateSettings on every match, and
                    // updated stays true once any wrapper reports a change.
                    updated |= pair.Value.UpdateSettings(paramsDictionary, _parsedCommand.IgnoreErrDuringUpdateParams);
                }

            }

            // A match that changed nothing is still a success, carrying a note; NotFoundError
            // means no key matched at all.
            if (objectsFound)
                return new CommandResult(ECommandResult.Success, updated ? string.Empty : "no new property values were specified");
            return new CommandResult(ECommandResult.NotFoundError, "Can't find objects to update");
        }

        /// <summary>
        /// ParentId selects archives and ObjectId selects bindings, both as case-insensitive
        /// patterns; each matched binding gets the Bind channels added, the Unbind channels removed
        /// and the remaining settings applied.
        /// </summary>
        protected override CommandResult HandleBindings(IHost currentHost)
        {
            var bindings = new BindingUpdateParameters();

            var success = _parametersParser.Parse(_parsedCommand, bindings);

            if (!success)
                return new CommandResult(ECommandResult.Error, string.Format("No valid parameters for binding. Supported parameters are {0}", _parametersParser.GetParameterList<BindingUpdateParameters>()));
            // Checked after parsing, so a parse failure is reported before a missing archive.
            if (string.IsNullOrEmpty(_parsedCommand.ParentId))
                return new CommandResult(ECommandResult.Error, "Archive is not set. Use parentId parameter.");
            bool updated = false;

            foreach (var archive in currentHost.Archives)
            {
                if (Regex.Match(archive.Name, _parsedCommand.ParentId, RegexOptions.IgnoreCase).Success)
                {
                    // The bindings are copied into a list first, so the loop walks a fixed set
                    // while the bindings are modified.
                    foreach (var binding in archive.GetAllBindings().ToList())
                    {
                        if (Regex.Match(binding.Name, _parsedCommand.ObjectId, RegexOptions.IgnoreCase).Success)
                        {
                            foreach (var channel in bindings.Bind)
                            {
                                binding.AddChannel(channel);
                                Log.Debug("Added channel " + channel);
                            }

                            // Removal runs after addition, so a channel listed in both Bind and
                            // Unbind ends up removed.
                            foreach (var channel in bindings.Unbind)
                            {
                                binding.RemoveChannel(channel);
                                Log.Debug("Removed channel " + channel);
                            }

                            binding.ApplySettings(bindings);
                            Log.Debug("Binding {0} modified", binding.Name);
                            updated = true;
                        }
                    }
                    // Every archive whose name matched is saved, even when none of its bindings
                    // matched.
                    archive.Save();

                }
            }

            // An archive match alone leaves updated false and yields NotFoundError.
            if (updated)
                return new CommandResult(ECommandResult.Success);
            return new CommandResult(ECommandResult.NotFoundError, "Can't find bindings to update");
        }

        /// <summary>
        /// ObjectUtils.EnumerateDetectors filters by both ObjectId and ParentId and calls back once
        /// per selected detector; the flags are set inside the callback.
        /// </summary>
        protected override CommandResult HandleDetectors(IBusinessLayerProvider businessLayerProvider, IHost currentHost)
        {
            bool updated = false;
            bool objectsFound = false;
            var paramsDictionary = _parsedCommand.ToPlainDictionary();

            ObjectUtils.EnumerateDetectors(currentHost, _parsedCommand.ObjectId, _parsedCommand.ParentId, (detector, parent) =>
            {
                Log.Debug("Updating object {0}", detector.Name);


                var detectorWrapper = new ConfigurableSettingsWrapper(detector, businessLayerProvider.NeedLoadConfiguration);
                // Unlike HandleServiceProvider, UpdateSettings is called here without the
                // ignore-errors flag.
                updated |= detectorWrapper.UpdateSettings(paramsDictionary);
                objectsFound = true;
            });

            if (objectsFound)
                return new CommandResult(ECommandResult.Success, updated ? string.Empty : "no new properties were set");
            return new CommandResult(ECommandResult.NotFoundError, "Can't find detectors to update");
        }

        /// <summary>
        /// Visits each camera's detectors and one further level of nested detectors; the ObjectId
        /// pattern is matched against element uids inside processVisualElements.
        /// </summary>
        protected override CommandResult HandleVisualElements(IHost currentHost)
        {
            var veParam = new VisualElementParameters(_parsedCommand.ToPlainDictionary());

            bool updated = false;

            foreach (var camera in currentHost.Cameras)
            {
                foreach (var detector in camera.Detectors)
                {
                    updated |= processVisualElements(detector, veParam);

                    foreach (var matrixDetector in detector.Detectors)
                    {
                        updated |= processVisualElements(matrixDetector, veParam);
                    }
                }
            }

            if (updated)
                return new CommandResult(ECommandResult.Success);
            return new CommandResult(ECommandResult.NotFoundError, "Can't find visual elements to update");

        }

        /// <summary>
        /// ObjectId is a group GUID; without it, only a pure unbind is accepted, which strips all
        /// memberships from the listed cameras.
        /// </summary>
        protected override CommandResult HandleGroup(IBusinessLayerProvider blProvider, IHost currentHost)
        {
            var mgr = blProvider.Root.Domain.GroupsManager;
            if (mgr == null)
                return new CommandResult(ECommandResult.Error, "Can't obtain GroupsManager");

            var groupUpdateParams = new GroupUpdateParameters(_parsedCommand.ToPlainDictionary());

            var snapshot = mgr.MakeSnapshot(false);
                try
                {

                    Group group = null;
                    // new Guid throws on a malformed id, which the catch below turns into a
                    // CriticalError; if Lookup yields null, Bind is ignored and Unbind removes all
                    // memberships, as if no id were given.
                    if (!string.IsNullOrEmpty(_parsedCommand.ObjectId))
                        group = snapshot.Lookup(new Guid(_parsedCommand.ObjectId));
                    else if (!groupUpdateParams.Unbind.Any())
                        return new CommandResult(ECommandResult.Error, "objectId is not set. Supported parameters are: " + GroupUpdateParameters.GetParameterList());

                    // Camera names are compared ordinally and case-sensitively here, unlike the
                    // regex matching used by the other handlers.
                    Func<string, bool> isUnknownCamera = id => !currentHost.Cameras.Any(c => c.Name.Equals(id, StringComparison.Ordinal));
                    // Every name is validated before any membership changes, so one unknown camera
                    // aborts the command with nothing applied.
                    var missing = groupUpdateParams.Unbind.FirstOrDefault(isUnknownCamera);
                    // Bind names are checked only when a group exists, because Bind is ignored
                    // otherwise; with no ObjectId, Bind "Z" for an unknown camera raises no error.
                    if (missing == null && group != null)
                        missing = groupUpdateParams.Bind.FirstOrDefault(isUnknownCamera);
                    if (missing != null)
                        return new CommandResult(ECommandResult.NotFoundError, string.Format("Can't find camera \"{0}\"", missing));

                    foreach (var id in groupUpdateParams.Bind)
                    {
                        if (group != null)
                        {
                            var cam = currentHost.Cameras.FirstOrDefault(c => c.Name.Equals(id, StringComparison.Ordinal));
                            currentHost.AddMembership(cam, group.Id);
                            Log.Debug("Binding object {0} to group {1}", id, group.Id);
                        }
                    }

                    // Unbind runs after Bind, so a camera in both lists ends without membership in
                    // the group.
                    foreach (var id in groupUpdateParams.Unbind)
                    {
                        var cam = currentHost.Cameras.FirstOrDefault(c => c.Name.Equals(id, StringComparison.Ordinal));
                        if (group == null)
                        {
                            currentHost.RemoveAllMemberships(cam);
                            Log.Debug("Unbinding object {0}", id);
                        }
                        else
                        {
                            currentHost.RemoveMembership(cam, group.Id);
                            Log.Debug("Unbinding object {0} from group {1}", id, group.Id);
                        }
                    }
                }
                catch (Exception x)
                {
                    // Any exception in the block, including failures from the membership calls, is
                    // reported with this group lookup message.
                    return new CommandResult(ECommandResult.CriticalError, string.Format("Can't find group with guid \"{0}\". Reason - {1}", _parsedCommand.ObjectId, x.Message));
                }

            return new CommandResult(ECommandResult.Success);
        }

        /// <summary>
        /// Unlike most handlers, a call that changes nothing is reported as Error rather than as
        /// success with a note.
        /// </summary>
        protected override CommandResult HandleWebServer(IHost currentHost)
        {
            var settings = new ConfigurableSettingsWrapper(currentHost.WebServerEx, true);
            if (settings.UpdateSettings(_parsedCommand.ToPlainDictionary()))
                return new CommandResult(ECommandResult.Success);

            return new CommandResult(ECommandResult.Error, "No properties were updated");
        }

        /// <summary>
        /// Parses a FullUserModel, checks its LDAP server and role against the current security
        /// configuration, then updates every user matched by name or id in one config packet and,
        /// if given, sets their passwords.
        /// </summary>
        protected override CommandResult HandleUser(IBusinessLayerProvider blProvider)
        {
            var users = new List<UserInfo>();

            var secInfoProvider = blProvider.Root.SecurityInfoProvider;
            FullUserModel userParams = new FullUserModel();

            if (!_parametersParser.Parse(_parsedCommand, userParams))
            {
                return new CommandResult(ECommandResult.Error,
                    String.Format("Can't parse parameters. Supported parameters are : {0}", string.Join(",", _parametersParser.GetParameterList<FullUserModel>())));
            }

            var oldConfig = secInfoProvider.LoadConfiguration();

            if (!userParams.CheckLdapServer(oldConfig))
            {
                return new CommandResult(ECommandResult.Error, "LDAP server isn't present in configuration");
            }

            if (!userParams.CheckRole(oldConfig))
            {
                return new CommandResult(ECommandResult.Error, "Role isn't present in configuration");
            }

            // users keeps the original objects; their ids drive the assignment and password steps
            // below, while ApplyChanges produces the modified copies.
            users.AddRange(oldConfig.Users.Where(userParams.CheckNameOrIdMatch));

            if (!users.Any())
                return
                    new CommandResult(ECommandResult.NotFoundError,
                        "Can't find users to update. Use 'Name' or 'Id' parameters to identify objects");

            var modifiedUsers = users.Select(user => userParams.ApplyChanges(user)).ToArray();

            var configPacket = new SecurityConfigPacket
            {
                ModifiedUsers = modifiedUsers,

            };

            // обновление пользователей
            if (userParams.Role != Guid.Empty)
            {
                // Remove old user assignments.
                configPacket.RemovedUserAssignments = oldConfig.UserAssignments
                    .Where(a => users.Any(user => user.Id == a.UserId))
                    .ToArray();
                // When a role is given, every existing assignment of the matched users is removed
                // and each user gets one assignment to that role; Guid.Empty leaves assignments
                // untouched.
                configPacket.AddedUserAssignments = users.Select(user => new UserAssignment(user.Id, userParams.Role)).ToArray();
            }

            // Users and assignments are written in one call; passwords follow in a separate call.
            secInfoProvider.UpdateConfig(configPacket);

            // update user password
            if (!string.IsNullOrEmpty(userParams.Password))
            {
                // Each matched user gets the same password, passed through
                // CryptoHelper.EncodePassword once per user.
                secInfoProvider.SetPasswords(
                    users.Select(user =>
                        new KeyValuePair<Guid, string>(user.Id,
                            CryptoHelper.EncodePassword(userParams.Password)))
                        .ToArray());
            }

            return new CommandResult(ECommandResult.Success);
        }

        /// <summary>
        /// Updates every role that matches the parsed RoleModel, saves its entity permissions,
        /// writes the modified roles, then rewrites each role's global permissions.
        /// </summary>
        protected override CommandResult HandleRole(IBusinessLayerProvider blProvider)
        {
            var secInfoProvider = blProvider.Root.SecurityInfoProvider;
            RoleModel roleParams = new RoleModel();

            if (!_parametersParser.Parse(_parsedCommand, roleParams))
            {
                return new CommandResult(ECommandResult.Error,
                    String.Format("Can't parse parameters. Supported parameters are : {0}", string.Join(",", _parametersParser.GetParameterList<RoleModel>())));
            }

            // CheckMatch selects roles and ApplyChanges yields the modified versions in one pass
            // over the loaded configuration.
            var modifiedRoles = secInfoProvider.LoadConfiguration().Roles
                .Where(roleParams.CheckMatch)
                .Select(roleParams.ApplyChanges)
                .ToArray();

            if (!modifiedRoles.Any())
            {
                return new CommandResult(ECommandResult.NotFoundError,
                        "Can't find roles to update. Use 'Name' or 'Id' parameters to identify objects");
            }

            // Called once, before the role config update, regardless of how many roles matched.
            roleParams.EntityPermissions.SavePermissions(blProvider);

            var configPacket = new SecurityConfigPacket
            {
                ModifiedRoles = modifiedRoles,

            };

            secInfoProvider.UpdateConfig(configPacket);

            var globalPermissions = secInfoProvider.LoadGlobalPermissions();

            // обновление ролей
            foreach (var role in modifiedRoles)
            {
                // GlobalRolePermissions is compared with its default value, so a role with no
                // stored entry has SavePermissions called with null instead of its current
                // operation ids.
                GlobalRolePermissions rolePermission = globalPermissions.FirstOrDefault(gp => gp.RoleId == role.Id);
                var permissions = rolePermission.Equals(default(GlobalRolePermissions))
                    ? roleParams.Permissions.SavePermissions(null)
                    : roleParams.Permissions.SavePermissions(rolePermission.OperationsId);
                // The second list passed for each role is always empty.
                secInfoProvider.UpdateGlobalPermissions(role.Id, permissions.ToArray(),
                    new string[] {});
            }

            return new CommandResult(ECommandResult.Success);
        }

        /// <summary>
        /// ObjectId must parse as a GUID; the matching macro is wrapped in a RuleModel, overlaid
        /// with the parsed parameters, rebuilt and written back into the shared configuration.
        /// </summary>
        protected override CommandResult HandleRule(IBusinessLayerProvider blProvider)
        {
            Guid id;
            if (!Guid.TryParse(_parsedCommand.ObjectId, out id))
                return new CommandResult(ECommandResult.Error, "Wrong rule id.");

            ISharedConfig sharedConfig;
            blProvider.Root.Domain.GetSharedConfig(out sharedConfig);
            var logicMacros = sharedConfig.NvrLogic.GetMacros();

            var modelObject =
                logicMacros.Values.Where(v => v.Id.Equals(id)).Select(m => new RuleModel(m)).FirstOrDefault();
            if (modelObject == null)
                return new CommandResult(ECommandResult.NotFoundError,
                    string.Format("Can't find rule with id '{0}'", id));

            if (!_parametersParser.Parse(_parsedCommand, modelObject))
            {
                return new CommandResult(ECommandResult.Error,
                    String.Format("Can't parse parameters. Supported parameters are : {0}",
                        string.Join(",", _parametersParser.GetParameterList<RuleModel>())));
            }

            var macro = modelObject.Build();
            // Indexer assignment replaces the entry with the same id instead of adding a second
            // one.
            logicMacros[macro.Id] = macro;
            sharedConfig.NvrLogic.SetMacros(logicMacros);
            blProvider.Root.Domain.SetSharedConfig(sharedConfig, false);
            return new CommandResult(ECommandResult.Success);
        }

        /// <summary>
        /// ObjectId must be present, but which cameras match is decided by CameraModel.CheckMatch.
        /// </summary>
        protected override CommandResult HandleCameras(IBusinessLayerProvider blProvider, IHost host)
        {
            var cmd = new CameraModel();
            if (!_parametersParser.Parse(_parsedCommand, cmd))
            {
                return new CommandResult(ECommandResult.Error,
                    String.Format("Can't parse parameters. Supported parameters are : {0}",
                        string.Join(",", _parametersParser.GetParameterList<CameraModel>())));
            }

            if (string.IsNullOrEmpty(_parsedCommand.ObjectId))
                return new CommandResult(ECommandResult.Error, "Camera id is not set");

            var updated = false;
            var success = false;
            foreach (var camera in host.Cameras)
            {
                if (cmd.CheckMatch(camera))
                {
                    // As elsewhere, success means something matched, and updated records whether
                    // any value actually changed.
                    updated |= cmd.ApplyChanges(camera);
                    success = true;
                }
            }

            if (success)
                return new CommandResult(ECommandResult.Success,
                    updated ? String.Empty : "no new properties were set");
            return new CommandResult(ECommandResult.NotFoundError, "Can't find objects to update");
        }

        /// <summary>
        /// Flattens each IP device into map keys: the device, its video channels, each channel's
        /// two streams under "name/RepresentationStreaming" and "name/RegistrationStreaming",
        /// microphones, PTZs, IO channels with rays and relays, speakers and all nested device
        /// nodes; a repeated name overwrites the earlier entry.
        /// </summary>
        private Dictionary<string, ISettingsWrapper> enumerateConfigurableObjects(IEnumerable<IIpDevice> ipDevices, bool updateIsNeeded)
        {
            var map = new Dictionary<string, ISettingsWrapper>();

            foreach (var ipDevice in ipDevices)
            {
                var ipDeviceWrapper = new SettingsWrapper<IIpDevice>(ipDevice, updateIsNeeded);
                map[ipDevice.Name] = ipDeviceWrapper;
                // Convert.ToBoolean accepts "true" or "False" in any case; other text throws a
                // FormatException.
                ipDeviceWrapper.RegisterCustomParameter("BlockingConfiguration",
                    (device, value) => device.BlockingConfiguration = Convert.ToBoolean(value));

                var settings = ipDeviceWrapper.Settings;
                // A missing VideoChannels property gives a default pair whose Value is null, so
                // both that and a wrong type end in the exception below, which aborts the whole
                // enumeration.
                var vc = settings.PropertiesValue.FirstOrDefault(setting => setting.Key.Name == "VideoChannels");
                var videoChannels = vc.Value == null ? null : vc.Value.Value as IUnitCollection<VideoChannelUnit>;
                if (videoChannels == null)
                    throw new Exception("Can't get IUnitCollection<VideoChannelUnit> from VideoChannels unit");

                int ind = 0;
                // Names are deduplicated and paired with the settings units by position: names
                // Ch1, Ch1, Ch2 become Ch1, Ch2, and the second unit is keyed Ch2; fewer names
                // than units makes the indexer throw.
                var videoChannelNames = ipDevice.Equipment.VideoChannels.Select(c => c.Name).Distinct().ToList();
                foreach (var videoChannel in videoChannels)
                {
                    var channelName = videoChannelNames[ind];
                    var videoChannelWrapper = new SettingsWrapper<VideoChannelUnit>(videoChannel, updateIsNeeded);
                    map[channelName] = videoChannelWrapper;

                    // Stream wrappers receive the channel wrapper's Save, so saving a stream goes
                    // through its owning channel's settings.
                    map[channelName + "/RepresentationStreaming"] = new SettingsWrapper<ISettings>(
                        videoChannel.RepresentationStreamingExpanded, updateIsNeeded, videoChannelWrapper.Save);
                    map[channelName + "/RegistrationStreaming"] = new SettingsWrapper<ISettings>(
                        videoChannel.RegistrationStreamingExpanded, updateIsNeeded, videoChannelWrapper.Save);

                    ind++;
                }

                foreach (var microphone in ipDevice.Equipment.Microphones)
                {
                    map[microphone.Name] = new ConfigurableSettingsWrapper(microphone, updateIsNeeded);
                }

                foreach (var telemetry in ipDevice.Equipment.PTZs)
                {
                    var ptz = new SettingsWrapper<ITelemetry>(telemetry, updateIsNeeded);
                    // Lets the command carry an "AddPresets" value, which handleAddPresets turns
                    // into preset additions.
                    ptz.RegisterCustomParameter("AddPresets", handleAddPresets);
                    map[telemetry.Name] = ptz;
                }

                foreach (var d in ipDevice.Equipment.IoDeviceChannels)
                {
                    map[d.Name] = new ConfigurableSettingsWrapper(d, updateIsNeeded);

                    foreach (var ray in d.Rays)
                    {
                        map[ray.Name] = new ConfigurableSettingsWrapper(ray, updateIsNeeded);
                    }

                    foreach (var relay in d.Relays)
                    {
                        map[relay.Name] = new ConfigurableSettingsWrapper(relay, updateIsNeeded);
                    }
                }

                foreach (var speaker in ipDevice.Equipment.Speakers)
                {
                    map[speaker.Name] = new ConfigurableSettingsWrapper(speaker, updateIsNeeded);
                }

                enumerateDeviceNodes(ipDevice.Equipment.DeviceNodes, map, updateIsNeeded);
            }

            return map;
        }

        /// <summary>
        /// Depth-first recursion over nested nodes; every level writes into the same map.
        /// </summary>
        private void enumerateDeviceNodes(ITypedServiceProvider<IDeviceNode> nodes, Dictionary<string, ISettingsWrapper> map, bool updateIsNeeded)
        {
            foreach (var node in nodes)
            {
                map[node.Name] = new ConfigurableSettingsWrapper(node, updateIsNeeded);
                enumerateDeviceNodes(node.Nodes, map, updateIsNeeded);
            }
        }

        /// <summary>
        /// The value is a comma-separated list of model names, e.g. "p1, p2" gives "p1" and "p2";
        /// each must be a PresetInfoModel in the container, and a failing name throws after the
        /// earlier presets have already been added.
        /// </summary>
        private void handleAddPresets(ITelemetry telemetry, string value)
        {
            foreach (var name in value.Split(',').Select(id => id.Trim()).ToList())
            {
                var modelObject = _modelObjectContainer.Pop(name);
                if (modelObject == null)
                    throw new BadCommandException(string.Format("Can't find preset model with name '{0}'", name));

                var model = modelObject as PresetInfoModel;
                if (model == null)
                    throw new BadCommandException(string.Format("Model with name '{0}' is not PresetInfoModel", name));

                telemetry.AddPresetToConfiguration(model.PresetIndex, (PresetDescription)model.Build());
            }
        }

        private bool processVisualElements(IDetector2 detector, VisualElementParameters parameters)
        {
            var settings = detector.GetSettings();
            // First throws when the detector has no VisualElements property.
            var ves = settings.PropertiesValue.First(x => x.Key.Name == "VisualElements").Value.Value as
                IUnitCollection<Drarerex.Ngp.BusinessLayer.Configuration.Domain.IVisualElement>;

            bool updated = false;
            foreach (var element in ves)
            {
                if (Regex.Match(element.GetUid(), _parsedCommand.ObjectId, RegexOptions.IgnoreCase).Success)
                {
                    // ApplySettings reports no change, so any uid match counts as an update.
                    element.ApplySettings(parameters);

                    updated = true;
                }
            }
            // Saved through a fresh GetSettings call, only when at least one element matched.
            if (updated)
                detector.GetSettings().Save();
            return updated;
        }
    }
}
