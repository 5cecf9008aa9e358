/*
 * Sends one SMS as a JSON POST with bearer-token auth, taking the sender number from From. On a
 * non-success status it tries to pull a readable error from the response body before falling back
 * to the raw text. On success it reads an optional message id.
 */
using LMS.Application.Abstractions;
using System.Net.Http.Json;
using System.Text.Json;

namespace LMS.Infrastructure.Services;

/// <summary>
/// Zernio SMS (https://docs.zernio.com/sms). One API key authenticates every request (Authorization: Bearer).
/// SMS is not on the shared account — a dedicated phone number is bought and billed on your Zernio side;
/// <c>Sms:From</c> is that dedicated number (E.164). Sending is one call:
/// POST https://zernio.com/api/v1/sms/messages { from, to, text }.
/// </summary>
public sealed class ZernioSmsSender : ISmsSender
{
    private readonly IHttpClientFactory _http;
    private readonly SmsOptions _options;

    public ZernioSmsSender(IHttpClientFactory http, SmsOptions options)
    {
        _http = http;
        _options = options;
    }

    public string ProviderName => "Zernio";

    public async Task<SmsSendResult> SendAsync(string toNumber, string body, CancellationToken ct = default)
    {
        // Both the API key and the sender number must be set; otherwise the method fails without a
        // request.
        if (string.IsNullOrWhiteSpace(_options.ApiKey) || string.IsNullOrWhiteSpace(_options.From))
            return new SmsSendResult(false, null, "Zernio is not configured (API key and your Zernio number).");

        try
        {
            var http = _http.CreateClient();
            http.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", _options.ApiKey);

            var res = await http.PostAsJsonAsync("https://zernio.com/api/v1/sms/messages",
                new { from = _options.From, to = toNumber, text = body }, ct);

            string raw = await res.Content.ReadAsStringAsync(ct);
            if (!res.IsSuccessStatusCode)
            {
                // The error field is used as-is when it is a string, and as its raw JSON text
                // otherwise: {"error":{"code":7}} gives {"code":7}. A string message field is
                // tried only when error is absent.
                string? err = null;
                try
                {
                    using var doc = System.Text.Json.JsonDocument.Parse(raw);
                    if (doc.RootElement.TryGetProperty("error", out var e)) err = e.ValueKind == System.Text.Json.JsonValueKind.String ? e.GetString() : e.ToString();
                    else if (doc.RootElement.TryGetProperty("message", out var m)) err = m.GetString();
                }
                catch { }
                // If parsing failed or neither field was usable, the whole body follows the status
                // code, as in "500 <body>".
                return new SmsSendResult(false, null, $"{(int)res.StatusCode} {err ?? raw}");
            }

            string? id = null;
            try
            {
                using var doc = System.Text.Json.JsonDocument.Parse(raw);
                // A numeric id makes GetString throw; the empty catch leaves id null and the send
                // still succeeds.
                if (doc.RootElement.TryGetProperty("id", out var r)) id = r.GetString();
            }
            catch { }
            return new SmsSendResult(true, id, null);
        }
        catch (Exception ex) { return new SmsSendResult(false, null, ex.Message); }
    }
}
