/*
 * Starts the tool from raw command-line arguments and routes every command the controller receives
 * to the business layer. Run first parses arguments into a lowercase-keyed dictionary, then
 * configures log4net from them, then builds a controller and subscribes handleCommand to its
 * CommandReceived event before running it. The shared _blProvider both holds the chosen log level
 * and executes commands, so configureLogger must run before any command arrives. handleCommand
 * always leaves a Result on the event args, even when parsing or execution throws.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using garvito.ngp.Common.Logging;
using lorvivio.Interfaces;
using System.Globalization;
using System.Linq;
using lorvivio.Utility;
using System.Threading;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Filter;
using log4net.Repository.Hierarchy;
using System.IO;
using System.Text.RegularExpressions;
using Drarerex.Ngp.BusinessLayer.Configuration;

namespace lorvivio
{
    [Export]
    public class LorvivioTool
    {
        /// <summary>
        /// Matches one or more leading dashes, a name of word characters and hyphens, then '=' and
        /// a non-empty value; for example "--log=debug" gives group 1 "log" and group 2 "debug".
        /// </summary>
        private static readonly Regex PARAMETER_REGEX = new Regex(@"-+([\w-]+)=(.+)");

        [ImportingConstructor]
        public LorvivioTool(IControllerFactory controllerFactory, ICommandFactory commandFactory, IBusinessLayerProvider blProvider)
        {
            _controllerFactory = controllerFactory;
            _commandFactory = commandFactory;
            _blProvider = blProvider;
        }

        public void Run(string[] args)
        {
            // Pins number and date formatting on this thread to the invariant culture, whatever
            // the machine's regional settings are.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;

            var arguments = parseArguments(args);
            // Must follow parseArguments because it reads the "log" and "logtostdout" keys, and
            // must precede the first Log call so that the level and appenders are already in
            // effect.
            configureLogger(arguments);

            // Flags given without a value are shown as the bare key rather than "key=".
            Log.Info("Running LORVIVIO tool with parameters {0}", string.Join(";", arguments
                .Select(kv => kv.Value == string.Empty ? kv.Key : string.Format("{0}={1}", kv.Key, kv.Value)).ToList()));

            IController controller = null;
            try
            {
                // Controller creation sits inside the try, so a bad argument set is logged and
                // printed instead of escaping Main.
                controller = _controllerFactory.CreateController(arguments);
                controller.CommandReceived += handleCommand;
                controller.Run();
            }
            catch (Exception e)
            {
                Log.Error(e, "Exception while running lorvivio tool");
                Console.WriteLine("Error: {0}", e.Message);
            }
            finally
            {
                // The controller stays null when CreateController throws, so it is unsubscribed
                // and disposed only if it was actually created.
                if (controller != null)
                {
                    controller.CommandReceived -= handleCommand;
                    (controller as IDisposable)?.Dispose();
                }
            }
        }

        private void handleCommand(object sender, CommandReceivedEventArgs eventArgs)
        {
            try
            {
                // A null parsed command is answered with Finished instead of being sent to the
                // command factory.
                if (eventArgs.ParsedCommand == null)
                {
                    eventArgs.Result = new CommandResult(ECommandResult.Finished);
                    return;
                }

                var commandParameters = string.Join(";", eventArgs.ParsedCommand.ToPlainDictionary().Select(kv => string.Format("{0}={1}", kv.Key, kv.Value)).ToList());
                Log.Debug("Executing command {0}: type '{1}', id '{2}', pid '{3}', verb '{4}', parameters : '{5}'", eventArgs.ParsedCommand.CommandName,
                    eventArgs.ParsedCommand.ObjectType, eventArgs.ParsedCommand.ObjectId, eventArgs.ParsedCommand.ParentId,
                    eventArgs.ParsedCommand.Verb, commandParameters);

                // Any exception from the factory or from Execute falls to the catch below and
                // becomes a CriticalError result.
                var command = _commandFactory.CreateCommand(eventArgs.ParsedCommand);
                eventArgs.Result = command.Execute(_blProvider);
            }
            catch (Exception e)
            {
                Log.Error(e, "Internal error while executing command");
                eventArgs.Result = new CommandResult(ECommandResult.CriticalError, "Internal error while executing command");
            }

            var resultDescription = string.Format("Execution result: {0}, message '{1}'", eventArgs.Result.Result, eventArgs.Result.Message);
            // Successful results are logged at Trace and all others at Debug, so failures show up
            // at a less verbose level than successes.
            if (eventArgs.Result.Result == ECommandResult.Success)
            {
                Log.Trace(resultDescription);
            }
            else
            {
                Log.Debug(resultDescription);
            }
        }

        /// <summary>
        /// Each argument becomes one entry with a lowercased key and an untouched value:
        /// "--Log=Debug" gives ["log"]="Debug", and "-logToStdOut" gives ["logtostdout"]="". A
        /// repeated key keeps the last value it was given.
        /// </summary>
        private Dictionary<string, string> parseArguments(string[] args)
        {
            var result = new Dictionary<string, string>();
            foreach (var argument in args)
            {
                var match = PARAMETER_REGEX.Match(argument);
                if (match.Success)
                {
                    result[match.Groups[1].Value.ToLower()] = match.Groups[2].Value;
                }
                else
                {
                    result[argument.TrimStart('-').ToLower()] = string.Empty;
                }
            }

            return result;
        }

        private void configureLogger(Dictionary<string, string> arguments)
        {
            string loggerLevel;
            // The level is stored uppercased on the provider; when "log" is absent, the provider's
            // existing LoggerLevel is used unchanged.
            if (arguments.TryGetValue("log", out loggerLevel))
            {
                _blProvider.LoggerLevel = loggerLevel.ToUpper();
            }

            // Appenders come from the application's XML configuration, and the root level read
            // from it is then overridden by the provider's level.
            XmlConfigurator.Configure();
            var hierarchy = LogManager.GetRepository() as Hierarchy;
            hierarchy.Root.Level = getLoggerLevel(_blProvider.LoggerLevel);

            var logFilePath = PathHelper.GetLogFileFullPath("lorvivio.log");

            var logDirectory = Path.GetDirectoryName(logFilePath);
            if (!Directory.Exists(logDirectory))
            {
                Directory.CreateDirectory(logDirectory);
            }

            var logToStdOut = arguments.ContainsKey("logtostdout");

            // Every file appender is pointed at lorvivio.log, and ActivateOptions makes the new path
            // take effect. With "logtostdout" the file appenders also get a DenyAllFilter, so
            // nothing reaches the file.
            foreach (var fileAppender in hierarchy.Root.Appenders.OfType<FileAppender>())
            {
                fileAppender.File = logFilePath;
                fileAppender.ActivateOptions();

                if (logToStdOut)
                {
                    fileAppender.AddFilter(new DenyAllFilter());
                }
            }

            // Without "logtostdout" the console appenders are silenced instead, so output goes
            // either to the file or to the console, never both.
            if (!logToStdOut)
            {
                foreach (var consoleAppender in hierarchy.Root.Appenders.OfType<ConsoleAppender>())
                {
                    consoleAppender.AddFilter(new DenyAllFilter());
                    consoleAppender.ActivateOptions();
                }
            }

            // Exceptions that escape every handler in the process are still written to the log at
            // Fatal level.
            AppDomain.CurrentDomain.UnhandledException += currentDomainOnUnhandledException;
        }

        private void currentDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs unhandledExceptionEventArgs)
        {
            Log.Fatal("Unhandled exception: {0}", unhandledExceptionEventArgs.ExceptionObject);
        }

        /// <summary>
        /// Matching ignores case, and any unlisted name maps to Off: "debug" gives Debug, while
        /// "error" or "fatal" turns logging off.
        /// </summary>
        private static Level getLoggerLevel(string loggerLevel)
        {
            switch (loggerLevel.ToUpper())
            {
                case "WARN":
                    return Level.Warn;
                case "INFO":
                    return Level.Info;
                case "DEBUG":
                    return Level.Debug;
                case "TRACE":
                    return Level.Trace;
                default:
                    return Level.Off;
            }
        }

        #region Fields

        private readonly IControllerFactory _controllerFactory;
        private readonly ICommandFactory _commandFactory;
        private readonly IBusinessLayerProvider _blProvider;

        #endregion
    }
}
