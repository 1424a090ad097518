/*
 * Keeps the service log level in the NTServiceOpts registry value instead of a config file.
 * Reading takes the level out of that options string, and setting changes it in the string and
 * writes the whole string back. Rolling settings are not stored here: the getter returns
 * LogRollingSettings.Dummy and both rolling setters do nothing.
 */
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;

namespace DRAREREX.Application.LogRotateService
{
    public class InfraRegistryLogConfigurator : InfraLogConfigurator
    {
        /// <summary>
        /// The base class gets a description of the registry key, built by GetConfigFilePath, as
        /// its config path.
        /// </summary>
        public InfraRegistryLogConfigurator()
            : base(GetConfigFilePath())
        {
        }

        protected override ELogLevel DoReadLogLevel()
        {
            var serviceOpts = GetServiceOpts();
            return GetLogLevelFromString(serviceOpts);
        }

        protected override void DoSetLogLevel(ELogLevel logLevel)
        {
            var serviceOpts = GetServiceOpts();
            // The whole options string is read, the level is changed inside it, and the whole
            // string is written back, so the other options are kept.
            serviceOpts = ChangeLogLevelIfItPresentInString(serviceOpts, logLevel);
            SetServiceOpts(serviceOpts);
        }

        protected override LogRollingSettings DoGetRollingSettings()
        {
            return LogRollingSettings.Dummy;
        }

        protected override void DoSetMaxSizeRollBackups(int maxSizeRollBackups)
        {
        }

        protected override void DoSetMaxFileSize(int maxFileSize)
        {
        }

        #region Registry utils

        static string GetConfigFilePath()
        {
            return string.Format("[Windows Registry: '{0}']", RegistryHelper.NGP_REGKEY.FullPath);
        }

        private string GetServiceOpts()
        {
            var serviceOpts = RegistryHelper.GetNGPNTServiceOpts();
            // A missing or empty value throws instead of returning, so both reading and setting
            // the level fail in that case.
            if (string.IsNullOrEmpty(serviceOpts))
                Guard.ThrowException<System.Exception>(string.Format("'NTServiceOpts' in the '{0}' is absent or empty",
                    _configFilePath));
            return serviceOpts;
        }

        private void SetServiceOpts(string serviceOpts)
        {
            RegistryHelper.SetNGPNTServiceOpts(serviceOpts);
        }

        #endregion
    }
}
