using LMS.Domain.Common;
using LMS.Domain.Enums;

namespace LMS.Domain.Entities;

/// <summary>Per-school preferences set by an admin in the portal.</summary>
public class SchoolSetting : TenantEntity
{
    /// <summary>
    /// One settings row per school, reached through the tenant link.
    /// </summary>
    public School School { get; set; } = null!;

    /// <summary>
    /// Windows time-zone id, used to turn stored times into the school's local time.
    /// </summary>
    public string TimeZoneId { get; set; } = "Pakistan Standard Time";
    public bool IsRtl { get; set; }

    /// <summary>Currency shown on finance pages.</summary>
    public string CurrencyCode { get; set; } = "PKR";
    public string CurrencySymbol { get; set; } = "Rs";

    /// <summary>UI language: en, ur or ps.</summary>
    public string LanguageCode { get; set; } = "en";

    public string? StudentRules { get; set; }   // "terms & conditions for students"
    public string? EmployeeRules { get; set; }  // "terms & conditions for employees"

    // ---- Appearance (colors the school picks) ----
    public NavbarTheme NavbarTheme { get; set; } = NavbarTheme.Dark;
    /// <summary>
    /// CSS hex colours put straight into page styles.
    /// </summary>
    public string HeaderColor { get; set; } = "#1d4ed8";   // top navbar background
    public string AccentColor { get; set; } = "#4f46e5";   // highlights / buttons

    // ---- SMS gateway (school's own provider account) ---------------------------
    public string? SmsProvider { get; set; }
    /// <summary>
    /// Credentials for the school's own SMS account; kept in plain fields, so keep them out of logs
    /// and exports.
    /// </summary>
    public string? SmsApiKey { get; set; }
    public string? SmsDeviceId { get; set; }
    public string? SmsUsername { get; set; }
    public string? SmsPassword { get; set; }
    public string? SmsUrl { get; set; }
    public string? SmsFrom { get; set; }         // sender number

    // ---- Ask AI (school's own model key) ----
    public string? AiProvider { get; set; }
    /// <summary>
    /// The school's own model key; blank means Ask AI has no key to call with.
    /// </summary>
    public string? AiApiKey { get; set; }
    /// <summary>Optional model override; blank uses the provider default.</summary>
    public string? AiModel { get; set; }

    // ---- Cloud sync (optional: pushes data to a cloud portal) ----
    /// <summary>Base URL of the cloud portal, e.g. https://portal.example.com. Blank = off.</summary>
    public string? CloudServerUrl { get; set; }
    /// <summary>Per-school sync key. Secret.</summary>
    public string? CloudSyncKey { get; set; }
    /// <summary>Push cadence in hours.</summary>
    public int CloudSyncHours { get; set; }
    /// <summary>
    /// Time and note of the last sync attempt, used to show status and plan the next push.
    /// </summary>
    public DateTime? CloudSyncLastOn { get; set; }
    public string? CloudSyncLastNote { get; set; }
}
