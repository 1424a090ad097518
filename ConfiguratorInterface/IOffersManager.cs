/*
 * Registers a host to obtain its IHostOffers view, disables offers, and clears the cache.
 */
namespace ConfiguratorInterface
{
    public interface IOffersManager
    {
        void DisableOffers();
        IHostOffers RegisterHost( string hostName );

        void ClearCache();
    }
}
