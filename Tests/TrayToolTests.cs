using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using NUnit.Framework;

namespace Tests
{
    [TestFixture]
    public class TrayToolTests
    {
        [Test]
        public void MenuItemsStartTheToolsFromTheProgramsFolder()
        {
            var dir = Programs.TempDir();
            var tools = new[] { "Arkiv", "LicenseTool", "Support", "BackupTool" };
            foreach (var tool in tools)
            {
                // Stands in for the tool: records that it was started from dir.
                File.WriteAllText(Path.Combine(dir, tool + ".exe"), "#!/bin/sh\necho \"$0\" >> " + dir + "/started.txt\n");
                Process.Start("chmod", "+x " + dir + "/" + tool + ".exe").WaitForExit();
            }
            var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", dir);
            try
            {
                using (var form = new DRAREREX.Application.TrayTool.TrayForm())
                {
                    form.GetType().GetField("_path", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, dir);
                    foreach (var item in new[] { "RunClient", "LSActivate", "CollectLogs", "BackupRestore" })
                        Programs.Call(form, "toolStripMenu" + item + "_Click", null, EventArgs.Empty);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            }

            var started = Path.Combine(dir, "started.txt");
            for (int i = 0; i < 50 && (!File.Exists(started) || File.ReadAllLines(started).Length < tools.Length); i++)
                Thread.Sleep(100);
            Assert.That(File.ReadAllLines(started), Is.EquivalentTo(tools.Select(t => Path.Combine(dir, t + ".exe"))));
            Directory.Delete(dir, true);
        }
    }
}
