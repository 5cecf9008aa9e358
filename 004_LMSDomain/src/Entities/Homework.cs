using LMS.Domain.Common;

namespace LMS.Domain.Entities;

/// <summary>A homework assignment given to a class for one subject.</summary>
public class Homework : TenantEntity
{
    public DateOnly Date { get; set; }
    /// <summary>
    /// Optional; null means no due date was set.
    /// </summary>
    public DateOnly? DueDate { get; set; }
    public string Details { get; set; } = string.Empty;

    /// <summary>Who gave it.</summary>
    public int? TeacherId { get; set; }
    public Employee? Teacher { get; set; }

    public int SubjectId { get; set; }
    public Subject Subject { get; set; } = null!;

    /// <summary>Optional attached file.</summary>
    public string? AttachmentPath { get; set; }
    public string? AttachmentName { get; set; }

    public int ClassId { get; set; }
    public SchoolClass Class { get; set; } = null!;
}
