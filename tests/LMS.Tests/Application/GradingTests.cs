/*
 * Tests grade lookup and validation against the default scale for school 1, per-subject and
 * overall results, combining exams, ranking, and placing one student within a class. The Result
 * helper names subjects S0, S1 and so on, and applies fixed criteria: 40% overall, 33% per subject
 * and at most one failed subject. The Compute expectations depend on those numbers. The shared
 * Scale list is only read, never changed.
 */
using LMS.Application.Exams;
using LMS.Application.Grading;
using LMS.Domain.Entities;
using Xunit;

namespace LMS.Tests.Application;

public class GradingTests
{
    private static readonly List<GradeScale> Scale = [.. GradeCalculator.DefaultScale(1)];

    private static GradeScale Band(string grade, decimal from, decimal to, bool pass = true) =>
        new() { Grade = grade, PercentFrom = from, PercentTo = to, IsPass = pass };

    private static StudentResult Result(params (decimal total, decimal? got)[] subjects) =>
        ResultCalculator.Compute(subjects.Select((s, i) => new SubjectResult($"S{i}", s.total, s.got)),
            Scale, new FailCriteria { OverallPassPercent = 40, SubjectPassPercent = 33, MaxFailedSubjects = 1 });

    [Fact]
    public void FindGrade_picks_the_band_covering_the_percentage()
    {
        // Both ends of a band are inclusive: 85 and 89.99 are A, 100 is A+ and 0 is F.
        Assert.Equal("A", GradeCalculator.FindGrade(Scale, 85m)?.Grade);
        Assert.Equal("A", GradeCalculator.FindGrade(Scale, 89.99m)?.Grade);
        Assert.Equal("A+", GradeCalculator.FindGrade(Scale, 100m)?.Grade);
        Assert.Equal("F", GradeCalculator.FindGrade(Scale, 0m)?.Grade);
    }

    [Fact]
    public void FindGrade_rounds_to_two_places_so_no_value_falls_between_bands()
    {
        // The percentage is rounded to two places first, so 89.995 becomes 90.00 and reaches A+,
        // while 89.994 becomes 89.99 and stays A.
        Assert.Equal("A+", GradeCalculator.FindGrade(Scale, 89.995m)?.Grade);
        Assert.Equal("A", GradeCalculator.FindGrade(Scale, 89.994m)?.Grade);
    }

    [Fact]
    public void FindGrade_outside_every_band_is_null_and_overlap_prefers_highest_start()
    {
        // Values above 100 or below 0 match no band. Where bands overlap, 55 fits both, and the
        // band starting at 50 beats the one starting at 0.
        Assert.Null(GradeCalculator.FindGrade(Scale, 100.5m));
        Assert.Null(GradeCalculator.FindGrade(Scale, -1m));

        var overlapping = new[] { Band("Low", 0, 60), Band("High", 50, 100) };
        Assert.Equal("High", GradeCalculator.FindGrade(overlapping, 55m)?.Grade);
    }

    [Fact]
    public void Validate_accepts_the_default_scale_and_rejects_an_empty_one()
    {
        Assert.Empty(GradeCalculator.Validate(Scale));
        Assert.Equal(["Add at least one grade."], GradeCalculator.Validate([]));
    }

    [Fact]
    public void Validate_reports_names_ranges_duplicates_and_overlaps()
    {
        var problems = GradeCalculator.Validate(
        [
            Band("", 0, 9), Band(" ", 10, 19),      // two blank names, one message
            Band("X", -5, 120),                     // out of 0..100 (and overlaps everything)
            Band("Y", 60, 50),                      // from > to
            Band("A", 70, 79), Band("a ", 80, 89),  // duplicate name, ignoring case
            Band("B", 89, 95),                      // shares the edge 89 with "a "
        ]);

        // Several blank names produce one message, and duplicates are found ignoring case.
        Assert.Single(problems, p => p == "Every grade needs a name.");
        Assert.Contains("Grade X: percentages must be between 0 and 100.", problems);
        Assert.Contains("Grade Y: 'From' must not be greater than 'Upto'.", problems);
        Assert.Contains("Grade A is listed more than once.", problems);
        // Bands touching at 89 count as overlapping. The name "a " is quoted untrimmed, hence the
        // double space.
        Assert.Contains("Grades a  and B overlap.", problems);
    }

    [Fact]
    public void SubjectResult_percent_is_zero_when_absent_or_total_is_zero()
    {
        // An absent mark or a zero total gives 0 instead of dividing; 2 of 3 rounds to 66.67.
        Assert.Equal(0m, new SubjectResult("M", 50m, null).Percent);
        Assert.Equal(0m, new SubjectResult("M", 0m, 10m).Percent);
        Assert.Equal(66.67m, new SubjectResult("M", 3m, 2m).Percent);
    }

