using System;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.Utility.Portability;
using Microsoft.Win32;

namespace DRAREREX.Framework.Utility
{
    public static class ShellManager
    {
        private const string SYSTEM_POLICIES_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System";

        /// <summary>Whether Windows' user account control is on (the system policy EnableLUA); never under Unix.</summary>
        public static bool IsUACActive
        {
            get
            {
                if (PortabilityUtils.IsRunUnderUnix)
                    return false;
                try
                {
                    using (var key = Registry.LocalMachine.OpenSubKey(SYSTEM_POLICIES_KEY))
                        return key != null && Convert.ToInt32(key.GetValue("EnableLUA", 0)) != 0;
                }
                catch (Exception ex)
                {
                    Guard.RegisterException(ex, "[ShellManager]: Cannot read the UAC policy");
                    return false;
                }
            }
        }
    }
}
