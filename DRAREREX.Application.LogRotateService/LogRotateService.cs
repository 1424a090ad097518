/*
 * On start, finds the install folder and the server it follows (the standalone host, or the
 * supervisor of a RAFT install), and reads that server's log level from its NTServiceOpts.
 */
using System.ServiceProcess;
using DRAREREX.Framework.BaseUtils.Logging;

namespace DRAREREX.Application.LogRotateService
{
    public class LogRotateService : ServiceBase
    {
        public LogRotateService()
        {
            ServiceName = "LogRotateService";
        }

        protected override void OnStart(string[] args)
        {
            var follows = LogRotateServiceUtils.IsFollowStandaloneNgp ? "standalone NGP"
                : LogRotateServiceUtils.IsFollowSupervisor ? "supervisor" : "nothing";
            Log.Info("[LogRotateService]: started in {0}, follows {1}", LogRotateServiceUtils.GetHomeDir(), follows);

            var configurator = new InfraRegistryLogConfigurator();
            Log.Info("[LogRotateService]: log level {0} in {1}", configurator.ReadLogLevel(), configurator.ConfigFilePath);
        }

        protected override void OnStop()
        {
            Log.Info("[LogRotateService]: stopped");
        }
    }
}
