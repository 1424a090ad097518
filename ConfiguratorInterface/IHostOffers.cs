/*
 * Offers one host has published, narrowed to a single offer type.
 */
using System;

using omg.org.CosTrading;
using garvito.ngp.Component.TraderAgentContract;

namespace ConfiguratorInterface
{
    public interface IHostOffers
    {
        IUnitypeOffers SelectByType( String type );
    }
}
