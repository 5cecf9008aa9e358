using LMS.Domain.Entities;
using LMS.Domain.Enums;

namespace LMS.Application.QuestionBank;

/// <summary>How many questions of what kind a paper wants.</summary>
public sealed record PickRequest(QuestionType Type, int Count, Difficulty? Difficulty = null);

/// <summary>Building papers out of the bank.</summary>
public static class PaperBuilder
{
    /// <summary>
    /// Picks, at random, the requested number of each kind out of the bank. If the bank can't
    /// cover a request, it takes what there is and says so — a paper isn't worth failing over.
    /// </summary>
    public static (List<Question> Picked, List<string> Shortfalls) Pick(
        IEnumerable<Question> bank, IEnumerable<PickRequest> requests, int? seed = null)
    {
        // A given seed makes the pick repeatable; without one the shared generator is used.
        var rng = seed is null ? Random.Shared : new Random(seed.Value);
        var pool = bank.ToList();
        var picked = new List<Question>();
        var shortfalls = new List<string>();

        foreach (var r in requests.Where(r => r.Count > 0))
        {
            // Questions taken by an earlier request are excluded, so two overlapping requests
            // never pick the same question twice.
            var found = pool
                .Where(q => q.Type == r.Type && (r.Difficulty is null || q.Difficulty == r.Difficulty) && !picked.Contains(q))
                .OrderBy(_ => rng.Next())
                .Take(r.Count)
                .ToList();

            // A short bank is reported, not thrown; the paper still gets whatever was found,
            // possibly nothing.
            if (found.Count < r.Count)
                shortfalls.Add($"{r.Type}{(r.Difficulty is null ? "" : $" ({r.Difficulty})")}: wanted {r.Count}, bank has {found.Count}.");

            picked.AddRange(found);
        }

        // The sort is stable, so inside a section the random order is kept; any type not listed
        // goes to the end together.
        return (picked.OrderBy(q => SectionOrder(q.Type)).ToList(), shortfalls);
    }

    /// <summary>The order sections run in on a printed paper.</summary>
    public static int SectionOrder(QuestionType t) => t switch
    {
        QuestionType.MultipleChoice => 1,
        QuestionType.TrueFalse => 2,
        QuestionType.FillInTheBlank => 3,
        QuestionType.ShortAnswer => 4,
        _ => 5,
    };

    /// <summary>The section heading each kind gets.</summary>
    public static string SectionTitle(QuestionType t) => t switch
    {
        QuestionType.MultipleChoice => "Multiple choice questions",
        QuestionType.TrueFalse => "True or false",
        QuestionType.FillInTheBlank => "Fill in the blanks",
        QuestionType.ShortAnswer => "Short questions",
        _ => "Long questions",
    };

    /// <summary>Sum of marks over a paper's picked questions.</summary>
    public static decimal TotalMarks(IEnumerable<QuestionPaperItem> items) => items.Sum(i => i.Marks);

    /// <summary>
    /// What is wrong with a question as entered — empty when it's fine. A multiple-choice item
    /// needs all four options and an answer letter; a true/false item just an answer.
    /// </summary>
    public static IReadOnlyList<string> Validate(Question q)
    {
        var problems = new List<string>();
        if (string.IsNullOrWhiteSpace(q.Text)) problems.Add("Question text is required.");
        if (q.Marks <= 0) problems.Add("Marks must be greater than zero.");

        // Only multiple-choice and true/false answers are checked; other types accept any answer,
        // including none.
        if (q.Type == QuestionType.MultipleChoice)
        {
            if (new[] { q.OptionA, q.OptionB, q.OptionC, q.OptionD }.Any(string.IsNullOrWhiteSpace))
                problems.Add("All four options are required for a multiple choice question.");
            // Answer letters must be upper-case; "a" or "true" is rejected.
            if (q.Answer is not ("A" or "B" or "C" or "D"))
                problems.Add("Choose the correct option (A–D).");
        }
        else if (q.Type == QuestionType.TrueFalse && q.Answer is not ("True" or "False"))
        {
            problems.Add("Choose True or False as the answer.");
        }

        return problems;
    }
}
