/*
 * Runs one external command with no window and collects its standard output and error line by line
 * through asynchronous events. It then logs both and can append their combined text to a report
 * file. The two handlers fill shared builders and signal a wait handle when their stream ends.
 * Execute waits for the process and for both signals before it reads the builders, so no late line
 * is lost. Failures are logged, never thrown.
 */
using System;
using System.IO;
using Microsoft.Deployment.WindowsInstaller;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;

namespace ZenteTix
{
    public class ExecuteProcessHelper
    {
        /// <summary>
        /// The output handler sets this when standard output ends. Execute creates and disposes it
        /// around each run.
        /// </summary>
        private System.Threading.AutoResetEvent _outputWaitHandle;
        private System.Threading.AutoResetEvent _errorWaitHandle;
        private System.Text.StringBuilder _processOut;
        private System.Text.StringBuilder _processErr;
        /// <summary>
        /// Holds standard output and standard error interleaved in arrival order. This is the text
        /// written to the report file.
        /// </summary>
        private System.Text.StringBuilder _processLogOut;

        private string _outputFilePath;

        public ExecuteProcessHelper(string outputFilePath = "")
        {
            // Init fields
            _processOut = new System.Text.StringBuilder();
            // The builders are created once and cleared at the start of each run.
            _processErr = new System.Text.StringBuilder();
            _processLogOut = new System.Text.StringBuilder();
            _outputFilePath = outputFilePath;
        }


        /// <summary>
        /// Execute process
        /// </summary>
        /// <param name="command">Is required</param>
        /// <param name="arguments">Null is ok</param>

        public void Execute(string command, string workingDirectory, string arguments = null, Session loggingSession = null)
        {
            // command is a format string whose {0} becomes workingDirectory; for example,
            // "{0}\setup.exe" with "C:\Drv" gives "C:\Drv\setup.exe". A command with other braces
            // throws FormatException here, before the try.
            string cmd = String.Format(command, workingDirectory);

            CommonHelper.Log(loggingSession, cmd + (String.IsNullOrEmpty(arguments) ? (String.Empty) : (" " + arguments)) );

            try
            {
                _processOut.Length = 0;
                _processErr.Length = 0;
                _processLogOut.Length = 0;

                using (System.Diagnostics.Process process = new System.Diagnostics.Process())
                {
                process.StartInfo.FileName = cmd; //Command Line 
                if (!String.IsNullOrEmpty(arguments)) process.StartInfo.Arguments = arguments;
                            
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Minimized;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.WorkingDirectory = workingDirectory;

                using (_outputWaitHandle = new System.Threading.AutoResetEvent(false))
                {
                    using (_errorWaitHandle = new System.Threading.AutoResetEvent(false))
                    {
                        process.OutputDataReceived += new System.Diagnostics.DataReceivedEventHandler(process_OutputDataReceived);
                        process.ErrorDataReceived += new System.Diagnostics.DataReceivedEventHandler(process_ErrorDataReceived);

                        process.Start();
                        process.BeginOutputReadLine();
                        process.BeginErrorReadLine();

                        // WaitForExit can return before the last asynchronous lines arrive. The
                        // waits below block until each handler has seen its end-of-stream null.
                        process.WaitForExit();
                        
                        _outputWaitHandle.WaitOne();
                        _errorWaitHandle.WaitOne();

                        // Removing new delegate instances works because delegate equality compares
                        // both the target and the method.
                        process.OutputDataReceived -= new System.Diagnostics.DataReceivedEventHandler(process_OutputDataReceived);
                        process.ErrorDataReceived -= new System.Diagnostics.DataReceivedEventHandler(process_ErrorDataReceived);

                        //Log output
                        if (_processOut.Length > 0)
                        {
                            CommonHelper.Log(loggingSession, "Output is:" + _processOut);
                        }
                        //Log Error
                        if (_processErr.Length > 0)
                        {
                            CommonHelper.Log(loggingSession, "Error is:" + _processErr);
                        }

                        //Append Output and writes Error into file in case of report
                        if ((_outputFilePath != null) && (_outputFilePath.CompareTo(string.Empty) != 0))
                        {
                            try
                            {
                                using (StreamWriter sw = File.AppendText(_outputFilePath))
                                {
                                    sw.Write(_processLogOut.ToString());
                                }
                            }
                            catch (Exception exc)
                            {
                                CommonHelper.Log(loggingSession, "Error writing to process log file. File path is:" + _outputFilePath + ". Exception: " + exc.Message);
                            }
                        }
                    }
                }
                }
            }
            catch (Exception exc)
            {
                // Any start failure, such as a missing executable, is only logged. The caller gets
                // neither an exit code nor an error.
                CommonHelper.Log(loggingSession, exc.Message);
            }
        }

        void process_OutputDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            // A null Data value marks the end of the stream.
            if (e.Data == null)
                _outputWaitHandle.Set();
            else
            {
                // AppendLine adds its own line break after the explicit "\n", so each line ends in
                // "\n" plus Environment.NewLine; for example, "ok" becomes "ok\n\r\n".
                _processOut.AppendLine(e.Data + "\n");
                lock (_processLogOut)
                {
                    _processLogOut.AppendLine(e.Data + "\n");
                }
            }
        }

        void process_ErrorDataReceived(object sender, System.Diagnostics.DataReceivedEventArgs e)
        {
            if (e.Data == null)
                _errorWaitHandle.Set();
            else
            {
                _processErr.AppendLine(e.Data + "\n");
                lock (_processLogOut)
                {
                    _processLogOut.AppendLine(e.Data + "\n");
                }
            }
        }
    } // end of class
}
