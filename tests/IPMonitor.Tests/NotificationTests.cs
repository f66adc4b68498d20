using IPMonitor.Models;
using IPMonitor.Services;

namespace IPMonitor.Tests;

public class NotificationTests : IDisposable
{
    public void Dispose()
    {
        Private.ClearLogListeners();
        Environment.SetEnvironmentVariable("TELEGRAM_API_URL", null);
    }

    [Fact]
    public async Task EmailTest_GoesToEveryRecipientWithTheSubject()
    {
        using var smtp = new SmtpSink();
        var notifier = new NotificationService(new AppSettings
        {
            Email = new EmailSettings
            {
                Server = "127.0.0.1", Port = smtp.Port, UseSsl = false, From = "monitor@example.com",
                To = "a@example.com; b@example.com", Subject = "IPMonitor"
            }
        });

        // Both addresses from the "; "-separated To field must reach the sink in order, with " -
        // Test" added to the subject.
        Assert.True(await notifier.TestEmailAsync());
        Assert.Equal(new[] { "a@example.com", "b@example.com" }, smtp.Recipients);
        Assert.Contains("Subject: IPMonitor - Test", smtp.Data);
        Assert.Contains("test message", smtp.Data);
    }

    [Fact]
    public async Task FailedTests_ReturnFalseAndLogWhy()
    {
        // Every request to this server gets HTTP 400, which the Telegram error line must report.
        using var telegram = new LocalHttp { Status = 400 };
        Environment.SetEnvironmentVariable("TELEGRAM_API_URL", telegram.Url);
        var log = Private.CaptureLog();
        var notifier = new NotificationService(new AppSettings
        {
            Email = new EmailSettings { Server = "127.0.0.1", Port = Private.FreePort(), UseSsl = false, From = "m@example.com", To = "a@example.com" },
            Telegram = new TelegramSettings { BotToken = "1:t", ChatId = "" }
        });

        Assert.False(await notifier.TestEmailAsync());
        Assert.False(await notifier.TestTelegramAsync());
        // The email error line must also contain "->".
        Assert.Contains(log, l => l.Contains("[ERROR] Email: notification failed") && l.Contains("->"));
        Assert.Contains(log, l => l.Contains("[ERROR] Telegram: notification failed: HTTP 400"));
    }
}
