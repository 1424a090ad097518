using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace DRAREREX.Framework.UI.Utility
{
    /// <summary>
    /// The user's settings shared by the product's programs: user.config in the user's local application data.
    /// A storage that watches the file reloads it when another program saves it and raises ConfigurationChanged.
    /// </summary>
    public class ConfigurationStorage
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly FileSystemWatcher _watcher;

        public event EventHandler ConfigurationChanged;

        public string FileName { get; }

        public ConfigurationStorage(bool watchChanges)
        {
            FileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "Belnorio", "Arkiv", "user.config");
            load();
            if (watchChanges)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FileName));
                _watcher = new FileSystemWatcher(Path.GetDirectoryName(FileName), Path.GetFileName(FileName));
                _watcher.Changed += (s, e) => { load(); ConfigurationChanged?.Invoke(this, EventArgs.Empty); };
                _watcher.EnableRaisingEvents = true;
            }
        }

        /// <summary>The UI culture (e.g. "ru-RU"); empty for the system's.</summary>
        public string CultureName { get { return get(); } set { set(value); } }

        /// <summary>The name of the calendar class the culture uses (e.g. "GregorianCalendar"); empty for its default.</summary>
        public string CalendarType { get { return get(); } set { set(value); } }

        /// <summary>The server last connected to, as typed.</summary>
        public DRAREREX.Framework.Utility.HostName HostName
        {
            get { return DRAREREX.Framework.Utility.HostName.FromString(get()); }
            set { set(value == null ? string.Empty : value.Address); }
        }

        /// <summary>The user last connected as.</summary>
        public string UserName { get { return get(); } set { set(value); } }

        /// <summary>The cluster node last connected to; empty when the server was not a cluster's.</summary>
        public string ClusterNodeName { get { return get(); } set { set(value); } }

        /// <summary>The folder the backup tool last backed up to or restored from.</summary>
        public string EntryPathToDirectoryOfBackupTool { get { return get(); } set { set(value); } }

        /// <summary>Whether the programs raise their process's priority; off unless the settings say True.</summary>
        public bool EnableHighProcessPriority
        {
            get { bool value; return bool.TryParse(get(), out value) && value; }
            set { set(value.ToString()); }
        }

        /// <summary>Whether a failed check may show a window (Guard.ShowAssertWindow); off unless the settings say True.</summary>
        public bool IsAssertWindowAllowed
        {
            get { bool value; return bool.TryParse(get(), out value) && value; }
            set { set(value.ToString()); }
        }

        public void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FileName));
            lock (_values)
                new XElement("configuration", _values.Select(v => new XElement(v.Key, v.Value))).Save(FileName);
        }

        private void load()
        {
            if (!File.Exists(FileName))
                return;
            var root = XElement.Load(FileName);
            lock (_values)
                foreach (var element in root.Elements())
                    _values[element.Name.LocalName] = element.Value;
        }

        private string get([CallerMemberName] string name = null)
        {
            string value;
            lock (_values)
                return _values.TryGetValue(name, out value) ? value : string.Empty;
        }

        private void set(string value, [CallerMemberName] string name = null)
        {
            lock (_values)
                _values[name] = value;
        }
    }
}
