using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DRAREREX.BusinessLayer.Model;
using DRAREREX.BusinessLayer.Utility;
using DRAREREX.Framework.BaseUtils;
using DRAREREX.Framework.BaseUtils.Logging;
using DRAREREX.Framework.UI.Contracts.WinFormsControls;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.WinFormControls;
using DRAREREX.Framework.Utility;
using DRAREREX.Framework.Utility.Contracts;
using DRAREREX.Framework.Utility.DependencyInjector;
using garvito.ngp.BusinessLayer;
using garvito.ngp.Common;

namespace DRAREREX.Application.Common
{
    /// <summary>
    /// The client's run: the connection window, the connection to the server (044's Root) with the server, user name and
    /// password typed there or given by the command line, the main window once connected, the reconnection window while
    /// the server is lost (it connects again with the same ones), and the log-off when the session says that the user's
    /// role may not work at this time. Closing the connection window unconnected, or the main window, ends the run.
    /// </summary>
    public class AppContext : ApplicationContext
    {
        /// <summary>The server's port where the server is named without one ("host:port" names one).</summary>
        public const int DEFAULT_SERVER_PORT = 20111;

        private const int RECONNECT_INTERVAL_MS = 3000;

        private readonly IApplicationFormFactory _formFactory;
        private readonly ConfigurationStorage _configStorage;
        private readonly IApplicationEnvironment _environment;
        private readonly SynchronizationContext _uiContext;
        private readonly System.Windows.Forms.Timer _reconnectTimer;

        private IConnectionForm _connectionForm;
        private TemplateForm _mainForm;
        private Form _reconnectionForm;
        private Connection _connection;
        private bool _commandLineTaken;

        public AppContext(IApplicationFormFactory applicationFormFactory, ConfigurationStorage configStorage)
        {
            _formFactory = Guard.ArgumentNotNull(applicationFormFactory, "applicationFormFactory");
            _configStorage = Guard.ArgumentNotNull(configStorage, "configStorage");
            _environment = ServiceLocator.GetInstance<IApplicationEnvironment>();
            _uiContext = new WindowsFormsSynchronizationContext();
            _reconnectTimer = new System.Windows.Forms.Timer { Interval = RECONNECT_INTERVAL_MS };
            _reconnectTimer.Tick += reconnectTimer_Tick;
        }

        /// <summary>Names the current thread after the program, for its log.</summary>
        public static void RenameCurrentThread()
        {
            if (Thread.CurrentThread.Name == null)
                Thread.CurrentThread.Name = Process.GetCurrentProcess().ProcessName;
        }

        /// <summary>Raises the priority of the program's process; where the system refuses, the refusal is logged.</summary>
        public static void SetCurrentProcessHighPriority()
        {
            try
            {
                using (var process = Process.GetCurrentProcess())
                    process.PriorityClass = ProcessPriorityClass.High;
            }
            catch (Exception ex)
            {
                Guard.RegisterException(ex, "[AppContext]: Cannot raise the process priority");
            }
        }

        /// <summary>
        /// Opens the connection window with the known hosts. The first one takes the server, login and password of the
        /// command line (--server, --login, --password) and connects at once when all three are there; otherwise it
        /// takes the server and user of the last connection.
        /// </summary>
        public void OpenConnectionWindow()
        {
            var form = _formFactory.CreateConnectionForm(null);
            _connectionForm = form;
            form.HostName = _configStorage.HostName.Address;
            form.UserName = _configStorage.UserName;

            var options = _commandLineTaken ? null : _environment?.ConnectionCmdOptions;
            _commandLineTaken = true;
            if (options != null)
            {
                if (!string.IsNullOrEmpty(options.Server))
                    form.HostName = options.Server;
                if (!string.IsNullOrEmpty(options.Login))
                    form.UserName = options.Login;
                if (!string.IsNullOrEmpty(options.Password))
                    form.Password = options.Password;
            }

            var hostList = ServiceLocator.GetInstance<HostNamesList>();
            EventHandler hostsUpdated = (s, e) => _uiContext.Post(_ =>
            {
                if (_connectionForm == form)
                    form.SetHostNames(hostList.ConnectionNodes);
            }, null);
            hostList.DiscoverHostsUpdated += hostsUpdated;
            form.FormClosed += (s, e) => hostList.DiscoverHostsUpdated -= hostsUpdated;
            form.FormClosed += connectionForm_FormClosed;
            form.ConnectRequested += connectionForm_ConnectRequested;
            form.SetHostNames(hostList.ConnectionNodes);
            hostList.Refresh();
            form.Show();

            if (options != null && !string.IsNullOrEmpty(options.Server) && !string.IsNullOrEmpty(options.Login) &&
                options.Password != null)
            {
                connect(form);
            }
        }

