namespace DRAREREX.Application.BackupTool.Contracts
{
    /// <summary>
    /// Working modes, recognized by License tool.
    /// </summary>
    public enum WorkingMode
    {
        /// <summary>
        /// License revert.
        /// </summary>
        Revert,

        /// <summary>
        /// SHD revert.
        /// </summary>
        RevertShd,

        /// <summary>
        /// License backup.
        /// </summary>
        Backup,

        /// <summary>
        /// License restore.
        /// </summary>
        Restore,

        /// <summary>
        /// Rename.
        /// </summary>
        Rename
    }
}
