using LMS.Domain.Common;

namespace LMS.Domain.Entities;

/// <summary>One message in an Ask-AI conversation (user prompt or assistant reply).</summary>
public class AiMessage : TenantEntity
{
    public int ConversationId { get; set; }
    public AiConversation Conversation { get; set; } = null!;

    public AiMessageRole Role { get; set; }
    public string Content { get; set; } = string.Empty;

    /// <summary>Optional charts the AI produced, as JSON.</summary>
    public string? ChartsJson { get; set; }

    // ---- Suggested action (human-in-the-loop) ------------------------------
    /// <summary>The structured action the assistant proposed, as JSON.</summary>
    public string? ActionJson { get; set; }
    /// <summary>
    /// Holds the outcome of the proposed action; ActionResult records what happened when the user
    /// applied it.
    /// </summary>
    public AiActionStatus ActionStatus { get; set; }
    /// <summary>What happened when the user applied it (or why it failed).</summary>
    public string? ActionResult { get; set; }

    // ---- Token accounting ---------------------------------------------------
    public string? Model { get; set; }
    /// <summary>
    /// Token counts for this one message, summed elsewhere for usage; zero when nothing was
    /// counted.
    /// </summary>
    public long InputTokens { get; set; }
    public long OutputTokens { get; set; }
    /// <summary>
    /// Time the message was sent; no default is set here, so callers must fill it in.
    /// </summary>
    public DateTime SentOn { get; set; }
}

/// <summary>One user's chat thread with the assistant.</summary>
public class AiConversation : TenantEntity
{
    public string UserId { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public DateTime LastMessageOn { get; set; }
}
