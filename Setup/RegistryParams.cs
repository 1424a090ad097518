/*
 * Keeps installer parameters as values under the product setup key in HKEY_LOCAL_MACHINE and
 * manages the machine RunOnce key. SaveAll writes the ADD, REMOVE, CMD and DEBUG values from
 * Program, and Get reads one value and deletes it, so each saved value can be read back only once.
 * Other members delete properties taken from the install command line, set Windows Installer
 * policy values and remove a RunOnce entry. Registry errors are caught and logged rather than
 * thrown.
 */
using System;
using Microsoft.Win32;

namespace Setup
{
    class RegistryParams
    {
        public const string ADD = "ADD";
        public const string REMOVE = "REMOVE";
        public const string CMD = "CMD";
        public const string DEBUG = "DEBUG";

        /// <summary>
        /// Opens the key writable because the value is deleted right after being read; a missing
        /// key returns an empty string, and a missing value makes ToString throw, which is logged
        /// as a warning and also returns an empty string.
        /// </summary>
        public static string Get (string paramName)
        {
            string result = "";
            try
            {
                // Registry.LocalMachine uses the view of the running process, while the RunOnce
                // and policy methods below always open the 32-bit view.
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(Constants.ProductSetupRegKey, true))
                {
                    if (regKey == null) /*RegKey Empty*/
                    {
                        Program.Logger.Info(string.Format("Registry key {0} was not found.", Constants.ProductSetupRegKey));
                    }
                    else
                    {
                        result = regKey.GetValue(paramName).ToString();
                        regKey.DeleteValue(paramName);
                    }
                }
            }
            catch
            {
                Program.Logger.Warn(string.Format("Can't open registry key {0}.", (Constants.ProductSetupRegKey)));
            }
            return result;
        }

        public static void Save(string paramName, string paramValue)
        {
            try
            {
                // CreateSubKey opens the key or creates it with any missing parents, so Save also
                // works when the key does not exist yet.
                using (RegistryKey regKey = Registry.LocalMachine.CreateSubKey(Constants.ProductSetupRegKey))
                {
                    Program.Logger.Info(string.Format("Add registry value {0}={1} to {2}", paramName, paramValue, Constants.ProductSetupRegKey));
                    regKey.SetValue(paramName, paramValue);
                }
            }
            catch
            {
                Program.Logger.Warn(string.Format("Can't open registry key {0}.", (Constants.ProductSetupRegKey)));
            }
            
        }

        public static void SaveAll()
        {
            Save(ADD, Program.CurrentAddComponents);
            Save(REMOVE, Program.CurrentRemoveComponents);
            Save(CMD, Program.CurrentInstallCommandLine);
            // The debug flag is stored as the text "1" or "0".
            Save(DEBUG, Program.IsDebug ? "1" : "0");
        }

        /// <summary>
        /// Only makes sure the RunOnce key exists in the 32-bit view and writes no value.
        /// </summary>
        public static void CreateRunOnce()
        {
            try
            {
                using (RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion", true))
                {
                    using (regKey.CreateSubKey("RunOnce"))
                    {
                        Program.Logger.Info("Created runonce key.");
                    }
                }
            }
            //Failed to open/creste reg key
            catch
            {
                Program.Logger.Error("Can't open registry key " + Constants.RunOnceRegKey);
            }
        }

        /// <summary>
        /// Stores the command line under the given value name in RunOnce, creating the key if
        /// needed; Windows runs each RunOnce entry once and then removes it.
        /// </summary>
        public static void SetRunOnce(string ExeName, string CommandLine)
        {
            try
            {
                Program.Logger.Info("Set program to run after reboot. Command line: " + CommandLine);

                using (RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion", true))
                {
                    using (RegistryKey runOnceKey = regKey.CreateSubKey("RunOnce"))
                    {
                        runOnceKey.SetValue(ExeName, CommandLine, RegistryValueKind.String);
                        Program.Logger.Info("RunOnce value was set.");
                    }
                }
            }
            //Failed to open/creste reg key
            catch
            {
                Program.Logger.Error("Can't open registry key " + Constants.RunOnceRegKey);
                return;
            }
        }

        /// <summary>
        /// For each space-separated token of the install command line that contains '=', deletes
        /// the value named by the text before the first '='. Example: "ADD=core REMOTE=1 /q"
        /// deletes ADD and REMOTE and skips "/q".
        /// </summary>
        public static void RemoveParamsFromRegistry()
        {
            try
            {
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(Constants.ProductSetupPropertyRegKey, true))
                {
                    //Remove each installer params from registry (IGNORE, REMOTE, ADD, BACKUP and so on)
                    string[] cmd = Program.CurrentInstallCommandLine.Split(' ');
                    foreach (string cmdstr in cmd)
                    {
                        // Empty tokens from repeated spaces and tokens without '=' give an empty
                        // name and are skipped, as is a token that starts with '='.
                        string Key = string.IsNullOrEmpty(cmdstr) || cmdstr.IndexOf('=') < 0 ? "" : cmdstr.Substring(0, cmdstr.IndexOf('='));                          
                        if (!string.IsNullOrEmpty(Key))
                        { 
                            try
                            {
                                // A missing value throws here and is logged for that name only, so
                                // the loop goes on; if the key itself is missing, regKey is null
                                // and each deletion throws into this same catch.
                                regKey.DeleteValue(Key);                                    
                            }
                            catch
                            {
                                Program.Logger.Warn(string.Format("Can't remove registry key {0}.", (Constants.ProductSetupPropertyRegKey + "\\" + Key)));
                            }
                        }
                    }
                }

            }
            catch
            {
                Program.Logger.Warn(string.Format("Can't remove registry key {0}.", (Constants.ProductSetupPropertyRegKey)));
            }
        }

        /// <summary>
        /// Writes a DWORD under the Installer policy key in the 32-bit view, creating the Installer
        /// subkey if needed; if the Windows policies key is missing, OpenSubKey returns null and
        /// the call throws into the catch.
        /// </summary>
        public static void SetWinInstallerPolicy(string PolicyName, int Value)
        {
            try
            {
                Program.Logger.Info(string.Format("Set Windows Installer Policy: {0}. Value: {1}", PolicyName, Value));
                using (RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Policies\Microsoft\Windows", true))
                {
                    using (RegistryKey regKey = key.CreateSubKey("Installer"))
                    {
                        regKey.SetValue(PolicyName, Value, RegistryValueKind.DWord);
                    }
                }
            }
                //Failed to open/creste reg key
            catch 
            {
                Program.Logger.Error("Can't open registry key SOFTWARE\\Policies\\Microsoft\\Windows");
                return;
            }
        }

        /// <summary>
        /// Deletes the named RunOnce value; a missing value or key throws and is logged as an
        /// error.
        /// </summary>
        internal static void ClearRunOnce(string filename)
        {
            try
            {
                Program.Logger.Info("Install succeeded. Clear RunOnce key.");
                using (RegistryKey regKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(Constants.RunOnceRegKey, true))
                {
                    regKey.DeleteValue(filename);
                }
            }
            //Failed to open reg key
            catch
            {
                Program.Logger.Error("Can't open registry key " + Constants.RunOnceRegKey);
                return;
            }
        }
    }
}
