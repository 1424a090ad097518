/*
 * Offers static logging calls that drop a message below the shared logger's level, format its
 * text, and prefix it with a class and method name before handing it to that logger. The plain
 * overloads find those names by walking the call stack from the code that called the public
 * method, honoring the two naming attributes. The From overloads take the names as arguments
 * instead. A static constructor builds the regex and the logger once, and every method uses that
 * single instance.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net.Core;
using garvito.ngp.Common.Logging;

namespace garvito.ngp.Common.Logging
{
    public static class Log
    {
        #region Fields

        /// <summary>
        /// Arguments are class name, method name and message; ("Worker", "Run", "started") gives
        /// "[Worker]: Run - started".
        /// </summary>
        private const string MESSAGE_FORMAT = @"[{0}]: {1} - {2}";
        /// <summary>
        /// Matches method names shaped like &lt;Run&gt;b__0, the form anonymous methods and lambdas
        /// take; case is ignored.
        /// </summary>
        private const string ANONYMOUS_NAME_PATTERN = @"<(\w|_)+>b_.+";
        private static readonly Regex _regEx;
        private static readonly Log4NetLogger _logger;
        #endregion

        #region .ctor
        static Log()
        {
            _regEx = new Regex(ANONYMOUS_NAME_PATTERN, RegexOptions.IgnoreCase);
            _logger = new Log4NetLogger();
        }
        #endregion

        public static void Shutdown()
        {
            _logger.Shutdown();
        }

        public static string GetCurrentLogLevel()
        {
            return _logger.CurrentLogLevel;
        }

        public static string GetCurrentLogPath()
        {
            return _logger.CurrentLogPath;
        }

        public static string GetCommonConfigFileName()
        {
            return _logger.ConfigFileName;
        }

     
        #region Methods
        // info
        public static void Info(string format, params object[] args)
        {
            // Returning here when the configured level is above Info skips both the formatting and
            // the stack walk, the costly part; with the level at Warn, Info calls do nothing.
            if (_logger.LogLevel > Level.Info)
                return;
            // string.Format throws FormatException when the format refers to a missing argument,
            // for example "{1}" with only one argument.
            var msg = string.Format(format, args);
            // The name lookup must be called directly from here: it expects this method at frame 1
            // and the user's code at frame 2.
            _logger.Info(insertClassAndMethodName(msg));
        }

        public static void Info(Exception e, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Info)
                return;
            var msg = string.Format(format, args);
            _logger.Info(e, insertClassAndMethodName(msg));
        }

        /// <summary>
        /// The caller supplies the class and method names, so no stack walk happens and the result
        /// does not depend on call depth.
        /// </summary>
        public static void InfoFrom(string className, string methodName, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Info)
                return;
            var msg = string.Format(format, args);
            _logger.Info(string.Format(MESSAGE_FORMAT, className, methodName, msg));
        }

        public static void InfoFrom(string className, string methodName, Exception ex, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Info)
                return;
            var msg = string.Format(format, args);
            _logger.Info(ex, string.Format(MESSAGE_FORMAT, className, methodName, msg));
        }

        // debug
        public static void Debug(string format, params object[] args)
        {
            // Debug sits below Info, so this passes only when the level is Debug or lower, such as
            // Trace.
            if (_logger.LogLevel > Level.Debug)
                return;
            var msg = string.Format(format, args);
            _logger.Debug(insertClassAndMethodName(msg));
        }

        public static void Debug(Exception e, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Debug)
                return;
            var msg = string.Format(format, args);
            _logger.Debug(e, insertClassAndMethodName(msg));
        }

        public static void DebugFrom(string className, string methodName, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Debug)
                return;
            var msg = string.Format(format, args);
            _logger.Debug(string.Format(MESSAGE_FORMAT, className, methodName, msg));
        }

        public static void DebugFrom(string className, string methodName, Exception e, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Debug)
                return;
            var msg = string.Format(format, args);
            _logger.Debug(e, string.Format(MESSAGE_FORMAT, className, methodName, msg));
        }

        // warning
        public static void Warn(string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Warn)
                return;
            var msg = string.Format(format, args);
            _logger.Warn(insertClassAndMethodName(msg));
        }

        public static void Warn(Exception e, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Warn)
                return;
            var msg = string.Format(format, args);
            _logger.Warn(e, insertClassAndMethodName(msg));
        }

        public static void WarnFrom(string className, string methodName, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Warn)
                return;
            var msg = string.Format(format, args);
            _logger.Warn(string.Format(MESSAGE_FORMAT, className, methodName, msg));
        }

        public static void WarnFrom(string className, string methodName, Exception e, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Warn)
                return;
            var msg = string.Format(format, args);
            _logger.Warn(e, string.Format(MESSAGE_FORMAT, className, methodName, msg));
        }

        // error
        public static void Error(Exception e)
        {
            // The exception's Message is used as the text with no format step, so braces in it are
            // kept as written.
            if (_logger.LogLevel > Level.Error)
                return;

            _logger.Error(e, insertClassAndMethodName(e.Message));
        }

        public static void Error(string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Error)
                return;
            var msg = string.Format(format, args);
            _logger.Error(insertClassAndMethodName(msg));
        }

        public static void Error(Exception e, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Error)
                return;
            var msg = string.Format(format, args);
            _logger.Error(e, insertClassAndMethodName(msg));
        }

        public static void ErrorFrom(string className, string methodName, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Error)
                return;
            var msg = string.Format(format, args);
            _logger.Error(string.Format(MESSAGE_FORMAT, className, methodName, msg));
        }

        public static void ErrorFrom(string className, string methodName, Exception e, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Error)
                return;
            var msg = string.Format(format, args);
            _logger.Error(e, string.Format(MESSAGE_FORMAT, className, methodName, msg));
        }

        // fatal
        public static void Fatal(string format, params object[] args)
        {
            // Fatal is the highest of these levels, so the call is dropped only when the logger is
            // set above it, such as Off.
            if (_logger.LogLevel > Level.Fatal)
                return;
            var msg = string.Format(format, args);
            _logger.Fatal(insertClassAndMethodName(msg));
        }

        public static void Fatal(Exception e, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Fatal)
                return;
            var msg = string.Format(format, args);
            _logger.Fatal(e, insertClassAndMethodName(msg));
        }

        public static void FatalFrom(string className, string methodName, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Fatal)
                return;
            var msg = string.Format(format, args);
            _logger.Fatal(string.Format(MESSAGE_FORMAT, className, methodName, msg));
        }

        public static void FatalFrom(string className, string methodName, Exception e, string format, params object[] args)
        {
            if (_logger.LogLevel > Level.Fatal)
                return;
            var msg = string.Format(format, args);
            _logger.Fatal(e, string.Format(MESSAGE_FORMAT, className, methodName, msg));
        }

        // Trace
        public static void Trace(string format, params object[] args)
        {
            // Trace sits below Debug, so this passes only when the level is Trace or lower, such
            // as All.
            if (_logger.LogLevel > Level.Trace)
                return;
            var msg = string.Format(format, args);
            _logger.Trace(insertClassAndMethodName(msg));
        }

        /// <summary>
        /// Builds "[Class]: Method - message" for the code that called a public Log method; a null
        /// or empty message is returned unchanged, with no prefix.
        /// </summary>
        private static string insertClassAndMethodName(string message)
        {
            if (string.IsNullOrEmpty(message))
                return message;

            var className = string.Empty;

            // пытаемся достать информацию из атрибутов текущего метода
            var stackTrace = new StackTrace(true);
            // Frame 0 is this method, frame 1 the public Log method and frame 2 its caller;
            // another call layer between user code and here would shift this index.
            var stackFrame = stackTrace.GetFrame(2);
            var methodBase = stackFrame.GetMethod();
            // With no method for the frame, the message is returned without a prefix.
            if (methodBase == null)
                return message;

            // A naming attribute on the caller supplies both names directly and ends the search.
            var attr = methodBase.GetCustomAttributes(typeof(ReplaceInSearchCallMethodNameLog), true).FirstOrDefault() as ReplaceInSearchCallMethodNameLog;
            if (attr != null)
                return string.Format(MESSAGE_FORMAT, attr.ClassName, attr.MethodName, message);

            var methodName = methodBase.Name;
            if (methodBase.DeclaringType != null)
                className = methodBase.DeclaringType.Name;
            
            // For an anonymous caller, the walk climbs from frame 3 toward a named method. For
            // example, if lambda <Run>b__0 is invoked straight from Worker.Run, the result is
            // "[Worker]: AnonymousMethodFrom 'Run' - msg".
            if (isAnonymousName(methodName))
            {
                for (var i = 3; i < stackTrace.FrameCount; ++i)
                {
                    stackFrame = stackTrace.GetFrame(i);
                    // Frames whose method is not a MethodInfo, such as constructors, are passed
                    // over.
                    var methodInfo = stackFrame.GetMethod() as MethodInfo;
                    if (methodInfo == null)
                        continue;

                    attr = methodInfo.GetCustomAttributes(typeof(ReplaceInSearchCallMethodNameLog), true)
                        .FirstOrDefault() as ReplaceInSearchCallMethodNameLog;
                    // A naming attribute further up replaces both names and stops the walk.
                    if (attr != null)
                    {
                        className = attr.ClassName;
                        methodName = attr.MethodName;
                        break;
                    }

                    // Nested anonymous methods and frames marked with the skip attribute are
                    // passed over, so the search can reach an enclosing named method.
                    bool shouldBeSkipped = isAnonymousName(methodInfo.Name) || methodInfo.GetCustomAttributes(typeof(SkipInSearchCallMethodNameLog), true).Any();
                    if (!shouldBeSkipped)
                    {
                        methodName = string.Format("AnonymousMethodFrom '{0}'", methodInfo.Name);
                        // With no declaring type, the class name keeps the value taken from frame
                        // 2.
                        if (methodInfo.DeclaringType == null)
                            break;

                        className = methodInfo.DeclaringType.Name;
                        break;
                    }
                }
            }

            // If no frame qualified, the anonymous method's own name and declaring type are used.
            return string.Format(MESSAGE_FORMAT, className, methodName, message);
        }

        /// <summary>
        /// Any match anywhere in the name counts, so a name that merely contains the pattern is
        /// treated as anonymous.
        /// </summary>
        private static bool isAnonymousName(string name)
        {
            return _regEx.Matches(name).Count > 0;
        }
        #endregion
    }
}
