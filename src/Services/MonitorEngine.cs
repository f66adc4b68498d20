/*
 * Checks monitored targets by ping, HTTP GET, TCP connect or a TCP-then-HTTP streaming probe, and
 * tracks each target's Online or Offline state. Start runs a background loop that wakes about once
 * a second and checks every enabled target whose interval has passed since its last recorded
 * check, while CheckAllTargetsAsync forces an immediate check of all enabled ones. Each result
 * updates the target's counters and latency, is logged, and goes through UpdateTargetState, which
 * applies the success and failure thresholds, raises TargetStatusChanged and sends down or
 * recovery alerts through NotificationService. _lastCheckTime is shared by the loop, the forced
 * check and GetNextCheckTime.
 */
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using IPMonitor.Models;

namespace IPMonitor.Services;

public class TargetStatusChangedEventArgs : EventArgs
{
    public MonitorTarget Target { get; }
    public TargetStatus OldStatus { get; }
    public bool IsDown => Target.Status == TargetStatus.Offline;
    /// <summary>
    /// Only a move from Offline to Online counts as a recovery; Unknown to Online does not.
    /// </summary>
    public bool IsRecovery => Target.Status == TargetStatus.Online && OldStatus == TargetStatus.Offline;

    public TargetStatusChangedEventArgs(MonitorTarget target, TargetStatus oldStatus)
    {
        Target = target;
        OldStatus = oldStatus;
    }
}

public class MonitorEngine
{
    public List<MonitorTarget> Targets { get; set; } = new();
    public bool IsRunning { get; private set; }

    /// <summary>Returns the nearest next check time across all enabled targets.</summary>
    public DateTime GetNextCheckTime()
    {
        var nextCheck = DateTime.MaxValue;
        foreach (var target in Targets)
        {
            if (!target.IsEnabled) continue;
            // A target that has never been checked is due immediately, so it yields the current
            // time.
            var targetNext = _lastCheckTime.TryGetValue(target.Id, out var last)
                ? last.AddSeconds(target.IntervalSeconds)
                : DateTime.Now;
            if (targetNext < nextCheck) nextCheck = targetNext;
        }
        // With no enabled targets, the current time is returned instead of MaxValue.
        return nextCheck == DateTime.MaxValue ? DateTime.Now : nextCheck;
    }

    public event EventHandler<TargetStatusChangedEventArgs>? TargetStatusChanged;
    public event EventHandler? CheckCycleCompleted;

    private CancellationTokenSource? _cts;
    private Task? _loopTask;
    private readonly HttpClient _httpClient;
    private readonly NotificationService _notifier;
    private readonly LogService _log = LogService.Instance;
    private readonly Dictionary<Guid, DateTime> _lastCheckTime = new();

    public MonitorEngine(NotificationService notifier)
    {
        _notifier = notifier;
        // The client timeout matches the 10-second per-request cancel in CheckHttpAsync.
        _httpClient = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
    }

    public void Start()
    {
        // Repeated Start calls while running are ignored, so only one loop runs.
        if (IsRunning) return;
        _cts = new CancellationTokenSource();
        IsRunning = true;
        _loopTask = Task.Run(() => RunLoopAsync(_cts.Token));
        _log.Info("Monitoring engine started.");
    }

    public void Stop()
    {
        if (!IsRunning) return;
        // Stop returns without waiting for the loop task to finish.
        _cts?.Cancel();
        IsRunning = false;
        _log.Info("Monitoring engine stopped.");
    }

