using System;
using DRAREREX.Framework.UI.LocalizableResources;
using garvito.ngp.BusinessLayer;
using DRAREREX.BusinessLayer.Contracts;

namespace DRAREREX.Application.LicenseTool.Contracts
{
    /// <summary>A licence key that the node's licence service did not take; its message tells the user why.</summary>
    public class LicenseStatusException : Exception
    {
        private LicenseStatusException(string message)
            : base(message)
        {
        }

        public LicenseServiceStatus? Status { get; private set; }

        /// <summary>The licence service took the key but does not run on it (the status it reports).</summary>
        public static LicenseStatusException LicenseServiceError(LicenseServiceStatus status)
        {
            return new LicenseStatusException(StringResources.LicenseTool_LicenseServiceErrorFormat(status.ToLocalizedString())) { Status = status };
        }

        /// <summary>The licence service refused the key.</summary>
        public static LicenseStatusException LicenseDistributingFailedError()
        {
            return new LicenseStatusException(StringResources.LicenseTool_LicenseDistributingFailedError);
        }
    }
}
