/*
 * Captures a camera's name, its default archive name and the names of its attached equipment as a
 * plain model, and later pushes the default archive back onto matching cameras. The ICamera
 * constructor takes a snapshot of these values. CheckMatch treats Id as a case-insensitive regular
 * expression against a camera name. ApplyChanges looks the archive up by exact name among the
 * camera's host archives and assigns it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using garvito.ngp.BusinessLayer;
using lorvivio.Utility;

namespace lorvivio.Domain
{
    class CameraModel
    {
        public CameraModel()
        {
            
        }

        public CameraModel(ICamera camera)
        {
            Id = camera.Name;
            // A missing default archive is stored as the marker "<null>", which ApplyChanges
            // skips, so such a model leaves the camera's archive unchanged rather than clearing
            // it.
            DefaultArchive = camera.DefaultArchive == null ? "<null>" : camera.DefaultArchive.Name;
            Children = new List<string>();
            Children.AddRange(camera.Equipment.Microphones.Select(eq => eq.Name).ToList());
            Children.AddRange(camera.Equipment.Speakers.Select(eq => eq.Name).ToList());
            Children.AddRange(camera.Equipment.PTZs.Select(eq => eq.Name).ToList());
            Children.AddRange(camera.Equipment.IoDeviceChannels.Select(eq => eq.Name).ToList());

            // Each IO device channel also contributes the names of its Rays and Relays, appended
            // after all channel names.
            foreach (IIoDeviceChannel deviceChannel in camera.Equipment.IoDeviceChannels)
            {
                Children.AddRange(deviceChannel.Rays.Select(eq => eq.Name).ToList());
                Children.AddRange(deviceChannel.Relays.Select(eq => eq.Name).ToList());
            }

            Children.AddRange(camera.Equipment.EmbeddedStorages.Select(eq => eq.Name).ToList());
            Children.AddRange(camera.Equipment.TextEventSources.Select(eq => eq.Name).ToList());
        }

        public string Id { get; private set; }

        public List<string> Children { get; set; }

        public string DefaultArchive { get; set; }

        public bool CheckMatch(ICamera camera)
        {
            // Id is used as an unanchored pattern, not a literal: an Id of "Cam1" also matches a
            // camera named "Cam10".
            return Regex.Match(camera.Name, Id, RegexOptions.IgnoreCase).Success;
        }

        public bool ApplyChanges(ICamera camera)
        {
            bool isConfigChanged = false;

            if (!string.IsNullOrEmpty(DefaultArchive) && DefaultArchive != "<null>")
            {
                // The comparison here is exact and case-sensitive, unlike CheckMatch. If no
                // archive has that name, BadCommandException is thrown and the camera is left
                // unchanged.
                var archive = camera.Host.Archives.FirstOrDefault(arch => arch.Name.Equals(DefaultArchive));
                if (archive == null)
                {
                    throw new BadCommandException(string.Format("Unable to set default archive. Can't find archive '{0}'", DefaultArchive));
                }
                camera.DefaultArchive = archive;
                isConfigChanged = true;
            }

            return isConfigChanged;
        }
    }
}
