using garvito.ngp.BusinessLayer;

namespace DRAREREX.BusinessLayer.Contracts
{
    public static class DomainExtensions
    {
        /// <summary>The domain's name as the users see it.</summary>
        public static string GetDisplayName(this IDomain domain)
        {
            return domain.DisplayName;
        }

        /// <summary>Renames the domain on the server.</summary>
        public static void SetDisplayName(this IDomain domain, string displayName)
        {
            domain.DisplayName = displayName;
        }

        /// <summary>Takes the node out of the domain (the domain forgets it).</summary>
        public static void RemoveHostFromDomain(this IDomain domain, string hostName)
        {
            domain.DropNode(hostName);
        }
    }
}
