/*
 * Holds the parsed command-line options and checks at startup whether the machine meets the
 * application's requirements. InitializeEnvironment must run first, because it builds the
 * requirements object that StartApplicationScreen reads. On some failures it launches a separate
 * executable with the same arguments. Most other properties derive directly from UiCmdOptions.
 */
using System.Windows.Forms;

using DRAREREX.Application.LanriNix.CommandLine;
using DRAREREX.Application.Common;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.Contracts;
using DRAREREX.Framework.Utility.SystemMonitor;

namespace DRAREREX.Application.LanriNix
{
	public class ApplicationEnvironment : IApplicationEnvironment
	{
        private const int DEFAULT_REST_API_PORT = 8888;

		private IApplicationRequirements _applicationRequirements;
		public readonly UiCmdOptions UiCmdOptions;

		public IConnectionCmdOptions ConnectionCmdOptions => UiCmdOptions;

		public string ApplicationName => "Fennevia " + ApplicationSuffix;

		/// <summary>
		/// The suffix is empty for monitor index 0. For --monitor 2 it is "2", so each monitor's
		/// instance gets a distinct name.
		/// </summary>
		public string ApplicationSuffix => IsStartedWithMonitorParameter == false ? string.Empty : (StartMonitorIndex).ToString();

		public bool IsTrayIconSupported => true;

		public bool IsStartedWithMonitorParameter => StartMonitorIndex > 0;

		public int StartMonitorIndex => UiCmdOptions.StartMonitorIndex;

        /// <summary>
        /// A port of 0 means the option was not given, so 8888 is used instead.
        /// </summary>
        public int RestApiPort => UiCmdOptions.RestApiPort > 0 ? UiCmdOptions.RestApiPort : DEFAULT_REST_API_PORT;

        public int AnimationTimerInterval => UiCmdOptions.AnimationTimerInterval;

		/// <summary>
		/// This dereferences the requirements object directly, so read it only after
		/// InitializeEnvironment. If the requirements give no screen, the primary monitor is used.
		/// </summary>
		public ScreenEx StartApplicationScreen => _applicationRequirements.StartApplicationScreen ?? ScreenEx.GetPrimaryMonitor();
		public bool IsHardwareAcceleration => _applicationRequirements?.IsHardwareAcceleration == true;
		public bool SafeMode => UiCmdOptions.SafeMode;

		public ApplicationEnvironment()
			: this(new UiCmdOptions())
		{
		}

		public ApplicationEnvironment(UiCmdOptions ordRunOpt)
		{
			UiCmdOptions = ordRunOpt;
		}

		public bool InitializeEnvironment()
		{
			_applicationRequirements = new ApplicationRequirements(IsStartedWithMonitorParameter, StartMonitorIndex);
			var applicationReqirementsErrorCode = _applicationRequirements.Check(out var msg);
			// A low horizontal resolution on its own passes without a prompt. Any other code,
			// including one that combines it with other flags, triggers the dialog.
			if (applicationReqirementsErrorCode != ApplicationReqirementsErrorCode.None &&
			    applicationReqirementsErrorCode != ApplicationReqirementsErrorCode.LowHorizontalResolution)
			{
				Log.Error("[ApplicationRequirements]: Application requirements are not corresponding with software and hardware possibilities.");
                if (MessageBox.Show((IWin32Window)null, msg, Framework.UI.LocalizableResources.StringResources.Program_ApplicationRequirementsNotSuitableCaption,
				                    MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
                    // If the user answers Yes to a GPU or memory shortfall, the separate
                    // executable is launched and the code stays set, so the method returns false.
                    // Yes to any other shortfall clears the code and startup continues. No also
                    // returns false.
                    if (applicationReqirementsErrorCode.IsSet(ApplicationReqirementsErrorCode.NotHaveGpu20) ||
                        applicationReqirementsErrorCode.IsSet(ApplicationReqirementsErrorCode.NotHaveEnoughMemory))
                    {
						StartSafeMode();
					}
					else
					{
						applicationReqirementsErrorCode = ApplicationReqirementsErrorCode.None;
					}
				}
			}

			return applicationReqirementsErrorCode == ApplicationReqirementsErrorCode.None ||
			       applicationReqirementsErrorCode == ApplicationReqirementsErrorCode.LowHorizontalResolution;
		}

		private void StartSafeMode()
		{
			var programPath = "gui_safe_mode.exe";

			var commandLineArgs = System.Environment.GetCommandLineArgs();
			// This drops argument 0 and quotes any argument containing a space or tab, escaping
			// inner quotes, so my host becomes "my host".
			var arguments = string.Join(" ", System.Linq.Enumerable.Select(System.Linq.Enumerable.Skip(commandLineArgs, 1),
				arg => arg.IndexOfAny(new[] { ' ', '\t' }) >= 0 ? "\"" + arg.Replace("\"", "\\\"") + "\"" : arg));

			System.Diagnostics.Process.Start(programPath, arguments);
		}
	}
}
