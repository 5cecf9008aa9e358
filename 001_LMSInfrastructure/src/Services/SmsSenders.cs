using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using LMS.Application.Abstractions;

namespace LMS.Infrastructure.Services;

public sealed class SmsOptions
{
    // "Log" is a safe default: it records the SMS instead of calling an
    // external provider or showing a fake sent state.
    /// <summary>"Twilio", "TextBee", "SmsGate", "Textbelt", "Zernio", "Http" or "Log" (default).</summary>
    public string Provider { get; set; } = "Log";

    /// <summary>
    /// Display list for choosing a provider; matching in ConfiguredSmsSender.Create ignores case,
    /// and an unknown name falls back to Log.
    /// </summary>
    public static readonly string[] Providers = { "Log", "TextBee", "SmsGate", "Textbelt", "Twilio", "Zernio", "Http" };

    // Fields are shared across providers — each reads the ones it needs:
    //   TextBee:   ApiKey + DeviceId
    //   Twilio:    AccountSid + AuthToken + From
    //   Textbelt:  ApiKey
    //   Http:      Url (absolute), ApiKey, DeviceId, Username, Password, From
    //   SmsGate:   Url (base, default https://api.sms-gate.app/3rdparty/v1) + Username/Password = the credentials shown in the SMS Gate app (numbers live on the phone)
    //   Zernio:    ApiKey + From (your Zernio number, E.164; dedicated numbers are configured on Zernio)
    public string? From { get; set; }
    public string? AccountSid { get; set; }
    public string? AuthToken { get; set; }
    public string? Url { get; set; }
    public string? ApiKey { get; set; }
    public string? DeviceId { get; set; }
    public string? Username { get; set; }
    public string? Password { get; set; }

    /// <summary>Build credentials from a school's saved SMS config (falls back to appsettings when the provider is unset).</summary>
    public static SmsOptions FromSetting(LMS.Domain.Entities.SchoolSetting s, SmsOptions fallback)
    {
        // The whole fallback is used only when the school has no provider; once a provider is set,
        // school fields replace appsettings even if they are empty.
        if (string.IsNullOrWhiteSpace(s.SmsProvider)) return fallback;
        return new SmsOptions
        {
            Provider = s.SmsProvider!,
            ApiKey = s.SmsApiKey,
            DeviceId = s.SmsDeviceId,
            Username = s.SmsUsername,
            Password = s.SmsPassword,
            Url = s.SmsUrl,
            From = s.SmsFrom,
            AccountSid = s.SmsUsername,
            AuthToken = s.SmsPassword,
        };
    }
}


/// <summary>Opt-in provider. https://textbelt.com — needs an API key; key "textbelt" offers one free SMS a day for testing.</summary>
public sealed class TextbeltSmsSender : ISmsSender
{
    private readonly IHttpClientFactory _http;
    private readonly SmsOptions _options;

    public TextbeltSmsSender(IHttpClientFactory http, SmsOptions options)
    {
        _http = http;
        _options = options;
    }

    public string ProviderName => "Textbelt";

    public async Task<SmsSendResult> SendAsync(string toNumber, string body, CancellationToken ct = default)
    {
        try
        {
            var http = _http.CreateClient();
            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["phone"] = toNumber,
                ["message"] = body,
                ["key"] = string.IsNullOrWhiteSpace(_options.ApiKey) ? "textbelt" : _options.ApiKey!
            });

            var res = await http.PostAsync("https://textbelt.com/text", form, ct);
            // Textbelt is judged by the "success" field, not the HTTP status; a non-JSON body
            // throws and is reported as a failure.
            using var json = System.Text.Json.JsonDocument.Parse(await res.Content.ReadAsStringAsync(ct));

            return json.RootElement.TryGetProperty("success", out var ok) && ok.GetBoolean()
                ? new SmsSendResult(true, json.RootElement.TryGetProperty("textId", out var tid) ? tid.ToString() : null, null)
                : new SmsSendResult(false, null, json.RootElement.TryGetProperty("error", out var err) ? err.GetString() : res.StatusCode.ToString());
        }
        catch (Exception ex) { return new SmsSendResult(false, null, ex.Message); }
    }
}

/// <summary>
/// Default provider: logs the SMS instead of actually sending it. Keeps the app fully
/// functional with no third-party credentials.
/// </summary>
public sealed class LogSmsSender : ISmsSender
{
    private readonly ILogger<LogSmsSender> _logger;

    public LogSmsSender(ILogger<LogSmsSender> logger) => _logger = logger;

    public string ProviderName => "Log";

    public Task<SmsSendResult> SendAsync(string toNumber, string body, CancellationToken ct = default)
    {
        _logger.LogInformation("SMS (not sent, Log provider) to {To}: {Body}", toNumber, body);
        // Returns success with a short "log-" id so callers treat the message as delivered.
        return Task.FromResult(new SmsSendResult(true, "log-" + Guid.NewGuid().ToString("N")[..8], null));
    }
}

/// <summary>
/// Twilio (https://www.twilio.com). Uses the classic REST API via plain HttpClient so no extra
/// NuGet package is needed.
/// </summary>
public sealed class TwilioSmsSender : ISmsSender
{
    private readonly IHttpClientFactory _http;
    private readonly SmsOptions _options;

    public TwilioSmsSender(IHttpClientFactory http, SmsOptions options)
    {
        _http = http;
        _options = options;
    }

    public string ProviderName => "Twilio";

    public async Task<SmsSendResult> SendAsync(string toNumber, string body, CancellationToken ct = default)
    {
        if (string.IsNullOrWhiteSpace(_options.AccountSid) || string.IsNullOrWhiteSpace(_options.AuthToken) ||
            string.IsNullOrWhiteSpace(_options.From))
            return new SmsSendResult(false, null, "Twilio is not configured (Sms:AccountSid, Sms:AuthToken, Sms:From).");

        try
        {
            var http = _http.CreateClient();
            // Basic auth over "AccountSid:AuthToken"; the same AccountSid also goes in the URL
            // path.
            var auth = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(_options.AccountSid + ":" + _options.AuthToken));
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", auth);

            var form = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["To"] = toNumber,
                ["From"] = _options.From,
                ["Body"] = body
            });

            var res = await http.PostAsync($"https://api.twilio.com/2010-04-01/Accounts/{_options.AccountSid}/Messages.json", form, ct);
            // The body is parsed before the status is checked, so a non-JSON error page ends in
            // the catch with the parser's message.
            using var json = System.Text.Json.JsonDocument.Parse(await res.Content.ReadAsStringAsync(ct));

            return res.IsSuccessStatusCode
                ? new SmsSendResult(true, json.RootElement.TryGetProperty("sid", out var sid) ? sid.GetString() : null, null)
                : new SmsSendResult(false, null, json.RootElement.TryGetProperty("message", out var msg) ? msg.GetString() : res.StatusCode.ToString());
        }
        catch (Exception ex)
        {
            return new SmsSendResult(false, null, ex.Message);
        }
    }
}