    [Fact]
    public void Compute_passing_student_gets_grade_of_overall_percent()
    {
        var r = Result((100m, 90m), (100m, 70m), (50m, 10m)); // third subject 20% fails

        // 90 + 70 + 10 = 170 of 250, which is 68% and a C. The third subject at 20% is under 33%
        // and fails, but one failure is allowed, so the student passes.
        Assert.Equal(250m, r.TotalMarks);
        Assert.Equal(170m, r.Obtained);
        Assert.Equal(68m, r.Percent);
        Assert.Equal(1, r.FailedSubjects);
        Assert.True(r.Passed);
        Assert.Equal("C", r.Grade);
        Assert.Equal(["A+", "B", "F"], r.Subjects.Select(s => s.Grade));
        Assert.Equal([true, true, false], r.Subjects.Select(s => s.Passed));
    }

    [Fact]
    public void Compute_too_many_failed_subjects_fails_with_lowest_non_pass_grade()
    {
        var r = Result((100m, 100m), (100m, 100m), (100m, 30m), (100m, 20m));

        // 250 of 400 is 62.5%, but two failed subjects exceed the one allowed, so the grade is F,
        // the lowest non-passing band, instead of the grade for that percentage.
        Assert.Equal(62.5m, r.Percent);
        Assert.Equal(2, r.FailedSubjects);
        Assert.False(r.Passed);
        Assert.Equal("F", r.Grade);
    }

    [Fact]
    public void Compute_low_overall_percent_fails_even_with_no_failed_subject()
    {
        // 71 of 200 is 35.5%, under the 40% overall bar, even though each subject clears 33%.
        var r = Result((100m, 35m), (100m, 36m));

        Assert.Equal(0, r.FailedSubjects);
        Assert.False(r.Passed);
    }

    [Fact]
    public void Compute_absence_fails_a_subject_even_at_zero_pass_percent()
    {
        // With every threshold at zero, a mark of 0 passes but an absent mark does not, and that
        // one failure exceeds the zero allowed.
        var r = ResultCalculator.Compute([new("M", 100m, null), new("E", 100m, 0m)], Scale,
            new FailCriteria { OverallPassPercent = 0, SubjectPassPercent = 0, MaxFailedSubjects = 0 });

        Assert.False(r.Subjects[0].Passed);
        Assert.True(r.Subjects[1].Passed);
        Assert.False(r.Passed);
    }

    [Fact]
    public void Compute_with_no_subjects_is_not_a_pass_and_grade_falls_back_to_F()
    {
        // With no subjects the result is never a pass, even with a 0% bar. The given scale has no
        // failing band, yet the grade still falls back to F.
        var r = ResultCalculator.Compute([], [Band("Good", 0, 100)], new FailCriteria { OverallPassPercent = 0 });

        Assert.False(r.Passed);
        Assert.Equal("F", r.Grade);
    }

    [Fact]
    public void Combine_adds_exams_subject_by_subject()
    {
        var mid = new[] { new SubjectResult("Maths", 50m, null), new SubjectResult("English", 50m, 30m),
                          new SubjectResult("Art", 20m, null) };
        var final = new[] { new SubjectResult("maths", 100m, 60m), new SubjectResult("English", 100m, 70m),
                            new SubjectResult("Art", 30m, null), new SubjectResult("Urdu", 100m, 50m) };

        // Subjects are matched ignoring case and keep the first exam's spelling. Totals add, and
        // obtained marks add with an absent mark counting as nothing. A subject absent in every
        // exam keeps null, and subjects found only in a later exam are appended.
        var combined = ResultCalculator.Combine([mid, final]);

        Assert.Equal(
            [new("Maths", 150m, 60m), new("English", 150m, 100m), new("Art", 50m, null), new SubjectResult("Urdu", 100m, 50m)],
            combined);
    }

    [Fact]
    public void Positions_are_competition_ranks_with_exact_ties()
    {
        // Ties need exact equality. The two 85s share 2 and the next rank jumps to 4. 80.004 is
        // not rounded, so it ranks above 80.
        var p = ResultCalculator.Positions([(1, 85m), (2, 90m), (3, 70m), (4, 85m), (5, 80m), (6, 80.004m)]);

        Assert.Equal(1, p[2]);
        Assert.Equal(2, p[1]);
        Assert.Equal(2, p[4]);
        Assert.Equal(4, p[6]);
        Assert.Equal(5, p[5]);
        Assert.Equal(6, p[3]);
    }

    [Fact]
    public void Compare_places_a_student_against_the_class()
    {
        ClassResult R(int id, decimal pct) => new(id, new StudentResult([], 100m, pct, pct, null, true, 0));
        var computed = new List<ClassResult> { R(1, 90m), R(2, 70m), R(3, 70m), R(4, 55.5m) };

        var c = ClassResults.Compare(computed, 3);

        // Student 3 ties with student 2 at 70 for position 2 of 4. The average (90 + 70 + 70 +
        // 55.5) / 4 = 71.375 appears as 71.4.
        Assert.Equal(new ClassComparison(2, 4, 71.4m, 90m, 55.5m), c);
        var empty = ClassResults.Compare([], 3);
        // An empty class gives zero for size, average, maximum and minimum.
        Assert.Equal((0, 0m, 0m, 0m), (empty.ClassSize, empty.Average, empty.Max, empty.Min));
        // A student with no result takes no position.
        Assert.Null(empty.Position);
    }
}
