namespace GuiClient.Backup
{
    /// <summary>
    /// Restores what BackupProcessor saved, through the same ngpsh command ("backup restoreJson");
    /// a restored part is first emptied where DeleteLocal/DeleteShared ask for it.
    /// </summary>
    public class RestoreProcessor : ProcessorBase<garvito.ngp.Common.Backup.RestoreParameters>, garvito.ngp.Common.Backup.IRestoreProcessor
    {
        public RestoreProcessor(garvito.ngp.Common.Backup.RestoreParameters parameters, string sponsorEndpoints)
            : base(parameters, sponsorEndpoints)
        {
        }

        public string DoWork()
        {
            string parts = (Parameters.WorkLocal ? (Parameters.DeleteLocal ? " local delete_local" : " local") : "")
                + (Parameters.WorkShared ? (Parameters.DeleteShared ? " shared delete_shared" : " shared") : "")
                + (Parameters.WorkLicense ? " license" : "") + (Parameters.WorkTickets ? " tickets" : "");

            return RunCommand("ngpsh", string.Format("-ORBDefaultInitRef corbaloc:{0} backup restoreJson \"{1}\" {2} {3}",
                _sponsorEndpoints, Parameters.File.Replace(@"\", @"/"), Parameters.Host, parts), true, null);
        }
    }
}
