namespace IPMonitor.Models;

/// <summary>
/// Unknown is the first member, so a default TargetStatus value starts as Unknown, shown white in
/// the grid.
/// </summary>
public enum TargetStatus { Unknown, Online, Offline }
public enum TargetType { Ping, Http, Port, Streaming }
