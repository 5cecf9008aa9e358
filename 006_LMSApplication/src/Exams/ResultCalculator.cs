/*
 * Turns subject marks into a student result. Compute grades each subject, applies the pass rules
 * and totals the marks. Combine can first merge several exams' rows by subject name, and Positions
 * ranks students by overall percent.
 */
using LMS.Application.Grading;
using LMS.Domain.Entities;

namespace LMS.Application.Exams;

public sealed record SubjectResult(string Subject, decimal Total, decimal? Obtained)
{
    public bool IsAbsent => Obtained is null;
    /// <summary>
    /// An absent subject counts as zero obtained, and a zero total gives 0 instead of dividing by
    /// zero; 45 of 60 gives 75.00.
    /// </summary>
    public decimal Percent => Total == 0 ? 0 : decimal.Round((Obtained ?? 0) * 100m / Total, 2);
    public string? Grade { get; init; }
    public bool Passed { get; init; }
}

public sealed record StudentResult(
    IReadOnlyList<SubjectResult> Subjects,
    decimal TotalMarks,
    decimal Obtained,
    decimal Percent,
    string? Grade,
    bool Passed,
    int FailedSubjects);

public static class ResultCalculator
{
    /// <summary>overall pass percent and a maximum number of failed subjects.</summary>
    public static StudentResult Compute(
        IEnumerable<SubjectResult> subjects, IReadOnlyList<GradeScale> scale, FailCriteria criteria)
    {
        var marked = subjects.Select(s =>
        {
            var g = GradeCalculator.FindGrade(scale, s.Percent);
            // An absent subject always fails, whatever the pass percent.
            var passed = !s.IsAbsent && s.Percent >= criteria.SubjectPassPercent;
            return s with { Grade = g?.Grade, Passed = passed };
        }).ToList();

        var total = marked.Sum(s => s.Total);
        var obtained = marked.Sum(s => s.Obtained ?? 0);
        // The percent comes from the summed marks, not from an average of subject percents: 30/50
        // and 90/100 give 120/150, which is 80.00.
        var percent = total == 0 ? 0 : decimal.Round(obtained * 100m / total, 2);
        var failed = marked.Count(s => !s.Passed);
        // An empty subject list never passes.
        var passed = marked.Count > 0 && percent >= criteria.OverallPassPercent && failed <= criteria.MaxFailedSubjects;
        // A failing result gets the non-pass grade with the lowest starting percent in the scale,
        // or F when the scale has no such grade.
        var grade = passed
            ? GradeCalculator.FindGrade(scale, percent)?.Grade
            : scale.OrderBy(g => g.PercentFrom).FirstOrDefault(g => !g.IsPass)?.Grade ?? "F";

        return new StudentResult(marked, total, obtained, percent, grade, passed, failed);
    }

    /// <summary>
    /// Combines several exams into one term result (mid + final). A subject absent
    /// everywhere stays absent; one attempt on record counts as scored.
    /// </summary>
    public static IReadOnlyList<SubjectResult> Combine(IEnumerable<IEnumerable<SubjectResult>> exams)
    {
        var map = new Dictionary<string, (decimal total, decimal? obtained, bool attended)>(StringComparer.OrdinalIgnoreCase);
        var order = new List<string>();
        foreach (var exam in exams)
        {
            foreach (var s in exam)
            {
                if (!map.TryGetValue(s.Subject, out var cur))
                {
                    cur = (0, null, false);
                    order.Add(s.Subject);
                }
                var attended = cur.attended || !s.IsAbsent;
                // Once a subject is attended in any exam, the exams where it was absent add 0,
                // while totals always add: mid absent out of 50 plus final 40 of 50 gives 40 of
                // 100.
                map[s.Subject] = (cur.total + s.Total, attended ? (cur.obtained ?? 0) + (s.Obtained ?? 0) : null, attended);
            }
        }
        // Subjects come back in the order they were first seen across the exams.
        return order.Select(Name => new SubjectResult(Name, map[Name].total, map[Name].obtained)).ToList();
    }

    /// <summary>Competition positions — ties share a position, the next is skipped.</summary>
    public static Dictionary<int, int> Positions(IEnumerable<(int id, decimal percent)> results)
    {
        var ranked = results.OrderByDescending(r => r.percent).ToList();
        var positions = new Dictionary<int, int>();
        var place = 0;
        decimal? last = null;
        for (var i = 0; i < ranked.Count; i++)
        {
            // Percents of 90, 90 and 80 give places 1, 1 and 3; if an id appears more than once,
            // it keeps its last place.
            if (ranked[i].percent != last)
            {
                place = i + 1;
                last = ranked[i].percent;
            }
            positions[ranked[i].id] = place;
        }
        return positions;
    }
}
