/*
 * Masks for executable and library files, and two process timeouts; the long timeout is ten times
 * the normal one.
 */
namespace DRAREREX.LanriNix.Support.Const
{
    internal class Settings
    {
        internal static readonly string[] INSTALLED_FILE_MASK = new[] { "*.EXE", "*.DLL" };

        public const int PROCESS_EXECUTION_TIMEOUT = 60000;
        public const int PROCESS_EXECUTION_LONG_TIMEOUT = 600000;
    }
}
