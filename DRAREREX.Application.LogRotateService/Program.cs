/*
 * The service's start, which the fragment lacks: it runs LogRotateService under the service
 * control manager (mono-service here).
 */
using System.ServiceProcess;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.Utility.Logging;

namespace DRAREREX.Application.LogRotateService
{
    static class Program
    {
        static void Main()
        {
            Log.ConfigureWithLogger(Log4NetLogger.Instace);
            ServiceBase.Run(new LogRotateService());
            Log.Shutdown();
        }
    }
}
