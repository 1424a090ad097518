/*
 * One export job: the requesting user, an export target, a list of export contexts and a tuning
 * dictionary.
 */
using garvito.ngp.BusinessLayer.Archive;
using garvito.ru.Classes;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer {
    public struct MMExportAgentTask {
        /// <summary>
        /// The aliases share values with the names they equal, so CLOUD == ET_CLOUD_EXPORT (1) and
        /// CLOUD_AND_LOCAL == ET_LOCAL_AND_CLOUD_EXPORT (2).
        /// </summary>
        public enum EExportTarget {
            ET_LOCAL_EXPORT,
            ET_CLOUD_EXPORT,
            ET_LOCAL_AND_CLOUD_EXPORT,
            // the names 044's MMExportAssistantController uses
            CLOUD = ET_CLOUD_EXPORT, CLOUD_AND_LOCAL = ET_LOCAL_AND_CLOUD_EXPORT
        }
        public string User;
        public EExportTarget ExportTarget;
        public IList<ExportContext> Contexts;
        public IDictionary<string, object> Tunes;
    }
}
