using System.Net;
using System.Net.Mail;
using System.Text;
using System.Text.Json;
using IPMonitor.Models;

namespace IPMonitor.Services;

/// <summary>
/// Sends alerts to every enabled channel: email over SMTP, Telegram through the Bot API and
/// SMS/WhatsApp through an HTTP gateway. A failed send is logged with its reason and never thrown
/// to the caller; the test methods report it as false.
/// </summary>
public class NotificationService
{
    /// <summary>
    /// The Bot API's address unless TELEGRAM_API_URL names another, such as a local stand-in.
    /// </summary>
    private const string DefaultTelegramApiUrl = "https://api.telegram.org";
    private static readonly HttpClient _http = new() { Timeout = TimeSpan.FromSeconds(15) };

    private readonly LogService _log = LogService.Instance;
    private AppSettings _settings;

    public NotificationService(AppSettings settings)
    {
        _settings = settings;
    }

    /// <summary>Alerts sent after this call use the new settings.</summary>
    public void UpdateSettings(AppSettings settings) => _settings = settings;

    public Task SendDownAlertAsync(MonitorTarget target) =>
        SendAlertAsync($"DOWN: {target.Name}",
            $"IPMonitor: {target.Name} ({target.Target}, {target.Type}) is DOWN (Offline) since {DateTime.Now:yyyy-MM-dd HH:mm:ss}. Last error: {target.LastError ?? "-"}");

    public Task SendRecoveryAlertAsync(MonitorTarget target) =>
        SendAlertAsync($"RECOVERED: {target.Name}",
            $"IPMonitor: {target.Name} ({target.Target}, {target.Type}) has RECOVERED (Online) at {DateTime.Now:yyyy-MM-dd HH:mm:ss}.");

    public Task<bool> TestEmailAsync() => TrySendAsync("Email", () => SendEmailAsync("Test", TestMessage()));
    public Task<bool> TestTelegramAsync() => TrySendAsync("Telegram", () => SendTelegramAsync(TestMessage()));
    public Task<bool> TestSmsAsync() => TrySendAsync("SMS/WhatsApp", () => SendSmsAsync(TestMessage()));

    private static string TestMessage() =>
        $"IPMonitor: this is a test message, sent at {DateTime.Now:yyyy-MM-dd HH:mm:ss}.";

    private async Task SendAlertAsync(string title, string message)
    {
        var sends = new List<Task>();
        if (_settings.Email.Enabled)    sends.Add(TrySendAsync("Email", () => SendEmailAsync(title, message)));
        if (_settings.Telegram.Enabled) sends.Add(TrySendAsync("Telegram", () => SendTelegramAsync(message)));
        if (_settings.Sms.Enabled)      sends.Add(TrySendAsync("SMS/WhatsApp", () => SendSmsAsync(message)));
        await Task.WhenAll(sends);
    }

    private async Task<bool> TrySendAsync(string channel, Func<Task> send)
    {
        try
        {
            await send();
            _log.Info($"{channel}: notification sent.");
            return true;
        }
        catch (Exception ex)
        {
            // SMTP and HTTP errors keep the cause (refused connection, bad host) in inner
            // exceptions, so the whole chain is logged.
            var reason = ex.Message;
            for (var inner = ex.InnerException; inner != null; inner = inner.InnerException)
                reason += " -> " + inner.Message;
            _log.Error($"{channel}: notification failed: {reason}");
            return false;
        }
    }

    private async Task SendEmailAsync(string title, string body)
    {
        var e = _settings.Email;
        using var client = new SmtpClient(e.Server, e.Port) { EnableSsl = e.UseSsl };
        if (!string.IsNullOrEmpty(e.Username))
            client.Credentials = new NetworkCredential(e.Username, e.Password);

        using var mail = new MailMessage
        {
            From    = new MailAddress(e.From),
            Subject = string.IsNullOrEmpty(e.Subject) ? title : $"{e.Subject} - {title}",
            Body    = body
        };
        foreach (var to in e.To.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            mail.To.Add(to.Trim());

        await client.SendMailAsync(mail);
    }

    private Task SendTelegramAsync(string text)
    {
        var t = _settings.Telegram;
        var baseUrl = Environment.GetEnvironmentVariable("TELEGRAM_API_URL");
        if (string.IsNullOrEmpty(baseUrl)) baseUrl = DefaultTelegramApiUrl;
        return PostJsonAsync($"{baseUrl!.TrimEnd('/')}/bot{t.BotToken}/sendMessage",
            new { chat_id = t.ChatId, text });
    }

    /// <summary>The gateway payload named on the Help tab: { apikey, from, to, message }.</summary>
    private Task SendSmsAsync(string message)
    {
        var s = _settings.Sms;
        return PostJsonAsync(s.ApiUrl, new { apikey = s.ApiKey, from = s.FromNumber, to = s.ToNumber, message });
    }

    private static async Task PostJsonAsync(string url, object payload)
    {
        using var content  = new StringContent(JsonSerializer.Serialize(payload), Encoding.UTF8, "application/json");
        using var response = await _http.PostAsync(url, content);
        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException(
                $"HTTP {(int)response.StatusCode}: {await response.Content.ReadAsStringAsync()}");
    }
}
