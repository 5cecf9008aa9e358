using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using LMS.Application.Abstractions;

namespace LMS.Infrastructure.Services;

/// <summary>
/// Any vendor with a plain HTTP API: POSTs JSON {to, from, message} to Sms:Url with an X-Api-Key
/// header (and basic auth when a username is set). A 2xx answer counts as sent.
/// </summary>
public sealed class HttpSmsSender : ISmsSender
{
    private readonly IHttpClientFactory _http;
    private readonly SmsOptions _options;

    public HttpSmsSender(IHttpClientFactory http, SmsOptions options)
    {
        _http = http;
        _options = options;
    }

    public string ProviderName => "Http";

    public async Task<SmsSendResult> SendAsync(string toNumber, string body, CancellationToken ct = default)
    {
        if (!Uri.TryCreate(_options.Url, UriKind.Absolute, out var url))
            return new SmsSendResult(false, null, "The HTTP gateway is not configured (Sms:Url must be an absolute URL).");
        try
        {
            var http = _http.CreateClient();
            using var req = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = JsonContent.Create(new { to = toNumber, from = _options.From, message = body })
            };
            if (!string.IsNullOrWhiteSpace(_options.ApiKey)) req.Headers.Add("X-Api-Key", _options.ApiKey);
            if (!string.IsNullOrWhiteSpace(_options.Username))
                req.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                    Convert.ToBase64String(Encoding.UTF8.GetBytes($"{_options.Username}:{_options.Password}")));

            var res = await http.SendAsync(req, ct);
            string raw = await res.Content.ReadAsStringAsync(ct);
            if (!res.IsSuccessStatusCode) return new SmsSendResult(false, null, $"{(int)res.StatusCode} {raw}");
            return new SmsSendResult(true, MessageId(raw), null);
        }
        catch (Exception ex) { return new SmsSendResult(false, null, ex.Message); }
    }

    /// <summary>The vendor's id for the message when the answer is JSON with an "id" or "messageId".</summary>
    private static string? MessageId(string raw)
    {
        try
        {
            using var json = System.Text.Json.JsonDocument.Parse(raw);
            if (json.RootElement.ValueKind != System.Text.Json.JsonValueKind.Object) return null;
            return json.RootElement.TryGetProperty("id", out var id) ? id.ToString()
                 : json.RootElement.TryGetProperty("messageId", out var mid) ? mid.ToString() : null;
        }
        catch (System.Text.Json.JsonException) { return null; }
    }
}
