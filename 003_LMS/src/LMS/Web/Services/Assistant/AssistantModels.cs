/*
 * Records for an assistant reply: one message with its conversation id and title, carrying a chart
 * list and an optional action.
 */
namespace LMS.Web.Services.Assistant;

public sealed record AssistantReply(int ConversationId, string ConversationTitle, AssistantMessageDto Message);

public sealed record AssistantMessageDto(
    int Id,
    string Role,
    string Content,
    DateTime SentOn,
    IReadOnlyList<AssistantChart> Charts,
    AssistantSmsAction? Action,
    string? ActionStatus,
    string? ActionResult);

/// <summary>
/// Holds only a message, with no inner exception.
/// </summary>
public sealed class AssistantException(string message) : Exception(message);
