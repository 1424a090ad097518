using System;
using System.ServiceProcess;
using DRAREREX.Framework.BaseUtils.Logging;
using garvito.ngp.Common;

namespace DRAREREX.Application.BackupTool
{
    /// <summary>
    /// A Windows service stopped and started through net.exe, as the tray tool (054) and NTServiceOpts (041) do it
    /// (net.exe returns once the service has stopped or started); a run that fails is logged and the caller goes on.
    /// Ngp is the host service. Under Mono there is no net.exe ("Cannot find the specified file") and no service
    /// status, so the service is not seen running.
    /// </summary>
    public class SimpleServiceController : ShellExecuter
    {
        private static readonly TimeSpan RUNNING_TIMEOUT = TimeSpan.FromSeconds(60);

        public static readonly SimpleServiceController Ngp = new SimpleServiceController("Ark_Host_Service");

        private readonly string _serviceName;

        public SimpleServiceController(string serviceName)
        {
            _serviceName = serviceName;
        }

        public void StopAndWait()
        {
            net("stop " + _serviceName + " /y");
        }

        public void Start()
        {
            net("start " + _serviceName);
        }

        /// <summary>Waits (up to a minute) for the service to run; false when it does not.</summary>
        public bool IsWaitForRunning()
        {
            try
            {
                using (var service = new ServiceController(_serviceName))
                {
                    service.WaitForStatus(ServiceControllerStatus.Running, RUNNING_TIMEOUT);
                    return true;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "[SimpleServiceController]: {0} is not running", _serviceName);
                return false;
            }
        }

        private void net(string arguments)
        {
            string output, error;
            if (!RunCommand("net.exe", arguments, out output, out error) || error.Trim().Length > 0)
            {
                Log.Error("[SimpleServiceController]: net.exe {0} failed: {1}", arguments, error);
            }
        }
    }
}
