/*
 * What 044's core reads and changes on a device's unit and on the services' units beyond plain values: the
 * links of the device's cameras to other objects and their group memberships (kept in the device's values and
 * saved with it), the cameras a recognizer serves, the sources a VMDA database keeps, the endpoints a detector
 * writes its data to. Written from 044's callers (IpDevice, Host, Camera, Detector2, EmbeddedDetector2,
 * Detector2ServiceProvider, VmdaDatabase, OfflineAnalyticsManager).
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using garvito.ngp.BusinessLayer;

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel
{
    public partial class DeviceUnit
    {
        /// <summary>Links one of the device's objects to another; false when they are linked already.</summary>
        public bool AddLink(string from, string to)
        {
            var links = GetList("Links");
            if (links.Contains(from + " " + to))
                return false;
            links.Add(from + " " + to);
            return true;
        }

        public bool DeleteLink(string from, string to) { return GetList("Links").Remove(from + " " + to); }

        public void AddMembership(Guid group, string member)
        {
            var memberships = GetList("Memberships");
            if (!memberships.Contains(group + " " + member))
                memberships.Add(group + " " + member);
        }

        public bool RemoveMembership(Guid group, string member) { return GetList("Memberships").Remove(group + " " + member); }

        /// <summary>Takes the member out of every group; returns the groups it was in.</summary>
        public List<string> RemoveAllMemberships(string member)
        {
            var memberships = GetList("Memberships");
            var removed = memberships.Where(m => m.Substring(m.IndexOf(' ') + 1) == member).ToList();
            foreach (var m in removed)
                memberships.Remove(m);
            return removed.Select(m => m.Substring(0, m.IndexOf(' '))).ToList();
        }

        /// <summary>The archive a camera of the device records to by default.</summary>
        public void SetDefaultArchive(string camera, string archive) { SetValue("DefaultArchive:" + camera, archive); }

        /// <summary>Writes the links, memberships and default archives (they are among the device's values).</summary>
        public void SaveMetaOffersConfig() { Save(); }

        public EDeviceConfigurationStatus DeviceConfigurationStatus
        {
            get { return GetValue("DeviceConfigurationStatus", EDeviceConfigurationStatus.NotConfigured); }
            set { SetValue("DeviceConfigurationStatus", value); }
        }
    }

    public partial class VmdaDatabaseUnit
    {
        /// <summary>The VMDA endpoints whose data the database keeps.</summary>
        public ObservableCollection<string> Sources { get { return GetList("Sources"); } }
    }

    public partial class RealtimeRecognizerUnit
    {
        public ObservableCollection<string> FaceCameras { get { return GetList("FaceCameras"); } }
        public ObservableCollection<string> LPRCameras { get { return GetList("LPRCameras"); } }
        public ObservableCollection<string> NeuroObjectCameras { get { return GetList("NeuroObjectCameras"); } }
        public void AddFaceCamera(string camera) { AddOnce(FaceCameras, camera); }
        public void RemoveFaceCamera(string camera) { FaceCameras.Remove(camera); }
        public void AddLPRCamera(string camera) { AddOnce(LPRCameras, camera); }
        public void RemoveLPRCamera(string camera) { LPRCameras.Remove(camera); }
        public void AddNeuroObjectCamera(string camera) { AddOnce(NeuroObjectCameras, camera); }
        public void RemoveNeuroObjectCamera(string camera) { NeuroObjectCameras.Remove(camera); }
        internal static void AddOnce(ICollection<string> list, string item) { if (!list.Contains(item)) list.Add(item); }
    }

    public partial class RealtimeRecognizerExternalUnit
    {
        public ObservableCollection<string> Cameras { get { return GetList("Cameras"); } }
        public void AddCamera(string camera) { RealtimeRecognizerUnit.AddOnce(Cameras, camera); }
        public void RemoveCamera(string camera) { Cameras.Remove(camera); }
    }

    public partial class AVIFilePlayerUnit
    {
        public string MediaEndpoint { get { return GetValue("MediaEndpoint", string.Empty); } set { SetValue("MediaEndpoint", value); } }
        public string AudioFile { get { return GetValue("AudioFile", string.Empty); } set { SetValue("AudioFile", value); } }
    }

    public partial class VideoChannelUnit
    {
        public string FriendlyId { get { return GetValue("FriendlyId", string.Empty); } set { SetValue("FriendlyId", value); } }
    }

    /// <summary>The endpoints a detector writes its data to, one "TYPE endpoint" line each in the value "Endpoints".</summary>
    internal static class Endpoints
    {
        internal static TypedEndpoint[] Parse(IEnumerable<string> lines)
        {
            return lines.Select(l => l.Split(new[] { ' ' }, 2)).Select(f => new TypedEndpoint
            {
                type = (AppDataType)Enum.Parse(typeof(AppDataType), f[0]), endpoint = f.Length > 1 ? f[1] : string.Empty
            }).ToArray();
        }
    }

    public partial class Detector2BaseUnit
    {
        public TypedEndpoint[] GetEndpoints() { return Endpoints.Parse(GetList("Endpoints")); }
    }

    public partial class DeviceDetectorUnit
    {
        public TypedEndpoint[] GetEndpoints() { return Endpoints.Parse(GetList("Endpoints")); }
        /// <summary>The id of the video channel the detector runs on.</summary>
        public int VideoChannelId { get { return GetValue("VideoChannelId", 0); } set { SetValue("VideoChannelId", value); } }
    }
}
