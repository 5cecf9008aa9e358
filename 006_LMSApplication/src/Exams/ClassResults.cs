using LMS.Domain.Entities;
using LMS.Application.Abstractions;
using Microsoft.EntityFrameworkCore;

namespace LMS.Application.Exams;

/// <summary>One student's result over the combined exams.</summary>
public sealed record ClassResult(int StudentId, StudentResult Result);

/// <summary>
/// A class's results combined over its most recent exams, so the ranking, the
/// GPA and the subject breakdowns come out the same wherever they are shown.
/// </summary>
public static class ClassResults
{
    /// <summary>The exams a result combines: the exam itself and the ones before it.</summary>
    public static async Task<List<Exam>> ExamsToCombineAsync(
        IAppDbContext db, int examId, int combine, CancellationToken ct)
    {
        var chosen = await db.Exams.AsNoTracking()
            .FirstOrDefaultAsync(e => e.Id == examId, ct);
        if (chosen is null) return [];

        // Between one and five exams are combined; values outside that range are clamped, not
        // rejected.
        combine = Math.Clamp(combine, 1, 5);
        return await db.Exams.AsNoTracking()
            .Where(e => e.StartDate <= chosen.StartDate)
            .OrderByDescending(e => e.StartDate).ThenByDescending(e => e.Id)
            .Take(combine)
            .ToListAsync(ct);
    }

    /// <summary>
    /// Computes every student's result over the selected exams, in one pass —
    /// the grade scale and the fail criteria are loaded once, not per student.
    /// </summary>
    public static async Task<List<ClassResult>> ComputeAsync(
        IAppDbContext db, List<Exam> exams, int classId, CancellationToken ct)
    {
        var scale = await db.GradeScales.AsNoTracking()
            .OrderBy(g => g.SortOrder).ToListAsync(ct);
        var criteria = await db.FailCriteria.AsNoTracking().FirstOrDefaultAsync(ct)
                       ?? new FailCriteria();

        var examIds = exams.Select(e => e.Id).ToList();
        var setups = await db.ExamSubjects.AsNoTracking()
            .Include(s => s.Subject)
            .Where(s => examIds.Contains(s.ExamId) && s.ClassId == classId)
            .OrderBy(s => s.SortOrder)
            .ToListAsync(ct);

        var marks = await db.ExamMarks.AsNoTracking()
            .Where(m => examIds.Contains(m.ExamId) && m.ClassId == classId)
            .ToListAsync(ct);

        var results = new List<ClassResult>();
        // Only students with at least one mark row for these exams get a result, so a student with
        // no marks at all is left out of the ranking.
        foreach (var studentId in marks.Select(m => m.StudentId).Distinct())
        {
            var perExam = exams.Select(e => setups.Where(s => s.ExamId == e.Id).Select(s =>
            {
                var m = marks.FirstOrDefault(x => x.ExamId == e.Id
                    && x.StudentId == studentId && x.SubjectId == s.SubjectId);
                return new SubjectResult(s.Subject.Name, s.TotalMarks,
                    m is null || m.IsAbsent ? null : m.Marks);
            }));

            // Several exams are combined subject by subject; a single exam is taken as it is.
            IReadOnlyList<SubjectResult> subjects = exams.Count == 1
                ? [.. perExam.First()]
                : ResultCalculator.Combine(perExam);
            // A student whose class has no subjects set up for these exams is skipped and takes no
            // position.
            if (subjects.Count == 0) continue;

            results.Add(new ClassResult(studentId, ResultCalculator.Compute(subjects, scale, criteria)));
        }
        return results;
    }

    /// <summary>Where a student stands against the rest of their class.</summary>
    public static ClassComparison Compare(List<ClassResult> computed, int studentId)
    {
        var positions = ResultCalculator.Positions(
            computed.Select(c => (c.StudentId, c.Result.Percent)));
        var percents = computed.Select(c => c.Result.Percent).ToList();
        return new ClassComparison(
            positions.TryGetValue(studentId, out var p) ? p : null, computed.Count,
            percents.Count == 0 ? 0m : Math.Round(percents.Average(), 1),
            percents.Count == 0 ? 0m : percents.Max(),
            percents.Count == 0 ? 0m : percents.Min());
    }
}
