namespace LMS.Web.Areas.Admin.Models;

/// <summary>View model summarising the subjects of a class.</summary>
public sealed class ClassSubjectsSummary
{
    public int ClassId { get; set; }
    public string ClassName { get; set; } = string.Empty;
    /// <summary>
    /// A list of tuples rather than rows, so the default model binder cannot bind it back from a
    /// form.
    /// </summary>
    public List<(string Name, decimal TotalMarks)> Subjects { get; set; } = new();
    /// <summary>
    /// Recomputed on every read; an empty subject list gives 0.
    /// </summary>
    public decimal TotalMarks => Subjects.Sum(s => s.TotalMarks);
}
