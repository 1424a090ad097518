/*
 * Drives the sign-in step of the wizard. It fills the login page from saved settings and offers
 * servers from a shared host list or from a cluster discovery. On Next it connects and
 * authenticates a backup business-layer facade: GetNextState saves the fields, disposes any
 * earlier facade, then runs tryCreateAndConnectToBlFacade inside DoAsync. That method registers
 * the new facade and calls login, which may lead through password-change dialogs and a relogin.
 * Success hands the facade to the states factory and moves on, while any failure shows a message
 * box and keeps the wizard on this state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DRAREREX.Application.BackupTool.Contracts;
using DRAREREX.Application.BackupTool.Factory;
using DRAREREX.Application.BackupTool.Pages;
using DRAREREX.BusinessLayer.Contracts.Security;
using DRAREREX.BusinessLayer.Utility;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.WinFormControls;
using DRAREREX.Framework.UI.WinFormControls.BackupTool.Pages;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.DependencyInjector;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using IState = DRAREREX.Application.BackupTool.Contracts.IState;

namespace DRAREREX.Application.BackupTool.States
{
    public class LoginState : AbstractState<LoginPage>
    {
        #region Fields and constructot

        private readonly LoginPage _loginPage;
        private readonly HostNamesList _hostList;
        private readonly ConfigurationStorage _configurationStorage;
        /// <summary>
        /// Token of the most recent cluster search; each new search cancels and replaces it, so a
        /// late result of an older search never reaches the page.
        /// </summary>
        private CancellationTokenSource _searchingTokenSource;
        /// <summary>
        /// Signalled when host names have been handed to the page, or at once when a saved cluster
        /// node is restored; form_Shown waits on it for at most 15 seconds. Being auto-reset, one
        /// Set releases one wait, and a Set that comes first lets the later wait return
        /// immediately.
        /// </summary>
        private readonly AutoResetEvent _hostListFilledEvent = new AutoResetEvent(false);

        public LoginState(LoginPage loginPage, StatesFactory statesFactory)
            : this(loginPage, null, statesFactory)
        {
        }

        public LoginState(LoginPage loginPage, IState previousState, StatesFactory statesFactory)
            : base(loginPage, previousState, statesFactory)
        {
            // A missing storage is only logged: initalizeConnectionView and
            // saveViewFieldsToConfigFile skip their work when this is null.
            _configurationStorage = ServiceLocator.GetInstance<ConfigurationStorage>();
            if (_configurationStorage == null)
            {
                Log.Error("[LoginState.ctor] ServiceLocator.GetInstance<ConfigurationStorage>() == null");
            }

            _loginPage = loginPage.ArgumentNotNull("loginPage");
            // The handle events tie the Shown wait and the host-list subscription to the page's
            // lifetime; DiscoveryCluster starts a cluster search for the typed host name.
            _loginPage.HandleCreated += loginPage_HandleCreated;
            _loginPage.HandleDestroyed += loginPage_HandleDestroyed;
            _loginPage.DiscoveryCluster += loginPage_DiscoveryCluster;

            // The host list comes from the service locator and can outlive this page, so its
            // handler is removed again in loginPage_HandleDestroyed.
            _hostList = ServiceLocator.GetInstance<HostNamesList>();
            _hostList.DiscoverHostsUpdated += hostNamesList_DiscoverHostsUpdated;

            // init view
            initalizeConnectionView();
            // Next is enabled without checking the fields; bad input surfaces as an error from the
            // connection attempt.
            SetNextStateAvailability(true);
        }

        #endregion Fields and constructot

        #region Inherited Methods

        public override IState GetNextState()
        {
            // Settings are saved before connecting, so host, user and cluster node are kept even
            // when the login fails; the password is not part of them.
            saveViewFieldsToConfigFile();

            //release bl facade
            destructBlFacade();

            var url = _loginPage.Url;
            // A chosen cluster node replaces the host name passed to the facade, e.g. host srv1
            // with node node2 connects with hostname node2 and the URL from the page.
            var hostname = _loginPage.ClusterNodeName != string.Empty ? _loginPage.ClusterNodeName : _loginPage.HostName;
            if (url == string.Empty && hostname == string.Empty && _loginPage.ClusterNodeName != string.Empty)
            {
                var ngpNode = Root.DiscoverCluster(_loginPage.HostName).NgpNodes.FirstOrDefault();
                if (ngpNode == null)
                {
                    return this;
                }

                url = ngpNode.Endpoints;
                hostname = ngpNode.NodeId;
            }

            // The connection runs in a progress window; the lambda returns this on failure, which
            // keeps the wizard on the login page, and if DoAsync itself catches an exception it
            // returns null instead.
            IState nextState = DoAsync<IState>(
                () =>
                {
                    // create bl facade

                    BackupBusinessLayerFacade facade;
                    if (tryCreateAndConnectToBlFacade(url, hostname, out facade))
                    {
                        // The factory is reset and given the new facade before the mode-choice
                        // state is requested, with this state as its previous state.
                        StatesFactory.InitAllStates();
                        StatesFactory.BusinessLayerFacade = facade;
                        return StatesFactory.GetChooseModeState(this);
                    }

                    return this;
                },
                StringResources.LicenseTool_AsyncOperations_ConnectingToServer);

            // The password is cleared after every attempt, successful or not, so it must be typed
            // again for the next try.
            TypedPage.Password = string.Empty;
            return nextState;
        }
        #endregion Inherited Methods

        /// <summary>
        /// Looks up the cluster behind ip and passes its nodes to the page, preselecting node; an
        /// empty ip does nothing. The lookup runs on the default scheduler and its result is
        /// applied by a continuation on the TaskScheduler taken from the service locator.
        /// </summary>
        private void discoverCluster(string ip, string node)
        {
            if (ip == string.Empty)
            {
                return;
            }

            _loginPage.IsSearching = true;

            // Cancelling the earlier search also cancels its continuation, since both use that
            // token, so only the newest search updates the page.
            if (_searchingTokenSource != null)
            {
                _searchingTokenSource.Cancel();
                _searchingTokenSource.Dispose();
            }

            _searchingTokenSource = new CancellationTokenSource();

            Task.Factory
                .StartNew(
                    () =>
                    {
                        var nodes = new List<ConnectionNode>();
                        // Each node becomes a ConnectionNode that keeps the queried ip next to the
                        // node's endpoints and id.
                        Root.DiscoverCluster(ip).NgpNodes.ForEach(o => nodes.Add(new ConnectionNode(ip, o.Endpoints, o.NodeId, null)));
                        return nodes;
                    },
                    _searchingTokenSource.Token,
                    TaskCreationOptions.None,
                    TaskScheduler.Default)
                    .ContinueWith(
                        task =>
                        {
                            // A failed lookup is logged and clears the node list with no
                            // preselection; the user gets no message box for it.
                            if (task.IsFaulted && task.Exception != null)
                            {
                                Log.Error(task.Exception.InnerException, "[LoginState]: discoverCluster");
                                _loginPage.SetClusterNodes(new List<ConnectionNode>(), string.Empty);
                                return;
                            }

                            _loginPage.SetClusterNodes(task.Result, node);
                        },
                        _searchingTokenSource.Token,
                        TaskContinuationOptions.None,
                        ServiceLocator.GetInstance<TaskScheduler>());
        }

        private void loginPage_DiscoveryCluster(object sender, EventArgs e)
        {
            // A search started from the page has no node to preselect.
            discoverCluster(_loginPage.HostName, string.Empty);
        }

        private void loginPage_HandleCreated(object sender, EventArgs e)
        {
            // The page's form is looked up here and its Shown event hooked; if no form is found,
            // no wait is set up.
            var form = _loginPage.FindForm();
            if (form != null)
            {
                form.Shown += form_Shown;
            }
        }

        private void loginPage_HandleDestroyed(object sender, EventArgs e)
        {
            // Stops the shared host list from calling into a page that no longer has a handle.
            _hostList.DiscoverHostsUpdated -= hostNamesList_DiscoverHostsUpdated;
        }

        private void form_Shown(object sender, EventArgs e)
        {
            // Holds the progress window until host names arrive or 15 seconds pass; the wait
            // result is ignored, so a timeout just shows the page with whatever list it has.
            DoAsync(
                () => _hostListFilledEvent.WaitOne(15 * 1000),
                StringResources.LicenseTool_AsyncOperations_LoadingServersList);
        }

        private void hostNamesList_DiscoverHostsUpdated(object sender, EventArgs e)
        {
            // The flag passed to SetHostNames is true only while no cluster node is chosen;
            // setting the event afterwards releases the Shown wait.
            _loginPage.SetHostNames(_hostList.ConnectionNodes, _loginPage.ClusterNodeName == string.Empty);
            _hostListFilledEvent.Set();
        }

        /// <summary>
        /// Removes and disposes whatever facade is registered in the service locator, so each
        /// connection attempt starts without the previous session; does nothing when none is
        /// registered.
        /// </summary>
        private static void destructBlFacade()
        {
            var facade = ServiceLocator.GetInstanceOrDefault<IBackupBusinessLayerFacade>();
            if (facade != null)
            {
                ServiceLocator.UnregisterInstance(facade);
                facade.Dispose();
            }
        }

        /// <summary>
        /// Builds a facade for url and hostName, registers it and logs in; returns true with the
        /// facade only when login succeeds. Each failure shows an error box, and after an exception
        /// or a failed login the facade is disposed, disposal errors ignored, and the out value set
        /// to null.
        /// </summary>
        private bool tryCreateAndConnectToBlFacade(string url, string hostName, out BackupBusinessLayerFacade businessLayerFacade)
        {
            businessLayerFacade = null;
            try
            {
                businessLayerFacade = new BackupBusinessLayerFacade(url, hostName, 0);

                // A facade that was built but is not connected is reported as a server outside the
                // domain.
                if (!businessLayerFacade.IsConnected)
                {
                    Log.Error("[LoginState]: Server not belongs to domain.");
                    showErrorBox(StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_ServerNotInDomain));
                    try
                    {
                        businessLayerFacade.Dispose();
                    }
                    catch
                    {
                    }

                    businessLayerFacade = null;
                    return false;
                }

                // activate bl facade
                ServiceLocator.RegisterInstance((IBackupBusinessLayerFacade)businessLayerFacade);

                // login
                if (login(businessLayerFacade))
                {
                    // Runs only after a successful login, including one reached through a
                    // credential change.
                    businessLayerFacade.AfterLoginInitialization();
                    return true;
                }
            }
            catch (UriFormatException e)
            {
                processConnectionError(e, StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_InvalidUri));
            }
            catch (ConnectionFailedException e)
            {
                processConnectionError(e, StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_ConnectionFailed));
            }
            catch (System.IO.FileNotFoundException e)
            {
                // FileNotFoundException derives from IOException, so its clause has to come before
                // the IOException one; it gets the generic message instead of the disk-space one.
                processConnectionError(e, StringResources.ConnectionForm_UnknownError);
            }
            catch (TypeLoadException e)
            {
                processConnectionError(e, StringResources.ConnectionForm_UnknownError);
            }
            catch (System.IO.IOException e)
            {
                processConnectionError(e, StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_InvalidDiskSpace));
            }
            catch (ArgumentNullException e)
            {
                // An ArgumentNullException is reported as the host not being in the domain, with
                // hostName in the text.
                processConnectionError(e, StringResources.HostNotInDomain_DescriptionFormat(hostName));
            }
            catch (Exception e)
            {
                processConnectionError(e, StringResources.ConnectionForm_GeneralConnectionErrorMessage);
            }

            try
            {
                // Reached after an exception or a failed login; a facade already registered in the
                // service locator stays registered until destructBlFacade runs on the next Next.
                if (businessLayerFacade != null)
                {
                    businessLayerFacade.Dispose();
                }
            }
            catch
            {
            }

            businessLayerFacade = null;
            return false;
        }

        private bool login(BackupBusinessLayerFacade businessLayerFacade)
        {
            // Uses the user name and password currently on the page; after a credential change
            // these hold the new values, which is how relogin signs in with them.
            var loginResult = businessLayerFacade.Login(_loginPage.UserName, _loginPage.Password);
            var result = false;

            switch (loginResult)
            {
                case AuthenticationErrorCode.Success:
                    // Authentication alone is not enough: a user without backup rights gets an
                    // error box and false.
                    if (!businessLayerFacade.isRightsAllowed())
                    {
                        showErrorBox(StringResources.BackupTool_RightsNotEnough);
                    }
                    else
                    {
                        return true;
                    }
                    break;
                case AuthenticationErrorCode.IncorrectCredentials:
                    Log.Error("[LoginState]: Invalid user name or password.");
                    showErrorBox(StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_InvalidUserNameOrPassword));
                    break;
                case AuthenticationErrorCode.UserDoesntHaveRole:
                    Log.Error("[LoginState]: User \"" + _loginPage.UserName + "\" does not have any role.");
                    showErrorBox(StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_UnassignedRole));
                    break;
                // These three codes need new credentials first; result is true only if the change
                // and the following login both succeed.
                case AuthenticationErrorCode.DefaultAdminCredentials:
                case AuthenticationErrorCode.PasswordInvalid:
                case AuthenticationErrorCode.PasswordExpired:
                    result = forceChangeUserCredentials(loginResult, businessLayerFacade);
                    break;
                // An expiring password is only advised; the login counts as successful whether or
                // not it is changed.
                case AuthenticationErrorCode.PasswordExpireSoon:
                    result = adviseChangeUserPassword(businessLayerFacade);
                    break;
                case AuthenticationErrorCode.UserLocked:
                    showErrorBox(StringResources.ConnectionForm_UserLocked);
                    break;
                case AuthenticationErrorCode.IpLocked:
                    showErrorBox(StringResources.ConnectionForm_IpBlocked);
                    break;
                case AuthenticationErrorCode.UserConnected:
                    showErrorBox(StringResources.ConnectionForm_AlreadyLoggedIn);
                    break;
            }

            // Codes not handled above return false without any message.
            return result;
        }

        /// <summary>
        /// Declining, cancelling the dialog or a failed change returns true, because the current
        /// login already succeeded; only a completed change leads to a relogin with the new
        /// password.
        /// </summary>
        private bool adviseChangeUserPassword(BackupBusinessLayerFacade businessLayerFacade)
        {
            DialogResult res = LocalizedMessageBox.Show(_loginPage, StringResources.ChangePasswordDialog_PasswordExpireSoon, StringResources.Global_InformationCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Asterisk);

            if ((res != DialogResult.Yes) || (!showChangePasswordDialog(string.Empty, false, businessLayerFacade)))
            {
                return true;
            }

            return relogin(businessLayerFacade);
        }

        /// <summary>
        /// Only default admin credentials also demand a new user name. Because relogin calls login
        /// again, a new password that is rejected in turn can bring up another dialog until the
        /// user cancels or the login ends another way.
        /// </summary>
        private bool forceChangeUserCredentials(AuthenticationErrorCode reason, BackupBusinessLayerFacade businessLayerFacade)
        {
            var forceUserNameChange = false;
            var description = string.Empty;

            switch (reason)
            {
                case AuthenticationErrorCode.DefaultAdminCredentials:
                    forceUserNameChange = true;
                    description = StringResources.ChangePasswordDialog_MustChangeDefaultCredentials;
                    break;
                case AuthenticationErrorCode.PasswordExpired:
                    description = StringResources.ChangePasswordDialog_PasswordExpired;
                    break;
                case AuthenticationErrorCode.PasswordInvalid:
                    description = StringResources.ChangePasswordDialog_MustChangeInvalidPassword;
                    break;
            }

            return showChangePasswordDialog(description, forceUserNameChange, businessLayerFacade) && relogin(businessLayerFacade);
        }

        /// <summary>
        /// Shows ChangePasswordDialog through SyncMarshalToUIThreadIfRequired and applies its
        /// values on the server; result is read after that call and is false on cancel or on any
        /// error from Rename or SetPassword.
        /// </summary>
        private bool showChangePasswordDialog(string description, bool changeUserName, BackupBusinessLayerFacade businessLayerFacade)
        {
            var result = true;

            TypedPage.SyncMarshalToUIThreadIfRequired(
                () =>
                {
                    using (var dlg = new ChangePasswordDialog(businessLayerFacade.MainSecurityManager, description, changeUserName))
                    {
                        if (dlg.ShowDialog(_loginPage) != DialogResult.OK)
                        {
                            result = false;
                            return;
                        }

                        // The sid is read before any change so the rename targets the signed-in
                        // account.
                        var sid = businessLayerFacade.MainSecurityManager.CurrentUser.Sid;
                        var originalUserName = _loginPage.UserName;
                        var originalPassword = _loginPage.Password;

                        // The page fields are set before the server calls so a later relogin picks
                        // up the new credentials; the catch puts the old values back.
                        if (changeUserName)
                        {
                            _loginPage.UserName = dlg.UserName;
                        }

                        _loginPage.Password = dlg.Password;
                        try
                        {
                            if (changeUserName)
                            {
                                businessLayerFacade.MainSecurityManager.Rename(sid, dlg.UserName);
                            }

                            // When a rename was requested it runs before the password is set.
                            businessLayerFacade.MainSecurityManager.SetPassword(businessLayerFacade.MainSecurityManager.CurrentUser.Sid, dlg.Password);
                        }
                        catch
                        {
                            _loginPage.UserName = originalUserName;
                            _loginPage.Password = originalPassword;
                            result = false;
                            return;
                        }
                    }

                    result = true;
                });

            return result;
        }

        private bool relogin(BackupBusinessLayerFacade businessLayerFacade)
        {
            // Logs out and signs in again with the page's credentials, passing through the same
            // checks as the first login.
            businessLayerFacade.Logout();
            return login(businessLayerFacade);
        }

        private void processConnectionError(Exception exception, string errorMessage)
        {
            // The exception is registered with Guard, then the user sees errorMessage.
            Guard.RegisterException(exception, "[BackupTool.LoginState]: Connection error");
            showErrorBox(errorMessage);
        }

        private void showErrorBox(string errorMessage)
        {
            // Marshalled through the page because this can be reached from the work run by
            // DoAsync.
            TypedPage.SyncMarshalToUIThreadIfRequired(() => LocalizedMessageBox.Show(
                TypedPage,
                errorMessage,
                StringResources.ConnectionForm_FormCaptionText,
                MessageBoxButtons.OK,
                MessageBoxIcon.Error));
        }

        /// <summary>
        /// With a saved node the cluster is searched again to preselect it, and the wait handle is
        /// set at once so the Shown wait does not hold the page for the host list.
        /// </summary>
        private void initalizeConnectionView()
        {
            if (_configurationStorage != null)
            {
                _loginPage.HostName = _configurationStorage.HostName.Address;
                _loginPage.UserName = _configurationStorage.UserName;
                _loginPage.ClusterNodeName = _configurationStorage.ClusterNodeName;
                if (_configurationStorage.ClusterNodeName != string.Empty)
                {
                    discoverCluster(_loginPage.HostName, _configurationStorage.ClusterNodeName);
                    _hostListFilledEvent.Set();
                }
            }
        }

        private void saveViewFieldsToConfigFile()
        {
            if (_configurationStorage != null)
            {
                // The typed host text is parsed with HostName.FromString before it is stored.
                _configurationStorage.HostName = DRAREREX.Framework.Utility.HostName.FromString(_loginPage.HostName);
                _configurationStorage.UserName = _loginPage.UserName;
                _configurationStorage.ClusterNodeName = _loginPage.ClusterNodeName;
                _configurationStorage.Save();
            }
        }
    }
}
