using System;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.Contracts.ThemeManagement;
using DRAREREX.Framework.UI.ThemeManagement;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.Utility.Contracts;
using DRAREREX.Framework.Utility.DependencyInjector;

namespace DRAREREX.Application.Common
{
    /// <summary>The start every program shares: settings, localization, theme, and a guarded run.</summary>
    public static class AppRunInitializer
    {
        /// <summary>
        /// Loads the user's settings, localizes the thread and prepares the environment, then runs the program;
        /// returns its exit code, or 1 when the environment refuses to run or the run throws.
        /// </summary>
        public static int DecorateRun<TEnv>(Func<TEnv, ConfigurationStorage, int> runFunc, TEnv appEnvironment, string applicationName)
            where TEnv : IApplicationEnvironment
        {
            Log.Info("[{0}]: started", applicationName);
            ServiceLocator.RegisterInstance<IApplicationEnvironment>(appEnvironment);
            try
            {
                var configurationStorage = InitConfigurationStorage(false);
                InitializeLocalization(configurationStorage);
                if (!appEnvironment.InitializeEnvironment())
                    return 1;
                return runFunc(appEnvironment, configurationStorage);
            }
            catch (Exception ex)
            {
                Guard.RegisterException(ex, "[" + applicationName + "]: run failed");
                return 1;
            }
            finally
            {
                Log.Info("[{0}]: exited", applicationName);
            }
        }

        /// <summary>Loads the user's settings and registers them in the ServiceLocator.</summary>
        public static ConfigurationStorage InitConfigurationStorage(bool watchChanges)
        {
            var configurationStorage = new ConfigurationStorage(watchChanges);
            ServiceLocator.RegisterInstance(configurationStorage);
            return configurationStorage;
        }

        public static void InitializeLocalization(ConfigurationStorage configurationStorage)
        {
            LocalizationManager.InitThreadLocalization(configurationStorage.CultureName, configurationStorage.CalendarType);
        }

        public static IThemeManager InitThemeManager(ConfigurationStorage configurationStorage)
        {
            var themeManager = new ThemeManager();
            ServiceLocator.RegisterInstance<IThemeManager>(themeManager);
            return themeManager;
        }

        public static ResourceManager InitResourceManager(IThemeManager themeManager)
        {
            var resourceManager = new ResourceManager(themeManager);
            ServiceLocator.RegisterInstance(resourceManager);
            return resourceManager;
        }
    }
}
