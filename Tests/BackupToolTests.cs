// 002 BackupTool: its jobs through the wizard as Main joins it (the view, the controller, the states
// factory, the login state first), against the server stand-in that ServerSetUp starts, with ngpsh's stand-in run
// from bin/ (the current folder); message boxes are read and closed as they come.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DRAREREX.Application.BackupTool;
using DRAREREX.Application.BackupTool.Contracts;
using DRAREREX.Application.BackupTool.Factory;
using DRAREREX.Application.BackupTool.Pages;
using DRAREREX.Application.BackupTool.States;
using DRAREREX.Application.Common;
using DRAREREX.BusinessLayer.Utility;
using DRAREREX.Framework.BaseUtils.WindowsRegistry;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.Utility.Wizard.Contracts;
using DRAREREX.Framework.UI.WinFormControls.BackupTool;
using DRAREREX.Framework.Utility.DependencyInjector;
using garvito.ngp.BusinessLayer;
using NUnit.Framework;
using IState = DRAREREX.Application.BackupTool.Contracts.IState;

namespace Tests
{
    [TestFixture]
    public class BackupToolTests : ServiceOptsFixture
    {
        private string _dataHome, _currentDirectory, _folder;
        private WinFormControlAppearanceSetter _appearance;
        private BackupWizardView _view;
        private StatesFactory _factory;
        private WizardController _controller;
        private readonly List<string> _messages = new List<string>();
        private System.Windows.Forms.Timer _closer;

        [TestFixtureSetUp]
        public void StartLikeMain()
        {
            _dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Programs.TempDir());
            _currentDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Programs.BinDir;

            var settings = AppRunInitializer.InitConfigurationStorage(false);
            _appearance = new WinFormControlAppearanceSetter(AppRunInitializer.InitThemeManager(settings), "");
            ServiceLocator.RegisterInstance(new HostNamesList());

