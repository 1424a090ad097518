/*
 * Logging contract with five severity levels, each taking a message with or without an exception,
 * plus shutdown and read-only reports of the current level and log path.
 */
using System;

namespace garvito.ngp.Common.Logging
{
    internal interface ILogger
    {
        void Debug(string logEntry);
        void Debug(Exception t, string logEntry);

        void Info(string logEntry);
        void Info(Exception t, string logEntry);

        void Warn(string logEntry);
        void Warn(Exception t, string logEntry);

        void Error(string logEntry);
        void Error(Exception t, string logEntry);

        void Fatal(string logEntry);
        void Fatal(Exception t, string logEntry);

        void Shutdown();

        string CurrentLogLevel { get; }
        string CurrentLogPath { get; }
    }
}
