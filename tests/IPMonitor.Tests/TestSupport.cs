using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using IPMonitor.Services;

// The licence file, LogService and the files beside the executable are shared by the whole
// process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IPMonitor.Tests;

/// <summary>Reads and calls the forms' private members, the way their own event handlers do.</summary>
static class Private
{
    const BindingFlags Flags = BindingFlags.NonPublic | BindingFlags.Instance;

    public static T Get<T>(object o, string field) => (T)o.GetType().GetField(field, Flags)!.GetValue(o)!;

    public static void Set(object o, string field, object? value) => o.GetType().GetField(field, Flags)!.SetValue(o, value);

    public static void Call(object o, string method, params object?[] args) =>
        o.GetType().GetMethod(method, Flags)!.Invoke(o, args);

    /// <summary>Clicks a button of a shown form through its Click handlers.</summary>
    public static void Click(object form, string button) => Get<Button>(form, button).PerformClick();

    /// <summary>Collects the log lines written while the test runs.</summary>
    public static List<string> CaptureLog()
    {
        var lines = new List<string>();
        LogService.Instance.OnLogEntry += line => { lock (lines) lines.Add(line); };
        return lines;
    }

    /// <summary>Drops every log listener, so a disposed form no longer receives lines.</summary>
    public static void ClearLogListeners() =>
        typeof(LogService).GetField("OnLogEntry", Flags)!.SetValue(LogService.Instance, null);

    public static async Task Eventually(Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++) await Task.Delay(50);
        Assert.True(condition());
    }

    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

/// <summary>An HTTP endpoint on 127.0.0.1 that records each request and answers with Status.</summary>
sealed class LocalHttp : IDisposable
{
    private readonly HttpListener _listener = new();
    public string Url { get; } = $"http://127.0.0.1:{Private.FreePort()}/";
    public int Status { get; set; } = 200;
    /// <summary>"METHOD path body" per request.</summary>
    public List<string> Requests { get; } = new();

    public LocalHttp()
    {
        _listener.Prefixes.Add(Url);
        _listener.Start();
        _ = Task.Run(ServeAsync);
    }

    public string[] Posts()
    {
        lock (Requests) return Requests.Where(r => r.StartsWith("POST")).ToArray();
    }

    private async Task ServeAsync()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext ctx;
            try { ctx = await _listener.GetContextAsync(); } catch { return; }
            using var reader = new StreamReader(ctx.Request.InputStream);
            var body = await reader.ReadToEndAsync();
            lock (Requests) Requests.Add($"{ctx.Request.HttpMethod} {ctx.Request.Url.AbsolutePath} {body}");
            ctx.Response.StatusCode = Status;
            ctx.Response.Close();
        }
    }

    public void Dispose() => _listener.Close();
}

/// <summary>Takes one SMTP session on 127.0.0.1 and keeps its recipients and message.</summary>
sealed class SmtpSink : IDisposable
{
    private readonly TcpListener _listener = new(IPAddress.Loopback, 0);
    public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;
    public List<string> Recipients { get; } = new();
    public string Data { get; private set; } = "";

    public SmtpSink()
    {
        _listener.Start();
        _ = Task.Run(ServeAsync);
    }

    private async Task ServeAsync()
    {
        using var client = await _listener.AcceptTcpClientAsync();
        using var stream = client.GetStream();
        var reader = new StreamReader(stream);
        var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
        await writer.WriteLineAsync("220 localhost");
        string? line;
        while ((line = await reader.ReadLineAsync()) != null)
        {
            var command = line.ToUpperInvariant();
            if (command.StartsWith("RCPT TO:")) Recipients.Add(line.Substring(8).Trim(' ', '<', '>'));
            if (command == "QUIT") { await writer.WriteLineAsync("221 bye"); return; }
            if (command == "DATA")
            {
                await writer.WriteLineAsync("354 end with .");
                var data = new StringBuilder();
                while ((line = await reader.ReadLineAsync()) != null && line != ".") data.AppendLine(line);
                Data = data.ToString();
            }
            await writer.WriteLineAsync("250 OK");
        }
    }

    public void Dispose() => _listener.Stop();
}
