/*
 * Holds helpers for the setup program: reading language folders as cultures, bringing another
 * running copy of this program to the front, and asking whether to reboot. The window calls go to
 * user32 through P/Invoke, and the reboot goes through WindowsController.ExitWindows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Setup.WindowsController;

namespace Setup
{
    public class SetupHelpClass
    {
        // Show window constants
        private const int SW_HIDE = 0;
        /// <summary>
        /// Values of the ShowWindow nCmdShow argument; SW_RESTORE is the only one used here.
        /// </summary>
        private const int SW_SHOWNORMAL = 1;
        private const int SW_SHOWMINIMIZED = 2;
        private const int SW_SHOWMAXIMIZED = 3;
        private const int SW_SHOWNOACTIVATE = 4;
        private const int SW_RESTORE = 9;
        private const int SW_SHOWDEFAULT = 10;

        //https://stackoverflow.com/questions/657526/c-sharp-preventing-multiple-application-instances
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);


        /// <summary>
        /// Treats each subfolder name under the path as a culture name; CreateSpecificCulture turns
        /// a neutral name into a specific culture, so a folder "de" gives key "de" with culture
        /// de-DE. Names the runtime rejects are logged and skipped, and a missing folder gives an
        /// empty list.
        /// </summary>
        internal static List<KeyValuePair<string, CultureInfo>> GetCulturesList(string pathToList)
        {
            List<KeyValuePair<string, CultureInfo>> result = new List<KeyValuePair<string, CultureInfo>>();
            if (Directory.Exists(pathToList))
            {
                foreach (string directory in Directory.GetDirectories(pathToList))
                {
                    try
                    {
                        var directoryName = Path.GetFileName(directory);
                        CultureInfo culture = CultureInfo.CreateSpecificCulture(directoryName);
                        result.Add(new KeyValuePair<string, CultureInfo>(directoryName, culture));
                    }
                    catch (Exception ex)
                    {
                        Program.Logger.Warn("Can't create culture " + directory + " Exception: " + ex.Message);
                    }
                }                
            }
            return result;
        }

        //https://stackoverflow.com/questions/657526/c-sharp-preventing-multiple-application-instances
        public static void ActivateFirstInstance()
        {
            // More than one process with this program's name means another copy is running.
            Process[] processes = Process.GetProcessesByName(Process.GetCurrentProcess().ProcessName);
            if (processes.Length > 1) 
            {
                // Get the current instance
                Process currentProcess = Process.GetCurrentProcess();

                //Set id for the first instance (not this one)
                int id = 0;
                // processes[0] is used unless it is this process, then processes[1]; with three or
                // more copies the one picked depends on the order returned, not on start time.
                if (processes[0].Id == currentProcess.Id) // Skip the current one. 
                    id = 1;

                // A process with no main window gives a zero handle here.
                IntPtr hWnd = processes[id].MainWindowHandle; // get the instance handle

                //if minimized -> restore it
                if (IsIconic(hWnd)) // IsIconic determines whether the window is minimized.
                    ShowWindowAsync(hWnd, SW_RESTORE);

                //switch to it
                SetForegroundWindow(hWnd); // Sets the window as the topmost window. 
            }
        }

        // https://ru.stackoverflow.com/q/119825
        public static void ShowRestartDialog(string dialogText)
        {
            // Asks only when Program.BNeedReboot is set; dialogText becomes the caption and the
            // localized RebootRequest string the message.
            if (Program.BNeedReboot)
            {
                if (MessageBox.Show(Program.GetString("RebootRequest"), dialogText, MessageBoxButtons.YesNo, MessageBoxIcon.Warning)
                    == DialogResult.Yes)
                {
                    RebootSystem();
                }
            }
        }

        /// <summary>
        /// A failed reboot is logged with the current stack and is not passed on to the caller.
        /// </summary>
        public static void RebootSystem()
        {
            try
            {
                WindowsController.WindowsController.ExitWindows(RestartOptions.Reboot, true);
            }
            catch (Exception ex)
            {
                Program.Logger.Error("Reboot failed. Exception: " + ex.Message + Environment.NewLine + Program.Logger.GetErrorStack());
            }
        }
    }
}
