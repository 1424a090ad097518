using System;
using DRAREREX.Framework.BaseUtils.Logging;

namespace DRAREREX.Framework.BaseUtils
{
    public static class Guard
    {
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
