/*
 * A process-wide logger reached through a single Instance: once Initialize sets a logs folder,
 * each entry is appended to a per-day text file and also raised through OnLogEntry for listeners.
 */
namespace IPMonitor.Services;

public class LogService
{
    private static readonly LogService _instance = new();
    public static LogService Instance => _instance;

    public event Action<string>? OnLogEntry;
    private readonly object _lock = new();
    private string _logDirectory = string.Empty;

    private LogService() { }

    public void Initialize(string baseDirectory)
    {
        _logDirectory = Path.Combine(baseDirectory, "logs");
        Directory.CreateDirectory(_logDirectory);
    }

    public string LogDirectory => _logDirectory;

    public void Info(string message) => Write("INFO", message);
    public void Warn(string message) => Write("WARN", message);
    public void Error(string message) => Write("ERROR", message);
    public void Check(string message) => Write("CHECK", message);

    private void Write(string level, string message)
    {
        var now = DateTime.Now;
        // The level is left-aligned in five characters, so [INFO ] and [ERROR] line up.
        var entry = $"[{now:yyyy-MM-dd HH:mm:ss}] [{level,-5}] {message}";

        // The lock serializes file appends from concurrent callers, such as the engine's parallel
        // checks.
        lock (_lock)
        {
            try
            {
                // Before Initialize, entries are not written to disk but are still raised to
                // listeners.
                if (!string.IsNullOrEmpty(_logDirectory))
                {
                    var logFile = Path.Combine(_logDirectory, $"log_{now:yyyy-MM-dd}.txt");
                    File.AppendAllText(logFile, entry + Environment.NewLine);
                }
            }
            catch { }
        }

        // The event fires outside the lock on the caller's thread, which may be a background
        // thread.
        OnLogEntry?.Invoke(entry);
    }
}
