using System.Net;
using System.Net.Sockets;
using IPMonitor.Models;
using IPMonitor.Services;

namespace IPMonitor.Tests;

/// <summary>MonitorEngine checking real endpoints on 127.0.0.1 and alerting through NotificationService.</summary>
public class EngineTests : IDisposable
{
    public void Dispose()
    {
        Private.ClearLogListeners();
        Environment.SetEnvironmentVariable("TELEGRAM_API_URL", null);
    }

    [Fact]
    public async Task HttpTarget_GoesOfflineAfterItsThreshold_AlertsOnce_AndRecovers()
    {
        using var site = new LocalHttp();
        using var alerts = new LocalHttp();
        Environment.SetEnvironmentVariable("TELEGRAM_API_URL", alerts.Url);
        var settings = new AppSettings();
        settings.Telegram = new TelegramSettings { BotToken = "1:t", ChatId = "7", Enabled = true };
        settings.Sms = new SmsSettings { ApiUrl = alerts.Url + "sms", ApiKey = "k", FromNumber = "1", ToNumber = "2", Enabled = true };
        var notifier = new NotificationService(settings);
        var log = Private.CaptureLog();
        var engine = new MonitorEngine(notifier);
        var target = new MonitorTarget { Name = "site", Target = site.Url, Type = TargetType.Http, FailThreshold = 2, SuccessThreshold = 2 };

        await engine.CheckTargetAsync(target);
        Assert.Equal(TargetStatus.Online, target.Status);

        site.Status = 500;
        await engine.CheckTargetAsync(target);
        Assert.Equal(TargetStatus.Online, target.Status);
        await engine.CheckTargetAsync(target);
        Assert.Equal(TargetStatus.Offline, target.Status);
        Assert.Equal("HTTP 500", target.LastError);
        await engine.CheckTargetAsync(target);
        await Private.Eventually(() => alerts.Posts().Length == 2);
        Assert.Contains(alerts.Posts(), p => p.StartsWith("POST /bot1:t/sendMessage") && p.Contains("DOWN") && p.Contains("HTTP 500"));
        Assert.Contains(alerts.Posts(), p => p.StartsWith("POST /sms") && p.Contains("\"apikey\":\"k\""));

        // Saved while monitoring: the next alert goes to Telegram only.
        settings.Sms.Enabled = false;
        notifier.UpdateSettings(settings);
        site.Status = 200;
        await engine.CheckTargetAsync(target);
        Assert.Equal(TargetStatus.Offline, target.Status);
        await engine.CheckTargetAsync(target);
        Assert.Equal(TargetStatus.Online, target.Status);
        await Private.Eventually(() => alerts.Posts().Length == 3);
        await Task.Delay(300);
        Assert.Equal(3, alerts.Posts().Length);
        Assert.Contains("RECOVERED", alerts.Posts()[2]);
        Assert.DoesNotContain(log, l => l.Contains("Email"));
        Assert.Equal(new[] { true, false, false, false, true, true }, target.LatencySuccess);
    }

    [Fact]
    public async Task PingPortAndStreamingChecks_AgainstLocalEndpoints()
    {
        var engine = new MonitorEngine(new NotificationService(new AppSettings()));
        var ping = new MonitorTarget { Name = "lo", Target = "127.0.0.1", Type = TargetType.Ping };
        await engine.CheckTargetAsync(ping);
        Assert.Null(ping.LastError);
        Assert.Equal(new[] { true }, ping.LatencySuccess);

        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        var tcp = new MonitorTarget { Name = "tcp", Target = "127.0.0.1", Type = TargetType.Port, Port = port };
        var stream = new MonitorTarget { Name = "rtmp", Target = "127.0.0.1", Type = TargetType.Streaming, Port = port };
        await engine.CheckTargetAsync(tcp);
        await engine.CheckTargetAsync(stream);
        Assert.Null(tcp.LastError);
        Assert.Null(stream.LastError);

        listener.Stop();
        await engine.CheckTargetAsync(tcp);
        await engine.CheckTargetAsync(stream);
        Assert.StartsWith($"Port {port} closed", tcp.LastError);
        Assert.StartsWith($"Port {port} closed", stream.LastError);
        Assert.Equal(0, stream.LatencyHistory[^1]);
    }

    [Fact]
    public async Task Loop_ChecksEachEnabledTargetOnItsOwnInterval()
    {
        using var site = new LocalHttp();
        var engine = new MonitorEngine(new NotificationService(new AppSettings()));
        engine.Targets.Add(new MonitorTarget { Name = "fast", Target = site.Url + "fast", Type = TargetType.Http, IntervalSeconds = 1 });
        engine.Targets.Add(new MonitorTarget { Name = "slow", Target = site.Url + "slow", Type = TargetType.Http, IntervalSeconds = 60 });
        engine.Targets.Add(new MonitorTarget { Name = "off", Target = site.Url + "off", Type = TargetType.Http, IsEnabled = false });

        engine.Start();
        await Task.Delay(2600);
        engine.Stop();

        lock (site.Requests)
        {
            Assert.True(site.Requests.Count(r => r.StartsWith("GET /fast")) >= 2);
            Assert.Equal(1, site.Requests.Count(r => r.StartsWith("GET /slow")));
            Assert.DoesNotContain(site.Requests, r => r.StartsWith("GET /off"));
        }
    }
}