            // message boxes (the licence tool's framework's MessageForm) are read and closed
            _closer = new System.Windows.Forms.Timer { Interval = 200 };
            _closer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageForm").ToList())
                {
                    _messages.Add(string.Join(" ", Programs.Descendants(form).Select(c => c.Text)));
                    form.Close();
                }
            };
            _closer.Start();
        }

        [TestFixtureTearDown]
        public void Stop()
        {
            _closer.Stop();
            var facade = ServiceLocator.GetInstanceOrDefault<IBackupBusinessLayerFacade>();
            if (facade != null)
                facade.Dispose();
            if (_view != null)
                _view.Close();
            Environment.CurrentDirectory = _currentDirectory;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
        }

        [SetUp]
        public void NewFolder()
        {
            _folder = Programs.TempDir();
            _messages.Clear();
        }

        private void next()
        {
            ((Button)typeof(DRAREREX.Framework.UI.WinFormControls.LicenseTool.LicenseWizardView)
                .GetField("_nextButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_view)).PerformClick();
        }

        private IState state { get { return _controller.State; } }

        private T page<T>() { return (T)(object)((IPage)_view.Page).Content; }

        /// <summary>Main's start (a new window, states factory and controller), then a sign-in; the mode choice it leads to.</summary>
        private ChooseModeState signIn(string password = "admin")
        {
            if (_view != null)
                _view.Close();
            _view = new BackupWizardView(ServiceLocator.GetInstance<DRAREREX.Framework.UI.Contracts.ThemeManagement.IThemeManager>(), "", _appearance);
            ServiceLocator.RegisterInstance<IWizardView>(_view);
            ServiceLocator.RegisterInstance<ISynchronizeInvoke>(_view);
            ServiceLocator.RegisterInstance(TaskScheduler.FromCurrentSynchronizationContext());
            _view.Show();
            _factory = new StatesFactory(_appearance);
            _controller = new WizardController(_view, _factory.GetLoginState());
            var login = page<LoginPage>();
            login.HostName = "127.0.0.1:" + Environment.GetEnvironmentVariable("NGP_PORT_BASE");
            login.UserName = "admin";
            login.Password = password;
            next();
            return state as ChooseModeState;
        }

        private IHost node { get { return _factory.BusinessLayerFacade.Root.Domain.SponsorNode; } }

        private void choose(WorkingMode mode)
        {
            typeof(ChooseModePage).GetField("_workingMode", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page<ChooseModePage>(), mode);
            next();
        }

        private string result { get { return Programs.Field<Label>(page<OperationResultPage>(), "_statusLabel").Text; } }

        /// <summary>Backs the node up into the test's folder through the backup page; the version folder made.</summary>
        private string backup()
        {
            signIn();
            choose(WorkingMode.Backup);
            var backupPage = page<BackupPage>();
            Programs.Field<TextBox>(backupPage, "_textFolder").Text = _folder;
            Programs.Field<CheckedListBox>(backupPage, "_checkedListBox").SetItemChecked(0, true);
            next();
            Assert.That(result, Is.EqualTo(StringResources.BackupTool_Backup_OperationResult_Ok));
            return Directory.GetDirectories(_folder).Single();
        }

        /// <summary>Restores the only version in the folder for its server, through the restore page; whether the page took it for JSON.</summary>
        private bool restore(string folder)
        {
            signIn();
            choose(WorkingMode.Restore);
            var restorePage = page<RestorePage>();
            Programs.Field<TextBox>(restorePage, "_textFolder").Text = folder;
            Programs.Field<ListBox>(restorePage, "_listFiles").SelectedIndex = 0;
            Programs.Field<CheckedListBox>(restorePage, "_listServers").SetItemChecked(0, true);
            bool isJson = restorePage.IsJSON;
            next();
            return isJson;
        }

        [Test]
        public void LoginRefusesAWrongPasswordAndLeadsTheAdministratorToTheModes()
        {
            Assert.IsNull(signIn("wrong"));
            Assert.That(state, Is.InstanceOf<LoginState>());
            Assert.That(_messages.Single(), Is.StringContaining(StringResources.ConnectionForm_InvalidUserNameOrPassword));

            page<LoginPage>().Password = "admin";
            next();
            var modes = state as ChooseModeState;
            Assert.IsNotNull(modes);
            Assert.That(page<ChooseModePage>().HeaderDescription, Is.StringContaining(StringResources.BackupTool_Mode_NumberOfHosts + ": 1"));
            Assert.That(page<ChooseModePage>().GetWorkingMode(), Is.EqualTo(WorkingMode.Backup));
        }

        [Test]
        public void BackupWritesTheNodesObjectsAndRestoreBringsADeletedOneBack()
        {
            signIn();
            BusinessLayerJobsTests.CreateVirtualDevice(node, "Backup test device");
            string version = backup();
            string json = File.ReadAllText(Path.Combine(version, node.Name + ".json"));
            Assert.That(json, Is.StringContaining("Backup test device"));

            node.IpDevices.Delete(node.IpDevices.First(d => d.DisplayName == "Backup test device"));   // the node of the backup's sign-in
            Programs.WaitFor(() => !node.IpDevices.Any(d => d.DisplayName == "Backup test device"));
            restore(_folder);
            Assert.That(result, Is.EqualTo(StringResources.BackupTool_Restore_OperationResult_Ok));
            Programs.WaitFor(() => node.IpDevices.Any(d => d.DisplayName == "Backup test device"));
            signIn();   // a new connection lists it once
            Assert.AreEqual(1, node.IpDevices.Count(d => d.DisplayName == "Backup test device"));
            node.IpDevices.Delete(node.IpDevices.First(d => d.DisplayName == "Backup test device"));
        }

        [Test]
        public void ABackupThatThrowsIsReportedFailed()
        {
            signIn();
            choose(WorkingMode.Backup);
            var backupPage = page<BackupPage>();
            Programs.Field<TextBox>(backupPage, "_textFolder").Text = "";
            Programs.Field<CheckedListBox>(backupPage, "_checkedListBox").SetItemChecked(0, true);
            next();
            Assert.That(result, Is.StringStarting(StringResources.BackupTool_Backup_OperationResult_Failed));
        }

        [Test]
        public void OldFormatRestoreAndRevertGoThroughNgpsh()
        {
            signIn();
            var device = BusinessLayerJobsTests.CreateVirtualDevice(node, "Old format device");
            // an old-format backup: the node's configuration manager's blob, as a file named by the node
            var ns = (omg.org.CosNaming.NamingContextExt)Ch.Elca.Iiop.CorbaInit.GetInit().GetNameService(_factory.BusinessLayerFacade.Url);
            var blob = ((garvito.ru.InfraServer.ConfigManager)ns.resolve_str("hosts/" + node.Name + "/ConfigManagement/Manager")).Backup();
            long length; string hash, algo;
            blob.GetInfo(out length, out hash, out algo);
            string version = Path.Combine(_folder, "20240102T030405");
            Directory.CreateDirectory(version);
            File.WriteAllBytes(Path.Combine(version, node.Name), blob.GetContent(0, (int)length));
            node.IpDevices.Delete(device);
            Programs.WaitFor(() => !node.IpDevices.Any(d => d.DisplayName == "Old format device"));

            Assert.IsFalse(restore(_folder));
            Assert.That(result, Is.EqualTo(StringResources.BackupTool_Restore_OperationResult_Ok));
            signIn();
            Programs.WaitFor(() => node.IpDevices.Any(d => d.DisplayName == "Old format device"));

            // revert to the revision the restore replaced: the device is gone again
            choose(WorkingMode.Revert);
            var revisions = Programs.Field<ListBox>(page<RevertPage>(), "_listRevisions");
            Assert.That(revisions.Items[0], Is.StringContaining("Empty configuration"));
            revisions.SelectedIndex = revisions.Items.Count - 2;
            next();
            Assert.That(result, Is.EqualTo(StringResources.BackupTool_Revert_OperationResult_Ok));
            signIn();
            Programs.WaitFor(() => !node.IpDevices.Any(d => d.DisplayName == "Old format device"));
        }

        [Test]
        public void RenameWritesTheNewNodeNameAndEndsWithoutTheHostServiceUnderMono()
        {
            signIn();
            RegistryHelper.SetNGPNTServiceOpts("--ngp-port-base=20111 --ngp-node-name=" + node.Name);
            choose(WorkingMode.Rename);
            var renamePage = page<RenameServerPage>();
            Assert.That(renamePage.CurrentServerName, Is.EqualTo(node.Name));
            Assert.IsFalse(renamePage.IsNextPageAvailable);
            Programs.Field<TextBox>(renamePage, "_domainNameTextBox").Text = "RENAMED";
            next();

            Assert.That(RegistryHelper.GetNGPNTServiceOpts(), Is.EqualTo("--ngp-port-base=20111 --ngp-node-name=RENAMED"));
            Assert.That(_messages.Single(), Is.StringContaining(StringResources.BackupTool_RenameNotComplete));
            Assert.That(result, Is.EqualTo(StringResources.BackupTool_RenameServerStatusOk));
        }

        [Test]
        public void AnEmptyOrUnfinishedChoiceKeepsNextOff()
        {
            signIn();
            choose(WorkingMode.Restore);
            var restorePage = page<RestorePage>();
            Programs.Field<TextBox>(restorePage, "_textFolder").Text = "";
            Assert.IsFalse(restorePage.IsNextPageAvailable);
            Assert.That(restorePage.Path, Is.Empty);

            // a version chosen, but no server: still off
            Directory.CreateDirectory(Path.Combine(_folder, "20240102T030405"));
            File.WriteAllText(Path.Combine(_folder, "20240102T030405", node.Name + ".json"), "{}");
            Programs.Field<TextBox>(restorePage, "_textFolder").Text = _folder;
            Programs.Field<ListBox>(restorePage, "_listFiles").SelectedIndex = 0;
            Assert.IsTrue(restorePage.IsJSON);
            Assert.IsFalse(restorePage.IsNextPageAvailable);
        }

        [Test]
        public void AFailedRestoreShowsNgpshsErrorAndTheResultLeadsBackToTheModes()
        {
            signIn();
            string version = Path.Combine(_folder, "20240102T030405");
            Directory.CreateDirectory(version);
            File.WriteAllText(Path.Combine(version, node.Name + ".json"), "{ not JSON");
            restore(_folder);
            Assert.That(result, Is.StringStarting(StringResources.BackupTool_Restore_OperationResult_Failed));
            Assert.That(result, Is.StringContaining("ngpsh"));

            var back = state.GetNextState();
            Assert.That(back, Is.InstanceOf<ChooseModeState>());
            Assert.That(back.GetPreviousState(), Is.InstanceOf<LoginState>());
        }

        [Test]
        public void WithoutAConnectedFacadeOnlyARestoreIsOffered()
        {
            var modes = new ChooseModePage(null);
            Assert.That(modes.GetWorkingMode(), Is.EqualTo(WorkingMode.Restore));
            Assert.IsFalse(Programs.Field<RadioButton>(modes, "_backupButton").Enabled);
            Assert.IsFalse(Programs.Field<RadioButton>(modes, "_revertButton").Enabled);
            Assert.That(modes.HeaderDescription, Is.EqualTo(StringResources.BackupTool_Mode_DomainUnavailable));
        }

        [Test]
        public void RevisionsStartAtTheLastInfrastructureCommit()
        {
            signIn();
            choose(WorkingMode.Revert);
            var revisions = new List<DRAREREX.Framework.Utility.Pair<string, string>>();
            var lines = string.Join("\n", new[] { "    rev:1 1700000000", "    rev:2 1700000100", "    rev:3 1700000200" }
                .Select(l => l.PadRight(40) + (l.Contains("rev:2") ? "last infraService: PortDiscovery.0" : "a change")));
            Programs.Call(state, "doLoadRevisionsBody", lines + "\n--> rev:4 1700000300".PadRight(41) + "latest", revisions);
            Assert.That(revisions.Select(r => r.First), Is.EqualTo(new[] { "2", "3", "4" }));
            Assert.That(revisions[0].Second, Is.StringEnding("Empty configuration"));
            Assert.That(revisions[2].Second, Is.StringEnding("latest"));
        }
    }
}
