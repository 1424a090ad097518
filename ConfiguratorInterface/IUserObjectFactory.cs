/*
 * Builds the user object for a uid from its stream, handing it the manager.
 */
using garvito.ngp.Common;
using garvito.ngp.Common.Graph;

namespace ConfiguratorInterface
{
    public interface IUserObjectFactory
    {
        IUserObject CreateUserObject( IManager mgr, System.IO.Stream stream, string uid );
    }
}
