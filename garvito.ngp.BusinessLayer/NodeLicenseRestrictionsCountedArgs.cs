/*
 * License restriction reporting. RestrictionViolation records one restriction with its configured
 * and maximum counts. RestrictionsViolationDetectedArgs carries a set of violations as event data,
 * and LicenseRestrictionException carries the same kind of set as an exception.
 * NodeLicenseRestrictionsCountedArgs only names a node.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer
{
    public class RestrictionViolation
    {
        public readonly string                      Node;
        public readonly LicenseRestrictionType     Section;
        public readonly IRestriction               Restriction;
        public readonly int                         Configured;
        public readonly int                         Max;

        public RestrictionViolation(IRestriction restriction, int configured, int max, String nodeName = null)
        {
            Restriction = restriction;
            Configured  = configured;
            Max         = max;
            // A null or empty node name makes the violation global and leaves Node null. Any other
            // name makes it local to that node: (r, 12, 10, "node1") gives Section LR_Local and
            // Node "node1".
            if (String.IsNullOrEmpty(nodeName))
            {
                Section = LicenseRestrictionType.LR_Global;
                return;
            }
            Section = LicenseRestrictionType.LR_Local;
            Node = nodeName;
        }
    }

    public class NodeLicenseRestrictionsCountedArgs : EventArgs
    {
        public String NodeName { get; private set; }
        public NodeLicenseRestrictionsCountedArgs(String nodeName)
        {
            NodeName = nodeName;
        }
    }

    public class RestrictionsViolationDetectedArgs : EventArgs
    {
        private readonly IEnumerable<RestrictionViolation> _violations;
        public IEnumerable<RestrictionViolation> RestrictionTypes { get { return _violations; } }

        public RestrictionsViolationDetectedArgs(IEnumerable<RestrictionViolation> violation)
        {
            _violations = violation;
        }
    }

    public class LicenseRestrictionException : Exception
    {
        private readonly IEnumerable<RestrictionViolation> _violations;
        public IEnumerable<RestrictionViolation> RestrictionTypes { get { return _violations; } }

        /// <summary>
        /// The base Exception constructor gets no message, so the default text is used and the
        /// violations are the only detail.
        /// </summary>
        public LicenseRestrictionException(IEnumerable<RestrictionViolation> violation)
        {
            _violations = violation;
        }
    }
}
