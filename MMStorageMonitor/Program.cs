/*
 * The storage monitor's start: connects to a node as the management console does (025's ManagerImpl
 * over the node's endpoints, inside a CORBA reactor) and shows mainForm over it.
 *   MMStorageMonitor.exe [iiop:1.2@host:port]      (default: this machine, port 20111)
 */
using System;
using System.Linq;
using System.Windows.Forms;
using garvito.ngp.Common;
using garvito.ngp.Common.Logging;

namespace MMStorageMonitor
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            string endpoints = args.FirstOrDefault(a => !a.StartsWith("--")) ?? "iiop:1.2@localhost:20111";
            GuiClient.ManagerImpl manager;
            try
            {
                using (CorbaReactor reactor = new CorbaReactor())
                {
                    manager = new GuiClient.ManagerImpl(null, endpoints, new GuiClient.ClientEnvironment("MMStorageMonitor", args), null);
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                MessageBox.Show(e.Message, "MMStorageMonitor", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            Application.Run(new mainForm(manager));
        }
    }
}
