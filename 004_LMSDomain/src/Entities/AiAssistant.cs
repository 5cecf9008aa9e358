/*
 * Enums for the senders of chat messages and the status of actions; None is 0.
 */
namespace LMS.Domain.Entities;

public enum AiMessageRole
{
    User = 1,
    Assistant = 2,
}

public enum AiActionStatus
{
    None = 0,
    Pending = 1,
    Done = 2,
    Cancelled = 3,
    Failed = 4,
}
