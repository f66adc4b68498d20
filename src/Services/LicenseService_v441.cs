/*
 * Keeps trial and activation state in a per-user file under local application data, stored as JSON
 * passed through a repeating-key XOR byte transform in both directions. Every query re-reads the
 * file through GetLicenseInfo, so nothing is cached and each check sees the latest save.
 * StartTrial stamps the first-run time once, and ActivateLicense compares the entered key with one
 * derived from a SHA-256 hash of the email before marking the stored info activated.
 * IsMonitoringAllowed combines activation with an unexpired trial.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

namespace IPMonitor.Services;

public class LicenseInfo
{
    public DateTime? TrialStartDate { get; set; }
    public bool IsActivated { get; set; }
    public string? Email { get; set; }
    public DateTime? ActivationDate { get; set; }
}

public static class LicenseService
{
    private static readonly string LicenseFolder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IPMonitor");
    private static readonly string LicenseFile = Path.Combine(LicenseFolder, "license.dat");
    private const string Salt = "SALT_PLACEHOLDER";
    private const int TrialDays = 30;

    // XOR obfuscation key
    private static readonly byte[] XorKey = { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

    public static LicenseInfo GetLicenseInfo()
    {
        // A missing file yields default info (no trial start, not activated), which the trial
        // checks treat as a trial not yet begun.
        if (!File.Exists(LicenseFile)) return new LicenseInfo();
        // Any read, decode or parse failure also falls back to default info instead of throwing.
        try
        {
            var bytes = File.ReadAllBytes(LicenseFile);
            // XOR decrypt
            var decrypted = Xor(bytes);
            var json = Encoding.UTF8.GetString(decrypted);
            return JsonSerializer.Deserialize<LicenseInfo>(json) ?? new LicenseInfo();
        }
        catch { return new LicenseInfo(); }
    }

    /// <summary>
    /// The whole file is overwritten, so callers read through GetLicenseInfo, change fields and
    /// save the full object to keep the other fields.
    /// </summary>
    public static void SaveLicenseInfo(LicenseInfo info)
    {
        Directory.CreateDirectory(LicenseFolder);
        var json = JsonSerializer.Serialize(info);
        var bytes = Encoding.UTF8.GetBytes(json);
        // XOR encrypt
        var encrypted = Xor(bytes);
        File.WriteAllBytes(LicenseFile, encrypted);
    }

    public static void StartTrial()
    {
        var info = GetLicenseInfo();
        // Only the first call sets the start date, so later launches do not restart the 30-day
        // trial.
        if (!info.TrialStartDate.HasValue)
        {
            info.TrialStartDate = DateTime.Now;
            SaveLicenseInfo(info);
        }
    }

    public static int GetRemainingTrialDays()
    {
        var info = GetLicenseInfo();
        // Before the trial starts, the full 30 days are reported, ahead of the activation check.
        if (!info.TrialStartDate.HasValue) return TrialDays;
        if (info.IsActivated) return -1; // unlimited
        var elapsed = DateTime.Now - info.TrialStartDate.Value;
        // Elapsed days are truncated: a start 10.7 days ago gives 30 - 10 = 20, and the result
        // reaches zero or below once 30 whole days pass.
        return TrialDays - (int)elapsed.TotalDays;
    }

    /// <summary>True if trial is still active (allows monitoring)</summary>
    public static bool IsTrialActive()
    {
        var info = GetLicenseInfo();
        // Activated licenses report false here; IsMonitoringAllowed checks activation separately.
        if (info.IsActivated) return false;
        if (!info.TrialStartDate.HasValue) return true; // trial not started yet
        return GetRemainingTrialDays() > 0;
    }

    /// <summary>True if trial has expired</summary>
    public static bool IsTrialExpired()
    {
        var info = GetLicenseInfo();
        if (info.IsActivated) return false;
        if (!info.TrialStartDate.HasValue) return false; // trial not started = not expired
        return GetRemainingTrialDays() <= 0;
    }

    /// <summary>True if license is activated</summary>
    public static bool IsActivated()
    {
        var info = GetLicenseInfo();
        return info.IsActivated;
    }

    /// <summary>True if monitoring is allowed (trial active OR activated)</summary>
    public static bool IsMonitoringAllowed()
    {
        return IsActivated() || IsTrialActive();
    }

    public static string GenerateKey(string email)
    {
        // Trimming and lower-casing make the key independent of email case and surrounding spaces.
        var normalized = email.Trim().ToLowerInvariant();
        using var sha = SHA256.Create();
        var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(normalized + Salt));
        // Only the first 8 hash bytes are used, giving 16 hex digits that are split into four
        // groups of 4.
        var hex = BitConverter.ToString(hash, 0, 8).Replace("-", "");
        return $"{hex.Substring(0,4)}-{hex.Substring(4,4)}-{hex.Substring(8,4)}-{hex.Substring(12,4)}";
    }

    public static bool ValidateKey(string email, string key)
    {
        // A blank email or key fails before any hashing.
        if (string.IsNullOrWhiteSpace(email) || string.IsNullOrWhiteSpace(key)) return false;
        var expected = GenerateKey(email);
        // The entered key's outer spaces and letter case are ignored.
        return key.Trim().Equals(expected, StringComparison.OrdinalIgnoreCase);
    }

    public static bool ActivateLicense(string email, string key)
    {
        if (!ValidateKey(email, key)) return false;
        var info = GetLicenseInfo();
        info.IsActivated = true;
        // The stored email is the same normalized form the key was derived from.
        info.Email = email.Trim().ToLowerInvariant();
        info.ActivationDate = DateTime.Now;
        SaveLicenseInfo(info);
        return true;
    }

    private static byte[] Xor(byte[] data)
    {
        var result = new byte[data.Length];
        // The key repeats every XorKey.Length bytes, and applying the transform twice restores the
        // input, which is why one method serves both reading and saving.
        for (int i = 0; i < data.Length; i++)
            result[i] = (byte)(data[i] ^ XorKey[i % XorKey.Length]);
        return result;
    }
}
