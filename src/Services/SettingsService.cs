using System.Text.Json;
using System.Text.Json.Serialization;
using IPMonitor.Models;

namespace IPMonitor.Services;

/// <summary>
/// Reads and writes settings.json and targets.json in one folder, the executable's. A missing
/// file loads as defaults or an empty list; the first save creates it.
/// </summary>
public class SettingsService
{
    /// <summary>Indented, with enums as names, so both files stay readable by hand.</summary>
    private static readonly JsonSerializerOptions _options = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() }
    };

    private readonly string _settingsFile;
    private readonly string _targetsFile;

    public SettingsService(string baseDirectory)
    {
        _settingsFile = Path.Combine(baseDirectory, "settings.json");
        _targetsFile  = Path.Combine(baseDirectory, "targets.json");
    }

    public AppSettings LoadSettings() => Load<AppSettings>(_settingsFile) ?? new AppSettings();

    public void SaveSettings(AppSettings settings) =>
        File.WriteAllText(_settingsFile, JsonSerializer.Serialize(settings, _options));

    public List<MonitorTarget> LoadTargets() => Load<List<MonitorTarget>>(_targetsFile) ?? new List<MonitorTarget>();

    public void SaveTargets(List<MonitorTarget> targets) =>
        File.WriteAllText(_targetsFile, JsonSerializer.Serialize(targets, _options));

    private static T? Load<T>(string path) where T : class =>
        File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), _options) : null;
}
