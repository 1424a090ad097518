/*
 * Holds one role's access rights to cameras, archives, microphones and telemetry, keyed by object
 * name, and moves them between this model and the business layer. LoadPermissions reads each
 * object's role permission GUIDs and folds them into enum values. SavePermissions rebuilds a
 * name-to-holder map of the provider's domain and refuses to write anything if a named object is
 * absent. It then converts each enum value back to GUIDs and writes it. Every read and write is
 * made for the Id of the parent RoleModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Archive;
using lorvivio.Enums;
using lorvivio.Interfaces;
using lorvivio.Utility;

namespace lorvivio.Domain
{
    public class EntityPermissionsModel
    {
        /// <summary>
        /// Owning role; its Id selects whose permissions are read and written.
        /// </summary>
        private readonly RoleModel _parent;

        public EntityPermissionsModel(RoleModel parent)
        {
            _parent = parent;

            CameraPermissions = new Dictionary<string, ECameraAccess>();
            ArchivePermissions = new Dictionary<string, EArchiveAccess>();
            MicrophonePermissions = new Dictionary<string, EMicrophoneAccess>();
            TelemetryPermissions = new Dictionary<string, ETelemetryAccess>();
        }

        public Dictionary<string, ECameraAccess> CameraPermissions { get; set; }

        public Dictionary<string, EArchiveAccess> ArchivePermissions { get; set; }

        public Dictionary<string, EMicrophoneAccess> MicrophonePermissions { get; set; }

        public Dictionary<string, ETelemetryAccess> TelemetryPermissions { get; set; }

        public void LoadPermissions(IDomain domain)
        {
            // Visits every camera on every host. PTZ and microphone rights are gathered for each
            // camera inside this loop, and archive rights are gathered once for the whole domain
            // afterwards.
            foreach (ICamera camera in domain.Hosts.SelectMany(h => h.Cameras).ToList())
            {
                Tuple<Guid[], string[]> cameraPermissions = camera.GetRolePermissions(_parent.Id);

                // Only Item1, the permission GUIDs, is used. A null result or an empty GUID array
                // leaves the camera out of the dictionary.
                if (cameraPermissions != null && cameraPermissions.Item1.Length > 0)
                {
                    ECameraAccess cameraAccess = ECameraAccess.NoAccess;
                    // Each flag passed to the callback is OR-ed into the accumulated value. If no
                    // flag arrives, the value stays NoAccess and the camera is not recorded.
                    EnumHelper.GetFlags(cameraPermissions.Item1, (ECameraAccess val) => cameraAccess |= val);

                    if (cameraAccess != ECameraAccess.NoAccess)
                    {
                        CameraPermissions[camera.Name] = cameraAccess;
                    }
                }

                extractTelemetryPermissions(camera.Equipment.PTZs);
                extractMicrophonePermissions(camera.Equipment.Microphones);
            }

            extractArchivePermissions(domain.Archives);
        }

        private void extractTelemetryPermissions(ITypedServiceProvider<ITelemetry> telemetries)
        {
            foreach (ITelemetry telemetry in telemetries)
            {
                Tuple<Guid[], string[]> telemetryPermissions = telemetry.GetRolePermissions(_parent.Id);

                if (telemetryPermissions != null && telemetryPermissions.Item1.Length > 0)
                {
                    ETelemetryAccess access;
                    // Only the first GUID is considered, so telemetry access is a single enum
                    // value, not combined flags. If the conversion fails, no entry is written.
                    if (EnumHelper.TryGetEnumValue(telemetryPermissions.Item1.First(), out access))
                    {
                        TelemetryPermissions[telemetry.Name] = access;
                    }
                }
            }
        }

        private void extractMicrophonePermissions(ITypedServiceProvider<IMicrophone> microphones)
        {
            foreach (IMicrophone microphone in microphones)
            {
                Tuple<Guid[], string[]> microphonePermissions = microphone.GetRolePermissions(_parent.Id);

                if (microphonePermissions != null && microphonePermissions.Item1.Length > 0)
                {
                    EMicrophoneAccess access = EMicrophoneAccess.NoAccess;
                    EnumHelper.GetFlags(microphonePermissions.Item1, (EMicrophoneAccess val) => access |= val);

                    // Unlike cameras, a microphone is recorded even when no flag was set; in that
                    // case its value is NoAccess.
                    MicrophonePermissions[microphone.Name] = access;
                }
            }
        }

        private void extractArchivePermissions(IEnumerable<IArchive> archives)
        {
            foreach (IArchive archive in archives)
            {
                Tuple<Guid[], string[]> archivePermissions = archive.GetRolePermissions(_parent.Id);

                if (archivePermissions != null && archivePermissions.Item1.Length > 0)
                {
                    EArchiveAccess access;
                    // As with telemetry, only the first GUID is read, and an entry is written only
                    // if it converts to an EArchiveAccess value.
                    if (EnumHelper.TryGetEnumValue(archivePermissions.Item1.First(), out access))
                    {
                        ArchivePermissions[archive.Name] = access;
                    }
                }
            }
        }

        public void SavePermissions(IBusinessLayerProvider provider)
        {
            // Holders are resolved by name from the provider's current domain rather than kept
            // from LoadPermissions.
            Dictionary<string, PermissionHolderWithParent> holderDictionary = getPermissionHolders(provider.Root.Domain);
            List<string> missingObjects = getMissingObjects(holderDictionary);

            // Every name is checked before any write, so one missing object aborts the whole save
            // and the message lists all of them, e.g. "Can't find objects: CamA,Arch2".
            if (missingObjects.Any())
            {
                throw new BadCommandException(string.Format("Can't find objects: {0}", string.Join(",", missingObjects)));
            }

            savePermissions(holderDictionary, provider);
        }

        private Dictionary<string, PermissionHolderWithParent> getPermissionHolders(IDomain domain)
        {
            Dictionary<string, PermissionHolderWithParent> components = new Dictionary<string, PermissionHolderWithParent>();

            foreach (IHost host in domain.Hosts)
            {
                // ToDictionary throws if two hosts hold objects with the same name. Within one
                // host, a later object with a repeated name overwrites the earlier one instead.
                components = components.Concat(getPermissionHolders(host)).ToDictionary(k => k.Key, v => v.Value);
            }

            return components;
        }

        private Dictionary<string, PermissionHolderWithParent> getPermissionHolders(IHost host)
        {
            Dictionary<string, PermissionHolderWithParent> components = new Dictionary<string, PermissionHolderWithParent>();

            foreach (ICamera camera in host.Cameras)
            {
                // Cameras, microphones and PTZs are paired with the camera's IpDevice so the save
                // can call ExpectUpdate on it. Archives get no device.
                components[camera.Name] = new PermissionHolderWithParent(camera, camera.IpDevice);

                foreach (IMicrophone microphone in camera.Equipment.Microphones)
                {
                    components[microphone.Name] = new PermissionHolderWithParent(microphone, camera.IpDevice);
                }

                foreach (ITelemetry telemetry in camera.Equipment.PTZs)
                {
                    components[telemetry.Name] = new PermissionHolderWithParent(telemetry, camera.IpDevice);
                }
            }

            foreach (IArchive archive in host.Archives)
            {
                components[archive.Name] = new PermissionHolderWithParent(archive);
            }

            return components;
        }

        private List<string> getMissingObjects(Dictionary<string, PermissionHolderWithParent> components)
        {
            List<string> missingObjects = new List<string>();
            // Collects the names from all four dictionaries that have no holder, in camera,
            // microphone, telemetry, archive order.
            missingObjects.AddRange(CameraPermissions.Where(permission => !components.ContainsKey(permission.Key)).Select(permission => permission.Key).ToList());
            missingObjects.AddRange(MicrophonePermissions.Where(permission => !components.ContainsKey(permission.Key)).Select(permission => permission.Key).ToList());
            missingObjects.AddRange(TelemetryPermissions.Where(permission => !components.ContainsKey(permission.Key)).Select(permission => permission.Key).ToList());
            missingObjects.AddRange(ArchivePermissions.Where(permission => !components.ContainsKey(permission.Key)).Select(permission => permission.Key).ToList());
            return missingObjects;
        }

        private void savePermissions(Dictionary<string, PermissionHolderWithParent> holderDictionary, IBusinessLayerProvider provider)
        {
            foreach (KeyValuePair<string, ECameraAccess> permission in CameraPermissions)
            {
                PermissionHolderWithParent holderWithParent = holderDictionary[permission.Key];
                // The HasFlag predicate limits the conversion to flags contained in the stored
                // value, turning the combined enum back into a GUID array.
                Guid[] permissions = EnumHelper.GetGuids(permission.Value, val => permission.Value.HasFlag(val)).ToArray();

                // ExpectUpdate is called on the owning device before each holder is changed. The
                // string permission list is always written as empty.
                provider.ExpectUpdate(holderWithParent.IpDevice);
                holderWithParent.Holder.SetRolePermissions(_parent.Id, permissions, new string[0]);
            }


            foreach (KeyValuePair<string, EMicrophoneAccess> permission in MicrophonePermissions)
            {
                PermissionHolderWithParent holderWithParent = holderDictionary[permission.Key];
                Guid[] permissions = EnumHelper.GetGuids(permission.Value, val => permission.Value.HasFlag(val)).ToArray();

                provider.ExpectUpdate(holderWithParent.IpDevice);
                holderWithParent.Holder.SetRolePermissions(_parent.Id, permissions, new string[0]);
            }


            foreach (KeyValuePair<string, ETelemetryAccess> permission in TelemetryPermissions)
            {
                PermissionHolderWithParent holderWithParent = holderDictionary[permission.Key];
                Guid[] permissions = EnumHelper.GetGuids(permission.Value, val => permission.Value.HasFlag(val)).ToArray();

                provider.ExpectUpdate(holderWithParent.IpDevice);
                holderWithParent.Holder.SetRolePermissions(_parent.Id, permissions, new string[0]);
            }


            // Archive holders carry no IpDevice, so no ExpectUpdate call precedes their write.
            foreach (KeyValuePair<string, EArchiveAccess> permission in ArchivePermissions)
            {
                PermissionHolderWithParent holderWithParent = holderDictionary[permission.Key];
                Guid[] permissions = EnumHelper.GetGuids(permission.Value, val => permission.Value.HasFlag(val)).ToArray();

                holderWithParent.Holder.SetRolePermissions(_parent.Id, permissions, new string[0]);
            }
        }

        /// <summary>
        /// Pairs a permission holder with the device passed to ExpectUpdate when its permissions
        /// change; the device is null for archives.
        /// </summary>
        private class PermissionHolderWithParent
        {
            public readonly IPermissionsHolder Holder;
            public readonly IIpDevice IpDevice;

            public PermissionHolderWithParent(IPermissionsHolder holder, IIpDevice ipDevice = null)
            {
                Holder = holder;
                IpDevice = ipDevice;
            }
        }
    }
}
