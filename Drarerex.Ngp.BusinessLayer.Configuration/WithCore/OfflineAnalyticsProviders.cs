/*
 * An offline analytics unit's settings providers: the live detectors (044's core LiveDetector) whose settings
 * it replays, kept in the unit's values. Built with 044's core only (Core.csproj), which declares LiveDetector.
 * Written from 044's OfflineAnalyticsManager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using garvito.ngp.BusinessLayer;

namespace Drarerex.Ngp.BusinessLayer.Configuration.IpintImpl.ObjectModel
{
    public partial class OfflineAnalyticsUnit
    {
        /// <summary>The live detectors whose settings the analytics takes: "app|type,type|child=type,child=type" lines.</summary>
        [Browsable(false)]
        public List<garvito.ngp.BusinessLayer.Impl.LiveDetector> SettingsProviders
        {
            get
            {
                return Rows("SettingsProviders").Select(f => new garvito.ngp.BusinessLayer.Impl.LiveDetector
                {
                    ShortAppName = f[0],
                    AppDataSourceTypes = Split(f, 1, ',').Select(t => (AppDataType)Enum.Parse(typeof(AppDataType), t)).ToList(),
                    AppDataDetectors = Split(f, 2, ',').Select(c => c.Split('=')).Select(c => new garvito.ngp.BusinessLayer.Impl.AppDataDetector
                    {
                        ShortAppName = c[0], Type = (AppDataType)Enum.Parse(typeof(AppDataType), c[1])
                    }).ToList()
                }).ToList();
            }
            set
            {
                SetValue("SettingsProviders", string.Join("\n", value.Select(d => string.Join("|", d.ShortAppName,
                    string.Join(",", d.AppDataSourceTypes ?? new List<AppDataType>()),
                    string.Join(",", (d.AppDataDetectors ?? new List<garvito.ngp.BusinessLayer.Impl.AppDataDetector>()).Select(c => c.ShortAppName + "=" + c.Type))))));
            }
        }

        private static IEnumerable<string> Split(string[] fields, int i, char separator)
        {
            return fields.Length > i ? fields[i].Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries) : new string[0];
        }

    }
}
