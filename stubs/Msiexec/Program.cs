/*
 * Stand-in for Windows Installer's msiexec.exe, which cannot be had here. It reads the command
 * line as msiexec does (/i, /x, /f<modes> with a package or product code; /quiet, /qn, /passive;
 * /norestart; /L<flags> <log>; PROPERTY=VALUE), installs nothing, and records the request: one
 * line appended to the record file (MSIEXEC_RECORD, else msiexec.record in the temp folder) and
 * the log file asked for. Exit codes as msiexec's: 0 done, 1619 package not found, 1639 bad
 * command line.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Msiexec
{
    public static class Program
    {
        private const int ErrorPackageOpenFailed = 1619;
        private const int ErrorInvalidCommandLine = 1639;

        public static int Main(string[] args)
        {
            string action = null, target = null, logFile = null, ui = "full";
            var properties = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i], lower = arg.ToLowerInvariant();
                if (lower.StartsWith("/i") || lower.StartsWith("/x") || lower.StartsWith("/f"))
                {
                    if (action != null)
                        return ErrorInvalidCommandLine;
                    // The target may be glued to the option, as in /X{product-code}.
                    bool glued = lower.Length > 2 && (lower.StartsWith("/x{") || lower.StartsWith("/i{"));
                    action = glued ? lower.Substring(0, 2) : lower;
                    target = glued ? arg.Substring(2) : (++i < args.Length ? args[i] : null);
                }
                else if (lower == "/quiet" || lower == "/qn" || lower == "/passive")
                    ui = lower.TrimStart('/');
                else if (lower == "/norestart" || lower == "/promptrestart" || lower == "/forcerestart")
                    properties.Add(lower);
                else if (lower.StartsWith("/l"))
                {
                    if (++i == args.Length)
                        return ErrorInvalidCommandLine;
                    logFile = args[i];
                }
                else if (arg.IndexOf('=') > 0 && !arg.StartsWith("/"))
                    properties.Add(arg);
                else
                    return ErrorInvalidCommandLine;
            }
            if (action == null || string.IsNullOrEmpty(target))
                return ErrorInvalidCommandLine;
            if (!target.StartsWith("{") && !File.Exists(target))
                return ErrorPackageOpenFailed;

            string line = string.Format("{0:s} {1} \"{2}\" ui={3} {4}", DateTime.Now, action, target, ui, string.Join(" ", properties));
            string record = Environment.GetEnvironmentVariable("MSIEXEC_RECORD") ?? Path.Combine(Path.GetTempPath(), "msiexec.record");
            File.AppendAllText(record, line + Environment.NewLine);
            if (logFile != null)
            {
                var log = new List<string> { "=== Logging started (msiexec stand-in) ===", "Action: " + action + " " + target };
                foreach (string property in properties)
                    log.Add("Property(C): " + property.Replace("=", " = "));
                log.Add("=== Logging stopped: completed successfully ===");
                File.AppendAllLines(logFile, log);
            }
            return 0;
        }
    }
}
