using System;
using System.Linq;
using DRAREREX.Framework.UI.LocalizableResources;
using garvito.ngp.BusinessLayer;

namespace DRAREREX.BusinessLayer.Contracts
{
    public static class LicenseExtensions
    {
        /// <summary>The key attribute that names the system type (edition) the key is made for.</summary>
        public const string SYSTEM_TYPE_ATTRIBUTE = "goodsSystemType";

        /// <summary>
        /// The product of the node's licence: NoProduct while the node has no key (or a key that is not in force),
        /// else the edition the domain's key names, Unknown where it names none that is known.
        /// </summary>
        public static ProductType GetProductType(this IHost host)
        {
            var status = host.LicenseServiceClient.LicenseServiceStatus;
            if (status != LicenseServiceStatus.Succeeded && status != LicenseServiceStatus.ExpiredKey)
                return ProductType.NoProduct;
            int systemType;
            var value = host.Domain.License.GetKeyAttributeValue(SYSTEM_TYPE_ATTRIBUTE);
            return int.TryParse(value, out systemType) && Enum.IsDefined(typeof(ProductType), systemType)
                ? (ProductType)systemType
                : ProductType.Unknown;
        }

        /// <summary>Whether analytics metadata of the camera is recorded: a VMDA database of its node records one of its VMDA sources.</summary>
        public static bool CheckVmdaRecordingAvailable(this ICamera camera)
        {
            var sources = camera.VmdaSources.Select(o => o.Name).ToList();
            return sources.Count > 0 && camera.Host.VmdaDatabases.Any(database => database.Sources.Any(o => sources.Contains(o.Name)));
        }

        /// <summary>Whether the licence service runs on a key in force.</summary>
        public static bool IsValid(this LicenseServiceStatus status)
        {
            return status == LicenseServiceStatus.Succeeded;
        }

        public static string ToLocalizedString(this ProductType productType)
        {
            return StringResources.ResourceManager.GetString("ProductType_" + productType, StringResources.Culture) ?? productType.ToString();
        }

        public static string ToLocalizedString(this LicenseServiceStatus status)
        {
            return StringResources.ResourceManager.GetString("LicenseServiceStatus_" + status, StringResources.Culture) ?? status.ToString();
        }
    }
}
