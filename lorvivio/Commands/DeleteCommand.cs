/*
 * Deletes configuration objects named by the parsed command, with one handler per object kind.
 * Generic service-provider items are matched by a case-insensitive regex on their names. IP
 * devices and archives get extra steps: for devices, the archives of their cameras are saved
 * afterwards; for archives, file removal can be deferred and vmda settings refreshed. The other
 * handlers remove archive bindings, detectors on two levels, device nodes at any depth, visual
 * elements held in detector settings, groups via a transaction, users and roles via a security
 * packet, and rules from the shared config. Success is an empty CommandResult; failures carry an
 * error kind and a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Drarerex.Ngp.BusinessLayer.Configuration;
using Drarerex.Ngp.BusinessLayer.Configuration.Domain;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Archive;
using garvito.ngp.BusinessLayer.Global;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;
using lorvivio.Domain;
using lorvivio.Domain.Crud;
using lorvivio.Interfaces;
using lorvivio.Parsers;
using lorvivio.Utility;
using Group = garvito.ngp.BusinessLayer.Global.Group;

namespace lorvivio.Commands
{
    class DeleteCommand : CommandBase
    {
        /// <summary>
        /// Fills DeleteArchiveParameters, UserModel and RoleModel from the parsed command.
        /// </summary>
        private readonly ParametersParser _parametersParser;        
        public DeleteCommand(ParametersParser parametersParser, ParsedCommandResult parsedCommand)
            : base(parsedCommand)
        {
            _parametersParser = parametersParser;
        }

        /// <summary>
        /// ObjectId is used as a regex pattern, not an exact name, and Regex.Match finds it
        /// anywhere in the name. For example, "cam1" matches both "cam1" and "mycam10". If nothing
        /// matches, nothing is deleted and NotFoundError is returned. The runtime type of the
        /// provider picks the removal routine.
        /// </summary>
        protected override CommandResult HandleServiceProvider<T>(IBusinessLayerProvider businessLayerProvider, ITypedServiceProvider<T> provider, IHost  currentHost)
        {
            // All matches are gathered before any Delete call, so the provider is not changed
            // while it is being enumerated.
            List<T> listToRemove = new List<T>();
            foreach (var element in provider)
            {
                if (Regex.Match(element.Name, _parsedCommand.ObjectId, RegexOptions.IgnoreCase).Success)
                    listToRemove.Add(element);
            }
            if (!listToRemove.Any())
                return new CommandResult(ECommandResult.NotFoundError, "Can't find objects to delete");

            int removedObjectsCount = 0;

            // This branch is taken only when T is IIpDevice, so OfType keeps every gathered
            // element.
            if (provider is ITypedServiceProvider<IIpDevice>)
                removedObjectsCount = removeIpDevicesFromServiceProvider(
                                            listToRemove.OfType<IIpDevice>().ToList(),   
                                            provider as ITypedServiceProvider<IIpDevice>,
                                            currentHost);
            else if (provider is ITypedServiceProvider<IArchive>)
                removedObjectsCount = removeArchiveFromServiceProvider(   
                                            businessLayerProvider, 
                                            listToRemove.OfType<IArchive>().ToList(),   
                                            provider as ITypedServiceProvider<IArchive>,
                                            currentHost);
            else
                removedObjectsCount = removeFromServiceProvider(listToRemove, provider, currentHost);

            // Receives the number of deletions made by whichever routine ran above.
            businessLayerProvider.ExpectRemove(provider, removedObjectsCount);

            return new CommandResult();
        }

        /// <summary>
        /// For each device, the cameras on the host whose generated application name equals the
        /// device name (ordinal comparison) are found, and their archives are collected. The
        /// HashSet makes an archive shared by several deleted devices get saved only once. Archives
        /// are collected before the device is deleted and saved after all devices are gone.
        /// </summary>
        private static int removeIpDevicesFromServiceProvider(IEnumerable<IIpDevice> devices, ITypedServiceProvider<IIpDevice> provider, IHost  currentHost)
        {
            int result = 0;
            HashSet<IArchive> affectedArchives = new HashSet<IArchive>();

            foreach (var device in devices)
            {
                var deviceName = device.Name;

                // Находим все архивы для камер удаляемых устройств 
                foreach (var camera in currentHost.Cameras.Where(camera => Utils.GenerateApplicationName(camera.Name).Equals(deviceName, StringComparison.Ordinal)).ToList())
                {
                    foreach (var archive in camera.Archives)
                    {
                        affectedArchives.Add(archive);
                    }
                }
                
                // Удаляем устройство
                Log.Debug("Deleting object {0} ", device.Name);
                provider.Delete(device);
                // Counts every device passed in, whether or not a later archive save fails.
                result++;
            }

            // Сохраняем каждый отвязанный архив
            foreach (var archive in affectedArchives)
            {
                Log.Debug("Saving archive after removing device {0}", archive.Name);
                try
                {
                    archive.Save();
                }
                catch (Exception e)
                {
                    // A failed save is logged and the loop goes on with the next archive, so the
                    // device count is still returned.
                    Log.Error(e, "Error while saving archive configuration after removing ip device.");
                }
            }

            return result;
        }

        /// <summary>
        /// Files are queued only when parameter parsing succeeds and RemoveFiles is set. The
        /// queueing happens before the archives themselves are deleted.
        /// </summary>
        private int removeArchiveFromServiceProvider(IBusinessLayerProvider businessLayerProvider, 
                                                     IList<IArchive>  listToRemove, 
                                                     ITypedServiceProvider<IArchive>  archives, 
                                                     IHost  currentHost)
        {
            DeleteArchiveParameters parameters = new DeleteArchiveParameters();
            if (_parametersParser.Parse(_parsedCommand, parameters) && parameters.RemoveFiles)
            {
                foreach (var archive in listToRemove)
                {
                    var deleteFile = new List<RemoteFile>();    
                    // Only volume files whose name matches no folder and no file in the host file
                    // system listing are queued.
                    deleteFile.AddRange(archive.VolumeFiles.Where(file => !archive.Host.FileSystem.Folders.Any(rf => rf.Name.Equals(file.Name))
                                                                   && !archive.Host.FileSystem.Files.Any(rf => rf.Name.Equals(file.Name))));

                    // Removal is handed to the business layer keyed by archive name rather than
                    // done here.
                    businessLayerProvider.DeferRemovingArchiveFiles(archive.Name, deleteFile);
                }
            }

            // The condition checks every archive in the provider, not only those being deleted. So
            // the vmda settings are updated if any archive has a replication binding.
            if (archives.Any( (archive => archive.GetAllBindingsBy<IReplicationArchiveBinding>().Any())))
            {
                // Если удаляем архив, связанный с репликацией, то после удаления нужно произвести
                // синхронизацию vmda.cfg, так как на этом конфиге мы все реплицируем
                var vmdaDataBase = currentHost.VmdaDatabases.FirstOrDefault();
                // With no vmda database on the host, the update is skipped.
                if (vmdaDataBase != null)
                    vmdaDataBase.GetSettings().Update();
            }

            return removeFromServiceProvider(listToRemove, archives, currentHost);
        }

        /// <summary>
        /// Deletes each element one at a time and returns how many Delete calls were made.
        /// </summary>
        private static int removeFromServiceProvider<T>(IEnumerable<T>  listToRemove, ITypedServiceProvider<T>  provider, IHost  currentHost) 
            where T : INamedComponent
        {
            int result = 0;

            foreach (var element in listToRemove)
            {
                Log.Debug("Deleting object {0} ", element.Name);
                provider.Delete(element);

                result++;
            }

            return result;
        }
        
        /// <summary>
        /// ParentId is the regex for archive names and ObjectId the regex for binding names. A
        /// matching archive is saved even when none of its bindings matched. NotFoundError is
        /// returned only when no binding was removed on any archive.
        /// </summary>
        protected override CommandResult HandleBindings(IHost  currentHost)
        {
            if (String.IsNullOrEmpty(_parsedCommand.ObjectId))
                return new CommandResult(ECommandResult.Error, "Binding id is not set");

            bool changed = false;
            foreach (var archive in currentHost.Archives)
            {
                if (Regex.Match(archive.Name, _parsedCommand.ParentId, RegexOptions.IgnoreCase).Success)
                {
                    // ToList takes a copy, so RemoveBinding does not change the sequence being
                    // iterated.
                    foreach (var binding in archive.GetAllBindings().ToList())
                    {
                        if (Regex.Match(binding.Name, _parsedCommand.ObjectId, RegexOptions.IgnoreCase).Success)
                        {
                            Log.Debug("Removing binding {0} form archive {1}", binding.Name, archive.Name);
                            archive.RemoveBinding(binding);
                            changed = true;
                        }
                    }
                    archive.Save();
                }
            }


            if (changed)
                return new CommandResult();

            return new CommandResult(ECommandResult.NotFoundError, "Can't find bindings to remove");
        }
        
        /// <summary>
        /// EnumerateDetectors invokes the callback for detectors matching ObjectId under parents
        /// matching ParentId. A camera parent means a first-level detector; an IDetector2 parent
        /// means a second-level one.
        /// </summary>
        protected override CommandResult HandleDetectors(IBusinessLayerProvider businessLayerProvider, IHost  currentHost)
        {
            bool removed = false;
            ObjectUtils.EnumerateDetectors(currentHost, _parsedCommand.ObjectId, _parsedCommand.ParentId,
                (detector, parent) =>
                {
                    var camera = parent as ICamera;
                    if (camera != null)
                    {
                        Log.Debug("Deleting 1st level detector {0} ", detector.Name);
                        camera.Detectors.Delete(detector);
                    }

                    var detector2 = parent as IDetector2;
                    if (detector2 != null)
                    {
                        Log.Debug("Deleting 2nd level detector {0} ", detector.Name);
                        detector2.Detectors.Delete(detector);
                    }
                    // The flag is set on every callback invocation, whichever parent type was
                    // seen.
                    removed = true;
                });

            if (removed)
                return new CommandResult();
            
            return new CommandResult(ECommandResult.NotFoundError, "Can't find detectors to remove");
        }

        /// <summary>
        /// Devices whose names NeedSkipObject rejects against ParentId are not searched. Because |=
        /// on bool does not short-circuit, every remaining device is processed even after a
        /// removal.
        /// </summary>
        protected override CommandResult HandleDeviceNodes(IBusinessLayerProvider businessLayerProvider, IHost  currentHost)
        {
            bool removed = false;
            foreach (var ipDevice in   currentHost.IpDevices)
            {
                if (ObjectUtils.NeedSkipObject(ipDevice.Name, _parsedCommand.ParentId))
                    continue;

                removed |= deleteChildDeviceNode(ipDevice.Equipment.DeviceNodes);
            }
            if (removed)
                return new CommandResult();

            return new CommandResult(ECommandResult.NotFoundError, "Can't find units to remove");
        }

        /// <summary>
        /// Walks the node tree depth-first. A node whose name is not skipped against ObjectId is
        /// marked for deletion, and its children are searched anyway, before the node itself is
        /// deleted. Returns true if a node was deleted at this level or at any depth below.
        /// </summary>
        private bool deleteChildDeviceNode(ITypedServiceProvider<IDeviceNode>  nodes)
        {
            bool removed = false;
            List<IDeviceNode>  deviceNodes2Remove = new List<IDeviceNode> ();
            foreach (var node in nodes)
            {
                if (!ObjectUtils.NeedSkipObject(node.Name, _parsedCommand.ObjectId)) 
                    deviceNodes2Remove.Add(node);

                removed |= deleteChildDeviceNode(node.Nodes);
            }

            // Deletion waits until enumeration of this level has finished.
            foreach (var childNode in deviceNodes2Remove)
            {
                nodes.Delete(childNode);
            }

            return removed || deviceNodes2Remove.Any();
        }

        /// <summary>
        /// Visits each camera's first-level detectors and their nested second-level detectors. The
        /// parent detector is passed only so the log line can show the full path.
        /// </summary>
        protected override CommandResult HandleVisualElements(IHost  currentHost)
        {
            bool removed = false;
            foreach (var camera in currentHost.Cameras)
            {
                foreach (var detector in camera.Detectors)
                {
                    removed |= deleteVisualElements(detector, camera, null);

                    foreach (var detector2 in detector.Detectors)
                    {
                        removed |= deleteVisualElements(detector2, camera, detector);
                    }
                }
            }

            if (removed)
                return new CommandResult();

            return new CommandResult(ECommandResult.NotFoundError, "Can't find visual element to remove");
        }

        /// <summary>
        /// ObjectId must be a GUID string. The Guid constructor throws on any other format, and
        /// that exception, like a failed lookup or commit, is caught and reported as CriticalError.
        /// </summary>
        protected override CommandResult HandleGroup(IBusinessLayerProvider blProvider, IHost  currentHost)
        {
            IGroupsManager  groupsManager = blProvider.Root.Domain.GroupsManager;
            if (groupsManager == null)
                return new CommandResult(ECommandResult.CriticalError, "Can't obtain GroupsManager");

            // The snapshot is taken without a transaction and used only to look up the group.
            ISnapshot<Group>  snapshoot = groupsManager.MakeSnapshot(false);
            try
            {

                Group group = snapshoot.Lookup(new Guid(_parsedCommand.ObjectId));
                ITransaction<Group>  transaction = groupsManager.Begin();
                transaction.Remove(group);
                transaction.Commit();

                // Logged only after the commit succeeds.
                Log.Debug("Deleting object {0}", _parsedCommand.ObjectId);
            }
            catch (Exception e)
            {
                string message = string.Format("Can't find group with guid \"{0}\". Reason - {1}", _parsedCommand.ObjectId, e.Message);
                return new CommandResult(ECommandResult.CriticalError, message);
            }

            return new CommandResult();
        }

        /// <summary>
        /// Every user for which CheckMatch holds is removed. Only their ids are sent, as the
        /// RemovedUsers field of a packet passed to UpdateConfig.
        /// </summary>
        protected override CommandResult HandleUser(IBusinessLayerProvider blProvider)
        {
            ISecurityInfoProvider securityInfoProvider = blProvider.Root.SecurityInfoProvider;

            UserModel userParams = new UserModel();
            bool parseOk = _parametersParser.Parse(_parsedCommand, userParams);

            if (!parseOk)
                return new CommandResult(ECommandResult.Error, "Can't parse user parameters");

            // LoadConfiguration is read once, and the matching ids are materialized before the
            // emptiness check.
            var users2Remove = securityInfoProvider.LoadConfiguration().Users.Where(user => userParams.CheckMatch(user)).Select(user => user.Id).ToArray();
            if (!users2Remove.Any())
                return new CommandResult(ECommandResult.NotFoundError, "Can't find user to delete");

            SecurityConfigPacket securityConfig = new SecurityConfigPacket
            {
                RemovedUsers = users2Remove
            };

            securityInfoProvider.UpdateConfig(securityConfig);

            return new CommandResult();
        }

        /// <summary>
        /// Mirrors HandleUser for roles: matching role ids are sent as RemovedRoles.
        /// </summary>
        protected override CommandResult HandleRole(IBusinessLayerProvider blProvider)
        {
            ISecurityInfoProvider securityInfoProvider = blProvider.Root.SecurityInfoProvider;

            RoleModel roleParams = new RoleModel();
            bool parseOk = _parametersParser.Parse(_parsedCommand, roleParams);

            if (!parseOk)
                return new CommandResult(ECommandResult.Error, "Can't parse role parameters");

            var roles2Remove = securityInfoProvider.LoadConfiguration().Roles.Where(role => roleParams.CheckMatch(role)).Select(role => role.Id).ToArray();
            if (!roles2Remove.Any())
                return new CommandResult(ECommandResult.NotFoundError, "Can't find roles to delete");

            SecurityConfigPacket securityConfig = new SecurityConfigPacket
            {
                RemovedRoles = roles2Remove
            };

            securityInfoProvider.UpdateConfig(securityConfig);

            return new CommandResult();
        }

        /// <summary>
        /// The macro dictionary is edited in place, written back into NvrLogic, and then the whole
        /// shared config is stored. If the GUID key is absent, Remove returns false and nothing is
        /// written.
        /// </summary>
        protected override CommandResult HandleRule(IBusinessLayerProvider blProvider)
        {
            ISharedConfig sharedConfig;
            blProvider.Root.Domain.GetSharedConfig(out sharedConfig);
            IDictionary<Guid, IMacro>  macros = sharedConfig.NvrLogic.GetMacros();
            if (!macros.Remove(Guid.Parse(_parsedCommand.ObjectId)))
                return new CommandResult(ECommandResult.NotFoundError, "Can't find rule to delete");
            sharedConfig.NvrLogic.SetMacros(macros);
            blProvider.Root.Domain.SetSharedConfig(sharedConfig, false);

            return new CommandResult();
        }

        /// <summary>
        /// Always refuses with Error; cameras go only through deletion of their parent device.
        /// </summary>
        protected override CommandResult HandleCameras(IBusinessLayerProvider blProvider, IHost  host)
        {
            return new CommandResult(ECommandResult.Error, "Deleting cameras manually is't supported. Cameras are deleted automaticaly when their parent device is deleted");
        }

        /// <summary>
        /// The visual elements live in the detector's "VisualElements" settings property; First
        /// throws if that property is absent. UIDs matching the ObjectId regex are gathered first
        /// and then removed by UID, so the collection is not changed while it is being iterated.
        /// Settings are saved only when something was removed. For example, pattern "ve" against
        /// UIDs "ve1" and "x" removes "ve1" and saves.
        /// </summary>
        private bool deleteVisualElements(IDetector2  detector, ICamera  camera, IDetector2  parentDetector)
        {
            List<string>  list = new List<string> ();
            var visualElementsSetting = detector.GetSettings().PropertiesValue.First(x => x.Key.Name == "VisualElements");

            var visualelements =  visualElementsSetting.Value.Value as IUnitCollection<IVisualElement>;
            foreach (var visualelement in visualelements)
            {
                if (Regex.Match(visualelement.GetUid(), _parsedCommand.ObjectId, RegexOptions.IgnoreCase).Success)
                {
                    list.Add(visualelement.GetUid());
                }
            }

            if (!list.Any()) 
                return false;


            foreach (var element2Remove in list)
            {
                if (parentDetector != null)
                    Log.Debug("Removing visual element {0} for detector {1}|{2}|{3}", element2Remove, camera.IpDevice.Name, parentDetector.Name, detector.Name);
                else
                    Log.Debug("Removing visual element {0} for detector {1}|{2}", element2Remove, camera.IpDevice.Name, detector.Name);

                visualelements.Remove(element2Remove);
            }

            detector.GetSettings().Save();

            return true;
        }
    }
}
