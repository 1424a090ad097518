/*
 * Runs a console program to its end with no window: the given variables added to its
 * environment, its standard output and error collected, its exit code kept.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace ZenteTix
{
    public class ConsoleSubprocess
    {
        private readonly ProcessStartInfo _startInfo;

        public ConsoleSubprocess(string command, string arguments, Dictionary<string, string> envVars, string workingDirectory)
        {
            _startInfo = new ProcessStartInfo(command, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                WorkingDirectory = workingDirectory ?? ""
            };
            if (envVars != null)
            {
                foreach (var envVar in envVars)
                    _startInfo.EnvironmentVariables[envVar.Key] = envVar.Value;
            }
        }

        public string StdOut { get; private set; }

        public string StdErr { get; private set; }

        public int ExitCode { get; private set; }

        public void Execute()
        {
            using (Process process = Process.Start(_startInfo))
            {
                // Both streams are read at once, so a full pipe cannot stop the program.
                var stdErr = process.StandardError.ReadToEndAsync();
                StdOut = process.StandardOutput.ReadToEnd();
                StdErr = stdErr.Result;
                process.WaitForExit();
                ExitCode = process.ExitCode;
            }
        }
    }
}
