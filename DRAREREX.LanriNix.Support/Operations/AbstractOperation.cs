/*
 * Runs one report step and reports its outcome: a subclass supplies ExecuteOperation, and Execute
 * times it, logs its start and end, and turns exceptions into a result flag.
 * CreateFileFromResource lets subclasses unpack a helper tool from the packed tools file in the
 * utility folder before they run it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DRAREREX.LanriNix.Support.Contracts;
using DRAREREX.Framework.BaseUtils.Logging;
using Support;

namespace DRAREREX.LanriNix.Support.Operations
{
    public abstract class AbstractOperation : IOperation
    {
        protected ProcessEx CurrentProcess;

        const string ARCHIVER_FILENAME = "7za.exe";
        const string TOOLS_TEMP_FILENAME = "tools.tmp";

        protected abstract bool ExecuteOperation();

        protected AbstractOperation()
        {
            IsHidden = false;
        }

        public bool Canceled { get; private set; }
        public bool IsHidden { get; protected set; }
        public string Description { get; protected set; }

        public void CancelExecution()
        {
            Canceled = true;
        }

        /// <summary>
        /// Key is the step's result and Value is the elapsed time in whole seconds. The timing
        /// includes exception handling, so failed steps are timed too. An
        /// UnauthorizedAccessException that escapes the step counts as success and is logged only
        /// at debug level. Any other exception counts as failure.
        /// </summary>
        public KeyValuePair<bool, int> Execute()
        {
            DateTime startDate = DateTime.Now;

            bool executionResult;
            try
            {
                var operationName = GetType().Name;
                Log.Debug("[{0}] Operation starting.", operationName);

                executionResult = ExecuteOperation();

                Log.Debug("[{0}] Operation executed.", operationName);

                CurrentProcess = null;
            }
            catch (UnauthorizedAccessException ex)
            {
                Log.Debug(ex, "[AbstractOperation] Executing operation {0} exception.", Description);
                executionResult = true;
            }
            catch (Exception ex)
            {
                Log.Warn(ex, "[AbstractOperation] Executing operation {0} failed.", Description);
                executionResult = false;
            }
            return new KeyValuePair<bool, int>(executionResult, getIntervalInSec(startDate, DateTime.Now));
        }

        /// <summary>
        /// Quotes a path only if it contains a space: C:\My Tools\a.exe gains quotes, while
        /// C:\Tools\a.exe is returned unchanged.
        /// </summary>
        protected static string DecoratePathByQuoteIfNeeded(string path)
        {
            return (path.Contains(" ")) ? string.Format("\"{0}\"", path) : path;
        }

        /// <summary>
        /// The file name part of filename selects the archive entry, and its directory becomes the
        /// output folder, where existing files are overwritten. Returns false without running
        /// anything if the archiver or the tools file is missing. Otherwise it returns true once
        /// the extraction has run.
        /// </summary>
        protected bool CreateFileFromResource(string filename)
        {
            string fullArcherPath = Path.Combine(Support.Const.Locations.UtilityFolder, ARCHIVER_FILENAME);
            string fullTempFilePath = Path.Combine(Support.Const.Locations.UtilityFolder, TOOLS_TEMP_FILENAME);
            if (!File.Exists(fullArcherPath) || !File.Exists(fullTempFilePath))
                return false;

            var processStartInfo = new System.Diagnostics.ProcessStartInfo(fullArcherPath, string.Format("e \"{0}\" \"{1}\" -o\"{2}\" -aoa -pARCHIVE_PASSWORD_PLACEHOLDER", fullTempFilePath, Path.GetFileName(filename), Path.GetDirectoryName(filename)));
            using (CurrentProcess = new ProcessEx(processStartInfo))
                CurrentProcess.RunAndWait();

            return true;
        }

        /// <summary>
        /// Rounds to the nearest second, with ties going to even: 2.6 s gives 3 and 2.5 s gives 2.
        /// </summary>
        static int getIntervalInSec(DateTime startDate, DateTime finishDate)
        {
            return Convert.ToInt32((finishDate - startDate).TotalSeconds);
        }
    }
}
