using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

// Config, Networking and SplitTesting keep their state in statics, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenlaLor.Tests;

/// <summary>
/// A one-test HTTP server on 127.0.0.1 that the launcher's Networking is pointed at. Respond
/// answers each request (204 unless a test says otherwise); Requests records what came in.
/// </summary>
sealed class TestServer : IDisposable
{
    readonly HttpListener Listener = new HttpListener();
    public readonly List<(string Path, NameValueCollection Headers, string Body)> Requests = new();
    public Func<string, (int Status, string Body)> Respond = Path => (204, "");
    public readonly string Url;

    public TestServer()
    {
        var Free = new TcpListener(IPAddress.Loopback, 0);
        Free.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)Free.LocalEndpoint).Port + "/";
        Free.Stop();
        Listener.Prefixes.Add(Url);
        Listener.Start();
        Task.Run(Serve);
        Networking.ApiUrl = Url;
    }

    async Task Serve()
    {
        while (Listener.IsListening)
        {
            HttpListenerContext Context;
            try { Context = await Listener.GetContextAsync(); } catch { return; }
            var Path = Context.Request.Url.PathAndQuery.Substring(1);
            using (var Reader = new StreamReader(Context.Request.InputStream))
                lock (Requests) Requests.Add((Path, Context.Request.Headers, Reader.ReadToEnd()));
            var (Status, Body) = Respond(Path);
            Context.Response.StatusCode = Status;
            // Latin-1 carries each char of Body as one byte, so a test can serve a zip as well.
            var Bytes = Encoding.GetEncoding("ISO-8859-1").GetBytes(Body);
            if (Status != 204)
                Context.Response.OutputStream.Write(Bytes, 0, Bytes.Length);
            Context.Response.Close();
        }
    }

    public void Dispose() => Listener.Close();
}

/// <summary>
/// Each test starts from an empty settings file in the temporary HOME that test.sh sets.
/// </summary>
public abstract class LauncherTest
{
    protected LauncherTest()
    {
        Config.Setup();
        Config.Clear();
        // A stored logo colour keeps UiTools.WriteTitle from asking the split tests for one.
        Config.SetString("CurrentColor", "Blue");
    }
}

static class ConsoleOutput
{
    /// <summary>
    /// What Run writes to the console.
    /// </summary>
    public static string Of(Action Run)
    {
        var Out = new StringWriter();
        var Before = Console.Out;
        Console.SetOut(Out);
        try
        {
            Run();
        }
        finally
        {
            Console.SetOut(Before);
        }
        return Out.ToString();
    }
}

/// <summary>
/// The launcher as its users start it: its own process on an 80 by 50 terminal of its own (script),
/// taking the keys a test presses. It shares the tests' HOME, so it reads the settings a test stores.
/// </summary>
sealed class LauncherRun : IDisposable
{
    readonly Process Script;
    readonly StringBuilder Screen = new();

    public LauncherRun(params string[] Args)
    {
        var Command = "stty cols 80 rows 50; exec mono " + typeof(Program).Assembly.Location + " " + string.Join(" ", Args);
        Script = Process.Start(new ProcessStartInfo("script", "-qec '" + Command + "' /dev/null")
        {
            UseShellExecute = false,
            RedirectStandardInput = true,
            RedirectStandardOutput = true
        });
        Task.Run(() =>
        {
            int Char;
            while ((Char = Script.StandardOutput.Read()) != -1)
                lock (Screen) Screen.Append((char)Char);
        });
    }

    /// <summary>
    /// Presses Key once the launcher has written Text the given number of times (waiting up to 10 s).
    /// </summary>
    public void Press(char Key, string Text, int Times = 1)
    {
        for (var I = 0; I < 100 && Written(Text) < Times; I++)
            Thread.Sleep(100);
        Assert.True(Written(Text) >= Times, "The launcher did not write \"" + Text + "\" " + Times + " time(s).");
        Script.StandardInput.Write(Key);
        Script.StandardInput.Flush();
    }

    int Written(string Text)
    {
        lock (Screen) return Screen.ToString().Split(new[] { Text }, StringSplitOptions.None).Length - 1;
    }

    /// <summary>
    /// Whether the launcher ends within 10 s.
    /// </summary>
    public bool Ends() => Script.WaitForExit(10000);

    public void Dispose()
    {
        if (!Script.HasExited) Script.Kill();
    }
}
