// 049 lorvivio: its jobs through the tool's own parsers, command factory and commands (LorvivioTool as
// Program.Main composes it) against the server stand-in that ServerSetUp starts, its two front ends from their real
// start (the console of Lorvivio.exe with a script on standard input, the HTTP controller on a free port), and the
// rules of its statement and request parsers.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using lorvivio;
using lorvivio.Interfaces;
using lorvivio.Parsers;
using NUnit.Framework;

[TestFixture]
public class LorvivioTests
{
    /// <summary>Feeds a script's statements to the tool, as the console controller does, and keeps what each answered.</summary>
    private class ScriptController : IController
    {
        private readonly string _script;
        public readonly List<KeyValuePair<string, CommandResult>> Results = new List<KeyValuePair<string, CommandResult>>();

        public ScriptController(string script) { _script = script; }

        public event EventHandler<CommandReceivedEventArgs> CommandReceived;

        public void Run()
        {
            var tokenizer = new StreamTokenizer(new MemoryStream(Encoding.UTF8.GetBytes(_script)));
            var parser = new CommonCommandParser();
            ParsedCommandResult command;
            while ((command = parser.GetNextCommand(tokenizer)) != null)
            {
                var args = new CommandReceivedEventArgs(command);
                CommandReceived(this, args);
                Results.Add(new KeyValuePair<string, CommandResult>(command.CommandName, args.Result));
            }
        }
    }

    private class ScriptControllerFactory : IControllerFactory
    {
        public ScriptController Controller;
        public IController CreateController(Dictionary<string, string> args) { return Controller; }
    }

