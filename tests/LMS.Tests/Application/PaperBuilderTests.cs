/*
 * Tests for the paper builder, which picks questions from a bank by type and optional difficulty
 * with a seeded random choice, orders them by section, and reports unmet requests as text. It also
 * validates single questions and returns one message per broken rule. All tests share one
 * nine-question bank built once.
 */
using LMS.Application.QuestionBank;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using Xunit;

namespace LMS.Tests.Application;

public class PaperBuilderTests
{
    /// <summary>
    /// Counter behind Q; because it is static, ids rise across the whole bank.
    /// </summary>
    private static int _id;

    private static Question Q(QuestionType type, Difficulty difficulty = Difficulty.Medium) =>
        new() { Id = ++_id, Type = type, Difficulty = difficulty, Text = "?" };

    /// <summary>
    /// Nine questions: one long, two short, two true/false (one Hard), three multiple choice (two
    /// Easy, one Hard) and one fill-in.
    /// </summary>
    private static readonly List<Question> Bank =
    [
        Q(QuestionType.LongAnswer), Q(QuestionType.ShortAnswer), Q(QuestionType.ShortAnswer),
        Q(QuestionType.TrueFalse), Q(QuestionType.TrueFalse, Difficulty.Hard),
        Q(QuestionType.MultipleChoice, Difficulty.Easy), Q(QuestionType.MultipleChoice, Difficulty.Easy),
        Q(QuestionType.MultipleChoice, Difficulty.Hard), Q(QuestionType.FillInTheBlank),
    ];

    [Fact]
    public void Pick_takes_the_requested_kinds_and_orders_them_by_section()
    {
        var (picked, shortfalls) = PaperBuilder.Pick(Bank,
        [
            new(QuestionType.LongAnswer, 1), new(QuestionType.ShortAnswer, 2),
            new(QuestionType.MultipleChoice, 2, Difficulty.Easy), new(QuestionType.TrueFalse, 1, Difficulty.Hard),
            new(QuestionType.FillInTheBlank, 1),
        ], seed: 1);

        Assert.Empty(shortfalls);
        // Output is grouped by section whatever the request order: multiple choice, true/false,
        // fill-in, short, then long.
        Assert.Equal(
            [QuestionType.MultipleChoice, QuestionType.MultipleChoice, QuestionType.TrueFalse, QuestionType.FillInTheBlank,
             QuestionType.ShortAnswer, QuestionType.ShortAnswer, QuestionType.LongAnswer],
            picked.Select(q => q.Type));
        Assert.All(picked.Take(2), q => Assert.Equal(Difficulty.Easy, q.Difficulty));
        Assert.Equal(Difficulty.Hard, picked[2].Difficulty);
    }

    [Fact]
    public void Pick_with_the_same_seed_repeats_and_never_takes_a_question_twice()
    {
        // The Easy request takes one of the two Easy multiple choice questions, so only two remain
        // for the open request of three.
        PickRequest[] requests = [new(QuestionType.MultipleChoice, 1, Difficulty.Easy), new(QuestionType.MultipleChoice, 3)];

        var first = PaperBuilder.Pick(Bank, requests, seed: 7);
        var again = PaperBuilder.Pick(Bank, requests, seed: 7);

        Assert.Equal(first.Picked.Select(q => q.Id), again.Picked.Select(q => q.Id));
        // Three distinct ids show the second request did not reuse the question the first one
        // took, and the shortfall counts only what was left.
        Assert.Equal(3, first.Picked.Select(q => q.Id).Distinct().Count());
        Assert.Equal(["MultipleChoice: wanted 3, bank has 2."], first.Shortfalls);
    }

    [Fact]
    public void Pick_reports_a_short_bank_and_ignores_empty_requests()
    {
        // No Easy true/false exists, the zero-count request adds nothing and no message, and five
        // short answers are asked of two.
        var (picked, shortfalls) = PaperBuilder.Pick(Bank,
            [new(QuestionType.TrueFalse, 2, Difficulty.Easy), new(QuestionType.LongAnswer, 0), new(QuestionType.ShortAnswer, 5)]);

        Assert.Equal(2, picked.Count);
        // Difficulty appears in the message only when the request named one.
        Assert.Equal(["TrueFalse (Easy): wanted 2, bank has 0.", "ShortAnswer: wanted 5, bank has 2."], shortfalls);
    }

    [Fact]
    public void Validate_requires_text_and_positive_marks()
    {
        // A short answer needs only text and positive marks.
        Assert.Empty(PaperBuilder.Validate(new Question { Type = QuestionType.ShortAnswer, Text = "Why?", Marks = 2 }));
        Assert.Equal(["Question text is required.", "Marks must be greater than zero."],
            PaperBuilder.Validate(new Question { Type = QuestionType.LongAnswer, Text = " ", Marks = 0 }));
    }

    [Fact]
    public void Validate_multiple_choice_needs_four_options_and_an_upper_case_letter()
    {
        var q = new Question { Type = QuestionType.MultipleChoice, Text = "2+2?", OptionA = "3", OptionB = "4",
                               OptionC = "5", OptionD = "6", Answer = "B" };
        Assert.Empty(PaperBuilder.Validate(q));

        // A blank option and a lower-case letter each add their own message, in that order.
        q.OptionC = " ";
        q.Answer = "b";
        Assert.Equal(["All four options are required for a multiple choice question.", "Choose the correct option (A–D)."],
            PaperBuilder.Validate(q));
    }

    [Fact]
    public void Validate_true_false_needs_True_or_False()
    {
        var q = new Question { Type = QuestionType.TrueFalse, Text = "Sky is blue", Answer = "False" };
        Assert.Empty(PaperBuilder.Validate(q));

        // The answer must be spelled with a capital letter, so true is rejected.
        q.Answer = "true";
        Assert.Equal(["Choose True or False as the answer."], PaperBuilder.Validate(q));
    }
}
