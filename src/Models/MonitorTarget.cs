using System.Text.Json.Serialization;
using IPMonitor.Resources;

namespace IPMonitor.Models;

/// <summary>
/// Unknown is the first member, so a default TargetStatus value starts as Unknown, shown white in
/// the grid.
/// </summary>
public enum TargetStatus { Unknown, Online, Offline }
public enum TargetType { Ping, Http, Port, Streaming }

/// <summary>
/// One monitored address with its own schedule and thresholds. The engine updates the runtime
/// fields (status, counters, latency) in place; the settings fields come from the add/edit dialog
/// and are saved to targets.json.
/// </summary>
public class MonitorTarget
{
    /// <summary>How many latency samples the graph keeps; older ones drop off the front.</summary>
    public const int MaxHistory = 60;

    /// <summary>Rows, the graph and the engine's schedule find a target by this Id.</summary>
    public Guid Id { get; set; } = Guid.NewGuid();
    public string Name { get; set; } = string.Empty;
    public string Target { get; set; } = string.Empty;
    public TargetType Type { get; set; } = TargetType.Ping;
    public int Port { get; set; } = 80;
    public int IntervalSeconds { get; set; } = 60;
    public int FailThreshold { get; set; } = 3;
    public int SuccessThreshold { get; set; } = 2;
    public bool IsEnabled { get; set; } = true;

    public TargetStatus Status { get; set; }
    public DateTime? LastCheck { get; set; }
    public string? LastError { get; set; }
    public int FailCount { get; set; }
    public int SuccessCount { get; set; }
    public int ConsecutiveFails { get; set; }
    public int ConsecutiveSuccesses { get; set; }

    /// <summary>
    /// The grid's status text. A disabled target says so instead of its last status, since the
    /// engine no longer checks it.
    /// </summary>
    [JsonIgnore]
    public string StatusDisplay => IsEnabled
        ? Status.ToString()
        : AppLanguage.Current == "EN" ? "Disabled" : "Deshabilitado";

    [JsonIgnore]
    public string LastCheckDisplay => LastCheck?.ToString("yyyy-MM-dd HH:mm:ss") ?? "-";

    /// <summary>
    /// Latency per check in ms, oldest first; a failed check is stored as 0. The lists are
    /// replaced, never changed in place, so the graph can read them while a check records.
    /// </summary>
    [JsonIgnore]
    public List<double> LatencyHistory { get; private set; } = new();
    /// <summary>Whether each sample in LatencyHistory came from a successful check.</summary>
    [JsonIgnore]
    public List<bool> LatencySuccess { get; private set; } = new();

    /// <summary>
    /// The engine sets LastError before recording, so a sample counts as a success when its check
    /// left no error; a 0 ms answer from a near host is still a success.
    /// </summary>
    public void RecordLatency(double ms)
    {
        int skip = Math.Max(0, LatencyHistory.Count + 1 - MaxHistory);
        LatencyHistory = LatencyHistory.Skip(skip).Append(ms).ToList();
        LatencySuccess = LatencySuccess.Skip(skip).Append(LastError == null).ToList();
    }
}