    private static readonly string Node = garvito.ngp.Common.Utils.NgpNodeName;
    private static readonly string Port = Environment.GetEnvironmentVariable("NGP_PORT_BASE");
    private static string Connect { get { return string.Format("connect {0}:{1} IpAddress=\"127.0.0.1\";", Node, Port); } }
    private static string Bin { get { return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(LorvivioTests).Assembly.Location), "..")); } }

    private CompositionContainer _container;
    private IBusinessLayerProvider _provider;

    [TestFixtureSetUp]
    public void ConnectOnce()
    {
        _container = new CompositionContainer(new AssemblyCatalog(typeof(LorvivioTool).Assembly));
        _provider = _container.GetExportedValue<IBusinessLayerProvider>();
        Assert.AreEqual(ECommandResult.Success, Run(Connect)[0].Result);
    }

    [TestFixtureTearDown]
    public void Disconnect()
    {
        Run("disconnect;");
        _container.Dispose();
    }

    private List<CommandResult> Run(string script, IBusinessLayerProvider provider = null)
    {
        var factory = new ScriptControllerFactory { Controller = new ScriptController(script) };
        new LorvivioTool(factory, _container.GetExportedValue<ICommandFactory>(), provider ?? _provider).Run(new string[0]);
        return factory.Controller.Results.Select(r => r.Value).ToList();
    }

    private static string Json(CommandResult result)
    {
        return Newtonsoft.Json.JsonConvert.SerializeObject(result.Data);
    }

    private static void AllSucceed(IEnumerable<CommandResult> results)
    {
        foreach (var r in results)
            Assert.AreEqual(ECommandResult.Success, r.Result, r.Message);
    }

    /// <summary>
    /// Changes of one device, one at a time: the business layer may take a commit's later events in (loading the
    /// device's unit again) after the flush returns, and a change made meanwhile would be loaded over, or a list may
    /// not show it yet.
    /// </summary>
    private void Steps(params string[] steps)
    {
        foreach (var step in steps)
        {
            AllSucceed(Run(step));
            Thread.Sleep(1000);
        }
    }

    private static string CreateDevice(int id)
    {
        return string.Format("create ipint id={0} DisplayName=\"Lorvivio {0}\" CurrentDriverName=Virtual DriverVersion=\"1.0.0\" " +
            "Vendor=Virtual Model=Virtual Firmware=1 LANAddress=\"127.0.0.1\"; flush;", id);
    }

    [Test]
    public void DeviceIsCreatedUpdatedListedByItsIdRegexAndDeleted()
    {
        Steps(CreateDevice(901), "update ipint id=\"DeviceIpint.901/SourceEndpoint.video:0:0$\" DisplayName=\"Gate west\";",
            "update ipint id=\"DeviceIpint.901$\" DisplayName=\"Lorvivio renamed\"; flush;");
        var listed = Run("list ipint id=\"deviceipint.901$\"; list camera;");
        StringAssert.Contains("\"DisplayName\":\"Lorvivio renamed\"", Json(listed[0]));
        StringAssert.Contains("\"DisplayName\":\"Gate west\"", Json(listed[0]), "the channel's update, kept as the device loads again");
        StringAssert.Contains("DeviceIpint.901/SourceEndpoint.video:0:0", Json(listed[1]));
        AllSucceed(Run("delete ipint id=\"DeviceIpint.901$\"; flush;"));
        Assert.AreEqual("[]", Json(Run("list ipint id=\"DeviceIpint.901$\";")[0]));
    }

    [Test]
    public void NotifiersOfEachTypeAreCreatedListedAndDeleted()
    {
        AllSucceed(Run("create gsmnotifier DisplayName=Sms; create mailnotifier DisplayName=Mail; create audionotifier DisplayName=Speaker; flush;"));
        var listed = Run("list gsmnotifier; list mailnotifier; list audionotifier;");
        StringAssert.Contains("\"DisplayName\":\"Sms\"", Json(listed[0]));
        StringAssert.Contains("\"DisplayName\":\"Mail\"", Json(listed[1]));
        StringAssert.Contains("AudioMonitor.", Json(listed[2]));
        AllSucceed(Run("delete gsmnotifier id=GSMModule; delete mailnotifier id=EMailModule; delete audionotifier id=AudioMonitor; flush;"));
        Assert.AreEqual("[]", Json(Run("list mailnotifier;")[0]));
    }

    [Test]
    public void ArchiveTakesItsVolumeAndABindingThatBecomesTheCamerasArchive()
    {
        string folder = Path.Combine(Path.GetTempPath(), "lorvivio-" + Guid.NewGuid().ToString("N"));
        try
        {
            string volume = folder.TrimStart('/') + "/a.afs";
            Steps(CreateDevice(902));
            AllSucceed(Run(string.Format("create archive id=92 Name=Tests Color=Orchid Volumes=\"{0}|0.01|true\"; flush;", volume)));
            Assert.AreEqual(10737418, new FileInfo(Path.Combine(folder, "a.afs")).Length);
            string channel = string.Format("hosts/{0}/DeviceIpint.902/SourceEndpoint.video:0:0", Node);
            AllSucceed(Run(string.Format("create binding pid=Orchid Bind=\"{0}\"; flush; update camera id=\"DeviceIpint.902/\" " +
                "DefaultArchive=\"hosts/{1}/MultimediaStorage.Orchid/MultimediaStorage\";", channel, Node)));
            var listed = Run("list archive id=Orchid; list camera;");
            StringAssert.Contains("\"BindingName\":\"" + channel + "\"", Json(listed[0]));
            StringAssert.Contains(string.Format("\"DefaultArchive\":\"hosts/{0}/MultimediaStorage.Orchid/MultimediaStorage\"", Node), Json(listed[1]));
            var permanent = Run(string.Format("update binding pid=Orchid id=\"{0}\" PermanentWrite=true; list archive id=Orchid;", channel));
            StringAssert.Contains("\"PermanentWrite\":true", Json(permanent[1]), "the write mode the update set");
            AllSucceed(Run(string.Format("delete binding pid=Orchid id=\"{0}\"; delete ipint id=\"DeviceIpint.902$\"; flush; delete archive id=Orchid; flush;", channel)));
            Assert.AreEqual("[]", Json(Run("list archive id=Orchid;")[0]));
        }
        finally
        {
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }

    [Test]
    public void DetectorVisualElementsAndDeviceNodesAreKeptWithTheirDevice()
    {
        Steps(CreateDevice(903), "create detector pid=\"DeviceIpint.903/\" DetectorType=MotionDetection; flush;",
            "create devicenode pid=\"DeviceIpint.903$\" DeviceNodeType=Door; flush;", "update ipint id=\"DeviceIpint.903/deviceNode\" DisplayName=Front; flush;",
            "create visualelement pid=\"DeviceIpint.903/\" VisualElementType=RegionOfInterest Shape=\"0.25,0.25,0.5,0.5\"; flush;",
            "create visualelement pid=\"DeviceIpint.903/\" VisualElementType=CrossingLine Points=\"L|0,0|1,1\"; flush;");
        var listed = Run("list detector pid=\"DeviceIpint.903/\"; list ipint id=\"DeviceIpint.903$\";");
        StringAssert.Contains("\"X\":0.25", Json(listed[0]));
        StringAssert.Contains("CrossingLine.", Json(listed[0]));
        StringAssert.Contains("\"DisplayName\":\"Front\"", Json(listed[1]));
        Assert.AreEqual(ECommandResult.Error, Run("create visualelement pid=\"DeviceIpint.903/\" VisualElementType=RegionOfInterest;")[0].Result,
            "a second region");
        Steps("delete visualelement id=CrossingLine; flush;", "delete devicenode pid=\"DeviceIpint.903$\" id=\".*\"; flush;",
            "delete detector pid=\"DeviceIpint.903/\"; flush;");
        Assert.IsFalse(Json(Run("list detector pid=\"DeviceIpint.903/\";")[0]).Contains("MotionDetection"));
        Run("delete ipint id=\"DeviceIpint.903$\"; flush;");
    }

    [Test]
    public void GroupTakesACameraAndIsDeleted()
    {
        Steps(CreateDevice(904));
        var created = Run("create group ShortName=g904 LongName=\"Group 904\";");
        AllSucceed(created);
        string id = created[0].Message.Substring("Creating group ".Length);   // the console gives no group its id
        string camera = string.Format("hosts/{0}/DeviceIpint.904/SourceEndpoint.video:0:0", Node);
        AllSucceed(Run(string.Format("update group id=\"{0}\" Bind=\"{1}\";", id, camera)));
        var groups = _provider.Root.Domain.GroupsManager;   // 'list group' shows the first root group's tree only
        CollectionAssert.Contains(groups.Objects(groups.MakeSnapshot(false).Lookup(new Guid(id))), camera);
        AllSucceed(Run(string.Format("delete group id=\"{0}\"; delete ipint id=\"DeviceIpint.904$\"; flush;", id)));
        Assert.IsFalse(groups.MakeSnapshot(false).IncarnateExisting(new[] { new Guid(id) }).Any());
    }

    [Test]
    public void GroupBindOfACameraThatDoesNotExistIsNotFound()
    {
        var created = Run("create group ShortName=g912 LongName=\"Group 912\";");
        AllSucceed(created);
        string id = created[0].Message.Substring("Creating group ".Length);
        string camera = string.Format("hosts/{0}/DeviceIpint.912/SourceEndpoint.video:0:0", Node);
        Assert.AreEqual(ECommandResult.NotFoundError, Run(string.Format("update group id=\"{0}\" Bind=\"{1}\";", id, camera))[0].Result);
        AllSucceed(Run(string.Format("delete group id=\"{0}\";", id)));
    }

    [Test]
    public void UserOfANewRoleSignsInWithItsPasswordUntilDeleted()
    {
        string role = Guid.NewGuid().ToString();
        AllSucceed(Run(string.Format("create role id=\"{0}\" Name=Lorvivio; update role id=\"{0}\" Name=\"Lorvivio operators\"; " +
            "create user Name=lorvivio Password=first Role=\"{0}\"; update user Name=lorvivio Password=second;", role)));
        var listed = Run(string.Format("list role id=\"{0}\"; list user;", role));
        StringAssert.Contains("\"Name\":\"Lorvivio operators\"", Json(listed[0]));
        StringAssert.Contains("\"Role\":\"" + role + "\"", Json(listed[1]));
        Assert.IsNull(_provider.Authenticate("lorvivio", "first"));
        using (var session = _provider.Authenticate("lorvivio", "second"))
            Assert.AreEqual(role, session.Role.Id.ToString());
        AllSucceed(Run(string.Format("delete user Name=lorvivio; delete role id=\"{0}\";", role)));
        Assert.IsNull(_provider.Authenticate("lorvivio", "second"));
    }

    [Test]
    public void RuleIsBuiltFromModelsChangedAndDeleted()
    {
        string id = Guid.NewGuid().ToString();
        AllSucceed(Run("create model id=m905 type=CommonModeModel Enabled=true; " +
            "create model id=c905 type=TimezoneConditionModel TimezoneId=\"00000000-0000-0000-0000-000000000000\"; " +
            "create model id=a905 type=GenerateAlertActionModel Zone=z905 Archive=a905; create model id=r905 type=MacroActionRuleModel Action=a905; " +
            string.Format("create rule id=\"{0}\" Name=R905 Mode=m905 Conditions=c905 EventRules=r905; update rule id=\"{0}\" Name=\"R905 renamed\";", id)));
        Assert.AreEqual("[]", Json(Run("list model;")[0]), "the rule took its models");
        string rule = Json(Run(string.Format("list rule id=\"{0}\";", id))[0]);
        StringAssert.Contains("\"Name\":\"R905 renamed\"", rule);
        StringAssert.Contains("\"Zone\":\"z905\"", rule);
        AllSucceed(Run(string.Format("delete rule id=\"{0}\";", id)));
        Assert.AreEqual("[]", Json(Run(string.Format("list rule id=\"{0}\";", id))[0]));
    }

    [Test]
    public void DeletingARuleThatDoesNotExistIsNotFound()
    {
        Assert.AreEqual(ECommandResult.NotFoundError, Run(string.Format("delete rule id=\"{0}\";", Guid.NewGuid()))[0].Result);
    }

    [Test]
    public void RuleKeepsTheLifetimeOfItsEventRule()
    {
        string id = Guid.NewGuid().ToString();
        AllSucceed(Run("create model id=m911 type=CommonModeModel Enabled=true; " +
            "create model id=c911 type=TimezoneConditionModel TimezoneId=\"00000000-0000-0000-0000-000000000000\"; " +
            "create model id=a911 type=GenerateAlertActionModel Zone=z911 Archive=a911; " +
            "create model id=r911 type=MacroActionRuleModel Action=a911 MaxLifeTime=\"00:05:00\"; " +
            string.Format("create rule id=\"{0}\" Name=R911 Mode=m911 Conditions=c911 EventRules=r911;", id)));
        StringAssert.Contains("\"MaxLifeTime\":\"00:05:00\"", Json(Run(string.Format("list rule id=\"{0}\";", id))[0]));
        AllSucceed(Run(string.Format("delete rule id=\"{0}\";", id)));
    }

    [Test]
    public void WebServerSettingsAreUpdated()
    {
        AllSucceed(Run("update webserver Port=8091;"));
        StringAssert.Contains("\"Port\":\"8091\"", Json(Run("list webserver;")[0]));
    }

    [Test]
    public void VmdaDataOfASourceIsCleanedUp()
    {
        AllSucceed(Run(string.Format("delete vmdadata id=\"{0}/AVDetector.1/SourceEndpoint.vmda\";", Node)));
    }

    [Test]
    public void CloudAnswersAsUnreachable()
    {
        var results = Run("bind cloud Token=abc; unbind cloud; bind camera Token=abc;");
        Assert.AreEqual("Can't bind domain to cloud. Server returned ServerError", results[0].Message);
        Assert.AreEqual("Can't unbind domain from cloud. Server returned ServerError", results[1].Message);
        StringAssert.Contains("Wrong object type", results[2].Message);
    }

    [Test]
    public void ConfigurationIsBackedUpAndRestored()
    {
        string file = Path.Combine(Path.GetTempPath(), "lorvivio-backup-" + Guid.NewGuid().ToString("N") + ".json");
        string path = Environment.GetEnvironmentVariable("PATH");
        Environment.SetEnvironmentVariable("PATH", Bin + Path.PathSeparator + path);  // ngpsh, as beside the product's programs
        try
        {
            AllSucceed(Run(CreateDevice(906) + string.Format("backup configuration File=\"{0}\";", file)));
            StringAssert.Contains("Lorvivio 906", File.ReadAllText(file));
            AllSucceed(Run(string.Format("delete ipint id=\"DeviceIpint.906$\"; flush; restore configuration File=\"{0}\";", file)));
            string listed = null;
            for (int i = 0; i < 50 && !(listed = Json(Run("list ipint id=\"DeviceIpint.906$\";")[0])).Contains("DeviceIpint.906"); i++)
                Thread.Sleep(200);
            StringAssert.Contains("\"DisplayName\":\"Lorvivio 906\"", listed);
            StringAssert.DoesNotContain("\"Id\": \"DeviceIpint.906\"", RunProgram(Connect + "list ipint id=\"DeviceIpint.906$\";", ""), "a new connection lists it once, by its full name");
            Assert.AreEqual(ECommandResult.Error, Run("restore configuration File=\"/nonexistent/backup.json\";")[0].Result);
            Run("delete ipint id=\"DeviceIpint.906$\"; flush;");
        }
        finally
        {
            Environment.SetEnvironmentVariable("PATH", path);
            File.Delete(file);
        }
    }

    [Test]
    public void HttpFrontEndSignsUsersInAndAnswersRequests()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        {
            // the fixture's connection: a second root to the node, disposed, would drop the one it shares
            var tool = _container.GetExportedValue<LorvivioTool>();
            var thread = new Thread(() => tool.Run(new[] { "--http-port=" + port, string.Format("--host={0}:{1}", Node, Port), "--ip-address=127.0.0.1" }));
            thread.Start();
            using (var client = new HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port) })
            {
                Func<HttpMethod, string, string, string, HttpResponseMessage> request = (method, uri, body, user) =>
                {
                    for (int i = 0; ; i++)   // until the front end listens
                    {
                        var message = new HttpRequestMessage(method, uri) { Content = body == null ? null : new StringContent(body) };
                        message.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic",
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(user)));
                        try { return client.SendAsync(message).Result; }
                        catch (AggregateException) when (i < 100) { Thread.Sleep(200); }
                    }
                };
                Assert.AreEqual(HttpStatusCode.Unauthorized, request(HttpMethod.Get, "/lorvivio/ipint", null, "admin:wrong").StatusCode);
                var created = request(HttpMethod.Post, "/lorvivio/ipint?id=907", "{\"DisplayName\":\"Http 907\",\"CurrentDriverName\":\"Virtual\"," +
                    "\"DriverVersion\":\"1.0.0\",\"Vendor\":\"Virtual\",\"Model\":\"Virtual\",\"Firmware\":\"1\",\"LANAddress\":\"127.0.0.1\"}", "admin:admin");
                Assert.AreEqual(HttpStatusCode.OK, created.StatusCode, created.Content.ReadAsStringAsync().Result);
                request(HttpMethod.Post, "/lorvivio", "{\"action\":\"flush\"}", "admin:admin");
                var listed = request(HttpMethod.Get, "/lorvivio/ipint?id=DeviceIpint.907%24", null, "admin:admin");
                StringAssert.Contains("Http 907", listed.Content.ReadAsStringAsync().Result);
                var progress = request(HttpMethod.Get, "/lorvivio/binding/replication?id=5", null, "admin:admin");
                Assert.AreEqual(HttpStatusCode.BadRequest, progress.StatusCode);
                StringAssert.Contains("Wrong token 5", progress.Content.ReadAsStringAsync().Result);
                var import = request(HttpMethod.Post, "/lorvivio", "{\"action\":\"prepareimport\",\"ServiceAddress\":\"http://127.0.0.1:9/\"}", "admin:admin");
                StringAssert.Contains("ServiceAddress, DeviceGuid, Login, ExtLogin", import.Content.ReadAsStringAsync().Result);
                Assert.AreEqual(HttpStatusCode.OK, request(HttpMethod.Delete, "/lorvivio/ipint?id=DeviceIpint.907%24", null, "admin:admin").StatusCode);
                Assert.AreEqual(HttpStatusCode.OK, request(HttpMethod.Post, "/lorvivio", "{\"action\":\"exit\"}", "admin:admin").StatusCode);
            }
            Assert.IsTrue(thread.Join(TimeSpan.FromSeconds(30)), "exit ends the HTTP front end");
        }
    }

    /// <summary>Runs Lorvivio.exe on a script as 016's MigrateConfiguration does (cmd's "&lt;" redirection) and returns its output.</summary>
    private static string RunProgram(string script, string args)
    {
        var info = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "Lorvivio.exe") + "\" " + args)
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
        using (var process = Process.Start(info))
        {
            process.StandardInput.Write(script);
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            Assert.IsTrue(process.WaitForExit(120000));
            Assert.AreEqual(0, process.ExitCode);
            return output;
        }
    }

    [Test]
    public void ConnectionIsRefusedOnAnotherPortAndEndsWithDisconnect()
    {
        // in a process of its own: a root disposed drops the connection that every root to the node in a process shares
        var closedPort = new TcpListener(IPAddress.Loopback, 0);
        closedPort.Start();
        int port = ((IPEndPoint)closedPort.LocalEndpoint).Port;
        closedPort.Stop();
        string output = RunProgram(string.Format("connect {0}:{1} IpAddress=\"127.0.0.1\"; list ipint;", Node, port), "");
        Assert.AreEqual("connect: CriticalError: Internal error while connecting to host\n", output.Replace("\r", ""), "a critical error ends it");

        output = RunProgram(Connect + " list ipint; flush; disconnect; list ipint; exit;", "");
        Assert.AreEqual("connect: Success\nlist: Success\n[]\nflush: Error: Nothing to flush, no operations were performed\n" +
            "disconnect: Success\nlist: CriticalError: no connection to any host\n", output.Replace("\r", ""));
    }

    [Test]
    public void MigrationScriptRunsToTheEndPastMalformedStatementsAndFailingUpdates()
    {
        RunProgram(Connect + CreateDevice(908), "");   // in a run of its own, as Steps
        string script = "# made by LorvivioExport\n" + Connect + "\ncreate ipint id 909;\n" +
            "update ipint id=\"DeviceIpint.908$\" IPPort=port DisplayName=\"Migrated 908\";\nflush;\nexit;\n";
        string output = RunProgram(script, "-log=DEBUG ignore_err_during_update_params");
        StringAssert.Contains("Error: MissingEquals: Wrong token found Id:'909'", output);
        StringAssert.EndsWith("exit: Finished\n", output.Replace("\r", ""));
        // listed in a run of its own, as Steps: a list while the flush's events load the device again may fail
        StringAssert.Contains("\"DisplayName\": \"Migrated 908\"", RunProgram(Connect + "list ipint id=\"DeviceIpint.908$\";", ""));

        output = RunProgram(script, "");
        StringAssert.EndsWith("update: CriticalError: Internal error while executing command\n", output.Replace("\r", ""), "without the option a failing update stops it");
        RunProgram(Connect + "delete ipint id=\"DeviceIpint.908$\"; flush;", "");
    }

    [Test]
    public void MigrationGoesOnPastACustomParameterThatFails()
    {
        RunProgram(Connect + CreateDevice(913), "");
        string output = RunProgram(Connect + "update ipint id=\"DeviceIpint.913$\" BlockingConfiguration=maybe DisplayName=\"Migrated 913\"; flush; exit;",
            "ignore_err_during_update_params");
        StringAssert.EndsWith("exit: Finished\n", output.Replace("\r", ""));
        StringAssert.Contains("\"DisplayName\": \"Migrated 913\"", RunProgram(Connect + "list ipint id=\"DeviceIpint.913$\";", ""));
        RunProgram(Connect + "delete ipint id=\"DeviceIpint.913$\"; flush;", "");
    }

    [Test]
    public void StatementGrammarFillsTheCommandAndUnescapesOnlyPlainValues()
    {
        var tokenizer = new StreamTokenizer(new MemoryStream(Encoding.UTF8.GetBytes(
            "# comment; not a statement\n update ipint id=\"Device\\d+$\" pid=x host=node Name=\"a\\\"b\" \"c\" File=\"C:\\dir\" Sub.Item[2]=v;\n" +
            "frobnicate all of it;\nconnect \"node:1234\" Timeout=5;")));
        var parser = new CommonCommandParser();

        var update = parser.GetNextCommand(tokenizer);
        Assert.AreEqual(new[] { "update", "ipint", "Device\\d+$", "x", "node" },
            new[] { update.CommandName, update.ObjectType, update.ObjectId, update.ParentId, update.Host });
        var parameters = update.ToPlainDictionary();
        Assert.AreEqual("a\"bc", parameters["Name"], "escapes undone, a string after a value appended to it");
        Assert.AreEqual("C:\\dir", parameters["File"], "no escapes in a file name");
        Assert.AreEqual("v", parameters["Sub.Item[2]"]);

        var unknown = parser.GetNextCommand(tokenizer);
        Assert.AreEqual("frobnicate", unknown.CommandName);
        Assert.IsNull(unknown.ObjectType);

        var connect = parser.GetNextCommand(tokenizer);
        Assert.AreEqual(new[] { "connect", "node:1234", null, "5" }, new[] { connect.CommandName, connect.Host, connect.ObjectType, connect["Timeout"].Value });
        Assert.IsNull(parser.GetNextCommand(tokenizer), "end of input");
    }

    [Test]
    public void MalformedStatementsAreRefusedWithTheirError()
    {
        var cases = new Dictionary<string, ETokenizerProcessResult>
        {
            { "create ipint Name x;", ETokenizerProcessResult.MissingEquals },
            { "create ipint =x;", ETokenizerProcessResult.MissingParameterName },
            { "connect;", ETokenizerProcessResult.MissingHost },
            { "create ipint Name=\"open\n;", ETokenizerProcessResult.BrokenToken },
        };
        foreach (var c in cases)
        {
            var tokenizer = new StreamTokenizer(new MemoryStream(Encoding.UTF8.GetBytes(c.Key)));
            var e = Assert.Throws<InvalidTokenException>(() => new CommonCommandParser().GetNextCommand(tokenizer), c.Key);
            Assert.AreEqual(c.Value, e.ErrorCode, c.Key);
        }
        Assert.IsNull(new CommonCommandParser().GetNextCommand(new StreamTokenizer(new MemoryStream(Encoding.UTF8.GetBytes("create;")))),
            "a statement without its object type");
    }

    public class Indexed
    {
        public List<int> Items { get; set; }
        public List<Indexed> Nested { get; set; }
        public Indexed Empty { get; set; }
    }

    /// <summary>Parses each parameter into a fresh holder; returns those that set a value or threw.</summary>
    private List<string> ParametersThatSetOrThrow(params string[] parameters)
    {
        var failed = new List<string>();
        foreach (var parameter in parameters)
        {
            var holder = new Indexed { Items = new List<int> { 1 }, Nested = new List<Indexed> { new Indexed { Items = new List<int> { 1 } } } };
            var command = new CommonCommandParser().GetNextCommand(new StreamTokenizer(new MemoryStream(Encoding.UTF8.GetBytes("update ipint " + parameter + ";"))));
            try
            {
                if (_container.GetExportedValue<ParametersParser>().Parse(command, holder) || holder.Items[0] != 1 || holder.Nested[0].Items[0] != 1)
                    failed.Add(parameter);
            }
            catch (Exception e)
            {
                failed.Add(parameter + ": " + e.GetType().Name);
            }
        }
        return failed;
    }

    [Test]
    public void ListIndexersOutsideTheListAreIgnored()
    {
        CollectionAssert.AreEqual(new[] { "Items[0]=5" }, ParametersThatSetOrThrow("Items[0]=5", "Items[1]=5", "Items[-1]=5"));
    }

    [Test]
    public void NestedOrNotNumericListIndexersThatFindNothingAreIgnored()
    {
        CollectionAssert.AreEqual(new[] { "Nested[0].Items[0]=5" }, ParametersThatSetOrThrow("Nested[0].Items[0]=5",
            "Items[x]=5", "Nested[x].Items[0]=5", "Nested[-1].Items[0]=5", "Nested[1].Items[0]=5", "Empty.Items[0]=5"));
    }

    [Test]
    public void QuoteLeftOpenAtTheEndOfInputIsABrokenToken()
    {
        var tokenizer = new StreamTokenizer(new MemoryStream(Encoding.UTF8.GetBytes("create ipint Name=\"open")));
        var e = Assert.Throws<InvalidTokenException>(() => new CommonCommandParser().GetNextCommand(tokenizer));
        Assert.AreEqual(ETokenizerProcessResult.BrokenToken, e.ErrorCode);
    }

    [Test]
    public void HttpRequestsBecomeCommandsByRoute()
    {
        var parser = new HttpRequestParser();
        var create = parser.Parse("POST", new Uri("http://h/lorvivio/ipint?id=1&pid=p&host=n"), "{\"a\":{\"b\":1,\"c\":{\"d\":\"x\"}},\"e\":[1],\"f\":true}");
        Assert.AreEqual(new[] { "create", "ipint", "1", "p", "n" }, new[] { create.CommandName, create.ObjectType, create.ObjectId, create.ParentId, create.Host });
        Assert.AreEqual(new[] { "a.b=1", "a.c[d]=x", "f=True" }, create.Parameters.Select(p => p.Name + "=" + p.Value).ToArray());

        var progress = parser.Parse("GET", new Uri("http://h/lorvivio/binding/replication?id=3&updateCache=true"), "");
        Assert.AreEqual(new[] { "replication", "progress", "3", "true" }, new[] { progress.CommandName, progress.Verb, progress.ObjectId, progress["updateCache"].Value });
        var vmda = parser.Parse("DELETE", new Uri("http://h/lorvivio/vmda/data?id=s"), null);
        Assert.AreEqual(new[] { "delete", "vmdadata", "s" }, new[] { vmda.CommandName, vmda.ObjectType, vmda.ObjectId });
        Assert.AreEqual("flush", parser.Parse("POST", new Uri("http://h/lorvivio"), "{\"Action\":\"flush\"}").CommandName);
        Assert.AreEqual("unknown", parser.Parse("GET", new Uri("http://h/lorvivio/vmdadata"), null).CommandName, "vmdadata has no CRUD route");
        Assert.AreEqual("unknown", parser.Parse("PATCH", new Uri("http://h/lorvivio/ipint"), null).CommandName);
    }
}
