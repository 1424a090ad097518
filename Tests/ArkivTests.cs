// 001, the client: its run as Program.Main joins it (AppRunInitializer.DecorateRun over Program's
// runApplication: ApplicationFormFactory, HostNamesList, AppContext.OpenConnectionWindow, Application.Run), on the
// test's own thread while a script drives it, against the server stand-in; its command-line options; the connection window's rules.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DRAREREX.Application.Common;
using DRAREREX.Application.Common.CommandLine;
using DRAREREX.Application.LanriNix;
using DRAREREX.Application.LanriNix.CommandLine;
using DRAREREX.BusinessLayer.Utility;
using DRAREREX.Framework.UI.LocalizableResources;
using DRAREREX.Framework.UI.Utility;
using DRAREREX.Framework.UI.WinFormControls;
using DRAREREX.Framework.Utility.DependencyInjector;
using garvito.ngp.Common;
using garvito.ru.InfraServer.SecurityManager;
using NUnit.Framework;

namespace Tests
{
    [TestFixture]
    public class ArkivTests
    {
        private string _dataHome;
        private string _dir;

        [TestFixtureSetUp]
        public void UserData()
        {
            _dir = Programs.TempDir();
            _dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dir);
        }

        [TestFixtureTearDown]
        public void NoUserData()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", _dataHome);
            Directory.Delete(_dir, true);
        }

        private static string SharedServer
        {
            get { return "127.0.0.1:" + Environment.GetEnvironmentVariable("NGP_PORT_BASE"); }
        }

        [Test]
        public void ConnectionWindowOffersTheListsHostsAndTakesTheCommandLine()
        {
            Client.Run(new[] { "--server", "some.host:20111", "--login", "operator" }, client =>
            {
                var form = client.Wait<ConnectionForm>();
                var hostList = ServiceLocator.GetInstance<HostNamesList>();
                var hosts = client.Wait(() => hostList.ConnectionNodes.Select(n => n.HostName).Distinct().OrderBy(n => n).ToArray(),
                    names => names.Length > 0);
                Assert.That(client.Wait(() => Programs.Field<ComboBox>(form, "_hosts").Items.Cast<string>().ToArray(),
                    items => items.SequenceEqual(hosts)), Is.EqualTo(hosts));
                Assert.That(client.Ui(() => form.HostName + " " + form.UserName + " " + form.Password), Is.EqualTo("some.host:20111 operator "));
                Assert.That(client.Find<TemplateForm>(), Is.Null);
            });
        }

        [Test]
        public void WrongPasswordIsRefusedAndTheAdministratorOpensTheMainWindow()
        {
            Client.Run(new string[0], client =>
            {
                var form = client.Wait<ConnectionForm>();
                client.Connect(form, SharedServer, "admin", "wrong");
                Assert.That(client.MessageBoxText(), Is.EqualTo(
                    StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_InvalidUserNameOrPassword)));
                Assert.That(client.Find<TemplateForm>(), Is.Null);

                client.Connect(form, SharedServer, "admin", "admin");
                var main = client.Wait<TemplateForm>();
                Assert.That(client.Ui(() => main.Text), Is.EqualTo("Fennevia "));
                Assert.That(client.Find<ConnectionForm>(), Is.Null);
            });
        }

        [Test]
        public void UnreachableServerAndEmptyServerAreRefusedWithTheirMessages()
        {
            Client.Run(new[] { "--server", "127.0.0.1:1", "--login", "admin", "--password", "admin" }, client =>
            {
                Assert.That(client.MessageBoxText(), Is.EqualTo(
                    StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_ConnectionFailed)));
                client.Connect(client.Wait<ConnectionForm>(), " ", "admin", "admin");
                Assert.That(client.MessageBoxText(), Is.EqualTo(StringResources.ConnectionForm_EmptyHostName));
                Assert.That(client.Find<TemplateForm>(), Is.Null);
            });
        }

        [Test]
        public void LostServerShowsTheReconnectionWindowAndTheClientConnectsAgain()
        {
            Environment.SetEnvironmentVariable("SPONSOR_NODE_KEEP_ALIVE", "1000");
            var server = new Server(0);
            try
            {
                Client.Run(new[] { "--server", "127.0.0.1:" + server.Port, "--login", "admin", "--password", "admin" }, client =>
                {
                    var main = client.Wait<TemplateForm>();
                    server.Stop();
                    client.Wait<ReconnectionForm>();
                    server = new Server(server.Port);
                    client.Wait(() => client.Find<ReconnectionForm>() == null, gone => gone);
                    Assert.That(client.Find<TemplateForm>(), Is.SameAs(main));
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("SPONSOR_NODE_KEEP_ALIVE", null);
                server.Stop();
            }
        }

        [Test]
        public void RoleOutOfItsTimezoneIsLoggedOffAndRefused()
        {
            var server = new Server(0);
            try
            {
                var endpoints = "iiop:1.2@127.0.0.1:" + server.Port;
                Client.Run(new[] { "--server", "127.0.0.1:" + server.Port, "--login", "admin", "--password", "admin" }, client =>
                {
                    client.Wait<TemplateForm>();
                    var manager = (ISecurityManager)CorbaUtils.InitializeNamingServiceContainer(endpoints).FindExternalObject("SecurityManager/Server");
                    var role = manager.GetConfig().roles[0];
                    role.timezone = Guid.NewGuid().ToString();
                    manager.SetConfig(new SConfigPacket { modifiedRoles = new[] { role } });

                    var logoff = client.Wait<LogoffForm>();
                    Assert.That(client.Find<TemplateForm>(), Is.Null);
                    client.Ui(() => ((Button)logoff.AcceptButton).PerformClick());
                    var form = client.Wait<ConnectionForm>();
                    client.Connect(form, "127.0.0.1:" + server.Port, "admin", "admin");
                    Assert.That(client.MessageBoxText(), Is.EqualTo(
                        StringResources.ConnectionForm_ConnectionErrorMessageFormat(StringResources.ConnectionForm_TimezoneDenied)));
                });
            }
            finally
            {
                server.Stop();
            }
        }

        [Test]
        public void OptionsThatSafeModeWritesAreReadBackAndOutOfRangeOnesRefused()
        {
            var written = new UiCmdOptions { Login = "admin", Password = "secret", Server = "host:1", SafeMode = true, AnimationTimerInterval = 50, RestApiPort = 9999, StatisticsPort = 7 };
            UiCmdOptions read = null;
            var args = Helpers.ToString(written).Split(' ');
            Assert.That(args.ParseArgsAndRun<UiCmdOptions>(o => { read = o; return 0; }), Is.EqualTo(0));
            Assert.That(new object[] { read.Login, read.Password, read.Server, read.SafeMode, read.AnimationTimerInterval, read.RestApiPort, read.StatisticsPort },
                Is.EqualTo(new object[] { "admin", "secret", "host:1", true, 50, 9999, 7 }));
            Assert.That(new ApplicationEnvironment(read).RestApiPort, Is.EqualTo(9999));
            Assert.That(new ApplicationEnvironment().RestApiPort, Is.EqualTo(8888));

            foreach (var bad in new[] { "--rest_api_port=70000", "--timer_interval=-1", "--monitor=-1" })
                Assert.That(new[] { bad }.ParseArgsAndRun<UiCmdOptions>(o => 0), Is.EqualTo(1), bad);
        }

        /// <summary>
        /// The client's run with these command-line options on the test's own thread, which under Mono is the one that
        /// WinForms marshals to (the first thread that ran a message loop, or made a window, in the test process), while
        /// the script drives it from a thread of its own; the script's failure is the test's.
        /// </summary>
        private class Client : IDisposable
        {
            private const int TIMEOUT_MS = 40000;
            private readonly ManualResetEventSlim _ended = new ManualResetEventSlim();
            private Control _uiThreadControl;

            private Client()
            {
            }

            public static void Run(string[] args, Action<Client> script)
            {
                var client = new Client();
                Exception failure = null;
                var driver = new Thread(() =>
                {
                    try
                    {
                        script(client);
                    }
                    catch (Exception e)
                    {
                        failure = e;
                    }
                    finally
                    {
                        client.Dispose();
                    }
                }) { IsBackground = true };
                var runApplication = (Func<ApplicationEnvironment, ConfigurationStorage, int>)Delegate.CreateDelegate(
                    typeof(Func<ApplicationEnvironment, ConfigurationStorage, int>),
                    typeof(Program).GetMethod("runApplication", BindingFlags.NonPublic | BindingFlags.Static));
                client._uiThreadControl = new Control();
                client._uiThreadControl.CreateControl();
                driver.Start();
                try
                {
                    args.ParseArgsAndRun<UiCmdOptions>(opts => AppRunInitializer.DecorateRun(runApplication, new ApplicationEnvironment(opts), "Fennevia"));
                }
                finally
                {
                    client._uiThreadControl.Dispose();
                    client._ended.Set();
                }
                driver.Join();
                if (failure != null)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(failure).Throw();
            }

            public T Find<T>() where T : Form
            {
                return (T)Find(f => f is T);
            }

            /// <summary>A form shown; OpenForms changes under the UI thread, so a read that meets a change reads again.</summary>
            private static Form Find(Func<Form, bool> which)
            {
                for (;;)
                {
                    try
                    {
                        return System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => which(f) && !f.IsDisposed && f.Visible);
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }

            public T Wait<T>() where T : Form
            {
                return Wait(Find<T>, form => form != null);
            }

            public T Wait<T>(Func<T> get, Func<T, bool> done)
            {
                var watch = Stopwatch.StartNew();
                T value;
                while (!done(value = get()))
                {
                    Assert.That(watch.ElapsedMilliseconds, Is.LessThan(TIMEOUT_MS), "waited for " + typeof(T).Name);
                    Thread.Sleep(100);
                }
                return value;
            }

            public T Ui<T>(Func<T> get)
            {
                return (T)Wait<Form>().Invoke(get);
            }

            public void Ui(Action action)
            {
                Ui(() => { action(); return 0; });
            }

            public void Connect(ConnectionForm form, string server, string login, string password)
            {
                Ui(() =>
                {
                    form.HostName = server;
                    form.UserName = login;
                    form.Password = password;
                    form.BeginInvoke((Action)(() => ((Button)form.AcceptButton).PerformClick()));
                });
            }

            /// <summary>The text of the message box shown (LocalizedMessageBox's form), which it then closes.</summary>
            public string MessageBoxText()
            {
                var box = Wait(() => Find(f => f.GetType().Name == "MessageForm"), f => f != null);
                var text = Ui(() => Programs.Descendants(box).OfType<Label>().Single().Text);
                Ui(() => box.DialogResult = DialogResult.OK);
                Wait(() => box.Visible, visible => !visible);
                return text;
            }

            /// <summary>Closes the client's windows, which ends its run; a run that a failed test left in a modal loop is ended.</summary>
            public void Dispose()
            {
                for (int i = 0; !_ended.IsSet; i++)
                {
                    var form = Find(f => true);
                    if (form != null && i < 25)
                        form.BeginInvoke((Action)form.Close);
                    else if (i % 25 == 0)
                        _uiThreadControl.BeginInvoke((Action)System.Windows.Forms.Application.ExitThread);
                    _ended.Wait(200);
                }
            }
        }

        /// <summary>A server stand-in of this test's own, at a port it can stop and start again on.</summary>
        private class Server
        {
            private readonly Process _process;
            public readonly int Port;

            public Server(int port)
            {
                string address;
                _process = Programs.StartStub("NgpServerStub.exe", port, "NgpServerStub listening on", out address);
                Port = int.Parse(address.Substring(address.LastIndexOf(':') + 1));
            }

            public void Stop()
            {
                if (!_process.HasExited)
                    _process.Kill();
                _process.WaitForExit();
            }
        }
    }
}
