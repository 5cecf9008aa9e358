/*
 * An admin MVC controller for school timetables. It edits the list of time periods, edits one
 * class's weekly grid of lessons, and shows read-only grids for a teacher and a printable grid for
 * a class. Every action needs Timetable.View, and the two POST actions also need Timetable.Manage.
 * Class-level actions ask TeacherScope.AllowsClass before they read or write. Grids reach the
 * views as dictionaries keyed by (day, period id), and the saves validate through TimetableRules
 * before anything is written.
 */
using LMS.Application.Abstractions;
using LMS.Application.Timetable;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

[Area("Admin")]
[HasPermission("Timetable.View")]
public class TimetableController : Controller
{
    /// <summary>
    /// Database context used by every action. Each POST writes all of its changes in one
    /// SaveChangesAsync call at the end.
    /// </summary>
    private readonly IAppDbContext db;
    /// <summary>
    /// Per-user scope. It decides which classes the user may open, which employee the user is, and
    /// which classes appear in the picker.
    /// </summary>
    private readonly TeacherScope teacherScope;

    public TimetableController(IAppDbContext db, TeacherScope teacherScope)
    {
        this.db = db;
        this.teacherScope = teacherScope;
    }

    [HttpGet]
    public async Task<IActionResult> Periods(CancellationToken ct)
    {
        ViewData["Title"] = "Time Periods";

        var rows = await db.Periods.AsNoTracking()
            .OrderBy(p => p.SortOrder)
            .ThenBy(p => p.StartTime)
            .Select(p => new PeriodRow
            {
                Id = p.Id,
                Name = p.Name,
                StartTime = p.StartTime,
                EndTime = p.EndTime,
                IsBreak = p.IsBreak,
            })
            .ToListAsync(ct);

        // With no stored periods, the form is prefilled with a suggested school day. Nothing is
        // stored until that form is posted.
        if (rows.Count == 0)
        {
            rows = DefaultPeriods();
        }

        return View(new PeriodsViewModel { Rows = rows });
    }

    [HttpPost]
    [HasPermission("Timetable.Manage")]
    public async Task<IActionResult> Periods(PeriodsViewModel model, CancellationToken ct)
    {
        ViewData["Title"] = "Time Periods";

        // Rows with a blank name count as unused form slots and are discarded before validation.
        model.Rows = model.Rows.Where(r => !string.IsNullOrWhiteSpace(r.Name)).ToList();
        // The dropped rows' "name required" errors from binding go with them.
        foreach (var key in ModelState.Keys.Where(k => k.EndsWith(".Name") && string.IsNullOrWhiteSpace(ModelState[k]!.AttemptedValue)).ToList())
            ModelState.Remove(key);

        // Rules run on trimmed, unsaved Period objects built from the rows. Each message is
        // attached to the "Rows" key, so it shows once for the whole list rather than beside one
        // row.
        foreach (var error in TimetableRules.ValidatePeriods(model.Rows.Select(r => new Period
        {
            Name = r.Name.Trim(),
            StartTime = r.StartTime,
            EndTime = r.EndTime,
            IsBreak = r.IsBreak,
        }).ToList()))
        {
            ModelState.AddModelError("Rows", error);
        }

        if (!ModelState.IsValid)
        {
            return View(model);
        }

        // Stored periods are loaded tracked, so the edits to matching rows below are saved. Any
        // stored period whose id was not posted back is marked for deletion.
        var existing = await db.Periods.ToListAsync(ct);
        var keep = model.Rows.Where(r => r.Id.HasValue).Select(r => r.Id!.Value).ToHashSet();
        var removing = existing.Where(p => !keep.Contains(p.Id)).ToList();

        if (removing.Count > 0)
        {
            // If any timetable entry still uses a period being removed, the whole save is refused
            // and nothing changes.
            var used = await db.Timetable.AnyAsync(t => removing.Select(p => p.Id).Contains(t.PeriodId), ct);
            if (used)
            {
                ModelState.AddModelError("Rows", "A period that is used in a timetable cannot be removed. Clear those lessons first.");
                return View(model);
            }

            db.Periods.RemoveRange(removing);
        }

        // SortOrder is renumbered from 1 in start-time order. For example, rows posted as 09:00
        // then 08:00 get SortOrder 2 and 1.
        var sort = 0;
        foreach (var row in model.Rows.OrderBy(r => r.StartTime))
        {
            // A row without an id, or with an id not among the stored periods, becomes a new
            // period.
            var period = row.Id is { } id ? existing.FirstOrDefault(x => x.Id == id) : null;
            period ??= db.Periods.Add(new Period()).Entity;
            period.Name = row.Name.Trim();
            period.StartTime = row.StartTime;
            period.EndTime = row.EndTime;
            period.IsBreak = row.IsBreak;
            period.SortOrder = ++sort;
        }

        await db.SaveChangesAsync(ct);
        TempData["Success"] = $"{model.Rows.Count} period(s) saved.";
        return RedirectToAction(nameof(Periods));
    }

