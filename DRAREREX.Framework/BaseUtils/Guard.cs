using System;
using DRAREREX.Framework.BaseUtils.Logging;

namespace DRAREREX.Framework.BaseUtils
{
    public static class Guard
    {
        /// <summary>Returns the value; a null one throws ArgumentNullException naming the argument.</summary>
        public static T ArgumentNotNull<T>(this T value, string argumentName)
        {
            if (value == null)
                throw new ArgumentNullException(argumentName);
            return value;
        }

        /// <summary>Returns the value; a null or empty one throws ArgumentException naming the argument.</summary>
        public static string ArgumentNotNullOrEmpty(this string value, string argumentName)
        {
            if (string.IsNullOrEmpty(value))
                throw new ArgumentException("The value must not be null or empty.", argumentName);
            return value;
        }

        /// <summary>Logs a check that failed (a state the code does not expect) as an error; the caller goes on.</summary>
        public static void LogAndFail(string format, params object[] args)
        {
            Log.Error("[Guard]: " + format, args);
        }

        /// <summary>Logs a value that the caller does not handle (a switch's default).</summary>
        public static void LogAndFailValueNotSupported<T>(T value, string where)
        {
            LogAndFail("{0}: the value {1} is not supported", where, value);
        }

        /// <summary>Logs the message as a failed check when the condition is false; returns the condition.</summary>
        public static bool Verify(bool condition, string message)
        {
            if (!condition)
                LogAndFail(message);
            return condition;
        }

        /// <summary>Logs an exception that the caller handles and goes on from.</summary>
        public static void RegisterException(Exception ex, string message)
        {
            Log.Error(ex, message);
        }

        /// <summary>Logs the message and throws it as a T.</summary>
        public static void ThrowException<T>(string message) where T : Exception
        {
            Log.Error(message);
            throw (T)Activator.CreateInstance(typeof(T), message);
        }
    }
}
