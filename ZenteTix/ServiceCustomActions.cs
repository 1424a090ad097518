/*
 * Starts, stops and reconfigures Windows services. StartService and StopService work through
 * ServiceController and wait up to ten seconds for the target state. ChangeServiceStartupType sets
 * the start mode through the WMI Win32_Service class. The seclogon action chains the two, setting
 * the start mode to Automatic before starting so that a disabled service can start.
 */
using System;
using System.Management;
using System.ServiceProcess;
using Microsoft.Deployment.WindowsInstaller;

namespace ZenteTix
{
    public class ServiceCustomActions
    {
        [CustomAction]
        public static ActionResult StartSeclogonService(Session session)
        {
            // The result is ignored; StartService alone decides the outcome.
            ChangeServiceStartupType("seclogon", "Automatic", true);
            return StartService("seclogon");
        }
        public static ActionResult StartService(string serviceName)
        {
            ServiceController service = new ServiceController(serviceName);
            try
            {
                // A service that is already running counts as success, and no start request is
                // sent.
                if (!service.Status.Equals(ServiceControllerStatus.Running))
                {
                    TimeSpan timeout = TimeSpan.FromMilliseconds(10000);

                    service.Start();
                    // WaitForStatus throws a timeout exception if Running is not reached within
                    // 10000 ms. The catch turns that into Failure.
                    service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }
                else 
                {//this one is requested to kick off on install if servive is stopped.
                    return ActionResult.Success;
                }
            }
            catch (Exception ex)
            {
                // Errors go to the console only, not to the installer log.
                Console.WriteLine(ex.Message);
                return ActionResult.Failure;
            }
            finally
            {
                service.Dispose();
            }

            return ActionResult.Success;
        }

        public static ActionResult StopService(string serviceName, Session loggingSession = null)
        {
            try
            {
                using (ServiceController service = new ServiceController(serviceName))
                {
                CommonHelper.Log(loggingSession,
                    $"Service {serviceName} found. Trying to stop it...");
                // Any state other than Stopped, including StartPending or Paused, leads to a stop
                // request.
                if (!service.Status.Equals(ServiceControllerStatus.Stopped))
                {
                    CommonHelper.Log(loggingSession,
                        $"Service is running.");

                    service.Stop();
                    CommonHelper.Log(loggingSession,
                        $"Service stop started.");
                    TimeSpan timeout = TimeSpan.FromMilliseconds(10000);
                    service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    CommonHelper.Log(loggingSession,
                            $"Service stopped successfully.");
                }else 
                {
                    CommonHelper.Log(loggingSession,
                            $"Service is not running.");
                    return ActionResult.Success;//this one is requested to kick off on install if servive is stopped.
                }
                }
            }
            catch (Exception ex)
            {
                CommonHelper.Log(loggingSession,
                        $"Unable to stop service due to exception.");
                CommonHelper.Log(loggingSession,
                        $"{ex.Message}");
                return ActionResult.Failure;
            }

  
            return ActionResult.Success;
        }


        public static ActionResult ChangeServiceStartupType(string serviceName, string startupType, bool updateAnyType)
        {
            switch (startupType)
            {
                case "Automatic":
                case "Manual":
                case "Disabled":
                    if (serviceName != null)
                    {
                        try
                        {
                            // Backslashes and single quotes are escaped for the quoted WMI object
                            // path; for example, a'b becomes a\'b.
                            string escapedServiceName = serviceName.Replace("\\", "\\\\").Replace("'", "\\'");
                            ManagementObject ManagementService =
                                new ManagementObject(
                                    new ManagementPath("Win32_Service.Name='" + escapedServiceName + "'"));

                            object[] startModeArgs = new object[] { startupType };


                            // Without updateAnyType, only a Disabled service is changed and other
                            // start modes are kept.
                            if (ManagementService.GetPropertyValue("StartMode").ToString() == "Disabled" ||
                                updateAnyType)
                            {
                                ManagementService.InvokeMethod("ChangeStartMode", startModeArgs);
                            }

                            // Success means only that no exception was thrown. The return code of
                            // ChangeStartMode is not examined.
                            return ActionResult.Success;
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                            return ActionResult.Failure;
                        }
                    }
                    // A null serviceName breaks out of the switch and reaches the final Failure,
                    // as an unknown startupType also does through default.
                    break;
                default:
                    return ActionResult.Failure;
            }

            return ActionResult.Failure;
        }
    }
}
