using System;
using System.IO;
using NUnit.Framework;

namespace Tests
{
    [TestFixture]
    public class WatermarkCheckTests
    {
        [Test]
        public void APickedFileIsCheckedThroughCmdTool()
        {
            var dir = Programs.TempDir();
            var file = Path.Combine(dir, "frame.jpg");
            File.WriteAllText(file, "exported frame");
            string output;
            Programs.Run("watermark.exe", "-s " + file + " -S WATERMARK_SECRET_PLACEHOLDER", dir, dir, out output);
            var current = Environment.CurrentDirectory;
            // CmdTool.exe and watermark.exe are started by name, from the installed folder.
            Environment.CurrentDirectory = Programs.BinDir;
            try
            {
                using (var form = new DRAREREX.Application.WatermarkCheck.Form1())
                {
                    Assert.That(Programs.Call(form, "verifySign", file), Is.True);
                    File.AppendAllText(file, "x");
                    Assert.That(Programs.Call(form, "verifySign", file), Is.False);
                }
            }
            finally
            {
                Environment.CurrentDirectory = current;
                Directory.Delete(dir, true);
            }
        }
    }
}
