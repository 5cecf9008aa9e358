namespace LMS.Application.Abstractions;

/// <summary>
/// The outcome of sending one text message.
/// </summary>
public sealed record SmsSendResult(bool Succeeded, string? ProviderMessageId, string? Error);
