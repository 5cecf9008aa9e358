using System.Globalization;

namespace LMS.Application.Common;

/// <summary>
/// Dates arrive from Excel (serial numbers, an Excel date cell) and from forms in
/// several regional shapes; this turns whatever shows up into a DateOnly, or null.
/// </summary>
public static class Dates
{
    private static readonly string[] Formats =
    [
        "yyyy-MM-dd", "dd/MM/yyyy", "d/M/yyyy", "dd-MM-yyyy", "d-M-yyyy",
        "MM/dd/yyyy", "dd-MMM-yyyy", "d-MMM-yy", "dd MMM yyyy", "MMM d, yyyy", "yyyy/MM/dd",
    ];

    public static DateOnly? TryParse(string? value)
    {
        if (string.IsNullOrWhiteSpace(value)) return null;
        value = value.Trim();

        // Exact formats come first so day-first input like 03/04/2024 is read as 3 April; the
        // general parse would read it month-first.
        if (DateOnly.TryParseExact(value, Formats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var exact))
            return exact;
        if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt))
            return DateOnly.FromDateTime(dt);

        // Excel serial date, e.g. "44927".
        if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var serial)
            && serial > 1 && serial < 80000)
            return DateOnly.FromDateTime(DateTime.FromOADate(serial));

        return null;
    }
}
