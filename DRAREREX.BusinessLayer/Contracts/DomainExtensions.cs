using System;
using System.Threading;
using garvito.ngp.BusinessLayer;

namespace DRAREREX.BusinessLayer.Contracts
{
    public static class DomainExtensions
    {
        private static readonly TimeSpan NAME_WAIT = TimeSpan.FromSeconds(5);

        /// <summary>
        /// The domain's name as the users see it. The domain asks the server for it when first read (and answers
        /// empty meanwhile); then this waits, at most NAME_WAIT, for the server's answer.
        /// </summary>
        public static string GetDisplayName(this IDomain domain)
        {
            using (var changed = new ManualResetEventSlim())
            {
                EventHandler handler = (s, e) => changed.Set();
                domain.DisplayNameChanged += handler;
                try
                {
                    if (string.IsNullOrEmpty(domain.DisplayName))
                        changed.Wait(NAME_WAIT);
                    return domain.DisplayName;
                }
                finally
                {
                    domain.DisplayNameChanged -= handler;
                }
            }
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
