/*
 * Tests the HTTP SMS sender against a local HttpListener that records each request and plays back
 * scripted answers. The first answer is a success carrying a message id and the second a server
 * error. A third sender with no URL must fail with a not configured error.
 */
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using LMS.Infrastructure.Services;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace LMS.Tests.Infrastructure;

public class HttpSmsSenderTests
{
    [Fact]
    public async Task Posts_json_with_the_api_key_and_reports_the_gateways_answer()
    {
        // Binding port 0 lets the system choose a free port, which then goes into the listener
        // prefix.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/sms/";
        probe.Stop();
        using var listener = new HttpListener();
        listener.Prefixes.Add(url);
        listener.Start();

        var requests = new List<(string Method, string? Key, string Body)>();
        // Answers are served in order: the first send gets 200 with an id, the second gets 500.
        var answers = new Queue<(int Status, string Body)>([(200, """{"id":"m-42"}"""), (500, "gateway down")]);
        var server = Task.Run(async () =>
        {
            // The loop ends after both answers are served, so awaiting it confirms both requests
            // arrived.
            while (answers.Count > 0)
            {
                var ctx = await listener.GetContextAsync();
                using (var reader = new StreamReader(ctx.Request.InputStream))
                    requests.Add((ctx.Request.HttpMethod, ctx.Request.Headers["X-Api-Key"], await reader.ReadToEndAsync()));
                var (status, body) = answers.Dequeue();
                ctx.Response.StatusCode = status;
                await ctx.Response.OutputStream.WriteAsync(System.Text.Encoding.UTF8.GetBytes(body));
                ctx.Response.Close();
            }
        });
        // A real IHttpClientFactory from the standard dependency injection extensions.
        var http = new ServiceCollection().AddHttpClient().BuildServiceProvider().GetRequiredService<IHttpClientFactory>();
        var sender = new HttpSmsSender(http, new SmsOptions { Url = url, ApiKey = "secret", From = "LMS" });

        var sent = await sender.SendAsync("+923001234567", "Fee due");
        var failed = await sender.SendAsync("+923001234567", "Fee due");
        await server;
        var unconfigured = await new HttpSmsSender(http, new SmsOptions { ApiKey = "secret" }).SendAsync("+923001234567", "Fee due");

        // ProviderMessageId is read from the id field of the gateway's JSON answer.
        Assert.Equal((true, "m-42"), (sent.Succeeded, sent.ProviderMessageId));
        var (method, key, json) = requests[0];
        // The key travels in the X-Api-Key header, and the body is JSON with to, from and message
        // fields.
        Assert.Equal(("POST", "secret"), (method, key));
        var payload = JsonDocument.Parse(json).RootElement;
        Assert.Equal(("+923001234567", "LMS", "Fee due"),
            (payload.GetProperty("to").GetString(), payload.GetProperty("from").GetString(), payload.GetProperty("message").GetString()));
        Assert.False(failed.Succeeded);
        // The error text includes the failing status code.
        Assert.Contains("500", failed.Error);
        Assert.False(unconfigured.Succeeded);
        Assert.Contains("not configured", unconfigured.Error);
    }
}
