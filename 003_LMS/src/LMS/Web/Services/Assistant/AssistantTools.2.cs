/*
 * Builds a per-class and per-subject summary of one exam's results for the assistant. The exam,
 * its papers and its marks are each loaded untracked in separate queries. They are then joined and
 * aggregated in memory into nested anonymous objects.
 */
using LMS.Domain.Common;
using LMS.Domain.Entities;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Services.Assistant;

/// <summary>
/// The assistant's tools: read-only queries flattened into small anonymous DTOs
/// so the model can read them.
///
/// All of these run with AsNoTracking.
/// </summary>
public sealed partial class AssistantTools
{
    /// <summary>
    /// A missing exam yields an error object instead of an exception, so the caller always gets
    /// something it can serialize.
    /// </summary>
    public async Task<object> GetExamResultsAsync(int examId, CancellationToken ct)
    {
        var exam = await db.Exams.AsNoTracking()
            .FirstOrDefaultAsync(e => e.Id == examId, ct);
        if (exam is null)
            return new { error = "No exam with that id." };

        // Each paper is one class and subject pair, carrying the names and the TotalMarks that
        // percentages are measured against.
        var papers = await db.ExamSubjects.AsNoTracking()
            .Where(s => s.ExamId == examId)
            .Select(s => new
            {
                s.ClassId,
                s.SubjectId,
                s.TotalMarks,
                Class = s.Class.Name,
                Subject = s.Subject.Name
            })
            .ToListAsync(ct);

        var marks = await db.ExamMarks.AsNoTracking()
            .Where(m => m.ExamId == examId)
            .Select(m => new
            {
                m.ClassId,
                m.SubjectId,
                m.StudentId,
                m.Marks,
                m.IsAbsent
            })
            .ToListAsync(ct);

        // This is an in-memory inner join on the (ClassId, SubjectId) tuple. A mark with no
        // matching paper is dropped and never counted.
        var rows = marks.Join(papers,
                m => (m.ClassId, m.SubjectId),
                p => (p.ClassId, p.SubjectId),
                (m, p) => new { Mark = m, Paper = p })
            .ToList();

        // Classes and subjects are grouped by name, not id. A percentage uses only non-absent rows
        // that have marks and a positive total: 45 of 60 gives 75.0 after rounding to one decimal.
        // With no such rows the average is 0. absent counts mark rows, while students counts
        // distinct ids.
        return new
        {
            exam = exam.Name,
            startDate = exam.StartDate,
            endDate = exam.EndDate,
            classes = rows
                .GroupBy(r => r.Paper.Class)
                .OrderBy(g => g.Key)
                .Select(g => new
                {
                    @class = g.Key,
                    students = g.Select(r => r.Mark.StudentId).Distinct().Count(),
                    averagePercent = Math.Round(g
                        .Where(r => !r.Mark.IsAbsent && r.Mark.Marks.HasValue && r.Paper.TotalMarks > 0)
                        .Select(r => (double)(r.Mark.Marks!.Value * 100m / r.Paper.TotalMarks))
                        .DefaultIfEmpty(0)
                        .Average(), 1),
                    absent = g.Count(r => r.Mark.IsAbsent),
                    subjects = g
                        .GroupBy(r => r.Paper.Subject)
                        .OrderBy(sg => sg.Key)
                        .Select(sg => new
                        {
                            subject = sg.Key,
                            averagePercent = Math.Round(sg
                                .Where(r => !r.Mark.IsAbsent && r.Mark.Marks.HasValue && r.Paper.TotalMarks > 0)
                                .Select(r => (double)(r.Mark.Marks!.Value * 100m / r.Paper.TotalMarks))
                                .DefaultIfEmpty(0)
                                .Average(), 1),
                            absent = sg.Count(r => r.Mark.IsAbsent)
                        })
                })
        };
    }
}
