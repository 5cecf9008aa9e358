using LMS.Domain.Entities;

namespace LMS.Application.Timetable;

/// <summary>
/// A teacher who is already teaching another class in the same day and period.
/// </summary>
public sealed record Clash(DayOfWeek Day, int PeriodId, int TeacherId, string OtherClass);

/// <summary>Pure rules for the timetable module — easy to unit test.</summary>
public static class TimetableRules
{
    /// <summary>
    /// A teacher booked in the same day and period for another class.
    /// Entries of <paramref name="existingOtherClasses"/> that belong to
    /// <paramref name="classId"/> itself are ignored.
    /// </summary>
    public static List<Clash> TeacherClashes(
        int classId,
        IEnumerable<TimetableEntry> proposed,
        IEnumerable<TimetableEntry> existingOtherClasses)
    {
        // The lookup is keyed on day, period and teacher, so each proposed entry costs one lookup;
        // entries with no teacher can never clash and are dropped on both sides.
        var others = existingOtherClasses
            .Where(e => e.ClassId != classId && e.TeacherId is not null)
            .ToLookup(e => (e.Day, e.PeriodId, TeacherId: e.TeacherId!.Value));

        // One proposed entry can clash with several other classes, and Distinct drops repeated
        // clashes that are equal on every field.
        return proposed
            .Where(p => p.TeacherId is not null)
            .SelectMany(p => others[(p.Day, p.PeriodId, p.TeacherId!.Value)]
                .Select(o => new Clash(
                    p.Day, p.PeriodId, p.TeacherId!.Value,
                    o.Class?.Name ?? o.ClassId.ToString())))
            .Distinct()
            .ToList();
    }

    /// <summary>Order + non-overlap check; returns human-readable problems.</summary>
    public static IReadOnlyList<string> ValidatePeriods(IReadOnlyList<Period> periods)
    {
        // Problems are collected rather than thrown, so an empty list means the periods are valid.
        var problems = new List<string>();
        foreach (var p in periods)
            if (p.EndTime <= p.StartTime)
                problems.Add($"{p.Name}: end time must be after start time.");

        // After sorting by start time, checking neighbours is enough to report an overlap, e.g.
        // 08:00–08:45 against 08:40–09:20.
        var ordered = periods.OrderBy(p => p.StartTime).ToList();
        for (var i = 1; i < ordered.Count; i++)
            if (ordered[i].StartTime < ordered[i - 1].EndTime)
                problems.Add($"{ordered[i - 1].Name} and {ordered[i].Name} overlap.");
        return problems;
    }

    public static readonly DayOfWeek[] SchoolDays =
    [
        DayOfWeek.Monday, DayOfWeek.Tuesday, DayOfWeek.Wednesday,
        DayOfWeek.Thursday, DayOfWeek.Friday, DayOfWeek.Saturday,
    ];
}
