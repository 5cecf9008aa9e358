/*
 * View models for the admin academics screens. They cover a class-to-subject picker shared by the
 * chapter and question pages, a chapter list with editable rows, a filtered question bank with
 * per-type counts, a question add/edit form, and a list of generated papers. Subjects and chapters
 * travel as flat tuples that carry their parent id, so one list can hold the entries of several
 * parents and be narrowed to the current choice. Only the edit types carry validation attributes,
 * which MVC model binding checks on post.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace LMS.Web.Areas.Admin.Models;

/// <summary>A class → subject picker.</summary>
public sealed class SubjectPicker
{
    public int? ClassId { get; set; }
    public int? SubjectId { get; set; }
    public string? SubjectName { get; set; }
    public string? ClassName { get; set; }
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    /// <summary>
    /// Each tuple keeps its owning ClassId beside the subject, so subjects of different classes can
    /// share this one list.
    /// </summary>
    public List<(int Id, int ClassId, string Name)> Subjects { get; set; } = new();
}

/// <summary>One row of the chapter list.</summary>
public sealed class ChapterRow
{
    /// <summary>
    /// Nullable, so a posted row can arrive with no id.
    /// </summary>
    public int? Id { get; set; }

    [Required, StringLength(150)]
    public string Name { get; set; } = string.Empty;
}

/// <summary>Chapters for a subject.</summary>
public sealed class ChaptersViewModel
{
    public SubjectPicker Picker { get; set; } = new();
    public List<ChapterRow> Rows { get; set; } = new();
}

/// <summary>The question bank list with its filters.</summary>
public sealed class QuestionsViewModel
{
    public int? ChapterId { get; set; }
    public Domain.Enums.QuestionType? Type { get; set; }
    public string? Q { get; set; }
    public SubjectPicker Picker { get; set; } = new();
    public List<Domain.Entities.Question> Items { get; set; } = new();
    /// <summary>
    /// Holds one count per question type. A type with no entry has no key at all, so reads need
    /// TryGetValue or a fallback of zero.
    /// </summary>
    public Dictionary<Domain.Enums.QuestionType, int> Counts { get; set; } = new();
    public IEnumerable<SelectListItem> Chapters { get; set; } = [];
}

/// <summary>Add or edit one question.</summary>
public sealed class QuestionEditViewModel
{
    public int? Id { get; set; }

    /// <summary>
    /// Required on a nullable int makes an unselected dropdown bind as null and fail with this
    /// message, instead of quietly becoming 0.
    /// </summary>
    [Required(ErrorMessage = "Choose a class.")]
    public int? ClassId { get; set; }

    [Required(ErrorMessage = "Choose a subject.")]
    public int? SubjectId { get; set; }

    /// <summary>
    /// Has no Required attribute, so a question may be saved without a chapter.
    /// </summary>
    [Display(Name = "Chapter")]
    public int? ChapterId { get; set; }

    public Domain.Enums.QuestionType Type { get; set; } = Domain.Enums.QuestionType.ShortAnswer;
    public Domain.Enums.Difficulty Difficulty { get; set; } = Domain.Enums.Difficulty.Medium;

    [Required, StringLength(4000)]
    [Display(Name = "Question")]
    public string Text { get; set; } = string.Empty;

    /// <summary>
    /// The options are each capped at 500 characters. Nothing in this type requires them for any
    /// Type.
    /// </summary>
    [StringLength(500)] [Display(Name = "Option A")] public string? OptionA { get; set; }
    [StringLength(500)] [Display(Name = "Option B")] public string? OptionB { get; set; }
    [StringLength(500)] [Display(Name = "Option C")] public string? OptionC { get; set; }
    [StringLength(500)] [Display(Name = "Option D")] public string? OptionD { get; set; }

    [StringLength(4000)]
    [Display(Name = "Answer / marking notes")]
    public string? Answer { get; set; }

    /// <summary>
    /// Accepts half marks such as 2.5, rejects 0, and starts at 1.
    /// </summary>
    [Range(0.5, 100)]
    public decimal Marks { get; set; } = 1m;

    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    public List<(int Id, int ClassId, string Name)> Subjects { get; set; } = new();
    public List<(int Id, int SubjectId, string Name)> Chapters { get; set; } = new();
}

/// <summary>Generated exam papers.</summary>
public sealed class PapersViewModel
{
    public List<PaperListItem> Items { get; set; } = new();
}

public sealed class PaperListItem
{
    /// <summary>
    /// default! only quiets the nullability warning, so whoever builds the item must set Paper
    /// before a view reads it.
    /// </summary>
    public Domain.Entities.QuestionPaper Paper { get; set; } = default!;
    /// <summary>
    /// A count of questions, not the questions themselves.
    /// </summary>
    public int Questions { get; set; }
}
