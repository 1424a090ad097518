using Microsoft.Win32;

namespace DRAREREX.Framework.BaseUtils.WindowsRegistry
{
    /// <summary>A registry key by hive and path; it is opened only when a value is read or written.</summary>
    public class RegKey
    {
        public RegistryHive Hive { get; }
        public string SubPath { get; }

        public RegKey(RegistryHive hive, string subPath)
        {
            Hive = hive;
            SubPath = subPath;
        }

        /// <summary>The path with the hive's name, e.g. HKEY_LOCAL_MACHINE\SOFTWARE\..., as regedit takes it.</summary>
        public string FullPath => BaseKey().Name + @"\" + SubPath;

        public RegKey ChildRegKey(string name)
        {
            return new RegKey(Hive, SubPath + @"\" + name);
        }

        public RegValueStr GetStrValue(string name)
        {
            return new RegValueStr(this, name);
        }

        internal RegistryKey BaseKey()
        {
            return RegistryKey.OpenBaseKey(Hive, RegistryView.Default);
        }

        internal RegistryKey Open(bool writable)
        {
            return BaseKey().OpenSubKey(SubPath, writable);
        }
    }
}
