/*
 * A file described by its names keyed by ENameKind, a minimum and maximum timestamp, and a MIME
 * type.
 */
using System;
using System.Collections.Generic;

namespace garvito.ngp.BusinessLayer {
    public struct MMYieldFile {
        /// <summary>
        /// LocalFile and CloudId share values 0 and 1 with NK_LOCAL_PATH and NK_CLOUD_ID, so the
        /// names are interchangeable.
        /// </summary>
        public enum ENameKind {
            NK_LOCAL_PATH,
            NK_CLOUD_ID,
            // the names 044's export controllers use
            LocalFile = NK_LOCAL_PATH, CloudId = NK_CLOUD_ID
        }
        public IDictionary<ENameKind, string> Names;
        public DateTime MinTimestamp;
        public DateTime MaxTimestamp;
        public string MimeType;
    }
}
