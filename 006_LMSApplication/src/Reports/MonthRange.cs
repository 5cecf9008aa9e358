namespace LMS.Application.Reports;

/// <summary>
/// Month windows for the month-over-month reports.
/// </summary>
public static class MonthRange
{
    /// <summary>Every month from <paramref name="from"/> to <paramref name="to"/> inclusive, in order.</summary>
    public static List<DateOnly> Months(DateOnly from, DateOnly to)
    {
        // Days are dropped so that months compare cleanly; 31 Jan to 1 Mar yields Jan, Feb and
        // Mar.
        var start = new DateOnly(from.Year, from.Month, 1);
        var end = new DateOnly(to.Year, to.Month, 1);
        // Reversed bounds are swapped rather than giving an empty list, so the result is never
        // empty.
        if (end < start) (start, end) = (end, start);

        var months = new List<DateOnly>();
        for (var m = start; m <= end; m = m.AddMonths(1)) months.Add(m);
        return months;
    }

    /// <summary>The last <paramref name="count"/> months (at least one), ending with the month of <paramref name="today"/>.</summary>
    public static List<DateOnly> Last(int count, DateOnly today)
    {
        var start = new DateOnly(today.Year, today.Month, 1);
        // A count of zero or less is raised to one; with count 3 and a date in March this runs
        // January to March.
        return Months(start.AddMonths(-(Math.Max(1, count) - 1)), start);
    }

    /// <summary>
    /// Parses a query-string <c>yyyy-MM</c> month, validating ranges explicitly. <see cref="DateOnly"/>
    /// has no two-argument <c>TryParseExact</c>, and a bad <c>?month=</c> must fall back to the
    /// default rather than throw.
    /// </summary>
    public static bool TryParse(string? value, out DateOnly month)
    {
        month = default;
        // Only the exact seven-character form passes; "2024-3" or "2024-03-01" fall back.
        if (string.IsNullOrWhiteSpace(value) || value.Length != 7 || value[4] != '-') return false;

        // Checking the range here keeps the DateOnly constructor below from throwing.
        if (!int.TryParse(value[..4], out var year) || year is < 1 or > 9999) return false;
        if (!int.TryParse(value[5..], out var m) || m is < 1 or > 12) return false;

        month = new DateOnly(year, m, 1);
        return true;
    }
}
