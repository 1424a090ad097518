using System;
using System.Reflection;
using CommandLine;
using DRAREREX.Framework.BaseUtils.Logging;

namespace DRAREREX.Application.Common.CommandLine
{
    /// <summary>Command lines through CommandLineParser: parse, run, and write back.</summary>
    public static class Helpers
    {
        // Enum values case-insensitive: the options name them in lower case (e.g. MetaValue "get|set" for Get/Set).
        private static readonly Parser _parser = new Parser(s =>
        {
            s.CaseInsensitiveEnumValues = true;
            s.HelpWriter = Console.Error;
        });

        /// <summary>The command line last parsed.</summary>
        public static string CmdLine { get; private set; }

        /// <summary>Parses the options and runs with them; an invalid command line logs it and returns 1.</summary>
        public static int ParseArgsAndRun<T>(this string[] args, Func<T, int> run)
        {
            CmdLine = string.Join(" ", args);
            return _parser.ParseArguments<T>(args).MapResult(run, errors => invalid());
        }

        /// <summary>A command line that starts with T2's verb runs run2; any other runs run1 with T1's options.</summary>
        public static int ParseArgsAndRun<T1, T2>(this string[] args, Func<T1, int> run1, Func<T2, int> run2)
        {
            if (args.Length == 0 || args[0] != typeof(T2).GetCustomAttribute<VerbAttribute>().Name)
                return args.ParseArgsAndRun(run1);
            CmdLine = string.Join(" ", args);
            return _parser.ParseArguments(args, typeof(T2)).MapResult((T2 opts) => run2(opts), errors => invalid());
        }

        /// <summary>The command line that gives these options.</summary>
        public static string ToString<T>(T options)
        {
            return _parser.FormatCommandLine(options);
        }

        public static void LogInfo(string message)
        {
            Log.Info(message);
            Console.WriteLine(message);
        }

        public static void LogError(string message)
        {
            Log.Error(message);
            Console.Error.WriteLine(message);
        }

        private static int invalid()
        {
            LogError("Invalid command line: [" + CmdLine + "]");
            return 1;
        }
    }
}
