using LMS.Application.Abstractions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.AI;

namespace LMS.Web.Services.Assistant;

/// <summary>Builds the right chat client for the configured provider.</summary>
public sealed class AiChatClientFactory(
    IAppDbContext db, AiOptions defaults, ILoggerFactory loggerFactory)
{
    public const string Anthropic = AiOptions.Anthropic;
    public const string OpenAI = AiOptions.OpenAI;

    /// <summary>
    /// Where the admin configured it — School Setup → System Configuration — wins;
    /// appsettings is only the fallback when no provider has been set there.
    /// </summary>
    public async Task<AiConfig?> GetConfigAsync(CancellationToken ct = default)
    {
        // Only the first School Settings row is read; with no row at all the appsettings defaults
        // apply.
        var setting = await db.SchoolSettings.AsNoTracking().FirstOrDefaultAsync(ct);
        // Whether the provider comes from School Setup decides the source of model and key too, so
        // the three values never mix sources.
        var fromSetup = !string.IsNullOrWhiteSpace(setting?.AiProvider);

        var provider = Normalize(fromSetup ? setting!.AiProvider : defaults.Provider);
        // Null means neither source names a known provider, and callers treat the assistant as
        // unavailable.
        if (provider is null) return null; // not configured
        var model = (fromSetup ? setting!.AiModel : defaults.Model)?.Trim();
        // Treat a blank API key as no key at all so the client falls through to its
        // provider's own environment variable.
        var apiKey = (fromSetup ? setting!.AiApiKey : defaults.ApiKey)?.Trim();
        return new AiConfig(
            provider,
            string.IsNullOrWhiteSpace(model) ? AiOptions.DefaultModel(provider) : model!,
            string.IsNullOrWhiteSpace(apiKey) ? null : apiKey);
    }

    /// <summary>
    /// Returns the canonical spelling, e.g. " openai " becomes "OpenAI", so later exact comparisons
    /// hold.
    /// </summary>
    public static string? Normalize(string? provider) =>
        AiOptions.Providers.FirstOrDefault(p => string.Equals(p, provider?.Trim(), StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Expects a config from GetConfigAsync; any provider outside the known two throws.
    /// </summary>
    public Microsoft.Extensions.AI.IChatClient Create(AiConfig config)
    {
        Microsoft.Extensions.AI.IChatClient inner = config.Provider switch
        {
            Anthropic => config.ApiKey is { } apiKey
                ? new global::Anthropic.AnthropicClient { ApiKey = apiKey }.AsIChatClient(config.Model)
                : new global::Anthropic.AnthropicClient().AsIChatClient(config.Model),
            OpenAI => new global::OpenAI.OpenAIClient(config.ApiKey ?? Environment.GetEnvironmentVariable("OPENAI_API_KEY") ?? "")
                .GetChatClient(config.Model).AsIChatClient(),
            _ => throw new InvalidOperationException($"Unknown AI provider '{config.Provider}'."),
        };

        // Function invocation wraps the provider client so tool calls run here, capped by
        // MaxToolCalls iterations per request.
        return new Microsoft.Extensions.AI.ChatClientBuilder(inner)
            .UseFunctionInvocation(loggerFactory, f =>
            {
                // The tool-calling loop with a guard rail — stop after too many tool calls.
                f.MaximumIterationsPerRequest = defaults.MaxToolCalls;
                f.IncludeDetailedErrors = false; // never leak a stack trace to the model or the user
            })
            .Build();
    }
}
