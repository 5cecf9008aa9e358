using System.Text.Json.Serialization;

namespace LMS.Infrastructure.Services;

/// <summary>One school's exported data: every table's columns and rows, as packed by DataSnapshotService.</summary>
public sealed class DataSnapshot
{
    public DateTime ExportedOn { get; set; }
    public int SchoolId { get; set; }
    public string? SchoolName { get; set; }
    /// <summary>Where the export was made, e.g. the desktop machine's name.</summary>
    public string? Source { get; set; }
    public List<SnapshotTable> Tables { get; set; } = new();

    [JsonIgnore]
    public int RowCount => Tables.Sum(t => t.Rows.Count);
}

/// <summary>A table's column names and its rows, values in column order.</summary>
public sealed class SnapshotTable
{
    public string Name { get; set; } = string.Empty;
    public List<string> Columns { get; set; } = new();
    public List<List<object?>> Rows { get; set; } = new();
}
