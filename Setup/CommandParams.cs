/*
 * Parses the setup executable's command-line arguments on demand. Every property rescans the
 * stored array, lowering each argument and comparing it against a prefix in ParamNames. When
 * nothing matches it returns a default: null, an empty string, false or a "No" enum value. Switch
 * values keep the casing of the text after the prefix, except the install type, which is lowered
 * before matching. Get rebuilds a command line that starts this same executable with the program's
 * current language, install type, silent flag and OS-check flag.
 */
using System;
using System.Windows.Forms;

namespace Setup
{
    public class CommandParams
    {
        /// <summary>
        /// Prefixes are lower case because every argument is lowered before StartsWith; switches
        /// ending in "=" carry a value after the prefix.
        /// </summary>
        public class ParamNames
        {
            public const string Lang                = "/lang=";
            public const string NoRestart        = "/norestart";
            public const string Debug            = "/debug";
            public const string NoOsCheck        = "/nooscheck";
            public const string Installtype        = "/installtype=";
            public const string Cmd                = "/cmd=";
            public const string Add                = "/add=";
            public const string Remove            = "/remove=";
            public const string RemoveAll        = "/removeall";
            public const string PostgresInstallDir = "/postgresinstalldir=";
            public const string launchProduct = "/launchproduct=";
            public const string promptRestart = "/promptrestart=";
        }

        /// <summary>
        /// Read afresh by every property; nothing parsed from it is cached.
        /// </summary>
        readonly string[] _arguments;

        public CommandParams(string[] args)
        {
            _arguments = args;
        }

        public string LANG
        {
            get
            {
                // The first argument with the prefix wins, and the value after the prefix keeps its
                // casing: "/Lang=ru" yields "ru".
                foreach (string sArg in _arguments)
                {
                    if (sArg.ToLower().StartsWith(ParamNames.Lang))
                    {
                        return sArg.Substring(ParamNames.Lang.Length);
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// true - после окончания установки запустить программу
        /// </summary>
        public bool LaunchProduct
        {
            get
            {
                int launchProduct = 0;

                // There is no break, so a later /launchproduct= overrides an earlier one. A value
                // that fails to parse resets the result to 0, so "/launchproduct=yes" gives false
                // and only exactly 1 gives true.
                foreach(string arg in _arguments)
                {
                    if (arg.ToLower().StartsWith(ParamNames.launchProduct))
                    {
                        int.TryParse(arg.Substring(ParamNames.launchProduct.Length), out launchProduct);
                    }
                }

                return launchProduct == 1;
            }
        }

        /// <summary>
        /// /promptrestart={0 or 1}, 1 - выводить запрос на перезагрузку по завершении установки/удаления
        /// 0 - не уведомлять
        /// </summary>
        public bool PromptRestart
        {
            get
            {
                int promptRestart = 0;

                // Parsed the same way as LaunchProduct: the last occurrence wins, and anything
                // other than 1 means no restart prompt.
                foreach (string arg in _arguments)
                {
                    if (arg.ToLower().StartsWith(ParamNames.promptRestart))
                    {
                        int.TryParse(arg.Substring(ParamNames.promptRestart.Length), out promptRestart);
                    }
                }

                return promptRestart == 1;
            }
        }

        public bool NoRestart
        {
            get
            {
                foreach (string sArg in _arguments)
                {
                    // This is a prefix match, so any argument that begins with "/norestart" also
                    // turns the flag on.
                    if (sArg.ToLower().StartsWith(ParamNames.NoRestart))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool Debug
        {
            get
            {
                foreach (string sArg in _arguments)
                {
                    if (sArg.ToLower().StartsWith(ParamNames.Debug))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool noOSCheck
        {
            get
            {
                foreach (string sArg in _arguments)
                {
                    if (sArg.ToLower().StartsWith(ParamNames.NoOsCheck))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public Constants.InstallType INSTALLTYPE
        {
            get
            {
                foreach (string sArg in _arguments)
                {
                    if (sArg.ToLower().StartsWith(ParamNames.Installtype))
                    {
                        // An unknown name such as "server" matches no case, so the loop moves on to
                        // later arguments and may end by returning InstallType.No.
                        string sInstTypeName = sArg.Substring(ParamNames.Installtype.Length).ToLower();
                        switch (sInstTypeName)
                        {
                            case "serverclient":
                                return Constants.InstallType.ServerClient;
                            case "client":
                                return Constants.InstallType.Client;
                            case "raftserver":
                                return Constants.InstallType.RaftServer;
                        }
                    }
                }
                return Constants.InstallType.No;
            }
        }

        public string CMD
        {
            get
            {
                foreach (string sArg in _arguments)
                {
                    if (sArg.ToLower().StartsWith(ParamNames.Cmd))
                    {
                        // Single quotes become double quotes, e.g. /cmd=PROP='a b' gives PROP="a
                        // b".
                        return sArg.Substring(ParamNames.Cmd.Length).Replace('\'', '"');
                    }
                }
                return "";
            }
        }

        public string AddList
        {
            get
            {
                foreach (string sArg in _arguments)
                {
                    // The list is returned raw, with no splitting here.
                    if (sArg.ToLower().StartsWith(ParamNames.Add))
                    {
                        return sArg.Substring(ParamNames.Add.Length);
                    }
                }
                return "";
            }
        }

        public string RemoveList
        {
            get
            {
                foreach (string sArg in _arguments)
                {
                    // The prefix "/remove=" includes the "=", so "/removeall" never matches here.
                    if (sArg.ToLower().StartsWith(ParamNames.Remove))
                    {
                        return sArg.Substring(ParamNames.Remove.Length);
                    }
                }
                return "";
            }
        }

        public string PostgresInstallDir
        {
            get
            {
                foreach (var sArg in _arguments)
                {
                    if (sArg.ToLower().StartsWith(ParamNames.PostgresInstallDir))
                        return sArg.Substring(ParamNames.PostgresInstallDir.Length);
                }

                return "";
            }
        }

        public bool IsToRemoveAll
        {
            get
            {
                foreach (string sArg in _arguments)
                {
                    if (sArg.ToLower().StartsWith(ParamNames.RemoveAll))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public Constants.InstallationAction Action
        {
            get
            {
                foreach (string sArg in _arguments)
                {
                    // This compares the whole argument, not a prefix. The first argument that
                    // names any action decides, so "/r /x" gives Repair; /qn and /quiet both
                    // select a silent install.
                    switch (sArg.ToLower()) // Getting action
                    {
                        case "/x":
                        case "/uninstall":
                            return Constants.InstallationAction.Delete;
                        case "/r":
                        case "/repair":
                            return Constants.InstallationAction.Repair;
                        case "/qn":
                        case "/quiet":
                            return Constants.InstallationAction.Install;
                        case "/?":
                        case "/help":
                            return Constants.InstallationAction.Help;
                    }
                }
                return Constants.InstallationAction.No;
            }
        }

        internal static string Get()
        {
            // Values are wrapped in double quotes so a value with spaces stays one argument;
            // standard argument splitting removes the quotes before LANG reads the value back.
            string arg = Application.ExecutablePath + " " + ParamNames.Lang + '\"' + Program.CurrentLanguage + '\"' + " " + ParamNames.Installtype + '\"' + Program.CurrentInstallType + '\"';
            if (Program.IsSilentInstall) { arg += " /quiet"; }
            // The silent flag and the OS-check skip are carried over only when they are active in
            // this run.
            if (Program.CmdParams.noOSCheck) { arg += " " + ParamNames.NoOsCheck; }
            return arg;
        }
    } //CommandParams
}
