/*
 * Holds shared names, a relative demo license path built with the platform separator, and the
 * error-message black-list timeout.
 */
using System.IO;

namespace garvito.ngp.Common
{
    public static class GlobalConsts
    {
        public static string AVI_FILE_PLAYER = @"AVIFilePlayer";
        public static string AUDIO_MONITOR = @"AudioMonitor";
        public static string DEMO_LICENSE_PATH = Path.Combine(@"..", "zeroconf", "demo-license.key");

        public const double BL_DEFAULT_TIMEOUT_IN_MILLISECONDS_FOR_ERROR_MESSAGES_BLACK_LIST = 60 * 1000; // 1 minute
    }
}
