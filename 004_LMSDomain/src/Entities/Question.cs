using LMS.Domain.Common;
using LMS.Domain.Enums;

namespace LMS.Domain.Entities;

/// <summary>A single question, belonging to a subject and optionally a chapter.</summary>
public class Question : TenantEntity
{
    public int SubjectId { get; set; }
    public Subject Subject { get; set; } = null!;
    /// <summary>
    /// Null when the question is not tied to a chapter.
    /// </summary>
    public int? ChapterId { get; set; }            // optional
    public Chapter? Chapter { get; set; }

    public QuestionType Type { get; set; } = QuestionType.ShortAnswer;
    public Difficulty Difficulty { get; set; } = Difficulty.Medium;
    public string Text { get; set; } = string.Empty;
    /// <summary>
    /// One mark unless set otherwise.
    /// </summary>
    public decimal Marks { get; set; } = 1;

    // Only used when Type == MultipleChoice
    public string? OptionA { get; set; }
    public string? OptionB { get; set; }
    public string? OptionC { get; set; }
    public string? OptionD { get; set; }
    /// <summary>
    /// Expected answer; for multiple choice, the right option.
    /// </summary>
    public string? Answer { get; set; }
}
