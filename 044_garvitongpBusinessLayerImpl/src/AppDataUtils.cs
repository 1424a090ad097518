/*
 * Written from its callers (Detector2ServiceProvider, OfflineAnalyticsManager): the kind of application data
 * that a MIME type, a media source's access point id or a detector's input names. They name it by the kind's
 * name in any case, as CommonVideoComponent matches MIME types; what names no kind is the first (Vmda).
 */
using System;
using System.Linq;

namespace garvito.ngp.BusinessLayer.Impl
{
    internal static class AppDataUtils
    {
        public static AppDataType ConvertMimeType(string mimeType)
        {
            var s = (mimeType ?? string.Empty).ToLowerInvariant();
            return Enum.GetNames(typeof(AppDataType)).OrderByDescending(n => n.Length)
                .Where(n => s.Contains(n.ToLowerInvariant()))
                .Select(n => (AppDataType)Enum.Parse(typeof(AppDataType), n)).FirstOrDefault();
        }

        public static AppDataType GetInputAppDataType(string input)
        {
            return ConvertMimeType(input);
        }
    }
}
