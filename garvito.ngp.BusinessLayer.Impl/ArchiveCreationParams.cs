/*
 * Carries the settings for a new archive: color, name, an optional explicit access point, the
 * host, and remote volumes each paired with a boolean flag. Color and Name carry localized
 * category, description and display name attributes, while AccessPoint is hidden from browsing.
 * AccessPoint returns the explicit value when one was supplied, and otherwise builds an object
 * name from the host name and the color.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

using garvito.ngp.BusinessLayer.Impl.Localization;
using garvito.ngp.Common;
namespace garvito.ngp.BusinessLayer.Impl
{
    public class ArchiveCreationParams
    {
        private string _hostName;
        private Host _host;
        private string _access_point;
        private Color _color;
        private string _name;
        private Dictionary<RemoteFile, bool> _volumes;

        /// <summary>
        /// Defaults are blue, no access point, no name and no volumes. Only this constructor sets
        /// _hostName; the other leaves it null, which then goes into any derived access point.
        /// </summary>
        internal ArchiveCreationParams(string hostName, Host host)
            : this(Color.Blue, null, null, new RemoteFile[0], host)
        {
            _hostName = hostName;
        }

        internal ArchiveCreationParams(Color color, string access_point, string name,
                                       RemoteFile[] remoteVolumes, Host host)
        {
            _color = color;
            _access_point = access_point;
            _host = host;
            _name = name;
            // Every volume starts with a false flag. A repeated entry in remoteVolumes makes
            // Dictionary.Add throw ArgumentException, and a null array throws before the loop.
            _volumes = new Dictionary<RemoteFile, bool>(remoteVolumes.Length);
            foreach (RemoteFile rf in remoteVolumes)
                _volumes.Add(rf, false);
        }

        [LocalizedCategory("Category_ObjectSettings")]
        [LocalizedDescription("ArchiveCreation_ColorDescription")]
        [LocalizedDisplayName("ArchiveCreation_Color")]
        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        [LocalizedDescription("ArchiveCreation_NameDescription")]
        [LocalizedDisplayName("ArchiveCreation_Name")]
        [LocalizedCategory("Category_ObjectSettings")]
        public string Name
        {
            get { return _name; }
            set
            {
                // The value is stored only when it differs, which leaves the same result as a
                // plain assignment.
                if (Name != value)
                {
                    _name = value;
                }
            }
        }

        [Browsable(false)]
        public string AccessPoint
        {
            get
            {

                // An explicit access point always wins, and the color is then ignored.
                if (_access_point != null)
                    return _access_point;

                // A named color uses its name, so Color.Blue gives "Blue". An unnamed color uses
                // its ARGB hex: Color.FromArgb(255, 16, 32, 48) has ARGB 0xFF102030, and "X6" only
                // pads to a minimum of six digits, so the result is "0xFF102030".
                string name = Color.IsNamedColor ? Color.Name : "0x" + Color.ToArgb().ToString("X6");
                ObjectName accessPoint = new ObjectName(
                    ENameType.OBJ_MGMT_GUID,
                    null,
                    _hostName,
                    "MultimediaStorage",
                    name,
                    "MultimediaStorage");
                // The access point is recomputed from the current color on every read, so changing
                // Color changes the derived value.
                return accessPoint.ToString();
            }
        }

        /// <summary>
        /// Returns the internal dictionary itself, so callers can change the volume flags in place.
        /// </summary>
        public IDictionary<RemoteFile, bool> Volumes
        {
            get { return _volumes; }
        }
    }
}
