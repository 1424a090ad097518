/*
 * Service startup modes with explicit numeric values: automatic 0, manual 1, disabled 2.
 */
namespace ConfiguratorInterface
{
    // Startup type values
    public enum EStartupType
    {
        ST_AUTOMATIC = 0,
        ST_MANUAL = 1,
        ST_DISABLED = 2
    }
}
