/*
 * The host API that the business layer and the console use: the client helper (root container,
 * node, offers), the admin helper (configuration, execution manager, transaction) and the trader.
 * 025's AdminClientHelper implements it.
 */
using garvito.ngp.Component;

namespace ConfiguratorInterface
{
    public interface IAdminClientHelper : IClientHelper, IAdminHelper
    {
        Trading Trading { get; }
    }
}
