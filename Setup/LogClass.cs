/*
 * Writes log entries to one text file in append mode, opening the writer on the first write and
 * keeping it open until Shutdown disposes it. Every level method ends in WriteLog with an
 * eight-character prefix, Debug maps to Info and Fatal maps to Error. Exception overloads add the
 * exception text on a new line and pass through the string overload of the same level. The method
 * name in each entry comes from a stack walk, and one failed walk turns stack lookups off for the
 * rest of this object's life.
 */
using DRAREREX.Framework.BaseUtils.Logging;
using System;
using System.Diagnostics;
using System.IO;

namespace Setup
{
    public class LogClass : ILogger
    {
        readonly string _mLogFilePath;
        TextWriter _mLogFileStream;

        /// <summary>
        /// Cleared by GetMethodName after one failed stack walk, so later entries skip the walk and
        /// use a single space as the method name.
        /// </summary>
        private bool _isStackAvailable = true;

        public LogClass(string logFPath)
        {
            _mLogFilePath = logFPath;
        }

        public void Debug(string logEntry)
        {
            // The method name recorded is taken from the stack two frames above GetMethodName, so
            // entries logged through this method are tagged with the name of this delegating
            // method.
            Info(logEntry);
        }
        public void Debug(Exception t, string logEntry)
        {
            Info(t, logEntry);
        }
        public void Info(string logEntry)
        {
            // The prefixes all have the same width, such as "WARNING:" and "ERROR:  ", so the
            // message text lines up across entries.
            WriteLog("        ", logEntry, GetMethodName());
        }
        public void Info(Exception t, string logEntry)
        {
            Info(logEntry + Environment.NewLine + t);
        }
        public void Warn(string logEntry)
        {
            WriteLog("WARNING:", logEntry, GetMethodName());
        }
        public void Warn(Exception t, string logEntry)
        {
            Warn(logEntry + Environment.NewLine + t);
        }
        public void Error(string logEntry)
        {
            WriteLog("ERROR:  ", logEntry, GetMethodName());
        }
        public void Error(Exception t, string logEntry)
        {
            Error(logEntry + Environment.NewLine + t);
        }
        public void Fatal(string logEntry)
        {
            Error(logEntry);
        }
        public void Fatal(Exception t, string logEntry)
        {
            Fatal(logEntry + Environment.NewLine + t);
        }
        /// <summary>
        /// Disposes and clears the writer, and a later write reopens the file in append mode
        /// through getStreamWriter.
        /// </summary>
        public void Shutdown()
        {
            if (_mLogFileStream != null)
            {
                _mLogFileStream.Dispose();
                _mLogFileStream = null;
            }
        }

        public string CurrentLogLevel 
        { 
            get 
            {
                return "ALL";
            } 
        }

        public string CurrentLogDirectory 
        { 
            get 
            {
                return Path.GetDirectoryName(CurrentLogFile);
            } 
        }
        public string CurrentLogFile 
        {
            get 
            {
                return _mLogFilePath;
            } 
        }

        /// <summary>
        /// Returns the whole current stack as text, or a single space when lookups are off or the
        /// walk fails; unlike GetMethodName, a failure here leaves lookups on.
        /// </summary>
        public string GetErrorStack()
        {
            string Result = " ";
            
            try
            {
                if (_isStackAvailable)
                {
                    Result = new System.Diagnostics.StackTrace().ToString();
                }
            }
            catch (Exception ex)
            {
                WriteLog(" ERR:", "Unable to get stack and method name for log. Exception: " + ex.Message, "LogClass.GetErrorStack");
            }
            return Result;
        }


        /// <summary>
        /// Opens the file for appending once and caches the writer; if opening throws, the error is
        /// swallowed and null is returned, so WriteLog drops that entry and the next write tries
        /// again.
        /// </summary>
        TextWriter getStreamWriter()
        {
            if (_mLogFileStream == null)
            {
                try
                {
                    _mLogFileStream = new StreamWriter(_mLogFilePath, true);
                }
                catch
                {
                }
            }
            return _mLogFileStream;
        }

        void WriteLog(string prefix, string str, string methodName)
        {
            TextWriter w = getStreamWriter();
            if (w == null)
                return;
            // The timestamp uses the current culture's default date and time format, followed by
            // the prefix, the method name in parentheses and the message.
            w.WriteLine("[" + System.DateTime.Now + "] " + prefix + " (" + methodName + ") " + str);
            // Flushing after every entry puts it in the file right away instead of waiting for
            // Shutdown.
            w.Flush();
        }

        void WriteLog(string prefix, string str)
        {
            WriteLog(prefix, str, GetMethodName());
        }

        string GetMethodName()
        {
            string Result = " ";

            try
            {
                if (_isStackAvailable)
                {
                    // Frame 0 is this method and frame 1 the level method such as Warn, so frame 2
                    // is normally the code that called the logger.
                    Result = new System.Diagnostics.StackTrace().GetFrame(2).GetMethod().Name;
                }
            }
            catch (Exception ex)
            {
                _isStackAvailable = false;
                // Uses the three-argument WriteLog with a fixed name, so reporting this failure
                // needs no further stack walk.
                WriteLog(" ERR:", "Unable to get stack and method name for log. Exception: " + ex.Message, "LogClass.GetMethodName");
            }
            return Result;
        }
    }
}