        /// <summary>The message the connection window shows for a connection that failed with this exception.</summary>
        public static string GetConnectionErrorMessage(Exception exception)
        {
            var authenticationException = exception as AuthenticationException;
            if (authenticationException != null)
            {
                switch (authenticationException.Code)
                {
                    case AuthenticationException.ErrorCode.WrongCredentials:
                        return StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_InvalidUserNameOrPassword);
                    case AuthenticationException.ErrorCode.UserLocked:
                        return StringResources.ConnectionForm_UserLocked;
                    case AuthenticationException.ErrorCode.IPBlocked:
                        return StringResources.ConnectionForm_IpBlocked;
                    case AuthenticationException.ErrorCode.AlreadyLogged:
                        return StringResources.ConnectionForm_AlreadyLoggedIn;
                    case AuthenticationException.ErrorCode.TimezoneDenied:
                        return StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_TimezoneDenied);
                }
            }
            else if (exception is garvito.ngp.BusinessLayer.InvalidSponsorHostException)
            {
                return StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_ConnectionFailed);
            }
            return StringResources.ConnectionForm_GeneralConnectionErrorMessage;
        }

        private void connectionForm_ConnectRequested(object sender, EventArgs e)
        {
            connect(_connectionForm);
        }

        private void connect(IConnectionForm form)
        {
            var connection = new Connection(form.HostName, form.Url, form.UserName, form.Password);
            form.IsConnecting = true;
            Task.Run(() => connection.Open()).ContinueWith(task => _uiContext.Post(_ =>
            {
                if (_connectionForm != form)
                {
                    if (!task.IsFaulted)
                        connection.Close();
                    return;
                }
                form.IsConnecting = false;
                if (task.IsFaulted)
                {
                    var exception = task.Exception.GetBaseException();
                    Guard.RegisterException(exception, "[AppContext]: Connection failed");
                    form.ShowError(GetConnectionErrorMessage(exception));
                    return;
                }

                _configStorage.HostName = HostName.FromString(connection.HostName);
                _configStorage.UserName = connection.UserName;
                _configStorage.Save();

                _connectionForm = null;
                form.Close();
                form.Dispose();
                connected(connection);
                openMainWindow();
            }, null));
        }

        private void connected(Connection connection)
        {
            Log.Info("[AppContext]: Connected to {0} as {1}", connection.HostName, connection.UserName);
            _connection = connection;
            connection.Root.OnInvalidSponsorHost += reason => _uiContext.Post(_ => connectionLost(connection, reason), null);
            connection.Session.TimezoneDenied += (s, e) => _uiContext.Post(_ => timezoneDenied(connection), null);
        }

        private void openMainWindow()
        {
            _mainForm = _formFactory.CreateTemplateForm(string.Empty, true);
            var screen = _environment?.StartApplicationScreen?.Screen;
            if (screen != null)
            {
                _mainForm.StartPosition = FormStartPosition.Manual;
                _mainForm.Bounds = screen.WorkingArea;
            }
            _mainForm.FormClosed += mainForm_FormClosed;
            _mainForm.Show();
        }

        private void connectionForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (sender != _connectionForm)
                return;
            _connectionForm = null;
            Log.Info("[AppContext]: The connection window is closed unconnected");
            ExitThread();
        }

        private void mainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (sender != _mainForm)
                return;
            _mainForm = null;
            _reconnectTimer.Stop();
            _connection?.Close();
            _connection = null;
            ExitThread();
        }

        private void connectionLost(Connection connection, InvalidSponsorHostReason reason)
        {
            if (connection != _connection || _reconnectionForm != null)
                return;
            Log.Warn("[AppContext]: The connection to the server is lost ({0}); connecting again", reason);
            _reconnectionForm = _formFactory.CreateReconnectionForm(null);
            _reconnectionForm.Show(_mainForm);
            Task.Run(() => connection.Close());
            _reconnectTimer.Start();
        }

        private void reconnectTimer_Tick(object sender, EventArgs e)
        {
            _reconnectTimer.Stop();
            var lost = _connection;
            var again = new Connection(lost.HostName, lost.Url, lost.UserName, lost.Password);
            Task.Run(() => again.Open()).ContinueWith(task => _uiContext.Post(_ =>
            {
                if (lost != _connection)
                {
                    if (!task.IsFaulted)
                        again.Close();
                    return;
                }
                if (task.IsFaulted)
                {
                    Log.Warn("[AppContext]: Cannot connect again: {0}", task.Exception.GetBaseException().Message);
                    _reconnectTimer.Start();
                    return;
                }
                connected(again);
                _reconnectionForm.Close();
                _reconnectionForm.Dispose();
                _reconnectionForm = null;
            }, null));
        }

        private void timezoneDenied(Connection connection)
        {
            if (connection != _connection || _reconnectionForm != null)
                return;
            Log.Warn("[AppContext]: The role of {0} may not work at this time: logging off", connection.UserName);
            _connection = null;
            var mainForm = _mainForm;
            _mainForm = null;
            mainForm.Close();
            Task.Run(() => connection.Close());
            using (var logoffForm = _formFactory.CreateLogoffForm())
                logoffForm.ShowDialog();
            OpenConnectionWindow();
        }

        /// <summary>A connection to the server: where, as whom, and the root and session once open.</summary>
        private class Connection
        {
            public readonly string HostName;
            public readonly string Url;
            public readonly string UserName;
            public readonly string Password;

            public IRoot Root { get; private set; }
            public IUserSession Session { get; private set; }

            public Connection(string hostName, string url, string userName, string password)
            {
                HostName = hostName;
                Url = url;
                UserName = userName;
                Password = password;
            }

            /// <summary>Connects to the server (its known endpoints, else the host named) and signs the user in.</summary>
            public void Open()
            {
                Log.Info("[AppContext]: Connecting to {0} as {1}", string.IsNullOrEmpty(Url) ? HostName : Url, UserName);
                Root = string.IsNullOrEmpty(Url)
                    ? RootContainer.CreateRoot(HostName, DEFAULT_SERVER_PORT)
                    : RootContainer.CreateRoot(Url);
                try
                {
                    Session = Root.SecurityInfoProvider.Authenticate(UserName, Password);
                }
                catch
                {
                    Root.Dispose();
                    throw;
                }
            }

            public void Close()
            {
                try
                {
                    Session?.Dispose();
                    Root?.Dispose();
                }
                catch (Exception ex)
                {
                    Guard.RegisterException(ex, "[AppContext]: Closing the connection failed");
                }
            }
        }
    }
}
