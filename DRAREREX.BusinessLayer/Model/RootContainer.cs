using garvito.ngp.BusinessLayer;
using BlRoot = garvito.ngp.BusinessLayer.Impl.Root;

namespace DRAREREX.BusinessLayer.Model
{
    /// <summary>Connects to a node of the system: 044's Root at the node's endpoints, or at a host and port.</summary>
    public static class RootContainer
    {
        private const string LOG_LEVEL = "INFO";

        public static IRoot CreateRoot(string endpoints)
        {
            return BlRoot.CreateRoot(endpoints, LOG_LEVEL, null);
        }

        public static IRoot CreateRoot(string host, int port)
        {
            return BlRoot.CreateRoot(host, port, LOG_LEVEL, null);
        }
    }
}