    /// <summary>
    /// Seven 40-minute periods from 08:00, with a 20-minute break inserted before Period 5. Periods
    /// 1 to 4 run to 10:40, Break runs 10:40–11:00, Period 5 runs 11:00–11:40, and Period 7 ends at
    /// 13:00.
    /// </summary>
    private static List<PeriodRow> DefaultPeriods()
    {
        var rows = new List<PeriodRow>();
        var start = new TimeOnly(8, 0);

        for (var number = 1; number <= 7; number++)
        {
            if (number == 5)
            {
                rows.Add(new PeriodRow { Name = "Break", StartTime = start, EndTime = start.AddMinutes(20), IsBreak = true });
                start = start.AddMinutes(20);
            }

            rows.Add(new PeriodRow { Name = $"Period {number}", StartTime = start, EndTime = start.AddMinutes(40) });
            start = start.AddMinutes(40);
        }

        return rows;
    }

    [HttpGet]
    public async Task<IActionResult> Index(int? classId, CancellationToken ct)
    {
        ViewData["Title"] = "Create Timetable";

        var model = new ClassTimetableViewModel
        {
            ClassId = classId,
            Days = TimetableRules.SchoolDays,
            CanEdit = Navigation.Can(User, "Timetable.Manage"),
            Periods = await db.Periods.AsNoTracking().OrderBy(p => p.SortOrder).ToListAsync(ct),
            Classes = await ClassOptions(ct),
        };

        // Without a class, only the class picker is filled. The scope check, subjects, teachers
        // and cells load only once a class is chosen.
        if (classId.HasValue)
        {
            if (!await teacherScope.AllowsClass(classId, ct))
            {
                return Forbid();
            }

            // ClassName stays null when no class has this id.
            model.ClassName = await db.Classes.AsNoTracking().Where(c => c.Id == classId).Select(c => c.Name).FirstOrDefaultAsync(ct);
            var subjects = await db.Subjects.AsNoTracking().Where(s => s.ClassId == classId).OrderBy(s => s.SortOrder)
                .Select(s => new { s.Id, s.Name })
                .ToListAsync(ct);
            model.Subjects = subjects.Select(s => (s.Id, s.Name)).ToList();
            // Only active employees are offered as teachers here, though saving accepts any
            // employee id.
            var teachers = await db.Employees.AsNoTracking().Where(e => e.Status == EmployeeStatus.Active).OrderBy(e => e.Name)
                .Select(e => new { e.Id, e.Name })
                .ToListAsync(ct);
            model.Teachers = teachers.Select(e => (e.Id, e.Name)).ToList();

            var entries = await db.Timetable.AsNoTracking().Include(t => t.Subject).Include(t => t.Teacher)
                .Where(t => t.ClassId == classId)
                .ToListAsync(ct);
            // Cells are keyed by (day, period id) so the view can look up each grid slot directly.
            model.Cells = entries.ToDictionary(t => (t.Day, t.PeriodId));
        }

        return View(model);
    }

