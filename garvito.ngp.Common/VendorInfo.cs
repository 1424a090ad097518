/*
 * Reasons a sponsor host can become invalid, a callback taking one, and vendor cloud constants.
 * Because the constants are const, their values are compiled into each caller.
 */
namespace garvito.ngp.Common
{
    public enum InvalidSponsorHostReason { InfrastructureFaled, EventDatabaseFailed, HostDisconnected, channelClosed }
    public delegate void InvalidSponsorHostDelegate(InvalidSponsorHostReason reason);
    public static class VendorInfo
    {
        public const bool IsCloudAvailable = true;
        public const string CloudName = "Oblavio Cloud";
        public const string CloudUrl = "Portal.oblavio.com";
    }
}
