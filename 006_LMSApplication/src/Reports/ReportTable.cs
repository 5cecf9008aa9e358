namespace LMS.Application.Reports;

/// <summary>One rendered report: a titled grid. This is what /Reports renders and what the CSV exports say.</summary>
public sealed class ReportTable
{
    public string Title { get; init; } = string.Empty;
    public string? Subtitle { get; init; }
    public List<ReportColumn> Columns { get; init; } = [];
    public List<List<string?>> Rows { get; set; } = [];

    /// <summary>Bold row appended at the bottom (a class total, a month's tally, …).</summary>
    public List<string?>? Totals { get; set; }

    /// <summary>Lower-case slug for the downloaded CSV's file name.</summary>
    public string FileName => new string(Title.Where(c => char.IsLetterOrDigit(c) || c == ' ').ToArray())
        .Trim().Replace(' ', '-').ToLowerInvariant();
}

/// <summary>A column header, with whether it should be right-aligned (money and counts both are).</summary>
public sealed record ReportColumn(string Title, bool Numeric = false);
