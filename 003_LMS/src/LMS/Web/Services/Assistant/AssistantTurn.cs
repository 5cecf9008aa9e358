/*
 * Carries one assistant turn's charts and an optional SMS action whose Kind is compared against
 * the two constants.
 */
namespace LMS.Web.Services.Assistant;

public sealed record AssistantSmsAction(
    string Kind,
    string Audience,
    int? ClassId,
    string? ClassName,
    string? Message,
    int Recipients,
    string Preview)
{
    public const string SmsKind = "sms";
    public const string FeeReminderKind = "fee_reminders";
}

public sealed class AssistantTurn
{
    public List<AssistantChart> Charts { get; } = new();
    /// <summary>
    /// Stays null unless a caller sets an action.
    /// </summary>
    public AssistantSmsAction? Action { get; set; }
}
