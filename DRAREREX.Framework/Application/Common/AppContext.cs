using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using DRAREREX.Framework.BaseUtils;

namespace DRAREREX.Application.Common
{
    /// <summary>
    /// The programs' application context. Issue 15 (030 LicenseTool) holds here only the two statics the licence
    /// tool calls; 001's issue writes the client's context in this file (take that one where the two meet).
    /// </summary>
    public class AppContext : ApplicationContext
    {
        /// <summary>Names the current thread after the program, for its log.</summary>
        public static void RenameCurrentThread()
        {
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = Process.GetCurrentProcess().ProcessName;
        }

        /// <summary>Raises the priority of the program's process; where the system refuses, the refusal is logged.</summary>
        public static void SetCurrentProcessHighPriority()
        {
            try
            {
                using (var process = Process.GetCurrentProcess())
                    process.PriorityClass = ProcessPriorityClass.High;
            }
            catch (Exception ex)
            {
                Guard.RegisterException(ex, "[AppContext]: Cannot raise the process priority");
            }
        }
    }
}
