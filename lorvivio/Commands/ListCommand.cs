/*
 * Implements a "list" command. Each handler override reads one kind of configuration object
 * (service-provider objects, groups, detectors, visual elements, the web server, users, roles,
 * rules or cameras) and returns it inside a successful CommandResult, either as model objects or
 * as EquipmentInfo trees. The parsed command's ObjectId, and for detectors also its ParentId,
 * narrows which items are listed, either as a case-insensitive regex on names or as a GUID. The
 * shared EquipmentParser fills the Settings and Children of each EquipmentInfo, so handlers build
 * a node first and then pass it to PrintSettings or Parse. Bad input comes back as an Error or
 * CriticalError result, while group traversal and video-channel lookup throw instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.Domain;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl;
using Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Global;
using lorvivio.Domain;
using lorvivio.Interfaces;
using lorvivio.Parsers;
using lorvivio.Utility;
using Group = garvito.ngp.BusinessLayer.Global.Group;

namespace lorvivio.Commands
{
    /// <summary>
    /// Every handler returns its data inside a CommandResult rather than printing it, so the caller
    /// decides how the result is shown.
    /// </summary>
    internal class ListCommand : CommandBase
    {
        /// <summary>
        /// Parser used by the equipment-style handlers to turn configurable objects into settings
        /// and child trees. Groups, users, roles, rules, cameras and archives are listed without
        /// it.
        /// </summary>
        private readonly EquipmentParser _equipmentParser;
        /// <summary>
        /// Set to true and never reassigned in this class, so IP-device children are always
        /// expanded in listChildrenForIpintObject.
        /// </summary>
        private bool _printChild = true;
        /// <summary>
        /// Passed to Parse so that child equipment is listed with its settings. Like _printChild,
        /// it is never reassigned here.
        /// </summary>
        private bool _printSettings = true;

        public ListCommand(ParsedCommandResult parsedCommand, EquipmentParser equipmentParser) : base(parsedCommand)
        {
            _equipmentParser = equipmentParser;
        }

        protected override CommandResult HandleServiceProvider<T>(IBusinessLayerProvider businessLayerProvider, ITypedServiceProvider<T> provider, IHost currentHost)
        {
            // ObjectId is treated as a regex pattern, not an exact name. For example, "cam"
            // matches both "Cam1" and "Hallcam", because Match searches anywhere in the name and
            // IgnoreCase is set. Each item is cast to INamedComponent. A null or empty ObjectId
            // lists everything.
            var objects = !string.IsNullOrEmpty(_parsedCommand.ObjectId)
                ? provider.Where(obj => Regex.Match(((INamedComponent)obj).Name, _parsedCommand.ObjectId, RegexOptions.IgnoreCase).Success).ToList()
                : provider.ToList();

            // Archives get an ArchiveInfo view instead of the generic settings tree. The check is
            // made on the provider's type, not on the type of each item.
            if (provider is ITypedServiceProvider<IArchive>)
            {
                return new CommandResult(ECommandResult.Success, listArchives(objects.OfType<IArchive>()));
            }
            return new CommandResult(ECommandResult.Success, listObjects(objects));
        }

        /// <summary>
        /// Bindings are not listed directly. The caller gets an Error that points to the Archive
        /// object type.
        /// </summary>
        protected override CommandResult HandleBindings(IHost currentHost)
        {
            return new CommandResult(ECommandResult.Error, "Use object type 'Archive' instead");
        }

        protected override CommandResult HandleGroup(IBusinessLayerProvider blProvider, IHost currentHost)
        {
            var groupsManager = blProvider.Root.Domain.GroupsManager;
            if (groupsManager == null)
            {
                return new CommandResult(ECommandResult.CriticalError, "Can't obtain GroupsManager");
            }
            // The snapshot is taken once and passed down the recursion, so every level of the
            // group walk reads from the same snapshot.
            var snapshot = groupsManager.MakeSnapshot(false);
            // The first element of Generation.First is taken as the root. An empty generation ends
            // with CriticalError.
            Group rootGroup = snapshot.Get(Generation.First).FirstOrDefault();
            if (rootGroup == null)
            {
                return new CommandResult(ECommandResult.CriticalError, "Can't find root group");
            }
            GroupInfo info = new GroupInfo(groupsManager, rootGroup);
            // The root's full subtree is built depth-first before the result is returned.
            info.Groups.AddRange(getChildGroups(groupsManager, snapshot, rootGroup));
            return new CommandResult(ECommandResult.Success, info);
        }

        /// <summary>
        /// Recursively builds GroupInfo nodes for parent's children, sorted by short name at each
        /// level. Any failure below is wrapped in a BadCommandException that names this parent.
        /// Because each ancestor level wraps again, an error two levels down arrives with one
        /// nested message per ancestor.
        /// </summary>
        private IEnumerable<GroupInfo> getChildGroups(IGroupsManager groupsManager, ISnapshot<Group> snapshot, Group parent)
        {
            var infos = new List<GroupInfo>();
            // OrderBy is deferred, so the sorting and any failure while reading names happen
            // inside the try below.
            var children = snapshot.Children(parent).OrderBy(item => item.Name.Short);
            try
            {
                foreach (var child in children)
                {
                    GroupInfo childInfo = new GroupInfo(groupsManager, child);
                    childInfo.Groups.AddRange(getChildGroups(groupsManager, snapshot, child));
                    infos.Add(childInfo);
                }
            }
            catch (Exception e)
            {
                throw new BadCommandException(string.Format("An error occurred in attempt to get children for group : {0}({1}) - {2}", parent.Name, parent.Id, e.Message));
            }
            return infos;
        }

        /// <summary>
        /// Builds a three-level tree: camera, then its detectors, then their child detectors.
        /// ParentId filters cameras by name, and ObjectId filters both detector levels through
        /// ObjectUtils.NeedSkipObject. A camera whose detectors are all skipped is still added,
        /// with no children.
        /// </summary>
        protected override CommandResult HandleDetectors(IBusinessLayerProvider businessLayerProvider, IHost currentHost)
        {
            var models = new List<EquipmentInfo>();
            foreach (var camera in currentHost.Cameras)
            {
                if (ObjectUtils.NeedSkipObject(camera.Name, _parsedCommand.ParentId))
                {
                    continue;
                }
                var cameraEquipInfo = new EquipmentInfo(camera.Name);
                foreach (var detector in camera.Detectors)
                {
                    if (ObjectUtils.NeedSkipObject(detector.Name, _parsedCommand.ObjectId))
                    {
                        continue;
                    }
                    var detEquipInfo = processDetector(detector);

                    // A child detector is tested on its own name, so it can be skipped while its
                    // parent is kept. When a parent is skipped, this loop is never reached and its
                    // children are dropped with it.
                    foreach (var child in detector.Detectors)
                    {
                        if (ObjectUtils.NeedSkipObject(child.Name, _parsedCommand.ObjectId))
                        {
                            continue;
                        }
                        var childEquipInfo = processDetector(child);

                        detEquipInfo.Children.Add(childEquipInfo);

                    }

                    cameraEquipInfo.Children.Add(detEquipInfo);
                }
                models.Add(cameraEquipInfo);
            }
            return new CommandResult(ECommandResult.Success, models);
        }

        /// <summary>
        /// Produces a flat list of visual elements from every detector and sub-detector on all
        /// cameras, with no camera filter. ObjectId is applied per element inside
        /// convertVisualElements. First throws if a detector has no VisualElements property.
        /// </summary>
        protected override CommandResult HandleVisualElements(IHost currentHost)
        {
            var models = new List<EquipmentInfo>();
            foreach (var camera in currentHost.Cameras)
            {
                foreach (var detector in camera.Detectors)
                {
                    models.AddRange(
                                     convertVisualElements(
                                                            detector.GetSettings()
                                                                    .PropertiesValue.First(
                                                                                            x =>
                                                                                            x.Key.Name ==
                                                                                            "VisualElements")
                                                                    .Value.Value as
                                                                IUnitCollection<IVisualElement>));
                    // Only one level of sub-detectors is visited, the same depth that
                    // HandleDetectors uses.
                    foreach (var subDetector in detector.Detectors)
                    {
                        models.AddRange(
                                         convertVisualElements(
                                                                subDetector.GetSettings()
                                                                           .PropertiesValue.First(
                                                                                                   x =>
                                                                                                   x.Key.Name ==
                                                                                                   "VisualElements")
                                                                           .Value.Value as
                                                                IUnitCollection<IVisualElement>));
                    }
                }
            }
            return new CommandResult(ECommandResult.Success, models);
        }

        protected override CommandResult HandleWebServer(IHost currentHost)
        {
            // The web server is a single node carrying only settings, so it gets no name.
            var webServerInfo = new EquipmentInfo(null);
            _equipmentParser.PrintSettings(currentHost.WebServerEx, webServerInfo);
            return new CommandResult(ECommandResult.Success, webServerInfo);
        }

        protected override CommandResult HandleUser(IBusinessLayerProvider blProvider)
        {
            var securityProvider = blProvider.Root.SecurityInfoProvider;
            var securityConfig = securityProvider.LoadConfiguration();
            var users = securityConfig.Users;
            // When ObjectId is set, it must parse as a GUID and narrows the list to the user with
            // that Id. No match gives an empty list with Success.
            if (!string.IsNullOrEmpty(_parsedCommand.ObjectId))
            {
                Guid id;
                if (!Guid.TryParse(_parsedCommand.ObjectId, out id))
                {
                    return new CommandResult(ECommandResult.Error, "Wrong role id, GUID exepected");
                }
                users = securityConfig.Users.Where(user => user.Id.Equals(id)).ToArray();
            }
            var modelList = users.Select(user =>
                                         {
                                             // The role is taken from the first assignment found
                                             // for this user.
                                             UserAssignment r = securityConfig.UserAssignments.FirstOrDefault(r2 => r2.UserId == user.Id);
                                             return new UserModel(user) { Role = r.RoleId };
                                         }).ToList();
            return new CommandResult(ECommandResult.Success, modelList);
        }

        protected override CommandResult HandleRole(IBusinessLayerProvider blProvider)
        {
            var securityProvider = blProvider.Root.SecurityInfoProvider;
            var securityConfig = securityProvider.LoadConfiguration();
            var roles = securityConfig.Roles;

            // Same filter as for users: the value must parse as a GUID, and no match gives an
            // empty Success list.
            if (!string.IsNullOrEmpty(_parsedCommand.ObjectId))
            {
                Guid id;
                if (!Guid.TryParse(_parsedCommand.ObjectId, out id))
                {
                    return new CommandResult(ECommandResult.Error, "Wrong role id, GUID exepected");
                }
                roles = securityConfig.Roles.Where(r => r.Id.Equals(id)).ToArray();
            }

            var roleModels = roles.Select(role => new RoleModel(blProvider.Root.Domain, role)).ToList();
            var globalPermissions = securityProvider.LoadGlobalPermissions();

            roleModels.ForEach(role =>
                               {
                                   // A missing entry is detected by comparing against
                                   // default(GlobalRolePermissions). Roles without an entry keep
                                   // the permissions that RoleModel started with.
                                   GlobalRolePermissions grp = globalPermissions.FirstOrDefault(p => p.RoleId == role.Id);
                                   if (!grp.Equals(default(GlobalRolePermissions)))
                                   {
                                       role.Permissions.LoadPermissions(grp.OperationsId);
                                   }
                               });

            // The output is each role's GetView projection, not the RoleModel objects themselves.
            return new CommandResult(ECommandResult.Success, roleModels.Select(role => role.GetView()).ToList());
        }

        protected override CommandResult HandleRule(IBusinessLayerProvider blProvider)
        {
            ISharedConfig sharedConfig;
            // The rule list comes from the macros map in the shared configuration. Each map value
            // becomes one RuleModel.
            blProvider.Root.Domain.GetSharedConfig(out sharedConfig);
            var map = sharedConfig.NvrLogic.GetMacros();

            IEnumerable<RuleModel> models;
            if (string.IsNullOrEmpty(_parsedCommand.ObjectId))
            {
                // Without ObjectId, every macro is listed. With it, the value must parse as a GUID
                // and is compared with each value's Id, not with the map key.
                models = map.Select(m => new RuleModel(m.Value)).ToList();
            }
            else
            {
                Guid id;
                if (!Guid.TryParse(_parsedCommand.ObjectId, out id))
                {
                    return new CommandResult(ECommandResult.Error, "Wrong object id.");
                }
                models = map.Values.Where(v => v.Id.Equals(id)).Select(m => new RuleModel(m)).ToList();
            }

            return new CommandResult(ECommandResult.Success, models);
        }

        protected override CommandResult HandleCameras(IBusinessLayerProvider blProvider, IHost host)
        {
            // No filtering is applied: every camera on the host is listed, whatever ObjectId
            // holds.
            var cameraModels = host.Cameras.Select(c => new CameraModel(c)).ToList();
            return new CommandResult(ECommandResult.Success, cameraModels);
        }

        private object listArchives(IEnumerable<IArchive> provider)
        {
            return provider.Select(archive => new ArchiveInfo(archive)).ToList();
        }

        /// <summary>
        /// Generic over any IEnumerable, so the list built in HandleServiceProvider can be passed
        /// without a cast. Items that are not INamedComponent are skipped without notice.
        /// </summary>
        private object listObjects<T>(T objects) where T : IEnumerable
        {
            List<EquipmentInfo> infos = new List<EquipmentInfo>();
            foreach (var currentObject in objects)
            {
                var named = currentObject as INamedComponent;
                if (named == null)
                {
                    continue;
                }
                var equipmentInfo = new EquipmentInfo(named.Name);
                var configurable = currentObject as IConfigurable;
                _equipmentParser.PrintSettings(configurable, equipmentInfo);
                var ipDevice = currentObject as IIpDevice;
                if (ipDevice != null)
                {
                    // IP devices also expose their blocking state as strings in Settings, followed
                    // by their equipment subtree.
                    equipmentInfo.Settings["BlockingConfiguration"] = ipDevice.BlockingConfiguration.ToString();
                    equipmentInfo.Settings["IsBlockingConfigurationSupported"] = ipDevice.IsBlockingConfigurationSupported.ToString();
                    listChildrenForIpintObject(ipDevice, equipmentInfo);
                }
                infos.Add(equipmentInfo);
            }
            return infos;
        }

        /// <summary>
        /// Expands an IP device's equipment into Children, then adds video channel settings to its
        /// video source endpoints. Pairing is by position: the n-th VideoChannelUnit goes to the
        /// n-th child whose Id contains "SourceEndpoint.video", in the order Parse returned them.
        /// For example, channels [A, B] and endpoints [E0, E1] give A→E0 and B→E1.
        /// </summary>
        private void listChildrenForIpintObject(IIpDevice ipDevice, EquipmentInfo info)
        {
            if (!_printChild)
            {
                return;
            }
            info.Children = _equipmentParser.Parse(ipDevice.Equipment, _printSettings);
            var settings = ipDevice.GetSettings();
            settings.Update();
            var videoChannelsSetting = settings.PropertiesValue.FirstOrDefault(setting => setting.Key.Name == "VideoChannels");
            // A null Value and a value of another type both leave videoChannels null, and both end
            // in the exception below.
            var videoChannels = (videoChannelsSetting.Value == null
                                     ? null
                                     : videoChannelsSetting.Value.Value as IUnitCollection<VideoChannelUnit>);
            if (videoChannels == null)
            {
                throw new Exception("Can't get IUnitCollection<VideoChannelUnit> from VideoChannels unit");
            }

            var endpoints = info.Children.Where(vsInfo => vsInfo.Id.Contains("SourceEndpoint.video")).ToArray();
            int i = 0;
            foreach (var videoChannelUnit in videoChannels)
            {
                EquipmentInfo vc = endpoints[i++];
                _equipmentParser.PrintSettings(new Settings(videoChannelUnit), vc);
                // Each paired endpoint gets two extra children, RegistrationStreaming and
                // RepresentationStreaming, filled from the channel's expanded streaming settings.
                EquipmentInfo reg = new EquipmentInfo("RegistrationStreaming");
                _equipmentParser.PrintSettings(videoChannelUnit.RegistrationStreamingExpanded, reg);
                vc.Children.Add(reg);
                EquipmentInfo rep = new EquipmentInfo("RepresentationStreaming");
                _equipmentParser.PrintSettings(videoChannelUnit.RepresentationStreamingExpanded, rep);
                vc.Children.Add(rep);
            }
        }

        /// <summary>
        /// Builds one detector node. Each visual element is added as a child before the detector's
        /// own settings are printed into the node.
        /// </summary>
        private EquipmentInfo processDetector(IDetector2 detector)
        {
            var di = new EquipmentInfo(detector.Name);
            var visualElements =
                detector.GetSettings()
                        .PropertiesValue.First(x => x.Key.Name == "VisualElements")
                        .Value.Value as IUnitCollection<IVisualElement>;
            foreach (var visualElement in visualElements)
            {
                var ve = VisualElementHelper.CreateVisualElementEquipmentInfo(visualElement);
                _equipmentParser.PrintSettings(new Settings(visualElement), ve);
                di.Children.Add(ve);
            }
            _equipmentParser.PrintSettings(detector, di);
            return di;
        }

        /// <summary>
        /// Lazy iterator, so the filter and PrintSettings run only while AddRange enumerates it.
        /// ObjectId is matched as a case-insensitive regex against each element's Uid, whereas
        /// HandleDetectors compares names.
        /// </summary>
        private IEnumerable<EquipmentInfo> convertVisualElements(IUnitCollection<IVisualElement> elements)
        {
            foreach (var item in elements)
            {
                if (!string.IsNullOrEmpty(_parsedCommand.ObjectId) && !Regex.Match(item.GetUid(), _parsedCommand.ObjectId, RegexOptions.IgnoreCase).Success)
                {
                    continue;
                }
                var ve = VisualElementHelper.CreateVisualElementEquipmentInfo(item);
                _equipmentParser.PrintSettings(new Settings(item), ve);
                yield return ve;
            }
        }
    }
}
