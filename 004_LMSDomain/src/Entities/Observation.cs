using LMS.Domain.Common;
using LMS.Domain.Enums;

namespace LMS.Domain.Entities;

/// <summary>A teacher's behaviour note about a student — positive or negative.</summary>
public class Observation : TenantEntity
{
    public int StudentId { get; set; }
    public Student Student { get; set; } = null!;
    public DateOnly Date { get; set; }

    /// <summary>
    /// Starts as Neutral, so a note saved without picking a kind is neither positive nor negative.
    /// </summary>
    public ObservationKind Kind { get; set; } = ObservationKind.Neutral;
    public string Note { get; set; } = string.Empty;

    /// <summary>Staff member that recorded it.</summary>
    public int? TeacherId { get; set; }
    public Employee? Teacher { get; set; }
    /// <summary>
    /// Shown to parents unless a teacher turns it off.
    /// </summary>
    public bool VisibleToParents { get; set; } = true;
}
