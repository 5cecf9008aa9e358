namespace LMS.Web.Services;

/// <summary>
/// A resolved outgoing SMS recipient: the number to send to, the recipient's
/// name and the values available to the message.
/// </summary>
public sealed record SmsRecipient(string? Number, string Name, IReadOnlyDictionary<string, string?> Values);
