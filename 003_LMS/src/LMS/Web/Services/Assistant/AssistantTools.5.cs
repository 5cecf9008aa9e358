/*
 * Runs two read-only database queries and returns their results as lists of anonymous objects: all
 * classes with fee, active-student count and teacher name, then the 30 exams with the latest start
 * dates.
 */
using Microsoft.EntityFrameworkCore;
using LMS.Domain.Enums;

namespace LMS.Web.Services.Assistant;

public sealed partial class AssistantTools
{
    private async Task<object> ListClassesAsync(CancellationToken ct)
    {
        return await db.Classes
            .AsNoTracking()
            .OrderBy(c => c.SortOrder)
            .ThenBy(c => c.Name)
            .Select(c => new
            {
                c.Id,
                c.Name,
                c.MonthlyFee,
                ActiveStudents = c.Students.Count(s => s.Status == StudentStatus.Active),
                ClassTeacher = c.ClassTeacher != null ? c.ClassTeacher.Name : null
            })
            .ToListAsync(ct);
    }

    private async Task<object> ListExamsAsync(CancellationToken ct)
    {
        // Sorting happens before Take, so the 30 rows kept are the latest by start date.
        return await db.Exams
            .AsNoTracking()
            .OrderByDescending(e => e.StartDate)
            .Take(30)
            .Select(e => new
            {
                e.Id,
                e.Name,
                e.StartDate,
                e.EndDate,
                e.IsActive
            })
            .ToListAsync(ct);
    }
}
