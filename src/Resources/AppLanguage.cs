namespace IPMonitor.Resources;

/// <summary>
/// The language the UI shows: "EN" for English, anything else Spanish. Bootstrap sets it from the
/// saved settings and the save handler from the language box.
/// </summary>
public static class AppLanguage
{
    public static string Current { get; set; } = "ES";
}
