using System;
using System.IO;
using System.Reflection;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.Utility.Logging;

namespace DRAREREX.Application.TrayTool
{
    static class Program
    {
        [STAThread]
        private static void Main()
        {
            Log.ConfigureWithLogger(Log4NetLogger.Instace);
            Log.Info("==================================================");
            Log.Info("[Program]: TrayTool started");

#if !DEBUG
            try
#endif
            {
                bool createNew;

                // One tray per user. Environment.UserName names the user: Mono does not implement WindowsIdentity.User.
                var mutex = new Mutex(true, Environment.UserName + "{5D48CDCC-EF10-4618-9DB1-7F8345B4F4BA}", out createNew);
                if (createNew)
                {
                    System.Windows.Forms.Application.EnableVisualStyles();
                    System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                    Environment.CurrentDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                    System.Windows.Forms.Application.Run(new TrayForm {ShowInTaskbar = false});
                    mutex.ReleaseMutex();
                }
            }
#if !DEBUG
            catch (Exception ex)
            {
                Log.Error(ex, "Unhandled exception");
            }
#endif

            Log.Shutdown();
        }
    }
}
