/*
 * Drives the login step of the license tool: it fills the login page from stored configuration,
 * keeps the page's host and cluster-node lists current, and on advancing connects to a server,
 * authenticates and hands the connected facade to the states factory. GetNextState saves the page
 * fields, disposes any previously registered facade, works out the address and node, then runs
 * connect-and-login through DoAsync; success leads to the choose-mode state, failure returns this
 * same state. Login results go through login, which can open a change-password dialog and then log
 * in again. _hostListFilledEvent links host-list updates to the wait in form_Shown, and
 * searchingTokenSource links successive cluster discoveries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DRAREREX.Application.LicenseTool.Contracts;
using DRAREREX.Application.LicenseTool.Factory;
using DRAREREX.Application.LicenseTool.Pages;
using DRAREREX.BusinessLayer.Contracts.Security;
using DRAREREX.BusinessLayer.Utility;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.WinFormControls;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.DependencyInjector;
using garvito.ngp.BusinessLayer;
using garvito.ngp.BusinessLayer.Impl;
using IState = DRAREREX.Application.LicenseTool.Contracts.IState;

namespace DRAREREX.Application.LicenseTool.States
{
	public class LoginState : AbstractState<LoginPage>
	{
		private readonly LoginPage _loginPage;
		/// <summary>
		/// Auto-reset event set by each host-list update, or by initalizeConnectionView when a
		/// cluster node was stored, so the wait started in form_Shown can end before its 15 second
		/// limit.
		/// </summary>
		private AutoResetEvent _hostListFilledEvent = new AutoResetEvent(false);
		private readonly HostNamesList _hostList;
		private readonly ConfigurationStorage _configurationStorage;
		/// <summary>
		/// Replaced on every discovery; the previous source is cancelled first so a stale search
		/// cannot write its results to the page.
		/// </summary>
		private CancellationTokenSource searchingTokenSource;

		public LoginState(LoginPage loginPage, StatesFactory statesFactory)
			: this(loginPage, null, statesFactory)
		{
		}

		public LoginState(LoginPage loginPage, IState previousState, StatesFactory statesFactory)
			: base(loginPage, previousState, statesFactory)
		{
			_configurationStorage = ServiceLocator.GetInstance<ConfigurationStorage>();
			// A missing storage is only logged; initalizeConnectionView and
			// saveViewFieldsToConfigFile then do nothing.
			if (_configurationStorage == null)
			{
				Log.Error("[LoginState.ctor] ServiceLocator.GetInstance<ConfigurationStorage>() == null");
			}
			_loginPage = Guard.ArgumentNotNull(loginPage, "loginPage");
			// The page's form is looked up from HandleCreated, where the Shown hook that loads the
			// host list is attached.
			_loginPage.HandleCreated += loginPage_HandleCreated;
			_loginPage.HandleDestroyed += loginPage_HandleDestroyed;
			_loginPage.DiscoveryCluster += loginPage_DiscoveryCluster;

			_hostList = ServiceLocator.GetInstance<HostNamesList>();
			// Removed again in loginPage_HandleDestroyed.
			_hostList.DiscoverHostsUpdated += hostNamesList_DiscoverHostsUpdated;

			initalizeConnectionView();
			// The next step is enabled from the start; the connection attempt itself decides
			// whether the wizard moves on.
			SetNextStateAvailability(true);
		}

		public override IState GetNextState()
		{
			// Fields are saved before connecting so what the user typed is kept even when the
			// connection fails.
			saveViewFieldsToConfigFile();
			// Any facade left from an earlier attempt is unregistered and disposed before a new
			// one is created.
			destructBlFacade();

			var hostAddress = _loginPage.Url;
			// A selected cluster node wins over the host name, e.g. ClusterNodeName "node2" gives
			// nodeId "node2"; an empty node name falls back to HostName.
			var nodeId = _loginPage.ClusterNodeName != string.Empty ? _loginPage.ClusterNodeName : _loginPage.HostName;

			// if user selected cluster
			if (hostAddress == string.Empty && nodeId == string.Empty && _loginPage.ClusterNodeName != string.Empty)
			{
				var cluster = Root.DiscoverCluster(_loginPage.HostName).NgpNodes.FirstOrDefault();
				if (cluster == null)
					return this;
				hostAddress = cluster.Endpoints;
				nodeId = cluster.NodeId;
			}

			// The result is the next state on success and this state on any failure, so the page
			// stays shown and the user can retry.
			var state = DoAsync<IState>(() =>
			{
				LicenseBusinessLayerFacade businessLayerFacade;
				if (tryCreateAndConnectToBlFacade(hostAddress, nodeId, out businessLayerFacade))
				{
					waitForLicenseRestrictionCheckerStarted(businessLayerFacade);
					StatesFactory.BusinessLayerFacade = businessLayerFacade;
					return StatesFactory.GetChooseLicenseUtilityModeState(this);
				}

				return this;
			}, StringResources.LicenseTool_AsyncOperations_ConnectingToServer);

			// The password is cleared after every attempt, successful or not.
			TypedPage.Password = string.Empty;

			// Saved a second time on success because the change-password dialog may have replaced
			// the user name on the page.
			if (state != this)
				saveViewFieldsToConfigFile();
			return state;
		}

		/// <summary>
		/// Returns at once when the checker already runs; otherwise waits up to 10 seconds (10 *
		/// 1000 ms) and returns either way, with no sign of a timeout.
		/// </summary>
		private void waitForLicenseRestrictionCheckerStarted(LicenseBusinessLayerFacade businessLayerFacade)
		{
			if (businessLayerFacade.MainDomain.LicenseRestrictionChecker.IsStarted)
				return;

			using (var startedEvent = new ManualResetEventSlim())
			{
				EventHandler handler = (sender, e) =>
				{
					startedEvent.Set();
				};

				businessLayerFacade.MainDomain.LicenseRestrictionChecker.Started += handler;

				try
				{
					// IsStarted is checked again after subscribing, so a start that happens
					// between the first check and the subscription is not missed.
					if (businessLayerFacade.MainDomain.LicenseRestrictionChecker.IsStarted == false)
						startedEvent.Wait(10 * 1000);
				}
				finally
				{
					// Unsubscribed in finally so the handler cannot Set the event after the using
					// block disposes it.
					businessLayerFacade.MainDomain.LicenseRestrictionChecker.Started -= handler;
				}
			}
		}

		private void discoverCluster(string ip, string node)
		{
			// An empty address returns without touching IsSearching or the running search.
			if (ip == string.Empty) return;
			_loginPage.IsSearching = true;

			if (searchingTokenSource != null)
			{
				searchingTokenSource.Cancel();
				searchingTokenSource.Dispose();
			}

			searchingTokenSource = new CancellationTokenSource();

			// поиск нод в фоне
			Task.Factory.StartNew(() =>
			{
				var nodes = new List<ConnectionNode>();
				// Each discovered node becomes a ConnectionNode carrying the queried address, its
				// endpoints and its node id.
				Root.DiscoverCluster(ip).NgpNodes.ForEach(o => nodes.Add(new ConnectionNode(ip, o.Endpoints, o.NodeId)));
				return nodes;
			}, searchingTokenSource.Token, TaskCreationOptions.None, TaskScheduler.Default)
				.ContinueWith(task =>
				{
					// On failure the page gets an empty list and no selection; on success, node
					// names the entry to preselect.
					if (task.IsFaulted && task.Exception != null)
					{
						Log.Error(task.Exception.InnerException, "[LoginState]: discoverCluster");
						_loginPage.SetClusterNodes(new List<ConnectionNode>(), string.Empty);
					}
					else
						_loginPage.SetClusterNodes(task.Result, node);
				}, searchingTokenSource.Token, TaskContinuationOptions.None, ServiceLocator.GetInstance<TaskScheduler>());
		}

		private void loginPage_DiscoveryCluster(object sender, System.EventArgs e)
		{
			// Discovery started from the page passes no node, so nothing is preselected.
			discoverCluster(_loginPage.HostName, string.Empty);
		}

		private void loginPage_HandleCreated(object sender, EventArgs e)
		{
			var form = _loginPage.FindForm();
			if (form != null)
			{
				form.Shown += form_Shown;
			}
		}

		private void loginPage_HandleDestroyed(object sender, EventArgs e)
		{
			_hostList.DiscoverHostsUpdated -= hostNamesList_DiscoverHostsUpdated;
		}

		private void form_Shown(object sender, EventArgs e)
		{
			_hostList.Refresh();

			// Returns true at once when hosts are already known; otherwise blocks up to 15 seconds
			// for the first DiscoverHostsUpdated.
			DoAsync(() => _hostList.ConnectionNodes.Count > 0 || _hostListFilledEvent.WaitOne(15 * 1000), StringResources.LicenseTool_AsyncOperations_LoadingServersList);
		}

		private void hostNamesList_DiscoverHostsUpdated(object sender, EventArgs e)
		{
			// The second argument is true only while no cluster node is chosen.
			_loginPage.SetHostNames(_hostList.ConnectionNodes, _loginPage.ClusterNodeName == string.Empty);
			_hostListFilledEvent.Set();
		}

		/// <summary>
		/// Does nothing when no facade is registered; unregisters before disposing so the locator
		/// never hands out a disposed instance.
		/// </summary>
		private static void destructBlFacade()
		{
			var businessLayerFacade = ServiceLocator.GetInstanceOrDefault<ILicenseBusinessLayerFacade>();
			if (businessLayerFacade == null)
			{
				return;
			}
			ServiceLocator.UnregisterInstance(businessLayerFacade);
			businessLayerFacade.Dispose();
		}

		/// <summary>
		/// Creates the facade, rejects it when not connected, registers it and logs in; a false
		/// login or any caught exception falls through to disposal and returns false with the out
		/// value null.
		/// </summary>
		private bool tryCreateAndConnectToBlFacade(string url, string hostName, out LicenseBusinessLayerFacade businessLayerFacade)
		{
			businessLayerFacade = null;

			try
			{
				businessLayerFacade = new LicenseBusinessLayerFacade(url, hostName, 0);
				if (!businessLayerFacade.IsConnected)
				{
					Log.Error("[LoginState]: Server not belongs to domain.");
					showErrorBox(StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_ServerNotInDomain));
					businessLayerFacade.Dispose();
					businessLayerFacade = null;
					return false;
				}

				ServiceLocator.RegisterInstance<ILicenseBusinessLayerFacade>(businessLayerFacade);

				if (login(businessLayerFacade))
				{
					businessLayerFacade.AfterLoginInitialization();
					return true;
				}
			}
			catch (UriFormatException exception)
			{
				processConnectionError(exception, StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_InvalidUri));
			}
			catch (ConnectionFailedException exception)
			{
				processConnectionError(exception, StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_ConnectionFailed));
			}
			catch (System.IO.FileNotFoundException exception)
			{
				processConnectionError(exception, StringResources.ConnectionForm_UnknownError);
			}
			catch (TypeLoadException exception)
			{
				processConnectionError(exception, StringResources.ConnectionForm_UnknownError);
			}
			catch (System.IO.IOException exception)
			{
				// IOException is caught after FileNotFoundException, which derives from it, so
				// missing files get the unknown-error text and other IO failures the disk-space
				// text.
				processConnectionError(exception, StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_InvalidDiskSpace));
			}
			catch (ArgumentNullException exception)
			{
				// Reports the host as not in the domain, formatted with the node id passed in as
				// hostName.
				processConnectionError(exception, StringResources.HostNotInDomain_DescriptionFormat(hostName));
			}
			catch (Exception exception)
			{
				processConnectionError(exception, StringResources.ConnectionForm_GeneralConnectionErrorMessage);
			}

			try
			{
				// Exceptions from Dispose are swallowed so the false result and the message
				// already shown stand.
				if (businessLayerFacade != null)
					businessLayerFacade.Dispose();
			}
			catch
			{
				// Explicitly suppress exceptions in this catch-statement
			}

			businessLayerFacade = null;

			return false;
		}

		/// <summary>
		/// True only for Success with the admin role, or when a credential-change path ends true;
		/// any code not listed returns false without a message.
		/// </summary>
		private bool login(LicenseBusinessLayerFacade businessLayerFacade)
		{
			var authorizationResult = businessLayerFacade.Login(_loginPage.UserName, _loginPage.Password);
			var retry = false;
			switch (authorizationResult)
			{
				case AuthenticationErrorCode.Success:
					if (!businessLayerFacade.IsAdminRole)
					{
						Log.Error("[LoginState]: User not admin.");
						showErrorBox(StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_RoleNotAdmin));
					}
					else
						return true;
					break;
				case AuthenticationErrorCode.InvalidUserOrPassword:
					Log.Error("[LoginState]: Invalid user name or password.");
					showErrorBox(StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_InvalidUserNameOrPassword));
					break;
				case AuthenticationErrorCode.MissingUserRole:
					Log.Error(string.Format("[LoginState]: User \"{0}\" does not have any role.", _loginPage.UserName));
					showErrorBox(StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_UnassignedRole));
					break;
				case AuthenticationErrorCode.MustChangeDefaultCredentials:
				case AuthenticationErrorCode.MustChangeInvalidPassword:
				case AuthenticationErrorCode.PasswordExpired:
					// False when the user cancels the forced change, so the login fails.
					retry = forceChangeUserCredentials(authorizationResult, businessLayerFacade);
					break;
				case AuthenticationErrorCode.PasswordExpireSoon:
					retry = adviseChangeUserPassword(businessLayerFacade);
					break;
				// These three codes show a message but write no log entry.
				case AuthenticationErrorCode.UserLocked:
					showErrorBox(StringResources.ConnectionForm_UserLocked);
					break;
				case AuthenticationErrorCode.IpBlocked:
					showErrorBox(StringResources.ConnectionForm_IpBlocked);
					break;
				case AuthenticationErrorCode.UserAlreadyLoggedIn:
					showErrorBox(StringResources.ConnectionForm_AlreadyLoggedIn);
					break;
			}

			return retry;
		}

		private bool adviseChangeUserPassword(LicenseBusinessLayerFacade businessLayerFacade)
		{
			var result = LocalizedMessageBox.Show(_loginPage, StringResources.ChangePasswordDialog_PasswordExpireSoon, StringResources.Global_InformationCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Information);

			// Clicking No, or Yes then cancelling the dialog, returns true and keeps the current
			// session; only a completed change leads to relogin.
			if (result != DialogResult.Yes || !showChangePasswordDialog(string.Empty, false, businessLayerFacade))
				return true;

			return relogin(businessLayerFacade);
		}

		private bool forceChangeUserCredentials(AuthenticationErrorCode reason, LicenseBusinessLayerFacade businessLayerFacade)
		{
			var canChangeUserName = false;
			var description = string.Empty;

			switch (reason)
			{
				case AuthenticationErrorCode.MustChangeDefaultCredentials:
					// Only default credentials allow the user name to change as well.
					canChangeUserName = true;
					description = StringResources.ChangePasswordDialog_MustChangeDefaultCredentials;
					break;
				case AuthenticationErrorCode.PasswordExpired:
					description = StringResources.ChangePasswordDialog_PasswordExpired;
					break;
				case AuthenticationErrorCode.MustChangeInvalidPassword:
					description = StringResources.ChangePasswordDialog_MustChangeInvalidPassword;
					break;
			}

			if (showChangePasswordDialog(description, canChangeUserName, businessLayerFacade))
				return relogin(businessLayerFacade);

			return false;
		}

		private bool showChangePasswordDialog(string description, bool changeUserName, LicenseBusinessLayerFacade businessLayerFacade)
		{
			var result = true;
			Exception error = null;

			// The dialog runs on the page's UI thread; result and error are captured there and
			// checked after the call returns.
			TypedPage.SyncMarshalToUIThreadIfRequired(() =>
			{
				using (var changePasswordDialog = new ChangePasswordDialog(businessLayerFacade.MainSecurityManager, description, changeUserName))
				{
					if (changePasswordDialog.ShowDialog(_loginPage) != DialogResult.OK)
					{
						result = false;
						return;
					}

					// The SID is taken before renaming because Rename needs the old identity;
					// SetPassword then uses CurrentUser.Sid after the rename.
					var oldUserSid = businessLayerFacade.MainSecurityManager.CurrentUser.Sid;
					var oldUserName = _loginPage.UserName;
					var oldPassword = _loginPage.Password;

					if (changeUserName)
						_loginPage.UserName = changePasswordDialog.UserName;

					_loginPage.Password = changePasswordDialog.Password;

					try
					{
						if (changeUserName)
							businessLayerFacade.MainSecurityManager.Rename(oldUserSid, changePasswordDialog.UserName);

						businessLayerFacade.MainSecurityManager.SetPassword(businessLayerFacade.MainSecurityManager.CurrentUser.Sid, changePasswordDialog.Password);
					}
					catch (Exception exception)
					{
						// On failure the page fields go back to their old values so a later
						// attempt uses the previous credentials.
						_loginPage.UserName = oldUserName;
						_loginPage.Password = oldPassword;
						error = exception;
						result = false;
					}
				}
			});

			if (error != null)
				throw error;

			return result;
		}

		private bool relogin(LicenseBusinessLayerFacade businessLayerFacade)
		{
			// Logs out and logs in with the page fields just updated; a further change-required
			// code sends it back through login again.
			businessLayerFacade.Logout();
			return login(businessLayerFacade);
		}

		private void processConnectionError(Exception exception, string errorMessage)
		{
			// Records the exception under a fixed tag, then shows the message to the user.
			Guard.RegisterException(exception, "[LicenseTool.LoginState]: Connection error");
			showErrorBox(errorMessage);
		}

		private void showErrorBox(string errorMessage)
		{
			// Marshalled so it can be called from any thread, including the DoAsync work in
			// GetNextState.
			TypedPage.SyncMarshalToUIThreadIfRequired(() => LocalizedMessageBox.Show(TypedPage, errorMessage, StringResources.ConnectionForm_FormCaptionText, MessageBoxButtons.OK, MessageBoxIcon.Error));
		}

		private void initalizeConnectionView()
		{
			// The password is never loaded; only host, user and cluster node come from storage.
			if (_configurationStorage != null)
			{
				_loginPage.HostName = _configurationStorage.HostName.Address;
				_loginPage.UserName = _configurationStorage.UserName;
				_loginPage.ClusterNodeName = _configurationStorage.ClusterNodeName;
				if (_configurationStorage.ClusterNodeName != string.Empty)
				{
					discoverCluster(_loginPage.HostName, _configurationStorage.ClusterNodeName);
					// Setting the event here lets the first host-list wait return immediately when
					// a cluster node was stored.
					_hostListFilledEvent.Set();
				}
			}
		}

		private void saveViewFieldsToConfigFile()
		{
			if (_configurationStorage != null)
			{
				// The host text is converted through HostName.FromString before the storage is
				// written with Save.
				_configurationStorage.HostName = HostName.FromString(_loginPage.HostName);
				_configurationStorage.UserName = _loginPage.UserName;
				_configurationStorage.ClusterNodeName = _loginPage.ClusterNodeName;
				_configurationStorage.Save();
			}
		}
	}
}
