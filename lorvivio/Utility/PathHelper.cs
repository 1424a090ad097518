using System;
using System.Xml.Serialization;
using System.IO;
using garvito.ngp.Common;
using System.ComponentModel.Composition;
using log4net.Repository.Hierarchy;
using lorvivio.Interfaces;
using Newtonsoft.Json;
using garvito.ngp.BusinessLayer.Notification;

namespace lorvivio.Utility
{
    /// <summary>
    /// Provides access to Path objects geterated based on some provided values
    /// </summary>
    public static class PathHelper
    {
        public static string GetLogFileFullPath(string fileName)
        {
            return Path.Combine(
                       Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                       "Belnorio",
                       "Arkiv",
                       "Logs",
                       fileName);
        }

        #region TEMP
        /// <summary>
        /// Checks whether the name is a drive name (a character followed by colon)
        /// on the top file system level
        /// </summary>
        /// <param name="fileSystemLevel">Level of the object in the file system tree</param>
        /// <param name="name">Name of the object</param>
        /// <returns>True if the name is a drive name</returns>
        public static bool IsDriveLetter(int fileSystemLevel, string name)
        {
            return (fileSystemLevel == 0 && name.Length > 1 && name[1] == ':');
        }
        #endregion
    }
}
