/*
 * Turns the backup parameters into an ngpsh command line and runs it through the inherited
 * RunCommand, returning its string result. The sponsor endpoints and Parameters come from
 * ProcessorBase.
 */
using System;

namespace GuiClient.Backup
{
    public class BackupProcessor : ProcessorBase<garvito.ngp.Common.Backup.BackupParameters>, garvito.ngp.Common.Backup.IBackupProcessor, garvito.ngp.Common.Backup.IConfigProcessor
    {
        /// <summary>
        /// .ctor
        /// </summary>
        public BackupProcessor(garvito.ngp.Common.Backup.BackupParameters parameters, string sponsorEndpoints)
            : base(parameters, sponsorEndpoints)
        {

        }

        #region IBackupProcessor Members

        public string DoWork()
        {
            // Each enabled flag appends a word with a leading space, so WorkLocal plus WorkTickets
            // gives " local tickets". With no flag set the string stays empty.
            string bkpPart = string.Empty;

            if (Parameters.WorkLocal)
            {
                bkpPart += " local";
            }
            if (Parameters.WorkShared)
            {
                bkpPart += " shared";
            }
            if (Parameters.WorkLicense)
            {
                bkpPart += " license";
            }
            if (Parameters.WorkTickets)
            {
                bkpPart += " tickets";
            }

            // Backslashes in the file path become forward slashes, so C:\bk\a.json is passed
            // quoted as "C:/bk/a.json", and the endpoints follow "corbaloc:".
            String commandLine = String.Format(
                "-ORBDefaultInitRef corbaloc:{0} backup backupJson \"{1}\" {2} {3}",
                _sponsorEndpoints, Parameters.File.Replace(@"\", @"/"), Parameters.Host, bkpPart);


            return RunCommand("ngpsh", commandLine, true, null);
        }

        #endregion
    }
}
