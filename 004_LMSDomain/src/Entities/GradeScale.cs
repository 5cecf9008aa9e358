using LMS.Domain.Common;

namespace LMS.Domain.Entities;

/// <summary>
/// One band of a school's grading criteria, e.g. 80–100 → "A+" (pass).
/// </summary>
public class GradeScale : TenantEntity
{
    /// <summary>
    /// Percent bounds of the band; a result is matched against these, e.g. 85 in an 80–100 band
    /// gives that grade.
    /// </summary>
    public decimal PercentFrom { get; set; }
    public decimal PercentTo { get; set; }
    public string Grade { get; set; } = string.Empty;
    public bool IsPass { get; set; } = true;
    /// <summary>
    /// Order the bands are listed or checked in.
    /// </summary>
    public int SortOrder { get; set; }
}

/// <summary>
/// The school's fail criteria — below these thresholds a student is failed.
/// </summary>
public class FailCriteria : TenantEntity
{
    /// <summary>Overall percent a student must reach to pass.</summary>
    public decimal OverallPassPercent { get; set; } = 33;
    /// <summary>Each subject must reach at least this percent to be counted as passed.</summary>
    public decimal SubjectPassPercent { get; set; } = 33;
    /// <summary>Maximum number of failed subjects allowed before being failed.</summary>
    public int MaxFailedSubjects { get; set; } = 2;
}
