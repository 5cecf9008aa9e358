// Stand-in outside servers for this machine (127.0.0.1 only): an SMS gateway for the "Http" and
// "SmsGate" providers, and an AI provider speaking the Anthropic Messages API with no model behind it.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace LMS.Stubs;

/// <summary>One SMS the gateway accepted.</summary>
public sealed record StubSms(string Id, string Provider, string To, string? From, string Message, DateTime ReceivedOn);

public static class StubServer
{
    public const string DefaultUrl = "http://127.0.0.1:5090";

    /// <summary>Every SMS accepted since the start, oldest first; GET /sms shows them.</summary>
    public static ConcurrentQueue<StubSms> Sms { get; } = new();

    /// <summary>
    /// The "Http" provider posts {to, from, message} to /sms/send; the "SmsGate" provider, with the
    /// URL http://127.0.0.1:PORT/smsgate, posts {message, phoneNumbers} to /smsgate/message with
    /// basic auth. The Anthropic client, with ANTHROPIC_BASE_URL=http://127.0.0.1:PORT, posts to
    /// /v1/messages.
    /// </summary>
    public static WebApplication Build(string[] args)
    {
        var b = WebApplication.CreateBuilder(args);
        if (string.IsNullOrEmpty(b.Configuration["urls"])) b.WebHost.UseUrls(DefaultUrl);
        var app = b.Build();
        var log = app.Logger;

        app.MapGet("/sms", () => Sms.ToArray());

        app.MapPost("/sms/send", (JsonObject body, HttpRequest req) =>
        {
            var to = (string?)body["to"];
            var message = (string?)body["message"];
            if (string.IsNullOrWhiteSpace(to) || string.IsNullOrWhiteSpace(message))
                return Results.BadRequest(new { error = "to and message are required" });
            var sms = Accept("Http", to, (string?)body["from"], message, log);
            return Results.Ok(new { id = sms.Id, status = "queued" });
        });

        app.MapPost("/smsgate/message", (JsonObject body, HttpRequest req) =>
        {
            if (!req.Headers.Authorization.ToString().StartsWith("Basic ", StringComparison.Ordinal))
                return Results.Json(new { message = "Unauthorized" }, statusCode: 401);
            var message = (string?)body["message"];
            var numbers = body["phoneNumbers"]?.AsArray().Select(n => (string?)n).OfType<string>().ToList() ?? [];
            if (string.IsNullOrWhiteSpace(message) || numbers.Count == 0)
                return Results.BadRequest(new { message = "message and phoneNumbers are required" });
            var id = numbers.Select(n => Accept("SmsGate", n, null, message, log).Id).First();
            return Results.Json(new
            {
                id, state = "Pending",
                recipients = numbers.Select(n => new { phoneNumber = n, state = "Pending" }),
            }, statusCode: 202);
        });

        app.MapPost("/v1/messages", async (HttpRequest req) =>
        {
            if (string.IsNullOrEmpty(req.Headers["x-api-key"]) && string.IsNullOrEmpty(req.Headers.Authorization))
                return Results.Json(new { type = "error", error = new { type = "authentication_error", message = "x-api-key header is required" } }, statusCode: 401);
            using var reader = new StreamReader(req.Body);
            var raw = await reader.ReadToEndAsync();
            var body = JsonNode.Parse(raw)!.AsObject();
            return Results.Json(Answer(body, raw.Length));
        });
        return app;
    }

    private static StubSms Accept(string provider, string to, string? from, string message, ILogger log)
    {
        var sms = new StubSms(Guid.NewGuid().ToString("N"), provider, to, from, message, DateTime.UtcNow);
        Sms.Enqueue(sms);
        log.LogInformation("SMS via {Provider} to {To}: {Message}", provider, to, message);
        return sms;
    }

    /// <summary>
    /// After tool results: a text answer quoting what each tool returned. Otherwise: a call of the
    /// first offered tool the question names (its input the first {...} in the question, else {}),
    /// or, when none is named, a text answer saying so and listing the offered tools.
    /// </summary>
    private static JsonObject Answer(JsonObject request, int requestLength)
    {
        var messages = request["messages"]!.AsArray();
        var tools = request["tools"]?.AsArray().Select(t => (string)t!["name"]!).ToList() ?? [];
        var last = Blocks(messages[^1]!);
        var content = new JsonArray();
        string stopReason;

        var results = last.Where(b => (string?)b["type"] == "tool_result").ToList();
        if (results.Count > 0)
        {
            var calls = messages.SelectMany(m => Blocks(m!)).Where(b => (string?)b["type"] == "tool_use")
                .ToDictionary(b => (string)b["id"]!, b => (string)b["name"]!);
            var text = string.Join("\n", results.Select(r =>
                $"{calls.GetValueOrDefault((string)r["tool_use_id"]!, "the tool")} returned: {Text(r["content"])}"));
            content.Add(new JsonObject { ["type"] = "text", ["text"] = text });
            stopReason = "end_turn";
        }
        else
        {
            var question = Text(messages[^1]!["content"]);
            var tool = tools.FirstOrDefault(t => Regex.IsMatch(question, $@"\b{Regex.Escape(t)}\b"));
            if (tool is null)
            {
                content.Add(new JsonObject { ["type"] = "text", ["text"] = "The question names none of the tools offered to me. Offered tools: " + string.Join(", ", tools) + "." });
                stopReason = "end_turn";
            }
            else
            {
                var open = question.IndexOf('{');
                var input = open >= 0 ? JsonNode.Parse(question[open..(question.LastIndexOf('}') + 1)]) : new JsonObject();
                content.Add(new JsonObject { ["type"] = "tool_use", ["id"] = "toolu_" + Guid.NewGuid().ToString("N"), ["name"] = tool, ["input"] = input });
                stopReason = "tool_use";
            }
        }

        return new JsonObject
        {
            ["id"] = "msg_" + Guid.NewGuid().ToString("N"),
            ["type"] = "message",
            ["role"] = "assistant",
            ["model"] = (string?)request["model"],
            ["content"] = content,
            ["stop_reason"] = stopReason,
            ["stop_sequence"] = null,
            ["usage"] = new JsonObject { ["input_tokens"] = requestLength / 4, ["output_tokens"] = content.ToJsonString().Length / 4 },
        };
    }

    /// <summary>A message's content as blocks (a plain string content is one text block).</summary>
    private static List<JsonNode> Blocks(JsonNode message) =>
        message["content"] is JsonArray a ? a.OfType<JsonNode>().ToList() : [new JsonObject { ["type"] = "text", ["text"] = Text(message["content"]) }];

    /// <summary>The text of a content value: a string, or the text blocks of an array joined.</summary>
    private static string Text(JsonNode? content) => content switch
    {
        JsonValue v => v.ToString(),
        JsonArray a => string.Join("\n", a.Where(b => (string?)b?["type"] == "text").Select(b => (string?)b!["text"])),
        _ => "",
    };
}
