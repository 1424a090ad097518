using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using DRAREREX.Application.LanriNix;
using DRAREREX.Application.LanriNix.CommandLine;
using DRAREREX.Application.Common.CommandLine;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.Utility.Logging;

namespace DRAREREX.Application.SafeMode
{
	class Program
	{
		private const int DEFAULT_TIMER_INTERVAL = 50;

		static void Main(string[] args)
		{
			// setup logger
			Log.ConfigureWithLogger(Log4NetLogger.Instace);

			Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));

			Helpers.ParseArgsAndRun<UiCmdOptions>(args, opts =>
				{
					return Run(new ApplicationEnvironment(opts));
				}
			);
		}

		static int Run(ApplicationEnvironment appEnv)
		{
			int timerInterval = appEnv.AnimationTimerInterval;
			if (timerInterval == 0)
			{
				timerInterval = DEFAULT_TIMER_INTERVAL;
			}

			var safeModeOptions = appEnv.UiCmdOptions.ShallowCopy();  
			safeModeOptions.SafeMode = true;
			safeModeOptions.AnimationTimerInterval = timerInterval;

			activateSafeMode();
			try
			{
				var uiCmdArgs = Helpers.ToString(safeModeOptions);
				Log.Debug("uiCmdArgs = '" + uiCmdArgs + "'");
				var arkiv = Process.Start("Arkiv.exe", uiCmdArgs);
				if (arkiv != null)
				{
					arkiv.WaitForExit();
					arkiv.Close();
				}
			}
			finally 
			{
				deactivateSafeMode();
			}

			return 0;
		}

		static void activateSafeMode()
		{
#if !DEBUG
			try
			{
				if (File.Exists("opengl32.dll")) // Такого бы не было...
					return;

				File.Copy("ogl/opengl32.dll", "opengl32.dll");
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Cannot activate safe mode.");
			}
#endif
		}

		static void deactivateSafeMode()
		{
#if !DEBUG
			if (!File.Exists("opengl32.dll"))
				return;

			try
			{
				File.Delete("opengl32.dll");
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Cannot deactivate safe mode.");
			}
#endif
		}
	}
}