    [HttpPost]
    [HasPermission("Timetable.Manage")]
    public async Task<IActionResult> Index(int classId, List<CellInput> cells, CancellationToken ct)
    {
        // The scope check comes before any reading or writing, so a class outside the user's scope
        // returns Forbid with nothing changed.
        if (!await teacherScope.AllowsClass(classId, ct))
        {
            return Forbid();
        }

        // These id lists filter the posted cells. Cells with no subject, a subject from another
        // class, a break or unknown period, or a day outside SchoolDays are silently dropped, not
        // reported. A teacher id not found among employees is saved as no teacher.
        var periods = await db.Periods.Where(p => !p.IsBreak).Select(p => p.Id).ToListAsync(ct);
        var subjects = await db.Subjects.Where(s => s.ClassId == classId).Select(s => s.Id).ToListAsync(ct);
        var teachers = await db.Employees.Select(e => e.Id).ToListAsync(ct);

        var proposed = cells
            .Where(c => c.SubjectId is { } sid && subjects.Contains(sid) && periods.Contains(c.PeriodId) && TimetableRules.SchoolDays.Contains(c.Day))
            .Select(c => new TimetableEntry
            {
                ClassId = classId,
                Day = c.Day,
                PeriodId = c.PeriodId,
                SubjectId = c.SubjectId!.Value,
                TeacherId = c.TeacherId is { } tid && teachers.Contains(tid) ? tid : null,
                Room = string.IsNullOrWhiteSpace(c.Room) ? null : c.Room.Trim(),
            })
            .ToList();

        // Other classes' lessons are loaded with their class, so a clash message can say where the
        // teacher is already busy.
        var otherEntries = await db.Timetable.AsNoTracking().Include(t => t.Class)
            .Where(t => t.ClassId != classId)
            .ToListAsync(ct);

        // The proposal is checked against other classes only, so re-saving this class's own slots
        // cannot clash with itself.
        var clashes = TimetableRules.TeacherClashes(classId, proposed, otherEntries);
        if (clashes.Count > 0)
        {
            // Names are fetched only when clashes exist. The message lists at most five clashes,
            // and a missing teacher or period name shows as empty text.
            var names = await db.Employees.Where(e => clashes.Select(c => c.TeacherId).Contains(e.Id)).ToDictionaryAsync(e => e.Id, e => e.Name, ct);
            var pnames = await db.Periods.ToDictionaryAsync(p => p.Id, p => p.Name, ct);
            TempData["Error"] = "Not saved. Teacher already busy: " + string.Join("; ", clashes.Take(5).Select(c =>
                $"{names.GetValueOrDefault(c.TeacherId)} on {c.Day} {pnames.GetValueOrDefault(c.PeriodId)} ({c.OtherClass})"));
            // The posted grid is not kept. The redirect shows the stored timetable together with
            // the error.
            return RedirectToAction(nameof(Index), new { classId });
        }

        // Stored lessons in slots absent from the proposal are deleted. Matching slots are updated
        // in place and new slots are added, so an unchanged slot keeps its existing row.
        var existing = await db.Timetable.Where(t => t.ClassId == classId).ToListAsync(ct);
        db.Timetable.RemoveRange(existing.Where(e => !proposed.Any(p => p.Day == e.Day && p.PeriodId == e.PeriodId)));

        foreach (var entry in proposed)
        {
            var row = existing.FirstOrDefault(e => e.Day == entry.Day && e.PeriodId == entry.PeriodId);
            if (row is null)
            {
                row = new TimetableEntry { ClassId = classId, Day = entry.Day, PeriodId = entry.PeriodId };
                db.Timetable.Add(row);
            }

            row.SubjectId = entry.SubjectId;
            row.TeacherId = entry.TeacherId;
            row.Room = entry.Room;
        }

        await db.SaveChangesAsync(ct);
        TempData["Success"] = $"Timetable saved: {proposed.Count} lesson(s) per week.";
        return RedirectToAction(nameof(Index), new { classId });
    }

    public async Task<IActionResult> Teacher(int? teacherId, CancellationToken ct)
    {
        ViewData["Title"] = "Teacher Timetable";

        // A restricted user linked to an employee always sees their own timetable, whatever
        // teacherId was requested.
        if (await teacherScope.EmployeeIdAsync(ct) is { } self && (await teacherScope.GetAsync(ct)).IsRestricted)
        {
            teacherId = self;
        }

        var model = new TeacherTimetableViewModel
        {
            TeacherId = teacherId,
            Days = TimetableRules.SchoolDays,
            Periods = await db.Periods.AsNoTracking().OrderBy(p => p.SortOrder).ToListAsync(ct),
            Teachers = await db.Employees.AsNoTracking().Where(e => e.Status == EmployeeStatus.Active).OrderBy(e => e.Name)
                .Select(e => new SelectListItem(e.Name, e.Id.ToString()))
                .ToListAsync(ct),
        };

        // With no teacher chosen, only the picker is shown.
        if (teacherId is { } tid)
        {
            model.TeacherName = await db.Employees.AsNoTracking().Where(e => e.Id == tid).Select(e => e.Name).FirstOrDefaultAsync(ct);
            var entries = await db.Timetable.AsNoTracking().Include(t => t.Subject).Include(t => t.Class)
                .Where(t => t.TeacherId == tid)
                .ToListAsync(ct);
            // Cells are keyed by (day, period id) so the view can look up each grid slot directly.
            model.Cells = entries.ToDictionary(t => (t.Day, t.PeriodId));
        }

        return View(model);
    }

    public async Task<IActionResult> Print(int classId, CancellationToken ct)
    {
        ViewData["Title"] = "Class Timetable";

        // Existence is checked before scope, so an unknown class id gives NotFound rather than
        // Forbid.
        var cls = await db.Classes.AsNoTracking().FirstOrDefaultAsync(c => c.Id == classId, ct);
        if (cls is null)
        {
            return NotFound();
        }

        if (!await teacherScope.AllowsClass(classId, ct))
        {
            return Forbid();
        }

        var model = new ClassTimetableViewModel
        {
            ClassId = classId,
            ClassName = cls.Name,
            Days = TimetableRules.SchoolDays,
            Periods = await db.Periods.AsNoTracking().OrderBy(p => p.SortOrder).ToListAsync(ct),
        };

        var entries = await db.Timetable.AsNoTracking().Include(t => t.Subject).Include(t => t.Teacher)
            .Where(t => t.ClassId == classId)
            .ToListAsync(ct);
        model.Cells = entries.ToDictionary(t => (t.Day, t.PeriodId));

        return View(model);
    }

    /// <summary>
    /// The class dropdown comes from TeacherScope, so a restricted user is offered only the classes
    /// in their scope.
    /// </summary>
    private Task<List<SelectListItem>> ClassOptions(CancellationToken ct) => teacherScope.ClassOptions(ct);
}
