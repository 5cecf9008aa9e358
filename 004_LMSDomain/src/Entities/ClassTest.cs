using LMS.Domain.Common;

namespace LMS.Domain.Entities;

/// <summary>
/// A class test given to a whole class in one subject on a date,
/// e.g. "Jan Test". Each student has a recorded mark, or is absent.
/// </summary>
public class ClassTest : TenantEntity
{
    public int ClassId { get; set; }
    public SchoolClass Class { get; set; } = null!;
    public int SubjectId { get; set; }
    public Subject Subject { get; set; } = null!;
    public DateOnly Date { get; set; }
    /// <summary>The total marks each student is scored out of for this test.</summary>
    public decimal TotalMarks { get; set; }
    public string? Title { get; set; }           // e.g. "Jan Test"

    /// <summary>
    /// Child marks, one per student; starts empty, never null.
    /// </summary>
    public List<ClassTestMark> Marks { get; set; } = new();
}

/// <summary>One student's result for a <see cref="ClassTest"/>.</summary>
public class ClassTestMark : TenantEntity
{
    public int ClassTestId { get; set; }
    public ClassTest Test { get; set; } = null!;
    public int StudentId { get; set; }
    public Student Student { get; set; } = null!;
    /// <summary>
    /// Kept with IsAbsent; an absent student has no mark rather than a zero, so absence does not
    /// pull down averages.
    /// </summary>
    public decimal? Marks { get; set; }          // null when absent
    public bool IsAbsent { get; set; }
}
