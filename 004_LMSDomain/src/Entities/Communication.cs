using LMS.Domain.Common;
using LMS.Domain.Enums;

namespace LMS.Domain.Entities;

/// <summary>An SMS to a parent/employee.</summary>
public class SmsMessage : TenantEntity
{
    public string ToNumber { get; set; } = string.Empty;
    public string? ToName { get; set; }
    public string Body { get; set; } = string.Empty;
    /// <summary>
    /// New messages start Queued; the gateway fields below stay empty until a send is tried.
    /// </summary>
    public SmsStatus Status { get; set; } = SmsStatus.Queued;
    /// <summary>Why it was sent, e.g. "Manual" or "UnpaidReminder".</summary>
    public string Purpose { get; set; } = "Manual";

    // ---- Gateway result ------------------------------------------------------
    public string? Provider { get; set; }
    public string? ProviderMessageId { get; set; }
    public string? Error { get; set; }
    /// <summary>
    /// Null until the gateway actually sends the message.
    /// </summary>
    public DateTime? SentOn { get; set; }
}

/// <summary>A scheduled live session — either our installed video room or an external
/// meeting link — announced on the student (and set) portal.</summary>
public class LiveClass : TenantEntity
{
    public string Title { get; set; } = string.Empty;
    /// <summary>Who can see / join: the whole school, one class, or one student.</summary>
    public LiveClassAudience Audience { get; set; } = LiveClassAudience.AllStudents;
    /// <summary>Use the built-in room (no link needed). When false, the teacher pastes a
    /// meeting join link in <see cref="JoinUrl"/>.</summary>
    public bool UseBuiltInRoom { get; set; }
    /// <summary>Built-in room name; unused for external links.</summary>
    public string? RoomName { get; set; }
    /// <summary>External meeting URL (join link). Empty when using the built-in room.</summary>
    public string JoinUrl { get; set; } = string.Empty;
    /// <summary>
    /// Set only for a one-class audience.
    /// </summary>
    public int? ClassId { get; set; }
    public SchoolClass? Class { get; set; }
    /// <summary>
    /// Set only for a one-student audience.
    /// </summary>
    public int? StudentId { get; set; }
    public Student? Student { get; set; }
    /// <summary>Which staff member owns this.</summary>
    public int? EmployeeId { get; set; }
    public Employee? Employee { get; set; }
    /// <summary>Local date-time the session starts.</summary>
    public DateTime StartsOn { get; set; }
    /// <summary>
    /// Session end is StartsOn plus this; 60 minutes means a 9:00 start ends at 10:00.
    /// </summary>
    public int DurationMinutes { get; set; } = 60;
    /// <summary>Optional note shown with the link.</summary>
    public string? Message { get; set; }
}

/// <summary>A reusable SMS text with {placeholders}.</summary>
public class SmsTemplate : TenantEntity
{
    public string Name { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public bool IsSystem { get; set; }
}

/// <summary>A one-to-one chat between two users.</summary>
public class Conversation : TenantEntity
{
    public string UserAId { get; set; } = string.Empty;
    public string UserBId { get; set; } = string.Empty;
    public DateTime LastMessageOn { get; set; }
    public string? LastMessagePreview { get; set; }
}

/// <summary>One message in a <see cref="Conversation"/>.</summary>
public class ChatMessage : TenantEntity
{
    public int ConversationId { get; set; }
    public Conversation Conversation { get; set; } = null!;
    public string SenderId { get; set; } = string.Empty;
    public string Body { get; set; } = string.Empty;
    public DateTime SentOn { get; set; }   // UTC
    public DateTime? ReadOn { get; set; }
}
