// 030's licence wizard as its Main joins it (the wizard view, the states factory, the controller, the
// framework services), driven page by page against a server stand-in of its own (--port 0: the domain is renamed and
// left here) and the sale service stand-in; LS_tool, the licence service and the sale service refuse. Then the rules
// the jobs rest on: the administrators' check, the activation request's content, the sale service's refusals and the
// sharing out of a serial number's modules among the servers.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DRAREREX.Application.Common;
using DRAREREX.Application.LicenseTool;
using DRAREREX.Application.LicenseTool.BusinessLayer;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.Application.LicenseTool.Services;
using DRAREREX.Application.LicenseTool.States;
using DRAREREX.BusinessLayer.Utility;
using DRAREREX.Framework.UI.ThemeManagement;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.Utility.Wizard;
using DRAREREX.Framework.UI.Utility.Wizard.Contracts;
using DRAREREX.Framework.UI.WinFormControls.LicenseTool;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.DependencyInjector;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using garvito.ngp.Common;
using NUnit.Framework;
using IState = DRAREREX.Application.LicenseTool.Contracts.IState;
using ManualImpl = DRAREREX.Application.LicenseTool.Services.Client.ManualImpl;
using SystemInformation = DRAREREX.Application.LicenseTool.Services.Client.SystemInformation;

[TestFixture]
public class LicenseToolTests
{
    private static readonly string Node = garvito.ngp.Common.Utils.NgpNodeName;
    private readonly List<Process> _stubs = new List<Process>();
    private readonly List<string> _messages = new List<string>();
    private string _endpoints;
    private LicenseWizardView _view;
    private StatesFactory _factory;
    private DRAREREX.Application.LicenseTool.WizardController _controller;
    private Timer _dialogWatcher;

