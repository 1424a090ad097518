using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using garvito.ngp.Common.Config;
using garvito.ngp.Common.Logging;
using garvito.ngp.Common;

namespace garvito.ngp.BusinessLayer.Impl
{
    public class THardwareInfo
        : BoostConfig
    {
        [System.Xml.Serialization.XmlElement("HardwareInfo")]
        public BoostMultimap<string, string> HardwareInfo = new BoostMultimap<string, string>();
    }

    public static class Ls_tool
    {
        /// <summary>
        /// Time to wait for LS_tool to finish its job and return the hardware key.
        /// </summary>
        const int LS_TOOL_TIMEOUT = 180 * 1000;

        /// <summary>
        /// Returns hardware key.
        /// </summary>
        /// <param name="lsToolParams"></param>
        /// <returns></returns>
        public static string Action(string lsToolParams)
        {
            return Action(lsToolParams, string.Empty);
        }

        /// <summary>
        /// Returns hardware key.
        /// </summary>
        /// <param name="lsToolParams"></param>
        /// <param name="tempData">This data will be sent to LS_tool.</param>
        /// <returns></returns>
        public static string Action(string lsToolParams, string tempData)
        {
            Log.Info("LS_tool call arguments: '{0}'", lsToolParams);

            LsToolStartCmd cmd = LsToolStartCmd.MakeForCurrentOs(AllExecutablesPath, lsToolParams);

            // Run LS_tool
            var startInfo = new ProcessStartInfo
            {
                FileName = cmd.FilePath,
                Arguments = cmd.StartArgs,
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            using (Process process = new Process { StartInfo = startInfo })
            {
                process.Start();
                string data;
                if (!String.IsNullOrEmpty(tempData))
                {
                    using (var stream = process.StandardInput)
                    {
                        stream.Write(tempData);
                    }
                }
                data = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(LS_TOOL_TIMEOUT))
                {
                    throw new TimeoutException("LS_tool seems to hang.");
                }
                if (process.ExitCode != 0)
                {
                    throw new ApplicationException(String.Format("LS_tool returns error: '{0}'", process.StandardError.ReadToEnd()));
                }
                return data;
            }
        }

        static string AllExecutablesPath
        {
            get
            {
                return System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }
    }

    class LsToolStartCmd
    {
        /// <summary>
        /// Cmd we want to run (i.e. command + its command-line arguments + etc.)
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Arguments to pass to the command we want to run (i.e. "FilePath" property above).
        /// </summary>
        public string StartArgs { get; private set; }

        private LsToolStartCmd(string baseDirPath, string executableFileName, string startArguments)
        {
            FilePath = System.IO.Path.Combine(baseDirPath, executableFileName);
            StartArgs = startArguments;
        }

        public static LsToolStartCmd MakeForCurrentOs(string baseDirPath, string lsToolParams)
        {
            return Utils.IsRunUnderUnix ? 
                MakeForLinux(baseDirPath, lsToolParams) : 
                MakeForWindows(baseDirPath, lsToolParams);
        }

        private static LsToolStartCmd MakeForWindows(string baseDirPath, string lsToolParams)
        {
            return new LsToolStartCmd(baseDirPath, "LS_tool.exe", lsToolParams);
        }

        private static LsToolStartCmd MakeForLinux(string baseDirPath, string lsToolParams)
        {
            // Path to script 'start_app':
            string executableFileName = "start_app";

            // Name command to run 'LS_tool', and then run name command plus run parameters of
            // LS_tool:
            string startArgs = String.Format("LS_tool {0}", lsToolParams);

            return new LsToolStartCmd(baseDirPath, executableFileName, startArgs);
        }
    }
}
