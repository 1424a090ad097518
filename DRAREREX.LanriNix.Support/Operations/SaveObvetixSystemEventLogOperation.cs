/*
 * Dumps the PostgreSQL event database to EventDBDump.dmp in the report folder by running pg_dump
 * from the PostgreSQL install path found in the registry. Two static helpers build the executable
 * path and the arguments. The password reaches the child process through the PGPASSWORD
 * environment variable. The result is whether StartEx reports success within ten minutes.
 */
using System.Diagnostics;
using System.IO;

using DRAREREX.LanriNix.Support.Const;
using DRAREREX.LanriNix.SupportTool.Resources;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using DRAREREX.Framework.UI.OEM;
using Support;

namespace DRAREREX.LanriNix.Support.Operations
{
    public class SaveObvetixSystemEventLogOperation : AbstractOperation
    {
        private const string POSTGRESS_NGP_PASSWORD = "<db-password>";
        private const string POSTGRESS_BINARY_FOLDER_NAME = "bin";
        /// <summary>
        /// pg_dump reads the password from this environment variable, so it does not appear on the
        /// command line.
        /// </summary>
        private const string POSTGRESS_PASSWORD_ENVIRONMENT_VARIABLE = "PGPASSWORD";
        private const string POSTGRESS_NGP_PORT = "49998";
        private const string POSTGRESS_NGP_USER = "ngp";
        private const string POSTGRESS_DUMPER_FILE_NAME = "pg_dump.exe";
        private const string OBVETIX_EVENT_LOG_BACKUP_FILE_NAME = "EventDBDump.dmp";

        public SaveObvetixSystemEventLogOperation()
        {
            Description = StringResources.SaveObvetixSystemEventLogOperation_DescFormat(OemParameters.ProductNameWithoutIPVideoSystem);
        }

        protected override bool ExecuteOperation()
        {
            // No database name is passed, so pg_dump connects to its default, the database named
            // after the user.
            var processStartInfo = new ProcessStartInfo(getPostgressDumperFilePath(), getPostgressDumperArguments());

            bool executeLogsSaveSuccess;
            using (CurrentProcess = new ProcessEx(processStartInfo))
            {
                // The start info is changed after the ProcessEx is built but before StartEx,
                // because environment and shell settings take effect only when the process starts.
                customizeForExecutePostgressDumper(CurrentProcess.StartInfo);
                // PROCESS_EXECUTION_LONG_TIMEOUT, 600000 ms, is ten minutes.
                executeLogsSaveSuccess = CurrentProcess.StartEx(Settings.PROCESS_EXECUTION_LONG_TIMEOUT);
            }

            return executeLogsSaveSuccess;
        }

        private static string getPostgressDumperFilePath()
        {
            // The registry path is joined with bin\pg_dump.exe and then passed through
            // DecoratePathByQuoteIfNeeded.
            return DecoratePathByQuoteIfNeeded(Path.Combine(RegistryHelper.GetPostgreInstallationPath(), Path.Combine(POSTGRESS_BINARY_FOLDER_NAME, POSTGRESS_DUMPER_FILE_NAME)));
        }       

        private static string getPostgressDumperArguments()
        {
            var resultFilePath = Path.Combine(Locations.ReportFolder, OBVETIX_EVENT_LOG_BACKUP_FILE_NAME);

            // --format=p makes pg_dump write a plain-text SQL script even though the file name
            // ends in .dmp; the user name and port are fixed constants.
            return string.Format(
                " --file={0} --format=p --username={1} --port={2}",
                DecoratePathByQuoteIfNeeded(resultFilePath),
                POSTGRESS_NGP_USER,
                POSTGRESS_NGP_PORT);
        }

        private static void customizeForExecutePostgressDumper(ProcessStartInfo processStartInfo)
        {
            processStartInfo.UseShellExecute = false;
            // UseShellExecute must be false, as set above, for EnvironmentVariables to reach the
            // child process.
            processStartInfo.EnvironmentVariables[POSTGRESS_PASSWORD_ENVIRONMENT_VARIABLE] = POSTGRESS_NGP_PASSWORD;
        }
    }
}
