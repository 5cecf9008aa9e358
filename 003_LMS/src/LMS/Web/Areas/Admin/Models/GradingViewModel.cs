/*
 * Form model for the grading scheme: a list of grade bands given as percentage ranges with a pass
 * flag, plus the overall and per-subject pass thresholds and the limit on failed subjects.
 */
using System.ComponentModel.DataAnnotations;

namespace LMS.Web.Areas.Admin.Models;

public sealed class GradeRow
{
    /// <summary>
    /// Each bound is checked on its own against 0 to 100.
    /// </summary>
    [Range(0, 100)] public decimal PercentFrom { get; set; }
    [Range(0, 100)] public decimal PercentTo { get; set; }
    [Required, StringLength(10)] public string Grade { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to true, so a new band counts as passing until it is unchecked.
    /// </summary>
    public bool IsPass { get; set; } = true;
}

public sealed class FailCriteriaInput
{
    [Range(0, 100), Display(Name = "Overall pass %")] public decimal OverallPassPercent { get; set; }
    [Range(0, 100), Display(Name = "Subject pass %")] public decimal SubjectPassPercent { get; set; }
    [Range(0, 50), Display(Name = "Max. failed subjects allowed")] public int MaxFailedSubjects { get; set; }
}

public sealed class GradingViewModel
{
    public List<GradeRow> Grades { get; set; } = new();
    public FailCriteriaInput Fail { get; set; } = new();
}
