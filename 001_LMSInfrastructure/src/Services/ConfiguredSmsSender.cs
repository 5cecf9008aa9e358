/*
 * Sends SMS through a phone-backed gateway, or through whichever provider sender the stored school
 * settings select. ConfiguredSmsSender.SendAsync first calls ResolveAsync. ResolveAsync reads the
 * settings row, merges it over the injected defaults via SmsOptions.FromSetting, builds a sender
 * with Create and keeps it for the instance's lifetime. That sender does the actual call.
 */
using System.Net.Http.Json;
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace LMS.Infrastructure.Services;

/// <summary>TextBee (https://textbee.dev) — gateway driven by a real Android phone.</summary>
public sealed class TextBeeSmsSender : ISmsSender
{
    private readonly IHttpClientFactory _http;
    private readonly SmsOptions _options;

    public TextBeeSmsSender(IHttpClientFactory http, SmsOptions options)
    {
        _http = http;
        _options = options;
    }

    public string ProviderName => "TextBee";

    public async Task<SmsSendResult> SendAsync(string toNumber, string body, CancellationToken ct = default)
    {
        // Both the key and the device id are required; if either is blank the method fails without
        // any network call.
        if (string.IsNullOrWhiteSpace(_options.ApiKey) || string.IsNullOrWhiteSpace(_options.DeviceId))
            return new SmsSendResult(false, null, "TextBee is not configured (Sms:ApiKey, Sms:DeviceId).");

        try
        {
            var http = _http.CreateClient();
            // CreateClient hands out a new HttpClient per call, so this header lands only on this
            // client.
            http.DefaultRequestHeaders.Add("x-api-key", _options.ApiKey);

            string url = "https://api.textbee.dev/api/v1/gateway/devices/" + _options.DeviceId + "/send-sms";
            var res = await http.PostAsJsonAsync(url,
                new { recipients = new[] { toNumber }, message = body }, ct);

            // The body is read before the status check so a failure result can carry the response
            // text after the status code.
            string raw = await res.Content.ReadAsStringAsync(ct);
            if (!res.IsSuccessStatusCode)
                return new SmsSendResult(false, null, $"{(int)res.StatusCode} {raw}");

            string? id = null;
            // Reading the message id from data._id is best effort. Unparseable JSON, a missing
            // property or a non-string value is swallowed, and the send still counts as a success
            // with a null id.
            try
            {
                using var doc = System.Text.Json.JsonDocument.Parse(raw);
                if (doc.RootElement.TryGetProperty("data", out var data) && data.TryGetProperty("_id", out var idEl))
                    id = idEl.GetString();
            }
            catch { }
            return new SmsSendResult(true, id, null);
        }
        catch (Exception ex) { return new SmsSendResult(false, null, ex.Message); }
    }
}

/// <summary>The SmsSender used by the app: resolves the chosen provider from the school settings (falling
/// back to appsettings), so admins switch provider + paste keys from the UI without touching deployment config.</summary>
public sealed class ConfiguredSmsSender : ISmsSender
{
    private readonly IAppDbContext _db;
    private readonly IHttpClientFactory _http;
    private readonly SmsOptions _defaults;
    private readonly ILogger<LogSmsSender> _logger;
    /// <summary>
    /// Built on first resolve and reused afterwards, so settings saved later are not seen by this
    /// instance.
    /// </summary>
    private ISmsSender? _inner;

    public ConfiguredSmsSender(IAppDbContext db, IHttpClientFactory http, SmsOptions defaults, ILogger<LogSmsSender> logger)
    {
        _db = db;
        _http = http;
        _defaults = defaults;
        _logger = logger;
    }

    /// <summary>
    /// Reports "?" until ResolveAsync or SendAsync has run.
    /// </summary>
    public string ProviderName => _inner?.ProviderName ?? "?";

    public async Task<ISmsSender> ResolveAsync(CancellationToken ct = default)
    {
        if (_inner != null) return _inner;

        var setting = await _db.SchoolSettings.AsNoTracking().FirstOrDefaultAsync(ct);
        var opts = setting is null ? _defaults : SmsOptions.FromSetting(setting, _defaults);
        return _inner = Create(opts, _http, _logger);
    }

    /// <summary>
    /// Matching is case-insensitive: "TwIlIo" lowers to "twilio" and picks the Twilio sender. A
    /// null or unrecognized name falls through to LogSmsSender.
    /// </summary>
    public static ISmsSender Create(SmsOptions o, IHttpClientFactory http, ILogger<LogSmsSender> logger) => o.Provider?.ToLowerInvariant() switch
    {
        "twilio" => new TwilioSmsSender(http, o),
        "textbee" => new TextBeeSmsSender(http, o),
        "smsgate" => new SmsGateSender(http, o),
        "textbelt" => new TextbeltSmsSender(http, o),
        "zernio" => new ZernioSmsSender(http, o),
        "http" => new HttpSmsSender(http, o),
        _ => new LogSmsSender(logger)
    };

    public async Task<SmsSendResult> SendAsync(string toNumber, string body, CancellationToken ct = default) =>
        await (await ResolveAsync(ct)).SendAsync(toNumber, body, ct);
}
