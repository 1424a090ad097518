using Microsoft.Win32;

namespace DRAREREX.Framework.BaseUtils.WindowsRegistry
{
    /// <summary>A string value of a registry key.</summary>
    public class RegValueStr
    {
        public RegKey RegKey { get; }
        public string Name { get; }

        public RegValueStr(RegKey regKey, string name)
        {
            RegKey = regKey;
            Name = name;
        }

        public bool IsExist()
        {
            using (var key = RegKey.Open(false))
                return key?.GetValue(Name) != null;
        }

        public string GetDataOrStrEmpty()
        {
            using (var key = RegKey.Open(false))
                return key?.GetValue(Name)?.ToString() ?? string.Empty;
        }

        /// <summary>Writes the value, creating the key if it is missing.</summary>
        public void SetData(string data)
        {
            using (var key = RegKey.BaseKey().CreateSubKey(RegKey.SubPath))
                key.SetValue(Name, data, RegistryValueKind.String);
        }

        public void Delete()
        {
            using (var key = RegKey.Open(true))
                key?.DeleteValue(Name, false);
        }
    }
}