    private async Task RunLoopAsync(CancellationToken ct)
    {
        while (!ct.IsCancellationRequested)
        {
            var now = DateTime.Now;
            var tasks = new List<Task>();

            foreach (var target in Targets)
            {
                if (!target.IsEnabled) continue;

                // A target with no recorded time is checked at once. Otherwise it is due after at
                // least IntervalSeconds, so with an interval of 60 and a last check 59.5 s ago it
                // waits for the next pass about a second later.
                var shouldCheck = _lastCheckTime.TryGetValue(target.Id, out var last)
                    ? (now - last).TotalSeconds >= target.IntervalSeconds
                    : true;

                if (shouldCheck)
                {
                    // The time is recorded when the check starts, not when it ends, so a slow
                    // check does not push its schedule back.
                    _lastCheckTime[target.Id] = now;
                    tasks.Add(CheckTargetAsync(target, ct));
                }
            }

            if (tasks.Count > 0)
            {
                // Checks in one pass run concurrently, and the next pass waits for all of them, so
                // one slow target delays the next checks of the others.
                await Task.WhenAll(tasks);
                // The event fires only on passes that checked at least one target.
                CheckCycleCompleted?.Invoke(this, EventArgs.Empty);
            }

            // The loop polls once a second, and cancellation during the delay exits it.
            try { await Task.Delay(1000, ct); }
            catch (TaskCanceledException) { break; }
        }
    }

    public async Task CheckAllTargetsAsync(CancellationToken ct = default)
    {
        var tasks = new List<Task>();
        foreach (var target in Targets)
        {
            if (!target.IsEnabled) continue;
            // Recording the time resets the loop's interval for these targets so they are not
            // checked again right away.
            _lastCheckTime[target.Id] = DateTime.Now;
            tasks.Add(CheckTargetAsync(target, ct));
        }
        await Task.WhenAll(tasks);
    }

    public async Task CheckTargetAsync(MonitorTarget target, CancellationToken ct = default)
    {
        bool success;
        string message;
        var sw = Stopwatch.StartNew();
        double latencyMs = 0;

        // Each checker catches its own exceptions and returns (false, message); the outer catch
        // covers anything else thrown here.
        try
        {
            (success, message) = target.Type switch
            {
                TargetType.Ping => await CheckPingAsync(target.Target, ct),
                TargetType.Http => await CheckHttpAsync(target.Target, ct),
                TargetType.Port => await CheckPortAsync(target.Target, target.Port, ct),
                TargetType.Streaming => await CheckStreamingAsync(target.Target, target.Port, ct),
                _ => (false, "Unknown type")
            };
            sw.Stop();
            if (success)
            {
                // For Ping, latency is already measured inside CheckPingAsync
                // Parse from message like "45ms" or use Stopwatch as fallback
                if (target.Type == TargetType.Ping && message.EndsWith("ms"))
                {
                    // Ping latency comes from the reply's round-trip time in the message, so
                    // "45ms" gives 45. The other types use the stopwatch, which spans the whole
                    // check.
                    if (double.TryParse(message.Replace("ms", "").Trim(), out var pingMs))
                        latencyMs = pingMs;
                    else
                        latencyMs = sw.Elapsed.TotalMilliseconds;
                }
                else
                {
                    latencyMs = sw.Elapsed.TotalMilliseconds;
                }
            }
        }
        catch (Exception ex)
        {
            success = false;
            message = ex.Message;
        }

        target.LastCheck = DateTime.Now;
        target.LastError = success ? null : message;
        // Failures record a latency of 0.
        target.RecordLatency(success ? latencyMs : 0);

        _log.Check($"[{target.Name}] {target.Type} -> {(success ? "OK" : "FAIL")} {(string.IsNullOrEmpty(message) ? "" : $"({message})")}".Trim());
        // The state update runs after LastCheck and LastError are set, so event handlers see the
        // latest result.
        UpdateTargetState(target, success);
    }

