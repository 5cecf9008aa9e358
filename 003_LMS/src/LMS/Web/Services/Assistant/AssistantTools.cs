using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Services.Assistant;

public sealed partial class AssistantTools
{
    public async Task<object> GetAttendanceReportAsync(
        string who, string? from, string? to, int? classId, CancellationToken ct)
    {
        var end = ParseDate(to) ?? Today;
        // With no from, the default covers seven inclusive days ending on end.
        var start = ParseDate(from) ?? end.AddDays(-6);
        // Reversed bounds are swapped rather than rejected, so from and to may be given in either
        // order.
        if (start > end) (start, end) = (end, start);
        // Caps the span at 92 days by moving start forward, keeping end; e.g. 1 Jan to 1 Jun
        // becomes 3 Mar to 1 Jun. Both ends are inclusive, so up to 93 days are read.
        if (end.DayNumber - start.DayNumber > 92) start = end.AddDays(-92);

        // Any value other than "staff" falls through to the student report.
        if (string.Equals(who, "staff", StringComparison.OrdinalIgnoreCase))
        {
            // Staff attendance is company-wide by design — no class scope.
            var staffRows = await _ctx.EmployeeAttendance.AsNoTracking()
                .Where(a => a.Date >= start && a.Date <= end)
                .GroupBy(a => new { a.Date, a.Status })
                .Select(g => new { g.Key.Date, g.Key.Status, Count = g.Count() })
                .ToListAsync(ct);

            return new
            {
                from = start, to = end, who = "staff",
                perDay = PerDay(staffRows.Select(s => (s.Date, s.Status, s.Count))),
            };
        }

        var rows = _ctx.StudentAttendance.AsNoTracking()
            .Where(a => a.Date >= start && a.Date <= end);
        if (classId.HasValue) rows = rows.Where(a => a.ClassId == classId.Value);

        var summary = await rows
            .GroupBy(a => new { a.Date, a.Status })
            .Select(g => new { g.Key.Date, g.Key.Status, Count = g.Count() })
            .ToListAsync(ct);
        // Reuses the same filtered query, so the class breakdown matches the class filter and the
        // date range of the daily figures.
        var byClass = await rows
            .GroupBy(a => new { Class = a.Class.Name, a.Status })
            .Select(g => new { g.Key.Class, g.Key.Status, Count = g.Count() })
            .ToListAsync(ct);

        return new
        {
            from = start, to = end, who = "students",
            note = "Only days on which attendance was marked appear.",
            perDay = PerDay(summary.Select(s => (s.Date, s.Status, s.Count))),
            classBreakdown = byClass.GroupBy(x => x.Class).OrderBy(g => g.Key)
                .Select(g => new
                {
                    @class = g.Key,
                    Present = g.Where(x => x.Status == AttendanceStatus.Present).Sum(x => x.Count),
                    Late = g.Where(x => x.Status == AttendanceStatus.Late).Sum(x => x.Count),
                    Excused = g.Where(x => x.Status == AttendanceStatus.Leave).Sum(x => x.Count),
                    Absent = g.Where(x => x.Status == AttendanceStatus.Absent).Sum(x => x.Count),
                }),
        };
    }
}
