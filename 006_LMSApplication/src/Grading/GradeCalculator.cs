/*
 * Maps a percentage onto a list of grade bands, checks a band list for mistakes, and supplies a
 * seven-band starting scale. FindGrade rounds to two decimals first because bands like the default
 * ones end on .99 edges, leaving gaps such as 89.99 to 90 that only two-decimal values avoid.
 * Validate reports every problem as text instead of throwing. All methods work only on the list
 * passed in and keep no state.
 */
using LMS.Domain.Entities;

namespace LMS.Application.Grading;

public static class GradeCalculator
{
    // Pick the grade whose band covers the percentage. Bands are stored
    // as 0.00-0.99 / 1.00-1.99 style edges, so "90" to "99.99" works.
    public static GradeScale? FindGrade(IEnumerable<GradeScale> scale, decimal percent)
    {
        // Example: 89.995 becomes 90.00 and lands in A+ of the default scale; unrounded it would
        // fall between A's 89.99 and A+'s 90 and match nothing.
        var p = Math.Round(percent, 2, MidpointRounding.AwayFromZero);
        // A value no band covers, such as 105, gives null; if bands overlap, the one with the
        // highest From wins.
        return scale
            .Where(g => p >= g.PercentFrom && p <= g.PercentTo)
            .OrderByDescending(g => g.PercentFrom)
            .FirstOrDefault();
    }

    // A scale editor's sanity check: every band has a name, sensible
    // percentages, FROM <= TO, and bands don't overlap. Returns problems.
    public static IReadOnlyList<string> Validate(IReadOnlyList<GradeScale> scale)
    {
        var problems = new List<string>();
        if (scale.Count == 0) { problems.Add("Add at least one grade."); return problems; }

        foreach (var g in scale)
        {
            var name = string.IsNullOrWhiteSpace(g.Grade) ? "(blank)" : g.Grade.Trim();
            if (string.IsNullOrWhiteSpace(g.Grade)) problems.Add("Every grade needs a name.");
            if (g.PercentFrom < 0 || g.PercentTo > 100)
                problems.Add($"Grade {name}: percentages must be between 0 and 100.");
            if (g.PercentFrom > g.PercentTo)
                problems.Add($"Grade {name}: 'From' must not be greater than 'Upto'.");
        }
        // Names are compared trimmed and case-insensitive, so "a" and "A " count as one; blank
        // names are left out here because they are already reported above.
        var dupes = scale.Where(g => !string.IsNullOrWhiteSpace(g.Grade))
            .GroupBy(g => g.Grade.Trim(), StringComparer.OrdinalIgnoreCase)
            .Where(g => g.Count() > 1).Select(g => g.Key);
        problems.AddRange(dupes.Select(d => $"Grade {d} is listed more than once."));

        var sorted = scale.OrderBy(g => g.PercentFrom).ToList();
        // Only neighbours after sorting by From are compared, and a shared edge counts as overlap,
        // e.g. 80-90 followed by 90-100.
        for (var i = 1; i < sorted.Count; i++)
            if (sorted[i].PercentFrom <= sorted[i - 1].PercentTo)
                problems.Add($"Grades {sorted[i - 1].Grade} and {sorted[i].Grade} overlap.");

        // Distinct collapses repeated messages, such as the blank-name message added once per
        // blank band.
        return problems.Distinct().ToList();
    }

    // The common default a new school starts from.
    public static IEnumerable<GradeScale> DefaultScale(int schoolId) =>
    [
        new() { SchoolId = schoolId, Grade = "A+", PercentFrom = 90,   PercentTo = 100,   IsPass = true,  SortOrder = 1 },
        new() { SchoolId = schoolId, Grade = "A",  PercentFrom = 80,   PercentTo = 89.99m, IsPass = true, SortOrder = 2 },
        new() { SchoolId = schoolId, Grade = "B",  PercentFrom = 70,   PercentTo = 79.99m, IsPass = true, SortOrder = 3 },
        new() { SchoolId = schoolId, Grade = "C",  PercentFrom = 60,   PercentTo = 69.99m, IsPass = true, SortOrder = 4 },
        new() { SchoolId = schoolId, Grade = "D",  PercentFrom = 50,   PercentTo = 59.99m, IsPass = true, SortOrder = 5 },
        new() { SchoolId = schoolId, Grade = "E",  PercentFrom = 33,   PercentTo = 49.99m, IsPass = true, SortOrder = 6 },
        new() { SchoolId = schoolId, Grade = "F",  PercentFrom = 0,    PercentTo = 32.99m, IsPass = false, SortOrder = 7 },
    ];
}
