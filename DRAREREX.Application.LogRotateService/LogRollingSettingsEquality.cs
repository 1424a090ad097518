/*
 * Holds one match flag for each rolling setting: the backup file count and the maximum file size.
 * The & and | operators combine two results field by field, and True is the starting value when
 * combining results with &.
 */
namespace DRAREREX.Application.LogRotateService
{
    public class LogRollingSettingsEquality
    {
        public bool BackupFilesCount { get; private set; }

        public bool MaxFileSize { get; private set; }

        public LogRollingSettingsEquality(bool backupFilesCount, bool maxFileSize)
        {
            BackupFilesCount = backupFilesCount;
            MaxFileSize = maxFileSize;
        }

        /// <summary>
        /// Each call returns a new instance.
        /// </summary>
        public static LogRollingSettingsEquality True
        {
            get { return new LogRollingSettingsEquality(true, true); }
        }

        /// <summary>
        /// Field-wise AND, for example (true,false) &amp; (true,true) gives (true,false).
        /// </summary>
        public static LogRollingSettingsEquality operator &(LogRollingSettingsEquality x1, LogRollingSettingsEquality x2)
        {
            return new LogRollingSettingsEquality(x1.BackupFilesCount && x2.BackupFilesCount,
                x1.MaxFileSize && x2.MaxFileSize);
        }

        /// <summary>
        /// Field-wise OR, for example (true,false) | (false,false) gives (true,false).
        /// </summary>
        public static LogRollingSettingsEquality operator |(LogRollingSettingsEquality x1, LogRollingSettingsEquality x2)
        {
            return new LogRollingSettingsEquality(x1.BackupFilesCount || x2.BackupFilesCount,
                x1.MaxFileSize || x2.MaxFileSize);
        }

        public override string ToString()
        {
            return string.Format("<LogRollingSettingsEquality {0},{1}>", BackupFilesCount, MaxFileSize);
        }
    }
}