    private void UpdateTargetState(MonitorTarget target, bool success)
    {
        var oldStatus = target.Status;

        if (success)
        {
            target.ConsecutiveSuccesses++;
            target.ConsecutiveFails = 0;
            target.SuccessCount++;

            // Offline reaches Online only after SuccessThreshold successes in a row, so with a
            // threshold of 2 one success leaves it Offline.
            if (target.Status != TargetStatus.Online && target.ConsecutiveSuccesses >= target.SuccessThreshold)
            {
                target.Status = TargetStatus.Online;
                _log.Info($"[{target.Name}] RECOVERED -> Online");
                TargetStatusChanged?.Invoke(this, new TargetStatusChangedEventArgs(target, oldStatus));
                // A recovery alert is sent only when coming back from Offline, and its task is not
                // awaited.
                if (oldStatus == TargetStatus.Offline)
                    _ = _notifier.SendRecoveryAlertAsync(target).ConfigureAwait(false);
            }
            else if (target.Status == TargetStatus.Unknown)
            {
                // An Unknown target below the threshold still becomes Online on its first success,
                // with no recovery log or alert.
                target.Status = TargetStatus.Online;
                TargetStatusChanged?.Invoke(this, new TargetStatusChangedEventArgs(target, oldStatus));
            }
            else
            {
                // The event is raised on every check, even without a status change.
                TargetStatusChanged?.Invoke(this, new TargetStatusChangedEventArgs(target, oldStatus));
            }
        }
        else
        {
            target.ConsecutiveFails++;
            target.ConsecutiveSuccesses = 0;
            target.FailCount++;

            // With a FailThreshold of 3, the third failure in a row marks the target Offline. The
            // down alert fires once, because an Offline target skips this branch.
            if (target.Status != TargetStatus.Offline && target.ConsecutiveFails >= target.FailThreshold)
            {
                target.Status = TargetStatus.Offline;
                _log.Warn($"[{target.Name}] DOWN -> Offline after {target.ConsecutiveFails} failures");
                TargetStatusChanged?.Invoke(this, new TargetStatusChangedEventArgs(target, oldStatus));
                _ = _notifier.SendDownAlertAsync(target).ConfigureAwait(false);
            }
            else
            {
                TargetStatusChanged?.Invoke(this, new TargetStatusChangedEventArgs(target, oldStatus));
            }
        }
    }

    private async Task<(bool success, string message)> CheckPingAsync(string host, CancellationToken ct)
    {
        try
        {
            using var ping = new Ping();
            // The ping has a 3000 ms timeout, and the cancellation token is not passed to it.
            var reply = await ping.SendPingAsync(host, 3000);
            if (reply.Status == IPStatus.Success)
            {
                return (true, $"{reply.RoundtripTime}ms");
            }
            return (false, reply.Status.ToString());
        }
        catch (Exception ex)
        {
            return (false, ex.Message);
        }
    }

    private async Task<(bool success, string message)> CheckHttpAsync(string url, CancellationToken ct)
    {
        try
        {
            if (!url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                url = "http://" + url;

            using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            cts.CancelAfter(TimeSpan.FromSeconds(10));

            var response = await _httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cts.Token);
            var statusCode = (int)response.StatusCode;

            // 2xx and 3xx count as up; only the response headers are awaited and the body is not
            // read.
            if (statusCode >= 200 && statusCode < 400)
                return (true, $"HTTP {statusCode}");

            return (false, $"HTTP {statusCode}");
        }
        catch (Exception ex)
        {
            return (false, ex.Message);
        }
    }

    private async Task<(bool success, string message)> CheckPortAsync(string host, int port, CancellationToken ct)
    {
        try
        {
            using var client = new TcpClient();
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(ct);
            // This sets a 5-second connect limit.
            cts.CancelAfter(TimeSpan.FromSeconds(5));

            // ConnectAsync takes no token here, so cancelling closes the client and ends the attempt.
            using var closeOnCancel = cts.Token.Register(client.Close);
            await client.ConnectAsync(host, port);
            return (true, $"Port {port} open");
        }
        catch (Exception ex)
        {
            return (false, $"Port {port} closed: {ex.Message}");
        }
    }

    private async Task<(bool success, string message)> CheckStreamingAsync(string host, int port, CancellationToken ct)
    {
        // Try TCP first
        var (tcpOk, tcpMsg) = await CheckPortAsync(host, port, ct);
        // A TCP connect is enough; the HTTP probe on the same host and port runs only when it
        // fails.
        if (tcpOk) return (true, $"Streaming port {port} open");

        // Try HTTP as fallback
        var httpUrl = $"http://{host}:{port}";
        var (httpOk, _) = await CheckHttpAsync(httpUrl, ct);
        if (httpOk) return (true, "Streaming HTTP ok");

        // When both probes fail, the TCP error is reported.
        return (false, tcpMsg);
    }

    /// <summary>
    /// Stops the loop, then releases the shared HTTP client.
    /// </summary>
    public void Dispose()
    {
        Stop();
        _httpClient.Dispose();
    }
}
