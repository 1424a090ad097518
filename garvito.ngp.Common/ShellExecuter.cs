/*
 * Base class for launching external programs. RunAdminLevelCommand starts a hidden process through
 * the shell with the runas verb and returns without waiting. RunCommand runs a program without the
 * shell, optionally with NGP_NODE_NAME set, collects stdout and stderr asynchronously into
 * builders and waits for exit. The string overload returns one of the two streams.
 */
using System;
using System.Diagnostics;
using System.Text;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.Common
{
	public abstract class ShellExecuter
	{
		protected bool RunAdminLevelCommand(string command, string param)
		{
			ProcessStartInfo appStartInfo = null;
			appStartInfo = new ProcessStartInfo(command, param);
			appStartInfo.UseShellExecute = true;
			appStartInfo.WindowStyle     = ProcessWindowStyle.Hidden;
			appStartInfo.Verb            = "runas";
			
			try
			{
				// Disposing only releases the Process handle; the launched program keeps running,
				// and nothing waits for it.
				using (Process.Start( appStartInfo ))
				{
				}
				return true;
			}
			catch (Exception)
			{
				// User cancelled process start so just leave this method with no action
			}
			
			return false;
		}

		protected bool RunCommand(string command, string param, out string sout, out string serr, string node = null)
		{
			Log.Info("[RunCommand] {0} {1}", command, param);

			try
			{
				var startInfo = new ProcessStartInfo( command, param );

				if( null != node )
				{
					// EnvironmentVariables starts as a copy of the current process's environment,
					// so this adds one variable for the child only; it takes effect because the
					// shell is not used.
					startInfo.EnvironmentVariables[  "NGP_NODE_NAME"  ] = node;
				}

				startInfo.UseShellExecute        = false;
				startInfo.RedirectStandardOutput = true;
				startInfo.RedirectStandardError  = true;
				startInfo.CreateNoWindow 		 = true;

				using (var p = new Process(){ StartInfo = startInfo })
				{
				var so = new StringBuilder();

				p.OutputDataReceived += new DataReceivedEventHandler ( (sender, args) => 
				{
					// Handlers run on other threads; at end of stream Data is null and AppendLine
					// adds just a newline.
					so.AppendLine( args.Data );
				} );
				
				var se = new StringBuilder();
				p.ErrorDataReceived += new DataReceivedEventHandler ( (sender, args) => 
				{
					se.AppendLine( args.Data );
				} );

				p.Start();
				p.BeginOutputReadLine();
				p.BeginErrorReadLine();

				// The parameterless WaitForExit also waits until the redirected streams are fully
				// read, so both builders are complete afterwards.
				p.WaitForExit();
				serr = se.ToString();
				sout = so.ToString();
				}
			}
			catch (Exception ex)
			{
				serr = ex.Message;
				sout = string.Empty;
				// Only a failure to start returns false, and the exit code is never checked.
				return false;
			}

			return true;
		}

		protected string RunCommand(string command, string param, bool read_error = false, string node = null)
		{
			string sout, serr;
			RunCommand( command, param, out sout, out serr, node );
			// The bool result is ignored, so after a start failure read_error gives the exception
			// message and otherwise an empty string.
			return read_error ? serr : sout;
		}
		
	}
}
