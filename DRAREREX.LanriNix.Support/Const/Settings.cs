/*
 * Masks for executable and library files, and two process timeouts; the long timeout is ten times
 * the normal one.
 */
namespace DRAREREX.LanriNix.Support.Const
{
    internal class Settings
    {
        // Windows matches masks in any case; Mono on Linux matches them case-sensitively.
        internal static readonly string[] INSTALLED_FILE_MASK = new[] { "*.EXE", "*.DLL", "*.exe", "*.dll" };

        public const int PROCESS_EXECUTION_TIMEOUT = 60000;
        public const int PROCESS_EXECUTION_LONG_TIMEOUT = 600000;
    }
}
