/*
 * Starts a Windows Forms client. Main sets up logging, moves the working directory to the
 * executable's folder and parses the command line. Inside the options callback it may delete a
 * local opengl32.dll, loads a statistics server by reflection and hands runApplication to
 * AppRunInitializer. runApplication opens two REST hosts on localhost, registers shared instances
 * in ServiceLocator and runs the message loop until the AppContext exits. The statistics server is
 * disposed after parsing returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Windows.Forms;

using DRAREREX.Application.LanriNix.CommandLine;
using DRAREREX.Application.Common;
using DRAREREX.Application.Common.CommandLine;
using DRAREREX.BusinessLayer.Utility;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.DependencyInjector;
using DRAREREX.Framework.Utility.Logging;

using Guard = DRAREREX.Framework.BaseUtils.Guard;
using AppContext = DRAREREX.Application.Common.AppContext;

namespace DRAREREX.Application.LanriNix
{
	[System.Runtime.InteropServices.Guid("9DAFD6A3-B0E3-41C0-90B8-81F29FEF33E3")]
	public static class Program
	{
        /// <summary>
        /// Collects the hosts started by startHttpApiService; a host that failed to start is added
        /// as a null entry.
        /// </summary>
        private static List<WebServiceHost> _webServiceHosts = new List<WebServiceHost>();

        private static WebServiceHost createWebServiceHost(Type serviceContractType, Type serviceServiceType,
			string url)
		{
			// Any failure is logged and null is returned instead of throwing, so startup continues
			// without that endpoint.
			try
			{
                var host = new WebServiceHost(serviceServiceType, new Uri(url));

                // Both limits are set to int.MaxValue so large message bodies are not rejected by
                // the binding's smaller defaults.
                var binding = new System.ServiceModel.WebHttpBinding()
                {
                    MaxBufferSize = int.MaxValue,
                    MaxReceivedMessageSize = int.MaxValue
                };

                // An empty relative address puts the endpoint at the base url itself.
                host.AddServiceEndpoint(serviceContractType, binding, "");

                host.Description.Behaviors.Find<ServiceDebugBehavior>().HttpHelpPageEnabled = false;
                host.Open();

                Log.Info("Rest api intergation service (WebServiceHost) starts at {0}", url);

                return host;
			}
			catch (Exception ex)
			{
                Log.Error("Rest api intergation service (WebServiceHost) start failed at {0}. Error {1}", url, ex.Message);
            }
            return null;
        }

		[STAThread]
		static void Main(string[] args)
		{
			Log.ConfigureWithLogger(Log4NetLogger.Instace);

			var appFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

			// After this, relative paths such as "opengl32.dll" resolve against the executable's
			// folder, not the folder the process was launched from.
			Directory.SetCurrentDirectory(appFolder);

			// Declared outside the callback so the instance can still be disposed after
			// ParseArgsAndRun returns.
			Type statisticsServerType = null;
			object statisticsServer = null;

			args.ParseArgsAndRun<UiCmdOptions>(
				opts =>
				{
					if (!opts.SafeMode)
					{
						tryRemoveSafeModeOpenGL32();
					}

					int statisticsPort = opts.StatisticsPort;
					// Zero means no port option was given. An unset or non-numeric environment
					// variable makes TryParse leave statisticsPort at 0.
					if (statisticsPort == 0)
					{
						int.TryParse(Environment.GetEnvironmentVariable("NGP_CLIENT_STATISTICS_PORT") ?? "0",
									 out statisticsPort);
					}
					
					try
					{
						var assembly =
							Assembly.LoadFile(Path.Combine(appFolder, "DRAREREX.Framework.StatisticsServer.dll"));
						// Uses the first exported type and builds it with the port and the log
						// directory as constructor arguments.
						statisticsServerType = assembly.GetExportedTypes()[0];

						statisticsServer = Activator.CreateInstance(
							statisticsServerType,
							statisticsPort,
							Log4NetLogger.Instace.CurrentLogDirectory);
					}
					catch (Exception ex)
					{
						Log.Error($"Can't load statistics server: {ex}");
					}					

					return AppRunInitializer.DecorateRun<ApplicationEnvironment>(
						runApplication, new ApplicationEnvironment(opts), "Fennevia");
				});

			// statisticsServer stays null if loading failed. The empty catch absorbs the resulting
			// exception, as well as any error from Dispose itself.
			try
			{
				((IDisposable)statisticsServer).Dispose();
			}
			catch (Exception)
			{					
			}
		}

		private static int runApplication(ApplicationEnvironment appEnvironment, ConfigurationStorage configStorage)
		{
			if (appEnvironment.SafeMode)
			{
				Log.Info("Running in safe mode with OpenGL software emulation.");
				
			}

            startHttpApiService(appEnvironment);

			Guard.ShowAssertWindow = configStorage.IsAssertWindowAllowed;

			IApplicationFormFactory applicationFormFactory = new ApplicationFormFactory(appEnvironment);
			ServiceLocator.RegisterInstance(applicationFormFactory);

			try
			{
				// The host list is disposed only after Application.Run returns, so it stays
				// registered for the whole message loop.
				using (var hostList = new HostNamesList())
				{
					ServiceLocator.RegisterInstance(hostList);

					var appContextResourced = new AppContext(applicationFormFactory, configStorage);

					// The connection window is opened before Run, so it is already showing when
					// the loop starts.
					appContextResourced.OpenConnectionWindow();
					System.Windows.Forms.Application.Run(appContextResourced);
				}

				return 0;
			}
			catch (Exception e)
			{
                // An escaping exception is handed to Guard, and the run reports -1 instead of 0.
                Guard.RegisterException(e, "[Program]: Exception in application run");
                return -1;
			}
			finally
			{
			}
		}

		private static void tryRemoveSafeModeOpenGL32()
		{
			// Outside safe mode, any opengl32.dll in the application folder is removed. A failed
			// delete is logged and startup goes on.
			if (!File.Exists("opengl32.dll"))
			{
				return;
			}

			try
			{
				File.Delete("opengl32.dll");
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Cannot deactivate safe mode.");
			}
		}

        private static void startHttpApiService(ApplicationEnvironment applicationEnvironment)
        {
            const string HTTP = "http://localhost";
            var url = $"{HTTP}:{applicationEnvironment.RestApiPort}";
            _webServiceHosts.Add(createWebServiceHost(typeof(IHttpApi), typeof(HttpApi), url));

            var urlV2 = $"{url}/v2";
            _webServiceHosts.Add(createWebServiceHost(typeof(IHttApiV2), typeof(HttApiV2), urlV2));
        }
	}
}
