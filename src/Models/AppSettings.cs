namespace IPMonitor.Models;

/// <summary>
/// Everything saved in settings.json, one group per settings-tab section.
/// </summary>
public class AppSettings
{
    public EmailSettings Email { get; set; } = new();
    public TelegramSettings Telegram { get; set; } = new();
    public SmsSettings Sms { get; set; } = new();
    public GeneralSettings General { get; set; } = new();
}

public class EmailSettings
{
    public string Server { get; set; } = string.Empty;
    /// <summary>Must lie in 1–65535, the range of the port box it is loaded into.</summary>
    public int Port { get; set; } = 587;
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string From { get; set; } = string.Empty;
    /// <summary>One or more recipients, separated by commas or semicolons.</summary>
    public string To { get; set; } = string.Empty;
    public string Subject { get; set; } = "IPMonitor";
    public bool UseSsl { get; set; } = true;
    public bool Enabled { get; set; }
}

public class TelegramSettings
{
    public string BotToken { get; set; } = string.Empty;
    public string ChatId { get; set; } = string.Empty;
    public bool Enabled { get; set; }
}

public class SmsSettings
{
    public string ApiUrl { get; set; } = string.Empty;
    public string ApiKey { get; set; } = string.Empty;
    public string FromNumber { get; set; } = string.Empty;
    public string ToNumber { get; set; } = string.Empty;
    public bool Enabled { get; set; }
}

public class GeneralSettings
{
    public bool MinimizeToTray { get; set; }
    public bool StartMinimized { get; set; }
    public bool AutoStartMonitoring { get; set; }
    public bool DarkMode { get; set; } = true;
    /// <summary>"ES" or "EN"; anything other than "EN" shows Spanish.</summary>
    public string Language { get; set; } = "ES";
}
