// The first commit's 044 tests reach a live node through Testing/Utils.cs (NGP_PORT_BASE): start the server
// stand-in on a free port for the whole run and stop it at the end. Its assembly is loaded here too, so that
// the types its object references name resolve without the runner's directory search (which Mono's
// assembly loader does not survive from several threads at once).
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using NUnit.Framework;

[SetUpFixture]
public class ServerSetUp
{
    private Process _server;

    [SetUp]
    public void Start()
    {
        string exe = Path.Combine(Path.GetDirectoryName(typeof(ServerSetUp).Assembly.Location), "..", "NgpServerStub.exe");
        Assembly.LoadFrom(exe);
        _server = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --port 0")
            { UseShellExecute = false, RedirectStandardOutput = true });
        var line = _server.StandardOutput.ReadLineAsync();
        while (line.Wait(TimeSpan.FromSeconds(60)) && line.Result != null && !line.Result.StartsWith("NgpServerStub listening on"))
            line = _server.StandardOutput.ReadLineAsync();
        if (!line.IsCompleted || line.Result == null)
            throw new InvalidOperationException("NgpServerStub did not start");
        Environment.SetEnvironmentVariable("NGP_PORT_BASE", line.Result.Substring(line.Result.LastIndexOf(':') + 1));
    }

    [TearDown]
    public void Stop()
    {
        if (!_server.HasExited)
            _server.Kill();
    }
}
