namespace IPMonitor;

/// <summary>
/// Start-up settings applied once, before the first form exists. Newer .NET generates this class;
/// on .NET Framework it is written here with the same two calls.
/// </summary>
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        // GDI+ text rendering stays off, so labels and buttons draw text with GDI as the layout
        // expects.
        Application.SetCompatibleTextRenderingDefault(false);
    }
}