    [TestFixtureSetUp]
    public void StartStubs()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Path.GetTempPath(), "LicenseToolTests." + Process.GetCurrentProcess().Id));
        _endpoints = "iiop:1.2@127.0.0.1:" + startStub("NgpServerStub.exe", "NgpServerStub listening on");
        Environment.SetEnvironmentVariable("SALE_SERVICE_URL", startStub("SaleServiceStub.exe", "SaleServiceStub: listening on"));
        ServiceLocator.RegisterInstance(AppRunInitializer.InitConfigurationStorage(false));
    }

    [TestFixtureTearDown]
    public void StopStubs()
    {
        foreach (var stub in _stubs.Where(o => !o.HasExited))
            stub.Kill();
    }

    /// <summary>The wizard as Program.Main builds it: its view registered, the host list, the factory and the controller.</summary>
    [SetUp]
    public void OpenWizard()
    {
        var themeManager = new ThemeManager();
        var appearanceSetter = new WinFormControlAppearanceSetter(themeManager, "test");
        _view = new LicenseWizardView(themeManager, "test", appearanceSetter);
        ServiceLocator.RegisterInstance<ISynchronizeInvoke>(_view);
        ServiceLocator.RegisterInstance<IWizardView>(_view);
        ServiceLocator.RegisterInstance(TaskScheduler.FromCurrentSynchronizationContext());
        ServiceLocator.RegisterInstance(new HostNamesList());
        _factory = new StatesFactory(appearanceSetter);
        _controller = new DRAREREX.Application.LicenseTool.WizardController(_view, _factory.GetLoginState());
        _messages.Clear();
        // Answers the message boxes (Yes where asked) and keeps their texts.
        _dialogWatcher = new Timer { Interval = 200 };
        _dialogWatcher.Tick += (s, e) =>
        {
            foreach (var box in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(o => o.GetType().Name == "MessageForm").ToList())
            {
                _messages.Add(string.Join(" ", Tests.Programs.Descendants(box).OfType<Label>().Select(o => o.Text)));
                var answer = Tests.Programs.Descendants(box).OfType<Button>().FirstOrDefault(o => o.DialogResult == DialogResult.Yes)
                             ?? Tests.Programs.Descendants(box).OfType<Button>().First();
                box.DialogResult = answer.DialogResult;
            }
        };
        _dialogWatcher.Start();
        _view.Show();
    }

    [TearDown]
    public void CloseWizard()
    {
        _dialogWatcher.Dispose();
        _view.Close();
        var facade = ServiceLocator.GetInstanceOrDefault<ILicenseBusinessLayerFacade>();
        if (facade != null)
        {
            ServiceLocator.UnregisterInstance(facade);
            facade.Dispose();
        }
        ServiceLocator.GetInstance<HostNamesList>().Dispose();
    }

    [Test]
    public void LoginRefusesAWrongPasswordAndLetsTheAdministratorIn()
    {
        Assert.IsInstanceOf<LoginState>(login("admin", "wrong"));
        StringAssert.Contains(DRAREREX.Framework.UI.LocalizableResources.StringResources.ConnectionForm_InvalidUserNameOrPassword, _messages.Single());
        Assert.IsInstanceOf<ChooseLicenseUtilityModeState>(login("admin", "admin"));
    }

    [Test]
    public void TheModesLeadToActivationDeactivationAndAdvanced()
    {
        login("admin", "admin");
        Assert.IsInstanceOf<ActivationModeState>(choose("_activateButton"));
        back();
        Assert.IsInstanceOf<LicenseKeyDeleteState>(choose("_deactivateButton"));
        back();
        Assert.IsInstanceOf<AdvancedModeState>(choose("_advancedModeButton"));
    }

    [Test]
    public void ActivationByKeyFileSerialNumberAndDemoEndsAtTheirRefusals()
    {
        login("admin", "admin");
        choose("_activateButton");
        choose("_loadActivationKeyButton");
        var keyFile = Path.GetTempFileName();
        File.WriteAllText(keyFile, "a key file made by hand, which is no key");
        control<TextBox>("_pathToFileTextBox").Text = keyFile;
        Assert.IsInstanceOf<OperationResultState>(next());
        Assert.AreEqual(DRAREREX.Framework.UI.LocalizableResources.StringResources.LicenseTool_LicenseDistributingFailedError, control<Label>("_statusLabel").Text);
        Assert.IsFalse(control<Button>("_runObvetixNextButton").Visible);

        Assert.IsInstanceOf<ChooseLicenseUtilityModeState>(next());
        choose("_activateButton");
        choose("_enterSerialButton");
        control<TextBox>("_serialNumberTextBox").Text = "AB12-CD34";
        Assert.IsInstanceOf<SerialNumberEnterState>(next());
        StringAssert.Contains(DRAREREX.Framework.UI.LocalizableResources.StringResources.LicenseTool_ErrorWhilePreparingActivationRequest, _messages.Single());

        back();
        _messages.Clear();
        choose("_startActivationButton");
        Assert.IsInstanceOf<OperationResultState>(_controller.State);
        Assert.AreEqual(DRAREREX.Framework.UI.LocalizableResources.StringResources.LicenseTool_AutoActivationFailed, ((OperationResultState)_controller.State).TypedPage.Header);
        StringAssert.Contains(DRAREREX.Framework.UI.LocalizableResources.StringResources.LicenseTool_ErrorWhilePreparingActivationRequest, _messages.Single());
    }

    [Test]
    public void TheUpgradeShowsEachServersModuleCountsReadFromTheNode()
    {
        login("admin", "admin");
        choose("_activateButton");
        var state = (LicenseRestrictionsState)choose("_upgradeActivationButton");
        var restriction = state.TypedPage.Restrictions.Single();
        Assert.AreEqual(Node, restriction.HostName.ToUpperInvariant());
        Assert.AreEqual(HostRestrictionState.Enabled, restriction.State);
        Assert.IsTrue(restriction.ModuleCount.Values.All(count => count == 0));
    }

    [Test]
    public void TheActivationRequestIsSavedToTheFileChosen()
    {
        login("admin", "admin");
        var request = ActivationHelper.SaveActivationRequest("the request");
        var state = _factory.GetActivationRquestSaveState(_controller.State, request, "description");
        var target = Path.Combine(Path.GetTempPath(), "LicenseToolTests.request.txt");
        typeof(LicenseKeySavingPage).GetMethod("onSavePath", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(state.Page, new object[] { target });
        Assert.AreEqual("the request", File.ReadAllText(target));
    }

    [Test]
    public void DeletingTheKeyEndsWhereNoDemoKeyIsAtHandAndSavingWritesTheNodesKey()
    {
        login("admin", "admin");
        var state = choose("_deactivateButton");
        Assert.AreSame(state, next());
        StringAssert.Contains(DRAREREX.Framework.UI.LocalizableResources.StringResources.LicenseTool_AdvancedModeDeleteLicenseKeyQuestion, _messages.Single());

        back();
        choose("_advancedModeButton");
        var saving = (LicenseKeySavingState)next();
        Assert.IsTrue(File.Exists(saving.TypedPage.KeyPath));
        Assert.AreEqual(ServiceLocator.GetInstance<ILicenseBusinessLayerFacade>().GetActivationKey() ?? string.Empty, File.ReadAllText(saving.TypedPage.KeyPath));
    }

    [Test]
    public void TheDomainIsRenamedThenTheServerLeavesIt()
    {
        // A server of its own: the node leaves its domain here.
        var endpoints = "iiop:1.2@127.0.0.1:" + startStub("NgpServerStub.exe", "NgpServerStub listening on");
        login("admin", "admin", endpoints);
        choose("_advancedModeButton");
        choose("_renameDomainButton");
        control<TextBox>("_domainNameTextBox").Text = "Renamed-Domain";
        Assert.IsInstanceOf<OperationResultState>(next());
        using (var root = Root.CreateRoot(endpoints, "INFO", null))
            Assert.AreEqual("Renamed-Domain", DRAREREX.BusinessLayer.Contracts.DomainExtensions.GetDisplayName(root.Domain));

        next();
        choose("_advancedModeButton");
        Assert.IsInstanceOf<OperationResultState>(choose("_excludeFromDomain"));
        using (var root = Root.CreateRoot(endpoints, "INFO", null))
            Assert.IsNull(root.Domain);
    }

    [Test]
    public void DroppingANodeThatIsNoMemberOfTheDomainFails()
    {
        using (var root = Root.CreateRoot(_endpoints, "INFO", null))
            Assert.Throws<garvito.ngp.BusinessLayer.InvalidSponsorHostException>(() => DRAREREX.BusinessLayer.Contracts.DomainExtensions.RemoveHostFromDomain(root.Domain, "NO-SUCH-NODE"));
    }

    [Test]
    public void TheResultPageOfAnActivationOffersToStartTheClientAndGoesOn()
    {
        login("admin", "admin");
        choose("_activateButton");
        choose("_startActivationButton");
        // The result as a successful activation sets it (here every activation is refused).
        ((OperationResultState)_controller.State).SetStatus("status", "header", true);
        Assert.IsTrue(control<Button>("_runObvetixNextButton").Visible);
        control<Button>("_runObvetixNextButton").PerformClick();
        Assert.IsInstanceOf<ChooseLicenseUtilityModeState>(_controller.State);
    }

    [Test]
    public void OnlyAUserOfAnUnrestrictedRoleIsAdministrator()
    {
        using (var root = Root.CreateRoot(_endpoints, "INFO", null))
            addOperator(root.SecurityInfoProvider);
        Assert.IsInstanceOf<LoginState>(login("operator", "operator"));
        StringAssert.Contains(DRAREREX.Framework.UI.LocalizableResources.StringResources.ConnectionForm_RoleNotAdmin, _messages.Single());
        login("admin", "admin");
        Assert.IsTrue(((LicenseBusinessLayerFacade)ServiceLocator.GetInstance<ILicenseBusinessLayerFacade>()).IsAdminRole);
    }

    [Test]
    public void TheRequestNamesTheServersTheirRestrictionsTheSponsorAndTheEdition()
    {
        login("admin", "admin");
        var facade = ServiceLocator.GetInstance<ILicenseBusinessLayerFacade>();
        var restriction = facade.GetDomainRestrictionsByHostRestrictions().Single();
        restriction.CameraCount = 8;
        restriction.DeviceNVR16Count = 2;
        ChooseLicenseUtilityModeState.SystemType = (int)DRAREREX.BusinessLayer.Contracts.ProductType.ArchivPro;
        var refusal = Assert.Throws<ApplicationException>(() => facade.GetActivationRequest(new[] { restriction }, "SN-1", false));
        var arguments = refusal.InnerException.Message;
        StringAssert.Contains("keys=ProductId=SN-1", arguments.Replace(" ", ""));
        StringAssert.Contains("goodsSystemType=10", arguments);
        StringAssert.Contains("--add-ngp " + restriction.HostName + " --sponsor-node " + facade.GetCurrentHost().Addresses, arguments);
        StringAssert.Contains("hosts." + restriction.HostName + ".restr=Channel=8,ArchiveMask=0,Director=10,DeviceNVR16=2,", arguments);
    }

    [Test]
    public void TheSaleServiceRefusalsComeAsTheirMessages()
    {
        var service = new SaleService(new SaleServiceExceptionBuilder());
        var refusal = Assert.Throws<LocalizedException>(() => service.GenerateKey("SN-1", false, "request"));
        Assert.AreEqual(DRAREREX.Framework.UI.LocalizableResources.StringResources.LicenseTool_SerialNumberNotFound, refusal.LocalizedMessage);
        refusal = Assert.Throws<LocalizedException>(() => service.GenerateKey(null, true, "request"));
        Assert.AreEqual(DRAREREX.Framework.UI.LocalizableResources.StringResources.LicenseTool_ConfiguriationNotFoundBySerialNumber, refusal.LocalizedMessage);
        Assert.AreEqual(DRAREREX.Framework.UI.LocalizableResources.StringResources.LicenseTool_OnlineActivationError,
            ((LocalizedException)new SaleServiceExceptionBuilder().GetException("an.unknown.key")).LocalizedMessage);
    }

    [Test]
    public void ASerialNumbersModulesAreSharedOutAmongTheServersWithinTheirBounds()
    {
        using (var root = Root.CreateRoot(_endpoints, "INFO", null))
        {
            var host = root.Domain.SponsorNode;
            var restrictions = new IHostRestriction[] { new HostRestriction(host, HostRestrictionState.Enabled), new HostRestriction(host, HostRestrictionState.Enabled) };
            restrictions[0].CameraCount = 2;
            restrictions[1].CameraCount = 3;
            var info = new SystemInformation(new ManualImpl.SystemInformation
            {
                commonModules = new[] { new ManualImpl.SystemModule { type = LicensedFeatureType.Device16Ch.ToString(), activatedQuantity = "4", nonActivatedQuantity = "9" } },
                computers = new ManualImpl.SystemComputer[0],
                systemType = new ManualImpl.SystemType { id = "10" },
            });
            LicenseRestrictionsState.GetRestrictionsBySystemInfo(info, restrictions);
            // 13 cameras: together the servers take all 13, each more than it has and no more than the total.
            Assert.AreEqual(13, restrictions.Sum(o => o.CameraCount));
            Assert.That(restrictions[0].CameraCount, Is.InRange(3, 13));
            Assert.That(restrictions[1].CameraCount, Is.InRange(4, 13));
        }
    }

    private string startStub(string exe, string readyLine)
    {
        string address;
        _stubs.Add(Tests.Programs.StartStub(exe, 0, readyLine, out address));
        return exe.StartsWith("Ngp") ? address.Substring(address.LastIndexOf(':') + 1) : address;
    }

    /// <summary>Signs in through the login page (the node as the host list found it) and returns the state reached.</summary>
    private IState login(string user, string password, string endpoints = null)
    {
        var page = ((LoginState)_controller.State).TypedPage;
        page.SetHostNames(new[] { new ConnectionNode(Node, endpoints ?? _endpoints, string.Empty) });
        page.HostName = Node;
        page.UserName = user;
        page.Password = password;
        return next();
    }

    private IState next()
    {
        typeof(AbstractPage).GetMethod("OnNextPageRequested", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .Invoke(_view.Page, null);
        return _controller.State;
    }

    private IState back()
    {
        var handler = (EventHandler)typeof(LicenseWizardView).GetField("PreviousPageRequested", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(_view);
        handler(_view, EventArgs.Empty);
        return _controller.State;
    }

    /// <summary>Picks the page's radio button as a click does and goes on.</summary>
    private IState choose(string radioButton)
    {
        RadioButtonHelper.Select(control<RadioButton>(radioButton));
        return next();
    }

    private T control<T>(string name) where T : Control
    {
        return (T)_view.Page.Content.Controls.Find(name, true).Single();
    }

    /// <summary>A user "operator" (password "operator") in a role of its own that holds no super user permission.</summary>
    private static void addOperator(ISecurityInfoProvider security)
    {
        var role = new RoleInfo(Guid.NewGuid(), "Operators", Guid.Empty, string.Empty, string.Empty, new Restrictions { Limits = new Limit[0] });
        var user = new UserInfo(Guid.NewGuid(), "operator", string.Empty, string.Empty, DateTime.Now.ToString("s"), Guid.Empty,
            string.Empty, string.Empty, 0, string.Empty, string.Empty, string.Empty);
        security.UpdateConfig(new SecurityConfigPacket
        {
            RemovedUsers = new Guid[0], RemovedRoles = new Guid[0], RemovedOperations = new Guid[0], RemovedLDAPServers = new Guid[0],
            RemovedUserAssignments = new UserAssignment[0], ModifiedRoles = new RoleInfo[0], ModifiedUsers = new UserInfo[0],
            ModifiedOperations = new OperationInfo[0], ModifiedLDAPServers = new LDAPServer[0], AddedRoles = new[] { role },
            AddedUsers = new[] { user }, AddedOperations = new OperationInfo[0], AddedUserAssignments = new[] { new UserAssignment(user.Id, role.Id) },
            AddedLDAPServers = new LDAPServer[0], PwdPolicy = new PasswordPolicy[0], IPFilters = new IPFilter[0], TrustedIPList = new IPFilter[0],
        });
        security.SetPasswords(new[] { new KeyValuePair<Guid, string>(user.Id, CryptoHelper.EncodePassword("operator")) });
    }
}
