/*
 * Builds the configurator plug-in for the object with the given uid, handing it the manager.
 */
using garvito.ngp.Common;
using omg.org.CosTrading;
using garvito.ngp.Common.Graph;

namespace ConfiguratorInterface
{
    public interface IConfiguratorFactory
    {
        IConfigurator CreateConfigurator( IManager mgr, string uid );
    }
}
