/*
 * A process the support steps start and wait for. StartEx waits a given time and tells whether the
 * process ended well in it; one still running then is killed. RunAndWait waits without a limit.
 * A program that can't be started throws from both, as Process.Start does.
 */
using System.Diagnostics;

namespace Support
{
    public class ProcessEx : Process
    {
        public ProcessEx(ProcessStartInfo startInfo)
        {
            StartInfo = startInfo;
            ProcessExitCode = -1;
        }

        /// <summary>
        /// The exit code of the ended process; -1 while it has not ended (or was killed).
        /// </summary>
        public int ProcessExitCode { get; private set; }

        /// <summary>
        /// True when the process ended within timeout milliseconds with exit code 0.
        /// </summary>
        public bool StartEx(int timeout)
        {
            Start();
            if (!WaitForExit(timeout))
            {
                Kill();
                return false;
            }
            ProcessExitCode = ExitCode;
            return ProcessExitCode == 0;
        }

        public void RunAndWait()
        {
            Start();
            WaitForExit();
            ProcessExitCode = ExitCode;
        }
    }
}
