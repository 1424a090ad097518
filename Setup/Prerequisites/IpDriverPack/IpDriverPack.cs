/*
 * Decides whether the IP driver pack MSI needs installing by comparing the version in the
 * package's summary Subject with the version read from the registry, and builds the msiexec
 * command lines for install, repair and removal. Before an install or removal it stops the host
 * service and kills "Arkiv" processes. Subclasses supply only the MSI path, Id and platform, and
 * both point at the same MSI file.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Windows.Forms;

using WindowsRegistry = DRAREREX.Framework.BaseUtils.WindowsRegistry;

using Microsoft.Deployment.WindowsInstaller;

namespace Setup.Prerequisites.IpDriverPack
{
	public abstract class IpDriverPack : IPrerequisite
	{
		/// <summary>
		/// Default required version, used when the version cannot be read from the package's
		/// Subject.
		/// </summary>
		private const string IpDriverPackCurrentVer = "3.2.3.0";

		public string MsiexecCommandParams
		{
			get
			{
				// The MSI path is quoted so paths with spaces work, and /norestart keeps msiexec
				// from rebooting. The result starts and ends with a space, so callers append it
				// straight after "/i", "/x" or "/famus".
				return " \"" + System.IO.Path.Combine(Application.StartupPath, DistrPath) + "\" "
					+ Program.LogOptions + " \"" + Constants.InstallLogFilePath + "\" /norestart ";
			}
		}

		public abstract string DistrPath { get; }

		public abstract string Id { get; }

		public abstract SetupOSInfo.Platform Platform { get; }

		private string IPDriverPackRegKey => WindowsRegistry.RegistryHelper.DRIVERPACK_REGKEY.SubPath;

		public Constants.InstallStatus IsInstalled(string pathToExe)
		{
			var needDriverPackVersion = IpDriverPackCurrentVer;
			try
			{
				string version;
				using (var db = new Database(pathToExe))
					version = db.SummaryInfo.Subject;
				version = version.IndexOf("v.") < 0 ? string.Empty : version.Substring(version.IndexOf("v.") + 2);
				if (!string.IsNullOrEmpty(version))
				{
					needDriverPackVersion = version;
				}
			}
			catch (Exception x)
			{
				Program.Logger.Error("Unable to get need driver pack version. Exception: " + x.Message);
			}

			try
			{
				var installedDriverPackVersion = GetInstalledVersion();
				// An empty value means the registry has no installed pack, so the code skips the
				// comparison and goes to the fallback check below.
				if (!string.IsNullOrEmpty(installedDriverPackVersion))
				{
					var insVer = new Version(installedDriverPackVersion);

					var needVer = new Version(needDriverPackVersion);
					{
						var cmpRes = insVer.CompareTo(needVer);
						if (cmpRes < 0)
						{
							return Constants.InstallStatus.Oldversion;
						}
						if (cmpRes > 0)
						{
							return Constants.InstallStatus.Newerversion;
						}
						return Constants.InstallStatus.Installed;
					}
				}
			}
			catch (Exception ex)
			{
				Program.Logger.Warn("Error comparing installed and need Driver Pack version. Exception: " + ex.Message);
			}
			// Reached when no installed version is found or when either version string fails to
			// parse as a Version.
			return IsInstalledFunctions.IsInstalledFunc(pathToExe);
		}

		public Constants.InstallResult Uninstall()
		{
			// The service and processes are stopped first. UninstallCommandLine is empty, so
			// removal runs through this method with msiexec /x in quiet mode.
			StopNgpService();
			StopProcess("Arkiv");
			return InstallFunctions.InstallSingleProcess("msiexec.exe",
				@"/x" + MsiexecCommandParams + @"/quiet");
		}

		public Constants.InstallResult Install(string path, string cmdLine)
		{
			StopNgpService();
			StopProcess("Arkiv");
			// The caller supplies the executable and arguments, for example StartExecutablePath
			// and InstallCommandLine.
			return InstallFunctions.InstallSingleProcess(path, cmdLine);
		}

		private string GetInstalledVersion()
		{
			// An empty string means the registry holds no driver pack version.
			var version = WindowsRegistry.RegistryHelper.GetDriversVersion();
			var vendorSpecificDrvPackKeys = string.Join(", ", WindowsRegistry.RegistryHelper.DrvpackVendorSpecidifcKeys);
			Program.Logger.Info("We are going to look for " + vendorSpecificDrvPackKeys);

			if (version == string.Empty)
			{
				Program.Logger.Warn("Can't find installed Driver Pack.");
			}
			else
			{
				Program.Logger.Info("Driver Pack is installed, ver.=" + version + ".");
			}
			return version;
		}

		#region IPrerequisite Members

		public string StartExecutablePath
		{
			get { return "msiexec.exe"; }
		}

		public string InstallCommandLine
		{
			get
			{
				// /quiet is added only for silent installs, so interactive runs show the MSI's own
				// UI.
				return "/i" + MsiexecCommandParams + (Program.IsSilentInstall ? " /quiet" : "");
			}
		}

		public string RepairCommandLine
		{
			// Repair always runs quietly, whatever the silent-install setting.
			get { return "/famus" + MsiexecCommandParams + " /quiet"; }
		}

		public string UninstallCommandLine
		{
			get { return ""; }
		}

		public void StopNgpService()
		{
			try
			{
				// Any failure here is caught and logged at Info level, so the install goes on.
				// This includes a missing service and a stop that is still incomplete after the
				// 60-second wait.
				using (var ngpService = new ServiceController("Ark_Host_Service"))
				{
				Program.Logger.Info("Service Ark_Host_Service found. Trying to stop it...");
				if (!ngpService.Status.Equals(ServiceControllerStatus.Stopped))
				{
					Program.Logger.Info("Service is running.");
					ngpService.Stop();
					Program.Logger.Info("Service stop started.");
					var timeoutStop = TimeSpan.FromMilliseconds(60000);
					ngpService.WaitForStatus(ServiceControllerStatus.Stopped, timeoutStop);
					Program.Logger.Info("Service stopped successfully.");
				}
				else
				{
					Program.Logger.Info("Service is not running.");
				}
				}
			}
			catch (Exception e)
			{
				Program.Logger.Info("Unable to stop service due to exception: " + e.Message);
			}
		}

		private void StopProcess(string processName)
		{
			// Kills every process with this name and waits up to 5 seconds for each one. An
			// InvalidOperationException is ignored.
			var ngpProcesses = Process.GetProcessesByName(processName);
			foreach (var ngpProcess in ngpProcesses)
			{
				try
				{
					ngpProcess.Kill();
					ngpProcess.WaitForExit(5000);
				}
				catch (System.ComponentModel.Win32Exception)
				{
					Program.Logger.Error(string.Format("Process {0} is running, but can't be terminated", processName));
				}
				catch (InvalidOperationException)
				{
				}
			}
		}

		#endregion IPrerequisite Members
	}

	/// <summary>
	/// Uses the shared MSI path and differs from the x64 class only in Id and Platform.
	/// </summary>
	public class IpDriverPackX86 : IpDriverPack
	{
		public override string DistrPath
		{
			get { return @"Redist\IPDriverPack\IPDriverPack.msi"; }
		}

		public override string Id
		{
			get
			{
				return "IpDriverPack_x86";
			}
		}

		public override SetupOSInfo.Platform Platform => SetupOSInfo.Platform.x86;

	}

	/// <summary>
	/// Uses the same MSI path as the x86 class. Only Id and Platform differ.
	/// </summary>
	public class IpDriverPackX64 : IpDriverPack
	{
		public override string DistrPath
		{
			get { return @"Redist\IPDriverPack\IPDriverPack.msi"; }
		}

		public override string Id
		{
			get
			{
				return "IpDriverPack_x64";
			}
		}

		public override SetupOSInfo.Platform Platform => SetupOSInfo.Platform.amd64;

	}
}
