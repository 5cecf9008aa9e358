/*
 * Sends one SMS through a gateway's REST API with HTTP Basic credentials, and returns every
 * outcome, including exceptions, as an SmsSendResult.
 */
using LMS.Application.Abstractions;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;

namespace LMS.Infrastructure.Services;

public sealed class SmsGateSender : ISmsSender
{
    private readonly IHttpClientFactory _http;
    private readonly SmsOptions _options;

    public SmsGateSender(IHttpClientFactory http, SmsOptions options)
    {
        _http = http;
        _options = options;
    }

    public string ProviderName => "SmsGate";

    public async Task<SmsSendResult> SendAsync(string toNumber, string body, CancellationToken ct = default)
    {
        // Without both username and password the call fails at once with no request made.
        if (string.IsNullOrWhiteSpace(_options.Username) || string.IsNullOrWhiteSpace(_options.Password))
            return new SmsSendResult(false, null, "SMS Gate is not configured (username and password from the app).");

        try
        {
            var http = _http.CreateClient();
            // The credentials are "username:password" encoded as UTF-8 then Base64, set on a fresh
            // client from the factory.
            http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
                "Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(_options.Username + ":" + _options.Password)));

            // A trailing slash is trimmed so a base ending in "/v1/" still yields
            // ".../v1/message". A blank Url uses the built-in base.
            string baseUrl = string.IsNullOrWhiteSpace(_options.Url) ? "https://api.sms-gate.app/3rdparty/v1" : _options.Url.TrimEnd('/');
            var res = await http.PostAsJsonAsync(baseUrl + "/message", new { message = body, phoneNumbers = new[] { toNumber } }, ct);

            string raw = await res.Content.ReadAsStringAsync(ct);
            if (!res.IsSuccessStatusCode)
                return new SmsSendResult(false, null, $"{(int)res.StatusCode} {raw}");

            string? id = null;
            // A missing or non-string id, or a body that is not JSON, leaves the id null but still
            // reports success.
            try { using var doc = JsonDocument.Parse(raw); if (doc.RootElement.TryGetProperty("id", out var idEl)) id = idEl.GetString(); } catch { }
            return new SmsSendResult(true, id, null);
        }
        catch (Exception ex) { return new SmsSendResult(false, null, ex.Message); }
    }
}
