/*
 * Command-line entry point that sets up logging, parses the arguments into either the tool options
 * or the user-config verb, and runs the matching handler through AppRunInitializer.DecorateRun,
 * which supplies the ConfigurationStorage. The main handler either verifies a file by launching
 * watermark.exe and returning its exit code, or logs that there is nothing to do. The verb handler
 * reads or writes the CultureName setting. Logging is shut down on every exit path, and an
 * exception that escapes becomes exit code 1.
 */
using System;
using System.Diagnostics;
using DRAREREX.Application.Common;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.Utility.Contracts;
using DRAREREX.Framework.Utility.Logging;
using DRAREREX.Application.Common.CommandLine;
using DRAREREX.Framework.Utility;

namespace DRAREREX.Application.CmdTool
{
    static class Program
    {
        static int Main(string[] args)
        {
            // Logging is configured first so that argument parsing and the crash handler below can
            // already log.
            Framework.BaseUtils.Logging.Log.ConfigureWithLogger(Log4NetLogger.Instace);
            try
            {
                // Each handler lambda wraps its own options in a fresh
                // CmdToolApplicationEnvironment, and the int it returns becomes the process exit
                // code.
                return Helpers.ParseArgsAndRun<CmdToolOptions, UserConfigVerbOptions>(
                    args,
                    opts => runWithTryCatch(checkOptionsAndRun, new CmdToolApplicationEnvironment(opts)),
                    optsVerb => runWithTryCatch(runUserConfigMode, new CmdToolApplicationEnvironment(optsVerb)));
            }
            catch (Exception ex)
            {
                Framework.BaseUtils.Logging.Log.Error(ex, "Tool crash");
                return 1;
            }
            finally
            {
                // This runs after both the normal return and the crash path, so logging is shut
                // down either way.
                Framework.BaseUtils.Logging.Log.Shutdown();
            }
        }

        static int checkOptionsAndRun(CmdToolApplicationEnvironment appEnvironment, ConfigurationStorage configStorage)
        {
            // Any non-null path, even an empty one, triggers verification; otherwise the run
            // reports success with 0.
            if (appEnvironment.CmdToolOptions.WatermarkCheckingPath != null)
            {
                return tryUseWatemarkUtility(appEnvironment.CmdToolOptions.WatermarkCheckingPath);
            }
            
            Helpers.LogInfo("Do nothing");
            return 0;
        }

        static int runUserConfigMode(CmdToolApplicationEnvironment appEnvironment, ConfigurationStorage configStorage)
        {
            var opts = appEnvironment.UserConfigVerbOptions;
            // Set needs a value, so a Set without one returns 1 before the switch and never
            // touches the storage.
            if (opts.Command == UserConfigCommand.Set && opts.PropertyValue == null)
            {
                Helpers.LogError("Command='Set' but PropertyName is not provided.");
                return 1;
            }

            switch (opts.Command)
            {
                case UserConfigCommand.Get:
                    // Only CultureName is handled; any other name jumps to default and yields 1,
                    // so Get with PropertyName "Foo" logs the unsupported combination.
                    if (opts.PropertyName == nameof(configStorage.CultureName))
                    {
                        Console.WriteLine(nameof(configStorage.CultureName) + "=" + configStorage.CultureName);
                    } 
                    else goto default;
                    break;
                case UserConfigCommand.Set:
                    if (opts.PropertyName == nameof(configStorage.CultureName))
                    {
                        configStorage.CultureName = opts.PropertyValue;
                        // Save follows the assignment immediately so the new culture persists
                        // after this process ends.
                        configStorage.Save();
                    }
                    else goto default;
                    break;
                default:
                    Helpers.LogError($"Unsupported Command&Property combination: {opts.Command} {opts.PropertyName}");
                    return 1;
            }

            Framework.BaseUtils.Logging.Log.Debug("Executed successfully: [" + Helpers.CmdLine + "]");
            return 0;
        }

        static int runWithTryCatch<TAppEnv>(Func<TAppEnv, ConfigurationStorage, int> runFunc, TAppEnv appEnvironment) where TAppEnv : IApplicationEnvironment
        {
            return AppRunInitializer.DecorateRun(runFunc, appEnvironment, "CmdTool");
        }

        static int tryUseWatemarkUtility(string filename)
        {
            try
            {
                Log.Info("[Program]: verifyExportedFile. Start verifying file. File name is {0}", filename);
                // Quotes inside the path are backslash-escaped so the whole path stays one quoted
                // argument.
                var quotedFilename = filename.Replace("\"", "\\\"");
                // A trailing backslash would escape the closing quote, so it is doubled: C:\out\
                // is passed as "C:\out\\", which Windows argument parsing reads back as C:\out\.
                if (quotedFilename.EndsWith("\\"))
                {
                    quotedFilename += "\\";
                }
                using (var p = new Process())
                {
                    p.StartInfo.FileName = "watermark.exe";
                    p.StartInfo.Arguments = $" -v \"{quotedFilename}\" -V -S WATERMARK_SECRET_PLACEHOLDER";
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
                    p.StartInfo.RedirectStandardOutput = true;
                    // Output redirection requires UseShellExecute to be false.
                    p.StartInfo.UseShellExecute = false;
                    p.Start();
                    // Standard output is read to the end before WaitForExit, so the child cannot
                    // block on a full pipe buffer.
                    var result = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();

                    if (p.ExitCode == 0)
                    {
                        Log.Info("[Program]: verifyExportedFile. Successfully verified file. File name is {0}", filename);
                    }
                    else
                    {
                        Log.Info("[Program]: verifyExportedFile. Error during verifying file. File name is {0}, output is {1}", filename, result);
                    }

                    // The utility's own exit code is passed through unchanged as this tool's
                    // result.
                    return p.ExitCode;
                }
            }
            catch (Exception ex)
            {
                Guard.RegisterException(ex, "[Program]: verifyExportedFile. Cannot verify file using watermark utility.");
                // Returns -1 when the check could not run at all, for example when watermark.exe
                // cannot be started.
                return -1;
            }
        }
    }
}
