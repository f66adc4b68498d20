/*
 * Holds the English wording of the whole interface as compile-time string constants, grouped by
 * screen: tabs, buttons, grid columns, context and tray menus, status bar, settings groups, the
 * add/edit dialog, the latency chart and the help text. Strings_ES declares the same names with
 * Spanish text, so any key added, renamed or removed here needs the same change there. Because the
 * members are const, each value is copied into the code that uses it when that code is compiled.
 */
namespace IPMonitor.Resources;

public static class Strings_EN
{
    // Tabs
    public const string TabMonitor = "Monitor";
    public const string TabSettings = "Settings";
    public const string TabLogs = "Logs";
    public const string TabHelp = "Help";

    // Buttons
    public const string BtnAdd = "Add";
    public const string BtnEdit = "Edit";
    public const string BtnDelete = "Delete";
    public const string BtnStartAll = "Start All";
    public const string BtnStopAll = "Stop All";

    // DataGridView columns
    public const string ColName = "Name";
    public const string ColTarget = "Target";
    public const string ColType = "Type";
    public const string ColStatus = "Status";
    public const string ColLastCheck = "Last Check";
    public const string ColFails = "Fail Count";

    // Context menu
    public const string CtxEdit = "Edit";
    public const string CtxDelete = "Delete";
    public const string CtxToggle = "Enable / Disable";
    public const string CtxCheckNow = "Check Now";

    // Status bar
    public const string StatusRunning = "Monitoring: Running";
    public const string StatusStopped = "Monitoring: Stopped";
    /// <summary>
    /// A composite format string whose single {0} item takes a number of seconds, so a formatting
    /// call must supply one argument or it throws a FormatException; any literal brace added to
    /// this text must be doubled.
    /// </summary>
    public const string StatusNextCheck = "Next check in: {0}s";

    // Settings tab - Email
    public const string GrpEmail = "Email (SMTP)";
    public const string LblEmailServer = "SMTP Server:";
    public const string LblEmailPort = "Port:";
    public const string LblEmailUser = "Username:";
    public const string LblEmailPass = "Password:";
    public const string LblEmailFrom = "From Address:";
    public const string LblEmailTo = "To Address:";
    public const string ChkEmailSsl = "Use SSL";
    public const string ChkEmailEnabled = "Enable Email";

    // Settings tab - Telegram
    public const string GrpTelegram = "Telegram";
    public const string LblTgToken = "Bot Token:";
    public const string LblTgChatId = "Chat ID:";
    public const string ChkTgEnabled = "Enable Telegram";

    // Settings tab - SMS
    public const string GrpSms = "SMS / WhatsApp (HTTP Gateway)";
    public const string LblSmsUrl = "API URL:";
    public const string LblSmsKey = "API Key:";
    public const string LblSmsFrom = "From Number:";
    public const string LblSmsTo = "To Number:";
    public const string ChkSmsEnabled = "Enable SMS/WhatsApp";

    // Settings tab - General
    public const string GrpGeneral = "General";
    public const string ChkMinimizeToTray = "Minimize to tray";
    public const string ChkStartMinimized = "Start minimized";
    public const string ChkAutoStartMonitoring = "Start monitoring on launch";
    public const string ChkDarkMode = "Dark mode";
    public const string LblLanguage = "Language:";
    public const string BtnSaveSettings = "Save Settings";
    public const string BtnOpenLogFolder = "Open Log Folder";

    // Tray menu
    public const string TrayShow = "Show";
    public const string TrayStart = "Start Monitoring";
    public const string TrayStop = "Stop Monitoring";
    public const string TrayExit = "Exit";

    // Messages
    public const string MsgDeleteConfirm = "Delete '{0}'?";
    public const string MsgDeleteTitle = "Confirm";
    public const string MsgSettingsSaved = "Settings saved.";
    public const string MsgSettingsTitle = "IPMonitor";
    public const string MsgLogFolderNotFound = "Log folder not found.";

    // Add/Edit dialog
    public const string FormTitleAdd = "Add / Edit Target";
    public const string LblName = "Name:";
    public const string LblTargetAddr = "Target (IP/Domain/URL):";
    public const string LblType = "Type:";
    public const string LblPort = "Port:";
    public const string LblFailThreshold = "Failures before alert:";
    public const string LblSuccessThreshold = "Successes for recovery:";
    public const string LblInterval = "Interval (sec):";
    public const string ChkEnabled = "Enabled";
    public const string BtnOk = "OK";
    public const string BtnCancel = "Cancel";
    public const string ValNameRequired = "Name is required.";
    public const string ValTargetRequired = "Target (IP or domain) is required.";
    public const string ValTitle = "Validation";

