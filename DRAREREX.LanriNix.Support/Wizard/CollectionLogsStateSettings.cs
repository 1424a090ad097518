/*
 * Carries four yes/no choices into StateFactory, which reads them once when it builds the list of
 * collection operations. The process-dump and product event-log flags decide whether their
 * operations are added at all. The security-log and self-analysis flags are instead passed into
 * operations that are always added.
 */
namespace DRAREREX.LanriNix.Support.Wizard
{
    public class CollectionLogsStateSettings
    {
        #region Property AllowObvetixProcessDumpCollection

        public bool AllowObvetixProcessDumpCollection { get; set; }
        #endregion
        #region Property AllowObvetixSystemEventLogCollection

        public bool AllowObvetixSystemEventLogCollection { get; set; }

        #endregion

        #region Property AllowSecurityLogCollection

        public bool AllowSecurityLogCollection { get; set; }
        #endregion
        #region Property AllowSelfAnalyzeDataCollection

        public bool AllowSelfAnalyzeDataCollection { get; set; }
        #endregion

        public CollectionLogsStateSettings(
            bool allowObvetixProcessDumpCollection,
            bool allowObvetixSystemEventLogCollection,
            bool allowSecurityLogCollection,
            bool allowSelfAnalyzeDataCollection)
        {
            AllowObvetixProcessDumpCollection = allowObvetixProcessDumpCollection;
            AllowObvetixSystemEventLogCollection = allowObvetixSystemEventLogCollection;
            AllowSecurityLogCollection = allowSecurityLogCollection;
            AllowSelfAnalyzeDataCollection = allowSelfAnalyzeDataCollection;
        }
    }
}
