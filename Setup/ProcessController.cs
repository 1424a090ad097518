/*
 * Blocks the calling thread while polling for a process by name, first until it appears and then
 * until it goes away, logging each poll. The constructor stores only the name and not the path
 * argument.
 */
using System.Diagnostics;
using System.Threading;

namespace Setup
{
    class ProcessController
    {
        string _procName { get; set; }

        public ProcessController(string procName, string procPath)
        {
            _procName = procName;
        }

        public void WaitForExit()
        {
            Process[] curProc = Process.GetProcessesByName(_procName);
            Program.Logger.Info("Wait for starting process " + _procName);
            int cnt = 0;
            // First phase: up to 50 polls 100 ms apart, about 5 seconds, ending as soon as exactly
            // one process has the name; zero or several matches keep it polling.
            while (curProc.Length != 1 && cnt < 50)
            {
                Thread.Sleep(100);
                curProc = Process.GetProcessesByName(_procName);
                Program.Logger.Info("process wait : sleep " + cnt.ToString());
                cnt++;
            }

            if (curProc.Length == 1)
            {
                Program.Logger.Info("Waiting process started: " + _procName);
                int forceExit = 0;
                // Second phase: polls once a second while exactly one match exists, and stops
                // after 50000 polls, about 14 hours.
                while (curProc.Length == 1)
                {
                    Thread.Sleep(1000);
                    Program.Logger.Info("process wait : " + curProc.Length.ToString());
                    curProc = Process.GetProcessesByName(_procName);
                    forceExit ++;
                    if (forceExit >= 50000)
                    {
                        break;
                    }
                }
            }
            else
            {
                Program.Logger.Info("Waiting process not started: " + _procName);
            }
        }
    }
}
