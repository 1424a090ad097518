using DRAREREX.Application.BackupTool.Contracts;
using DRAREREX.Application.BackupTool.Pages;
using DRAREREX.Application.BackupTool.States;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.UI.Contracts;

namespace DRAREREX.Application.BackupTool.Factory
{
    /// <summary>
    /// Makes the wizard's states with their pages, each page given the program's appearance. The login state
    /// stays for the whole run; the mode choice and the result state stay while the signed-in facade does; a
    /// mode's state (backup, restore, revert, rename) is made anew each time the mode is chosen.
    /// </summary>
    public class StatesFactory
    {
        /// <summary>The name under which a node's configuration manager is found; ngpsh reverts its repository.</summary>
        private const string NODE_CONFIG_REPOSITORY_FORMAT = "hosts/{0}/ConfigManagement/Manager";

        /// <summary>The name of the shared database's manager; ngpsh reverts its repository.</summary>
        private const string SHARED_CONFIG_REPOSITORY = "SharedDatabaseManagement/Manager";

        private readonly IWinFormControlAppearanceSetter _appearanceSetter;

        private IBackupBusinessLayerFacade _businessLayerFacade;

        private LoginState _loginState;

        private ChooseModeState _chooseModeState;

        private OperationResultState _operationResultState;

        public StatesFactory(IWinFormControlAppearanceSetter appearanceSetter)
        {
            _appearanceSetter = Guard.ArgumentNotNull(appearanceSetter, "appearanceSetter");
        }

        public IBackupBusinessLayerFacade BusinessLayerFacade
        {
            get { return _businessLayerFacade; }
            set
            {
                _businessLayerFacade = value;
                InitAllStates();
            }
        }

        public void InitAllStates()
        {
            _chooseModeState = null;
            _operationResultState = null;
        }

        public LoginState GetLoginState()
        {
            if (_loginState == null)
            {
                var page = new LoginPage();
                _appearanceSetter.SetAppearance(page);
                _loginState = new LoginState(page, this);
            }
            return _loginState;
        }

        /// <summary>The mode choice after the given state; with none, a new one after the login state.</summary>
        public ChooseModeState GetChooseModeState(IState previousState)
        {
            if (previousState == null)
            {
                _chooseModeState = null;
                previousState = GetLoginState();
            }
            if (_chooseModeState == null || _chooseModeState.GetPreviousState() != previousState)
            {
                var page = new ChooseModePage(_businessLayerFacade);
                _appearanceSetter.SetAppearance(page);
                _chooseModeState = new ChooseModeState(page, previousState, _businessLayerFacade, this);
            }
            return _chooseModeState;
        }

        public BackupState GetBackupState(IState previousState, IBackupBusinessLayerFacade bl)
        {
            var page = new BackupPage(bl.HostNames, bl.DomainName);
            _appearanceSetter.SetAppearance(page);
            return new BackupState(page, previousState, this, bl);
        }

        /// <summary>Without a connected facade every server found in a backup is offered.</summary>
        public RestoreState GetRestoreState(IState previousState, IBackupBusinessLayerFacade bl)
        {
            var page = new RestorePage(bl != null && bl.IsConnected ? bl.HostNames : null);
            _appearanceSetter.SetAppearance(page);
            return new RestoreState(page, previousState, this, bl);
        }

        /// <summary>The revisions of the node's configuration, from the last one that set up its infrastructure services.</summary>
        public RevertState GetRevertState(IState previousState, IBackupBusinessLayerFacade bl)
        {
            var page = new RevertPage();
            _appearanceSetter.SetAppearance(page);
            return new RevertState(page, previousState, this, bl, string.Format(NODE_CONFIG_REPOSITORY_FORMAT, bl.SponsorHostName),
                RevertState.FirstRevisionChecker, RevertState.FirstRevisionCheckerObsolete);
        }

        /// <summary>The revisions of the shared database, all of them.</summary>
        public RevertState GetRevertShdState(IState previousState, IBackupBusinessLayerFacade bl)
        {
            var page = new RevertPage();
            _appearanceSetter.SetAppearance(page);
            return new RevertState(page, previousState, this, bl, SHARED_CONFIG_REPOSITORY, null);
        }

        public RenameServerState GetRenameState(IState previousState, IBackupBusinessLayerFacade bl)
        {
            var page = new RenameServerPage();
            _appearanceSetter.SetAppearance(page);
            return new RenameServerState(page, previousState, this, bl);
        }

        public OperationResultState GetOperationResultState()
        {
            if (_operationResultState == null)
            {
                var page = new OperationResultPage();
                _appearanceSetter.SetAppearance(page);
                _operationResultState = new OperationResultState(page, this);
            }
            return _operationResultState;
        }

        public OperationResultState GetOperationResultState(string header, string status)
        {
            var state = GetOperationResultState();
            state.SetStatus(status, header);
            return state;
        }

        public void SetProgressWindowAppearance<T>(ProgressWindow<T> progressWindow)
        {
            _appearanceSetter.SetAppearance(progressWindow);
        }
    }
}
