// the support tool (051): its wizard run as Main joins it (the steps chosen on the first page, the
// collection into the archive, the finish page), -s, and the rules the collection rests on.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using DRAREREX.LanriNix.Support.Contracts;
using DRAREREX.LanriNix.Support.OperationExecuter;
using DRAREREX.LanriNix.Support.Operations;
using DRAREREX.LanriNix.Support.Wizard;
using DRAREREX.LanriNix.Support.Wizard.Page;
using DRAREREX.Framework.UI.Utility.Wizard;
using NUnit.Framework;
using SharpCompress.Archives.SevenZip;

namespace Tests
{
    [TestFixture]
    public class SupportTests
    {
        string _dataHome;
        string _savedDataHome;
        string _archive;

        [SetUp]
        public void SetUp()
        {
            // The tool's temp folder and the client's logs are under the local application data.
            _savedDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            _dataHome = Programs.TempDir();
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        }

        [TearDown]
        public void TearDown()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _savedDataHome);
            Directory.Delete(_dataHome, true);
            if (_archive != null && File.Exists(_archive))
                File.Delete(_archive);
        }

        class Run
        {
            public Dictionary<string, string> Steps = new Dictionary<string, string>();
            public string FinishText, FinishButton;
        }

        // Main's wizard: the view, the controller and the first state; Next on each page once it is enabled,
        // then Finish.
        Run runWizard(Action<SystemInformationPage> choose)
        {
            var run = new Run();
            var view = new WizardView();
            new WizardController(view, new StateFactory().CreateSystemInformationState(null));
            var next = Programs.Field<Button>(view, "_nextButton");
            var finish = Programs.Field<Button>(view, "_finishButton");
            var deadline = DateTime.Now.AddMinutes(2);
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                if (DateTime.Now > deadline)
                {
                    timer.Stop();
                    view.Close();
                }
                else if (view.Page is SystemInformationPage && next.Enabled)
                {
                    choose((SystemInformationPage)view.Page);
                    next.PerformClick();
                }
                else if (view.Page is CollectingLogsPage && next.Enabled)
                {
                    foreach (ListViewItem row in ((CollectingLogsPage)view.Page).ProgressStepTable.Items)
                        run.Steps[row.Text.Substring(row.Text.IndexOf(". ") + 2)] = row.SubItems[1].Text;
                    next.PerformClick();
                }
                else if (view.Page is FinishPage && finish.Visible && finish.Enabled)
                {
                    timer.Stop();
                    run.FinishText = Programs.Field<Label>(view.Page, "_descriptionLabel").Text;
                    run.FinishButton = Programs.Field<Button>(view.Page, "_showArchiveFolderButton").Text;
                    _archive = Programs.Field<string>(view.Page, "_archiveFilePath");
                    finish.PerformClick();
                }
            };
            timer.Start();
            System.Windows.Forms.Application.Run(view);
            return run;
        }

        static void check(SystemInformationPage page, string box, bool value)
        {
            Programs.Field<CheckBox>(page, box).Checked = value;
        }

        void putArchiverIntoUtilityFolder()
        {
            var utility = Path.Combine(_dataHome, "SupportTemp", "Utility");
            Directory.CreateDirectory(utility);
            foreach (var file in new[] { "7za.exe", "ICSharpCode.SharpZipLib.dll" })
                File.Copy(Path.Combine(Programs.BinDir, file), Path.Combine(utility, file));
        }

        [Test]
        public void CollectsTheChosenStepsAndTheClientLogsIntoTheArchive()
        {
            var logs = Path.Combine(_dataHome, "Belnorio", "Arkiv", "Logs");
            Directory.CreateDirectory(logs);
            File.WriteAllText(Path.Combine(logs, "client.log"), "client connected");
            putArchiverIntoUtilityFolder();

            var run = runWizard(page =>
            {
                check(page, "_checkObvetixProcessDumpCollection", false);
                check(page, "_checkObvetixSystemEventLogCollection", true);
            });

            Assert.That(run.Steps.Keys, Has.No.Member("Creating dumps of the product's processes"));
            // pg_dump is not here: the step fails and the wizard goes on.
            Assert.That(run.Steps["Saving the Arkiv event database"], Is.EqualTo("Failed"));
            Assert.That(run.Steps["Copying log and dump files"], Is.StringStarting("Done"));
            Assert.That(run.Steps["Packing the collected information into an archive"], Is.StringStarting("Done"));
            Assert.That(run.FinishButton, Is.EqualTo("Show the archive"));
            Assert.That(run.FinishText, Is.StringContaining(Path.GetFileName(_archive)));
            using (var archive = SevenZipArchive.Open(_archive))
            {
                var log = archive.Entries.Single(entry => entry.Key == "Report/Logs/client.log");
                using (var reader = new StreamReader(log.OpenEntryStream()))
                    Assert.That(reader.ReadToEnd(), Is.EqualTo("client connected"));
            }
        }

        [Test]
        public void WithoutTheArchiveTheFinishPageOffersTheLog()
        {
            var run = runWizard(page => { });

            Assert.That(run.Steps["Packing the collected information into an archive"], Is.EqualTo("Failed"));
            Assert.That(File.Exists(_archive), Is.False);
            Assert.That(run.FinishButton, Is.EqualTo("Open the log"));
        }

        [Test]
        public void SaveListsTheInstalledProgramFiles()
        {
            var install = Path.Combine(_dataHome, "install");
            Directory.CreateDirectory(Path.Combine(install, "bin"));
            File.WriteAllText(Path.Combine(install, "bin", "Arkiv.exe"), "program");
            File.WriteAllText(Path.Combine(install, "bin", "Core.dll"), "library");
            File.WriteAllText(Path.Combine(install, "bin", "readme.txt"), "text");
            var installDir = RegistryHelper.LANRINIX_REGKEY.GetStrValue("InstallDir");
            var saved = installDir.IsExist() ? installDir.GetDataOrStrEmpty() : null;
            var snapshot = Path.Combine(Programs.BinDir, "OriginalFileVersions.xml");
            installDir.SetData(install);
            try
            {
                string output;
                Assert.That(Programs.Run("Support.exe", "-s", Environment.CurrentDirectory, _dataHome, out output), Is.EqualTo(0));

                var files = XDocument.Load(snapshot).Root.Elements("FileInformation")
                    .ToDictionary(file => Path.GetFileName(file.Element("FullPath").Value), file => file.Element("Size").Value);
                Assert.That(files, Is.EquivalentTo(new Dictionary<string, string> { { "Arkiv.exe", "7" }, { "Core.dll", "7" } }));
            }
            finally
            {
                if (saved == null) installDir.Delete(); else installDir.SetData(saved);
                File.Delete(snapshot);
            }
        }

        static List<Type> steps(bool dumps, bool eventDatabase)
        {
            var getOperations = typeof(StateFactory).GetMethod("getOperations", BindingFlags.NonPublic | BindingFlags.Static);
            var settings = new CollectionLogsStateSettings(dumps, eventDatabase, true, true);
            return ((IEnumerable<IOperation>)getOperations.Invoke(null, new object[] { settings, "support.7z" }))
                .Select(operation => operation.GetType()).ToList();
        }

        [Test]
        public void TheChoicesAddTheDumpAndEventDatabaseSteps()
        {
            var all = steps(true, true);
            var none = steps(false, false);

            Assert.That(all.Except(none), Is.EquivalentTo(new[] { typeof(CreateObvetixProcessDumpsOperation), typeof(SaveObvetixSystemEventLogOperation) }));
            Assert.That(steps(false, true).Except(none), Is.EquivalentTo(new[] { typeof(SaveObvetixSystemEventLogOperation) }));
            Assert.That(none.First(), Is.EqualTo(typeof(CreateTempDirectoryOperation)));
            Assert.That(none.Last(), Is.EqualTo(typeof(Compress7ZResultOperation)));
        }

        [Test]
        public void TheFirstPageChoosesTheEventDatabaseAndSelfAnalysisAtFirst()
        {
            using (var page = new SystemInformationPage("1", "2", "3"))
            {
                Assert.That(page.AllowObvetixSystemEventLogCollection, Is.True);
                Assert.That(page.AllowSelfAnalyzeDataCollection, Is.True);
            }
        }

        [Test]
        public void SelfAnalysisWithoutThePrometheusFolderIsDone()
        {
            Assert.That(new SaveSelfAnalyzeOperation(true).Execute().Key, Is.True);
        }

        [Test]
        public void TheModulesListReplacesALongerOneOfAnEarlierRun()
        {
            var report = Path.Combine(_dataHome, "SupportTemp", "Report");
            Directory.CreateDirectory(report);
            var csv = Path.Combine(report, "modules_version.csv");
            File.WriteAllText(csv, "File;Version;Product name;Full path;Size;Created;Modified\n" + string.Join("\n", Enumerable.Repeat("old.dll;1.0;Old;old.dll;1;?;?", 20)));
            var savedSystemRoot = Environment.GetEnvironmentVariable("SystemRoot");
            Environment.SetEnvironmentVariable("SystemRoot", _dataHome);
            try
            {
                Assert.That(new GetModulesInfoOperation().Execute().Key, Is.True);
            }
            finally
            {
                Environment.SetEnvironmentVariable("SystemRoot", savedSystemRoot);
            }

            Assert.That(File.ReadAllLines(csv), Is.EqualTo(new[] { "File;Version;Product name;Full path;Size;Created;Modified" }));
        }

        class Step : AbstractOperation
        {
            readonly Func<bool> _run;

            public Step(string name, Func<bool> run, bool hidden = false)
            {
                Description = name;
                IsHidden = hidden;
                _run = run;
            }

            protected override bool ExecuteOperation() { return _run(); }
        }

        static List<string> watch(OperationsExecuter executer, ManualResetEvent ended)
        {
            var events = new List<string>();
            executer.ExecutionOfOperationStarting += (s, e) => events.Add(e.OperationName);
            executer.ExecutionOfOperationCompleted += (s, e) => events.Add(e.WithWarning ? "failed" : "complete");
            executer.EndOfExecutingBatchOperations += (s, e) => ended.Set();
            return events;
        }

        [Test]
        public void TheExecuterReportsAFailedStepAndGoesOn()
        {
            var ran = new List<string>();
            var executer = new OperationsExecuter(new IOperation[]
            {
                new Step("prepare", () => { ran.Add("prepare"); return false; }, hidden: true),
                new Step("fails", () => { throw new IOException("disk full"); }),
                new Step("not allowed", () => { throw new UnauthorizedAccessException(); }),
                new Step("works", () => { ran.Add("works"); return true; }),
            });
            var ended = new ManualResetEvent(false);
            var events = watch(executer, ended);

            executer.Start();

            Assert.That(ended.WaitOne(10000), Is.True);
            Assert.That(events, Is.EqualTo(new[] { "fails", "failed", "not allowed", "complete", "works", "complete" }));
            Assert.That(ran, Is.EqualTo(new[] { "prepare", "works" }));
        }

        [Test]
        public void StoppingEndsTheBatchAfterTheRunningStep()
        {
            var started = new ManualResetEvent(false);
            var ran = new List<string>();
            var executer = new OperationsExecuter(new IOperation[]
            {
                new Step("running", () => { started.Set(); Thread.Sleep(300); return true; }),
                new Step("next", () => { ran.Add("next"); return true; }),
            });
            var ended = new ManualResetEvent(false);
            var events = watch(executer, ended);

            executer.Start();
            started.WaitOne(10000);
            executer.Stop();

            Assert.That(events, Is.EqualTo(new[] { "running" }));
            Assert.That(ran, Is.Empty);
            Assert.That(ended.WaitOne(0), Is.False);
        }
    }
}
