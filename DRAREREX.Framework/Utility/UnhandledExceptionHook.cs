using System;
using System.Threading;
using DRAREREX.Framework.BaseUtils.Logging;

namespace DRAREREX.Framework.Utility
{
    /// <summary>Logs the exceptions a program does not handle, on the GUI thread and on any other.</summary>
    public static class UnhandledExceptionHook
    {
        public static void Init()
        {
            System.Windows.Forms.Application.ThreadException += onThreadException;
            AppDomain.CurrentDomain.UnhandledException += onUnhandledException;
        }

        private static void onThreadException(object sender, ThreadExceptionEventArgs e)
        {
            Log.Fatal(e.Exception, "[UnhandledExceptionHook]: Thread exception occurred.");
        }

        private static void onUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = e.ExceptionObject as Exception;
            if (ex != null)
                Log.Fatal(ex, "[UnhandledExceptionHook]: Unhandled exception occurred (IsTerminating = {0})", e.IsTerminating);
        }
    }
}