    // Latency chart
    public const string GraphSelectTarget = "Select a target to view latency";
    public const string GraphNoData = "No latency data yet";

    // Help tab
    public const string HelpTitle = "IPMonitor - Help & Documentation\n\n";
    public const string HelpOverviewTitle = "Overview\n";
    public const string HelpOverviewBody = "IPMonitor continuously checks the availability of IP addresses, domains, HTTP endpoints, TCP ports, and streaming services. When a target goes down or recovers, it sends alerts via Email, Telegram, or SMS/WhatsApp.\n\n";
    public const string HelpMonitorTitle = "Monitor Tab\n";
    public const string HelpMonitorBody = "• Add/Edit/Delete targets using the buttons or right-click context menu.\n• Use 'Start All' to begin monitoring and 'Stop All' to pause.\n• Right-click a target to enable/disable it or run an immediate check.\n• Select a row to view the latency graph in the panel below.\n• Status colors: Green = Online, Red = Offline, White = Unknown.\n\n";
    public const string HelpTypesTitle = "Check Types\n";
    /// <summary>
    /// The 3s and 5s timeouts and the 200-399 range are only wording, and nothing here reads them
    /// from the checks. If the check code changes, this text and its Spanish copy must be edited by
    /// hand.
    /// </summary>
    public const string HelpTypesBody = "• Ping       - ICMP ping (3s timeout). Works for any host.\n• HTTP       - HTTP GET, success = status 200-399.\n• Port       - TCP connect to a specific port (5s timeout).\n• Streaming  - TCP port check + HTTP fallback for RTMP/HLS endpoints.\n\n";
    public const string HelpThreshTitle = "Alert Thresholds\n";
    /// <summary>
    /// The defaults quoted here, 3 and 2, match the initial FailThreshold and SuccessThreshold
    /// values in MonitorTarget. If those defaults change, this text and its Spanish twin go stale.
    /// </summary>
    public const string HelpThreshBody = "• 'Failures before alert' (default 3): alerts only after N consecutive failures.\n• 'Successes for recovery' (default 2): recovery alert after N consecutive successes.\n  This prevents flapping alerts from transient network blips.\n\n";
    public const string HelpSettingsTitle = "Settings Tab\n";
    /// <summary>
    /// The braces around apikey, from, to, message are literal text. Passed to string.Format as the
    /// format string, they would throw a FormatException, so this body has to be used as plain text
    /// or have its braces doubled.
    /// </summary>
    public const string HelpSettingsBody = "• Email: Configure SMTP server for email alerts.\n• Telegram: Provide a Bot Token and Chat ID for Telegram notifications.\n• SMS/WhatsApp: Use any HTTP-based gateway (e.g. Twilio, D7 Networks).\n  Payload sent: { apikey, from, to, message }.\n• Per-Target Interval: Each target has its own check interval (seconds).\n• Minimize to Tray: App hides to system tray on minimize/close.\n\n";
    public const string HelpLogsTitle = "Logs Tab\n";
    public const string HelpLogsBody = "• Live log output shown in real time.\n• Daily log files saved to logs/log_YYYY-MM-DD.txt next to the executable.\n• Click 'Open Log Folder' to view log files in Explorer.\n\n";
    public const string HelpTrayTitle = "System Tray\n";
    public const string HelpTrayBody = "• Double-click the tray icon to restore the window.\n• Right-click for: Show, Start Monitoring, Stop Monitoring, Exit.\n\n";
    public const string HelpDataTitle = "Data Files\n";
    /// <summary>
    /// The targets.json named here is the file from MonitorTarget's summary; members marked
    /// JsonIgnore there, such as LatencyHistory and StatusDisplay, are left out when
    /// System.Text.Json writes it.
    /// </summary>
    public const string HelpDataBody = "• targets.json - Saved list of monitored targets.\n• settings.json - Application settings.\n\n";
    public const string HelpCredits = "Example Studio (C) 2026 V3.1\n";
    /// <summary>
    /// Ends with a space so that text placed right after it does not run into the colon.
    /// </summary>
    public const string HelpWebsite = "Website: ";
}
