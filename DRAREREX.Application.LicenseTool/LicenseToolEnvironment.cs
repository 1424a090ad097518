/*
 * Supplies fixed environment settings for the license tool. It offers no connection options, and
 * its name is a fixed prefix plus an empty suffix. Tray icon and hardware acceleration are on, the
 * animation interval and REST port are zero, and the start screen is the primary monitor. Only the
 * two monitor-start properties hold state that can be set.
 */
using DRAREREX.Framework.Utility.Contracts;
using DRAREREX.Framework.Utility.SystemMonitor;

namespace DRAREREX.Application.LicenseTool
{
	public class LicenseToolEnvironment : IApplicationEnvironment
	{
		#region Implementation of IApplicationEnvironment

		public IConnectionCmdOptions ConnectionCmdOptions
		{
			get { return null; }
		}

		public string ApplicationName
		{
			get { return @"Arkiv " + ApplicationSuffix; }
		}

		public string ApplicationSuffix
		{
			get
			{
				return string.Empty;
			}
		}

		public bool IsTrayIconSupported
		{
			get { return true; }
		}

		public bool IsStartedWithMonitorParameter { get; set; }

		public int StartMonitorIndex { get; set; }

		public ScreenEx StartApplicationScreen
		{
			get { return ScreenEx.GetPrimaryMonitor(); }
		}

		public bool IsHardwareAcceleration
		{
			get
			{
				return true;
			}
		}

		public int AnimationTimerInterval
		{
			get
			{
				return 0;
			}
		}

		public bool InitializeEnvironment()
		{
			return true;
		}

		public int RestApiPort
		{
			get { return 0; }
		}
		#endregion
	}
}
