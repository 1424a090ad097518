/*
 * The kind of application data a MIME type, an endpoint name or a detector's input names: the AppDataType whose
 * name it holds, as 044's CommonVideoComponent matches them (mimetype.ToLower().Contains(type.ToString().ToLower())).
 * Written from 044's OfflineAnalyticsManager and Detector2ServiceProvider.
 */
using System;
using System.Linq;
using garvito.ngp.BusinessLayer;

namespace Drarerex.Ngp.BusinessLayer.Configuration
{
    public static class AppDataUtils
    {
        /// <summary>The kind whose name the text holds, in any case.</summary>
        public static AppDataType ConvertMimeType(string mimeType)
        {
            var name = Enum.GetNames(typeof(AppDataType)).FirstOrDefault(n => mimeType.ToLowerInvariant().Contains(n.ToLowerInvariant()));
            if (name == null)
                throw new ArgumentException("No application data type in '" + mimeType + "'", "mimeType");
            return (AppDataType)Enum.Parse(typeof(AppDataType), name);
        }

        /// <summary>The kind of data a detector takes, by its input.</summary>
        public static AppDataType GetInputAppDataType(string input) { return ConvertMimeType(input); }
    }
}
