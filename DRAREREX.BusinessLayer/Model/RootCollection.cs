using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.Utility;
using garvito.ngp.BusinessLayer;

namespace DRAREREX.BusinessLayer.Model
{
    /// <summary>The roots a program is connected through; the licence and backup tools have one, the main root.</summary>
    public class RootCollection
    {
        public RootCollection(IRoot root, ConnectionNode connectionNode)
        {
            MainRoot = new MainRoot(Guard.ArgumentNotNull(root, "root"), Guard.ArgumentNotNull(connectionNode, "connectionNode"));
        }

        public MainRoot MainRoot { get; }

        public IDomain MainDomain => MainRoot.Root.Domain;
    }

    /// <summary>The root the program connected through, with the node it was asked to connect to (its sponsor).</summary>
    public class MainRoot
    {
        public MainRoot(IRoot root, ConnectionNode connectionNode)
        {
            Root = root;
            ConnectionNode = connectionNode;
        }

        public IRoot Root { get; }

        public ConnectionNode ConnectionNode { get; }

        /// <summary>The sponsor node's name as the program was given it (a host name, "localhost", or a cluster node).</summary>
        public string SponsorHostName => ConnectionNode.HostName;

        /// <summary>The domain's node that the root is connected through.</summary>
        public IHost GetSponsorHost()
        {
            var domain = Root.Domain;
            return domain == null ? null : domain.SponsorNode;
        }
    }
}
