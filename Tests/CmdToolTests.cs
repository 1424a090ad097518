using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace Tests
{
    /// <summary>Runs the programs in bin/ as processes, as other programs start them.</summary>
    static class Programs
    {
        public static readonly string BinDir = Path.GetFullPath(Path.Combine(
            Path.GetDirectoryName(new Uri(typeof(Programs).Assembly.CodeBase).LocalPath), ".."));

        /// <summary>Runs bin/exe in workDir with the user's data under dataHome; returns exit code and output.</summary>
        public static int Run(string exe, string args, string workDir, string dataHome, out string output)
        {
            var start = new ProcessStartInfo(Path.Combine(BinDir, exe), args)
            {
                UseShellExecute = false, RedirectStandardOutput = true, WorkingDirectory = workDir
            };
            start.EnvironmentVariables["XDG_DATA_HOME"] = dataHome;
            using (var process = Process.Start(start))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        public static T Field<T>(object target, string field)
        {
            return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>Starts bin/exe (a stand-in) under mono at the port (0: a free one) and waits for its line "readyLine address"; gives the address.</summary>
        public static Process StartStub(string exe, int port, string readyLine, out string address)
        {
            var process = Process.Start(new ProcessStartInfo("mono", "\"" + Path.Combine(BinDir, exe) + "\" --port " + port)
                { UseShellExecute = false, RedirectStandardOutput = true });
            string line;
            while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith(readyLine))
            {
            }
            Assert.IsNotNull(line, exe + " did not start");
            address = line.Substring(readyLine.Length).Trim();
            return process;
        }

        /// <summary>The control's children, theirs and so on, each before its own.</summary>
        public static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        /// <summary>Waits up to 10 s for the condition, handling the windows' messages meanwhile.</summary>
        public static void WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 100 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(100);
            }
            Assert.IsTrue(condition());
        }

        public static string TempDir()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }
    }

    [TestFixture]
    public class CmdToolTests
    {
        string _dir;
        string _output;

        [SetUp]
        public void SetUp() { _dir = Programs.TempDir(); }

        [TearDown]
        public void TearDown() { Directory.Delete(_dir, true); }

        int cmdTool(string args) { return Programs.Run("CmdTool.exe", args, Programs.BinDir, _dir, out _output); }

        [Test]
        public void WatermarkReturnsTheUtilitysVerdict()
        {
            var file = Path.Combine(_dir, "frame.jpg");
            File.WriteAllText(file, "exported frame");
            Assert.That(Programs.Run("watermark.exe", "-s " + file + " -S WATERMARK_SECRET_PLACEHOLDER", _dir, _dir, out _output), Is.EqualTo(0));
            Assert.That(cmdTool("--watermark " + file), Is.EqualTo(0));

            File.AppendAllText(file, "x");
            Assert.That(cmdTool("--watermark " + file), Is.EqualTo(1));
        }

        [Test]
        public void UserConfigSetIsShownByALaterGet()
        {
            Assert.That(cmdTool("userconfig set CultureName de-DE"), Is.EqualTo(0));
            Assert.That(cmdTool("userconfig get CultureName"), Is.EqualTo(0));
            StringAssert.Contains("CultureName=de-DE", _output);
        }

        [Test]
        public void UserConfigRefusesSetWithoutValueAndOtherProperties()
        {
            Assert.That(cmdTool("userconfig set CultureName"), Is.EqualTo(1));
            Assert.That(cmdTool("userconfig get Theme"), Is.EqualTo(1));
            Assert.That(File.Exists(Path.Combine(_dir, "Belnorio", "Arkiv", "user.config")), Is.False);
        }

        [Test]
        public void AnUnknownOptionRunsNothing()
        {
            Assert.That(cmdTool("--bogus"), Is.EqualTo(1));
            StringAssert.DoesNotContain("Do nothing", _output);
        }
    }
}
