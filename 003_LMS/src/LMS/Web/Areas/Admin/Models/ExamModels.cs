/*
 * View and form models for the admin exam pages: creating exams, setting up subjects and marks per
 * class, entering marks in a student-by-subject grid, and searching or printing results. They hold
 * data only. Several types reuse entities and result types from other layers, and the marks grid
 * is keyed by subject id in both its columns and its cells.
 */
using System.ComponentModel.DataAnnotations;
using LMS.Domain.Entities;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace LMS.Web.Areas.Admin.Models;

public sealed class ExamInput
{
    /// <summary>
    /// Nullable, so a form posted without an id binds to null rather than 0.
    /// </summary>
    public int? Id { get; set; }

    [Required]
    [StringLength(100)]
    [Display(Name = "Examination name")]
    public string Name { get; set; } = string.Empty;

    [Required]
    [DataType(DataType.Date)]
    [Display(Name = "Start date")]
    public DateOnly StartDate { get; set; } = DateOnly.FromDateTime(DateTime.Today);

    /// <summary>
    /// The default end date is seven days after today; no annotation compares it with StartDate, so
    /// an end before the start still passes these attributes.
    /// </summary>
    [Required]
    [DataType(DataType.Date)]
    [Display(Name = "End date")]
    public DateOnly EndDate { get; set; } = DateOnly.FromDateTime(DateTime.Today.AddDays(7));
}

public sealed class ExamListItem
{
    /// <summary>
    /// The null-forgiving default means a new item holds null here until a real Exam is assigned.
    /// </summary>
    public Exam Exam { get; set; } = null!;
    public int ClassesSetUp { get; set; }
    public int MarksEntered { get; set; }
}

public sealed class ExamsIndexViewModel
{
    public List<ExamListItem> Exams { get; set; } = [];
    public ExamInput Input { get; set; } = new();
}

public sealed class SetupRow
{
    public int SubjectId { get; set; }
    public string SubjectName { get; set; } = string.Empty;
    public decimal SubjectMarks { get; set; }
    public bool Included { get; set; }
    public decimal TotalMarks { get; set; }
}

public sealed class ExamSetupViewModel
{
    public int? ExamId { get; set; }
    public int? ClassId { get; set; }
    public List<SetupRow> Rows { get; set; } = [];
    public IEnumerable<SelectListItem> Exams { get; set; } = [];
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    public string? ExamName { get; set; }
    public string? ClassName { get; set; }
    public List<string> SetUpClasses { get; set; } = [];
}

public sealed class MarksColumn
{
    public int SubjectId { get; set; }
    public string Name { get; set; } = string.Empty;
    public decimal TotalMarks { get; set; }
}

public sealed class MarksRow
{
    public int StudentId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string RegistrationNo { get; set; } = string.Empty;
    /// <summary>
    /// Each cell pairs a nullable mark with an absent flag, so a blank mark and an absent student
    /// stay distinct, for example (null, true) versus (null, false).
    /// </summary>
    public Dictionary<int, (decimal? value, bool absent)> Cells { get; set; } = [];
}

public sealed class ExamMarksViewModel
{
    public int? ExamId { get; set; }
    public int? ClassId { get; set; }
    public List<MarksColumn> Columns { get; set; } = [];
    public List<MarksRow> Rows { get; set; } = [];
    public IEnumerable<SelectListItem> Exams { get; set; } = [];
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    public string? ExamName { get; set; }
    public string? ClassName { get; set; }
    /// <summary>
    /// Only a flag; the view decides what to show when it is true.
    /// </summary>
    public bool NotSetUp { get; set; }
}

public sealed class MarkCell
{
    public int StudentId { get; set; }
    public int SubjectId { get; set; }
    /// <summary>
    /// The mark is bound as raw text, not as a decimal, so a non-numeric entry binds without a
    /// model-binding error and has to be parsed wherever the value is used.
    /// </summary>
    public string? Value { get; set; }
}

public sealed class ResultSearchViewModel
{
    [Display(Name = "Exam")]
    public int? ExamId { get; set; }

    /// <summary>
    /// Plain string with default "student"; the type does not limit it to any set of values.
    /// </summary>
    public string Mode { get; set; } = "student";

    [Display(Name = "Student registration no.")]
    public string? StudentRegNo { get; set; }

    [Display(Name = "Class")]
    public int? ClassId { get; set; }

    /// <summary>
    /// Defaults to 1; no range attribute limits it.
    /// </summary>
    [Display(Name = "Combine last")]
    public int Combine { get; set; } = 1;

    public IEnumerable<SelectListItem> Exams { get; set; } = [];
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
}

public sealed class ResultCardViewModel
{
    public Student Student { get; set; } = null!;
    public string ClassName { get; set; } = string.Empty;
    public string ExamTitle { get; set; } = string.Empty;
    /// <summary>
    /// The result and attendance types come from the application layer and are written with full
    /// names because their namespaces are not imported here.
    /// </summary>
    public LMS.Application.Exams.StudentResult Result { get; set; } = null!;
    public List<TraitScore> Ratings { get; set; } = [];
    public int? Position { get; set; }
    public int ClassSize { get; set; }
    public LMS.Application.Attendance.AttendanceSummary? Attendance { get; set; }
}

/// <summary>A class's result sheet: each student's result and position, subjects as columns.</summary>
public sealed class ResultSheetViewModel
{
    public string ExamTitle { get; set; } = string.Empty;
    public string ClassName { get; set; } = string.Empty;
    public List<string> Subjects { get; set; } = new();
    /// <summary>
    /// Each row is a tuple, so the student, the result and the position travel together and cannot
    /// drift apart as separate lists would.
    /// </summary>
    public List<(Student Student, LMS.Application.Exams.StudentResult Result, int Position)> Rows { get; set; } = new();
}
