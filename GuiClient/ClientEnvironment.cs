/*
 * Gathers the client's start-up settings. The UI language comes from the application settings,
 * falling back to the current UI culture's two-letter code when the setting is empty or "default".
 * Command-line arguments with --preload= or --search-path= are collected as absolute paths, and
 * the run and its cultures are logged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using ConfiguratorInterface;
using System.Windows.Forms;
using Ch.Elca.Iiop;
using omg.org.CosNaming;
using garvito.ngp.Common;
using garvito.ngp.Component;
using garvito.ru.InfraServer;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

using omg.org.CORBA;
using omg.org.CosTrading;
using garvito.ru.InfraServer._New;
using garvito.ngp.Common.Logging;
using Clogging = garvito.ngp.Common.Logging;

namespace GuiClient
{
    public class ClientEnvironment
    {
        public readonly string Language;
        public readonly List<string> PreloadAssemblies;
        public readonly List<string> AssemblySearchPath;

        public ClientEnvironment(string application)
            : this(application, Environment.GetCommandLineArgs())
        {
        }

        public ClientEnvironment(string application, string[] args)
        {
            if (string.IsNullOrEmpty(Properties.Settings.Default.Language) || "default" == Properties.Settings.Default.Language)
            {
                Language = DefaultLanguage;
            }
            else
            {
                Language = Properties.Settings.Default.Language;
            }

            PreloadAssemblies = new List<string>();
            AssemblySearchPath = new List<string>();
            foreach (string argv in args)
            {
                // An argument accepted as a preload entry is not checked as a search path.
                // Arguments matching neither prefix, such as the executable path, are ignored.
                if (analyzePathArgv(argv, "--preload=", PreloadAssemblies)) continue;
                analyzePathArgv(argv, "--search-path=", AssemblySearchPath);
            }

            Log.Info("New run");
            Log.Info("UI Culture: {0}", CultureInfo.CurrentUICulture.ToString());
            Log.Info("Culture: {0}", CultureInfo.CurrentCulture.ToString());
        }

        /// <summary>
        /// Returns false when the prefix does not match. Otherwise it strips the prefix and
        /// resolves a relative path against the current directory, so "--preload=lib\a.dll" run
        /// from C:\app adds "C:\app\lib\a.dll".
        /// </summary>
        private static bool analyzePathArgv(string arg, string pattern, List<string> list)
        {
            if (!arg.StartsWith(pattern)) return false;

            string path = arg.Substring(pattern.Length);
            if (!Path.IsPathRooted(path))
            {
                path = Path.Combine(Environment.CurrentDirectory, path);
            }
            list.Add(path);
            return true;
        }

        private static string DefaultLanguage
        {
            get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName; }
        }

    }
}
