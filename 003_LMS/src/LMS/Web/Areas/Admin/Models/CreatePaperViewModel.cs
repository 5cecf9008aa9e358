using System.ComponentModel.DataAnnotations;
using LMS.Domain.Entities;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace LMS.Web.Areas.Admin.Models;

/// <summary>
/// Input for generating a class paper: either an automatic draw from the
/// question bank (by question type) or an explicit pick (mode = manual)
/// whose chosen ids travel in QuestionIds.
/// </summary>
public sealed class CreatePaperViewModel
{
    /// <summary>
    /// ClassId and SubjectId are nullable so an unselected dropdown stays null and fails Required,
    /// instead of binding to 0 and passing.
    /// </summary>
    [Required(ErrorMessage = "Choose a class.")]
    public int? ClassId { get; set; }

    [Required(ErrorMessage = "Choose a subject.")]
    public int? SubjectId { get; set; }

    [Display(Name = "Exam (optional)")]
    public int? ExamId { get; set; }

    [Required]
    [StringLength(150)]
    public string Title { get; set; } = string.Empty;

    [Required]
    [DataType(DataType.Date)]
    public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);

    [Range(5, 600)]
    [Display(Name = "Duration (minutes)")]
    public int DurationMinutes { get; set; } = 60;

    [StringLength(2000)]
    public string Instructions { get; set; } = "Attempt all questions. Write neatly.";

    /// <summary>"auto" (draw from the bank by counts) or "manual" (explicit ids).</summary>
    public string Mode { get; set; } = "auto";

    /// <summary>
    /// The counts have no range checks and only matter in auto mode. With the defaults, a draw asks
    /// for 10 + 0 + 0 + 5 + 2 = 17 questions.
    /// </summary>
    public int McqCount { get; set; } = 10;
    public int TrueFalseCount { get; set; } = 0;
    public int FillCount { get; set; } = 0;
    public int ShortCount { get; set; } = 5;
    public int LongCount { get; set; } = 2;

    /// <summary>Manual selection.</summary>
    public List<int> QuestionIds { get; set; } = new();

    // Dropdown sources + manual-picker data.
    public IEnumerable<SelectListItem> Classes { get; set; } = Array.Empty<SelectListItem>();
    /// <summary>
    /// Each subject entry carries its ClassId so the subject list can be narrowed to the chosen
    /// class.
    /// </summary>
    public List<(int SubjectId, int ClassId, string Display)> Subjects { get; set; } = new();
    public IEnumerable<SelectListItem> Exams { get; set; } = Array.Empty<SelectListItem>();
    /// <summary>
    /// Bank holds the candidate questions shown by the manual picker, whose checked ids post back
    /// in QuestionIds.
    /// </summary>
    public List<Question> Bank { get; set; } = new();
}
