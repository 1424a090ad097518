using System.Diagnostics;
using System.IO;
using NUnit.Framework;

namespace Tests
{
    [TestFixture]
    public class SafeModeTests
    {
        [Test]
        public void StartsTheClientInSafeModeOverTheSoftwareOpenGl()
        {
            var dir = Programs.TempDir();
            foreach (var file in Directory.GetFiles(Programs.BinDir, "*.dll"))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            File.Copy(Path.Combine(Programs.BinDir, "gui_safe_mode.exe"), Path.Combine(dir, "gui_safe_mode.exe"));
            Directory.CreateDirectory(Path.Combine(dir, "ogl"));
            File.Copy(Path.Combine(Programs.BinDir, "ogl", "opengl32.dll"), Path.Combine(dir, "ogl", "opengl32.dll"));
            // Stands in for the client: records its command line and whether the safe-mode DLL is in place.
            File.WriteAllText(Path.Combine(dir, "Arkiv.exe"), "#!/bin/sh\necho \"$*\" > run.txt\nls opengl32.dll >> run.txt\n");
            Process.Start("chmod", "+x " + dir + "/Arkiv.exe " + dir + "/gui_safe_mode.exe").WaitForExit();

            string output;
            Assert.That(Programs.Run(Path.Combine(dir, "gui_safe_mode.exe"), "--login admin", "/", dir, out output), Is.EqualTo(0));

            Assert.That(File.ReadAllLines(Path.Combine(dir, "run.txt")), Is.EqualTo(new[] { "--login admin --safe --timer_interval 50", "opengl32.dll" }));
            Assert.That(File.Exists(Path.Combine(dir, "opengl32.dll")), Is.False);
            Directory.Delete(dir, true);
        }
    }
}
