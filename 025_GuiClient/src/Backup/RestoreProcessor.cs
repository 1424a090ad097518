using System;

namespace GuiClient.Backup
{
    /// <summary>
    /// Restores what BackupProcessor saved, through the same ngpsh command ("backup restoreJson").
    /// </summary>
    public class RestoreProcessor : ProcessorBase<garvito.ngp.Common.Backup.RestoreParameters>, garvito.ngp.Common.Backup.IRestoreProcessor
    {
        public RestoreProcessor(garvito.ngp.Common.Backup.RestoreParameters parameters, string sponsorEndpoints)
            : base(parameters, sponsorEndpoints)
        {
        }

        public string DoWork()
        {
            string restorePart = string.Empty;

            if (Parameters.WorkLocal)
            {
                restorePart += Parameters.DeleteLocal ? " local delete_local" : " local";
            }
            if (Parameters.WorkShared)
            {
                restorePart += Parameters.DeleteShared ? " shared delete_shared" : " shared";
            }
            if (Parameters.WorkLicense)
            {
                restorePart += " license";
            }
            if (Parameters.WorkTickets)
            {
                restorePart += " tickets";
            }

            String commandLine = String.Format(
                "-ORBDefaultInitRef corbaloc:{0} backup restoreJson \"{1}\" {2} {3}",
                _sponsorEndpoints, Parameters.File.Replace(@"\", @"/"), Parameters.Host, restorePart);

            return RunCommand("ngpsh", commandLine, true, null);
        }
    }
}
