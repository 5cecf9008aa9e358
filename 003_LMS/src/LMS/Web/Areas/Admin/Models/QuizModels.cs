/*
 * Form and page models for class tests: creating a test for a class and subject, entering marks,
 * and filtering results over a date range.
 */
using System.ComponentModel.DataAnnotations;
using LMS.Domain.Entities;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace LMS.Web.Areas.Admin.Models;

public sealed class TestInput
{
    /// <summary>
    /// Class and subject are nullable so that Required rejects an unchosen dropdown; a plain int
    /// would bind as 0 and pass.
    /// </summary>
    [Required(ErrorMessage = "Choose a class.")]
    [Display(Name = "Class")]
    public int? ClassId { get; set; }

    [Required(ErrorMessage = "Choose a subject.")]
    [Display(Name = "Subject")]
    public int? SubjectId { get; set; }

    [StringLength(100)]
    [Display(Name = "Title (optional)")]
    public string? Title { get; set; }

    [Required]
    [DataType(DataType.Date)]
    [Display(Name = "Test date")]
    public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);

    /// <summary>
    /// Defaults to 20 and is allowed from 1 to 10000, so zero total marks fail validation.
    /// </summary>
    [Range(1, 10000)]
    [Display(Name = "Total marks")]
    public decimal TotalMarks { get; set; } = 20;
}

public sealed class TestMarksViewModel
{
    public TestInput Input { get; set; } = new();
    public ClassTest? Test { get; set; }
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    /// <summary>
    /// Tuple fields are Id, ClassId and Name.
    /// </summary>
    public List<(int Id, int ClassId, string Name)> Subjects { get; set; } = [];
    /// <summary>
    /// Reuses the exam marks row, whose cells pair a nullable mark with an absent flag.
    /// </summary>
    public List<MarksRow> Rows { get; set; } = [];
    public List<ClassTest> Recent { get; set; } = [];
}

public sealed class TestResultsViewModel
{
    public int? ClassId { get; set; }
    public int? SubjectId { get; set; }
    public string? StudentRegNo { get; set; }
    /// <summary>
    /// Both bounds are nullable, so either end of the date filter may be left open.
    /// </summary>
    public DateOnly? From { get; set; }
    public DateOnly? To { get; set; }
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    public List<(int Id, int ClassId, string Name)> Subjects { get; set; } = [];
    public List<ClassTest> Tests { get; set; } = [];
    /// <summary>
    /// Cells are keyed by test id, and Percent is carried next to them per student row.
    /// </summary>
    public List<(Student Student, Dictionary<int, (decimal? Marks, bool Absent)> Cells, decimal Percent)> Rows { get; set; } = [];
}
