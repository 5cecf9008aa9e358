/*
 * View models for the admin timetable screens: a list of period rows to edit, a class timetable
 * matrix posted back as individual cells, and a per-teacher view of the same slots. Both timetable
 * views key their cells by day and period id.
 */
using System.ComponentModel.DataAnnotations;
using LMS.Domain.Entities;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace LMS.Web.Areas.Admin.Models;

public sealed class PeriodRow
{
    public int? Id { get; set; }
    [Required, StringLength(50)]
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// A new row starts at 08:00 and ends at 08:40, a 40-minute slot.
    /// </summary>
    public TimeOnly StartTime { get; set; } = new(8, 0);
    public TimeOnly EndTime { get; set; } = new(8, 40);
    public bool IsBreak { get; set; }
}

public sealed class PeriodsViewModel
{
    public List<PeriodRow> Rows { get; set; } = new();
}

/// <summary>One timetable cell as posted by the class-timetable matrix.</summary>
public sealed class CellInput
{
    /// <summary>
    /// Day together with PeriodId identifies which matrix slot this cell fills.
    /// </summary>
    public DayOfWeek Day { get; set; }
    public int PeriodId { get; set; }
    public int? SubjectId { get; set; }
    public int? TeacherId { get; set; }
    [StringLength(50)]
    public string? Room { get; set; }
}

public sealed class ClassTimetableViewModel
{
    public int? ClassId { get; set; }
    public string? ClassName { get; set; }
    public bool CanEdit { get; set; }
    public List<Period> Periods { get; set; } = new();
    public DayOfWeek[] Days { get; set; } = Array.Empty<DayOfWeek>();
    /// <summary>
    /// Each key is a (day, period id) pair, so a slot holds at most one entry.
    /// </summary>
    public Dictionary<(DayOfWeek, int), TimetableEntry> Cells { get; set; } = new();
    public IEnumerable<SelectListItem> Classes { get; set; } = Array.Empty<SelectListItem>();
    public List<(int Id, string Name)> Subjects { get; set; } = new();
    public List<(int Id, string Name)> Teachers { get; set; } = new();
}

public sealed class TeacherTimetableViewModel
{
    public int? TeacherId { get; set; }
    public string? TeacherName { get; set; }
    public List<Period> Periods { get; set; } = new();
    public DayOfWeek[] Days { get; set; } = Array.Empty<DayOfWeek>();
    public Dictionary<(DayOfWeek, int), TimetableEntry> Cells { get; set; } = new();
    public IEnumerable<SelectListItem> Teachers { get; set; } = Array.Empty<SelectListItem>();
    /// <summary>
    /// This counts the keys in Cells, so each filled slot counts once; for example, 2 filled
    /// periods on 3 days gives 6.
    /// </summary>
    public int LessonsPerWeek => Cells.Count;
}
