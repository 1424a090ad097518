/*
 * Event data and a helper type for license status. LicenseServiceStatusArgs reports a status
 * change from Last to Current. LicenseServerRemoteStatusArgs adds the name of the node whose
 * status changed. LicenseServerRemoteLeasesDeclinedArgs names a node and the ids of its declined
 * leases. HardwarePiece describes one hardware item by type and info text, with a numeric weight.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer
{
    public class LicenseServiceStatusArgs : EventArgs
    {
        private LicenseServiceStatus _last;
        private LicenseServiceStatus _current;

        public LicenseServiceStatusArgs(LicenseServiceStatus last, LicenseServiceStatus current)
        {
            _last = last;
            _current = current;
        }

        public LicenseServiceStatus Last { get { return _last; } }
        public LicenseServiceStatus Current { get { return _current; } }
    }

    public class LicenseServerRemoteStatusArgs : EventArgs
    {
        private LicenseServiceStatus _last;
        private LicenseServiceStatus _current;
        private String _nodeName;

        public LicenseServerRemoteStatusArgs(LicenseServiceStatus last, LicenseServiceStatus current, String nodeName)
        {
            _last = last;
            _current = current;
            _nodeName = nodeName;
        }

        public LicenseServiceStatus Last { get { return _last; } }
        public LicenseServiceStatus Current { get { return _current; } }
        public String NodeName { get { return _nodeName; } }
    }

    public class LicenseServerRemoteLeasesDeclinedArgs : EventArgs
    {
        private String _nodeName;
        private IEnumerable<string> _ids;

        public LicenseServerRemoteLeasesDeclinedArgs(String node, IEnumerable<string> ids)
        {
            _nodeName = node;
            // The id sequence is kept by reference, so later changes to a mutable source
            // collection show through Ids.
            _ids = ids;
        }

        public String NodeName { get { return _nodeName; } }
        public IEnumerable<string> Ids { get { return _ids; } }
    }

    public class HardwarePiece
    {
        private string _type;
        private string _info;
        private double _weight;

        /// <summary>
        /// Weight starts at 0 and, unlike Type and Info, can be changed later through its setter.
        /// </summary>
        public HardwarePiece(string type, string info)
        {
            _type = type;
            _info = info;
            _weight = 0;
        }

        public string Type { get { return _type; } }
        public string Info { get { return _info; } }
        public double Weight { get { return _weight; } set { _weight = value; } }
    }
}
