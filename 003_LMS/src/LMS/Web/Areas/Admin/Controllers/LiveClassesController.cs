/*
 * Admin MVC controller that lists, schedules, opens and deletes live classes, with each action
 * passed through the teacher scope. Index and a failed Create both build the page through Model,
 * which loads every live class, drops the ones Visible rejects for a restricted user, and splits
 * the rest into upcoming and the 20 most recent past classes. Create validates the audience, the
 * external link and the targeted class, student or employee, and checks a restricted user's target
 * against the scope before saving. Room and Delete look the class up by id and return Forbid when
 * Visible says no.
 */
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using LMS.Application.Scoping;
using LMS.Application.Common;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace LMS.Web.Areas.Admin.Controllers;

/// <summary>Admin → Live Classes: schedule online lectures and jump into the built-in meeting room.</summary>
[Area("Admin")]
[HasPermission("LiveClasses.View")]
public class LiveClassesController : Controller
{
    private readonly IAppDbContext _db;
    private readonly ICurrentUser _currentUser;
    private readonly IConfiguration _config;
    /// <summary>
    /// Scope of the signed-in user; GetAsync is called again in Create, Model and in every Visible
    /// call within one request.
    /// </summary>
    private readonly TeacherScope _teacherScope;

    public LiveClassesController(IAppDbContext db, ICurrentUser currentUser, IConfiguration config, TeacherScope teacherScope)
    {
        _db = db;
        _currentUser = currentUser;
        _config = config;
        _teacherScope = teacherScope;
    }

    public async Task<IActionResult> Index(CancellationToken ct)
    {
        var model = await Model(new LiveClassInput(), ct);
        return View(model);
    }

    /// <summary>Schedules a live class. The server computes the meeting room name (one per class) and, for
    /// "All staff", drops the audience columns so the class is open to everyone signed in.</summary>
    [HttpPost]
    [HasPermission("LiveClasses.Manage")]
    public async Task<IActionResult> Create([Bind(Prefix = "Input")] LiveClassInput input, CancellationToken ct)
    {
        // Rejects a posted number that names no LiveClassAudience member; validation keeps going
        // so every error shows at once.
        if (!Enum.IsDefined(input.Audience))
            ModelState.AddModelError("Input.Audience", "Choose who can join.");

        // The link is required only without the built-in room; a null link becomes "" so TryCreate
        // fails, and absolute URIs with other schemes such as ftp are refused.
        if (!input.UseBuiltInRoom
            && (!Uri.TryCreate(input.JoinUrl ?? "", UriKind.Absolute, out var joinUri)
                || joinUri.Scheme is not ("http" or "https")))
            ModelState.AddModelError("Input.JoinUrl", "Enter the full meeting link (https://…).");

        // At most one of these is set, by audience; they carry the resolved ids into the scope
        // check and the saved entity.
        int? studentId = null, employeeId = null;
        switch (input.Audience)
        {
            case LiveClassAudience.SpecificClass:
                if (input.ClassId is null || !await _db.Classes.AnyAsync(c => c.Id == input.ClassId, ct))
                    ModelState.AddModelError("Input.ClassId", "Choose a class.");
                break;
            case LiveClassAudience.SpecificStudent:
                // The typed number is normalized before lookup; if it normalizes to empty the
                // query is skipped, studentId stays null and the error is added.
                var reg = NumberSequence.Normalize(input.StudentRegNo ?? "");
                var me = reg.Length == 0 ? null : await _db.Students.FirstOrDefaultAsync(s => s.RegistrationNo == reg, ct);
                studentId = me?.Id;
                if (studentId is null)
                    ModelState.AddModelError("Input.StudentRegNo", "Enter an existing registration no.");
                break;
            case LiveClassAudience.SpecificTeacher:
                // Same lookup pattern as the student case, against employee numbers.
                var no = NumberSequence.Normalize(input.EmployeeNo ?? "");
                var st = no.Length == 0 ? null : await _db.Employees.FirstOrDefaultAsync(e => e.EmployeeNo == no, ct);
                employeeId = st?.Id;
                if (employeeId is null)
                    ModelState.AddModelError("Input.EmployeeNo", "Enter an existing employee no.");
                break;
        }

        // A teacher may only schedule for their own classes.
        var scope = await _teacherScope.GetAsync(ct);
        // For a restricted user only SpecificClass and SpecificStudent can pass; AllTeachers and
        // SpecificTeacher fall to false. A failed student lookup also fails here, so that field
        // gets two errors.
        if (scope.IsRestricted)
        {
            bool ok = input.Audience switch
            {
                LiveClassAudience.SpecificClass => input.ClassId is { } cid && scope.AllowsClass(cid),
                LiveClassAudience.SpecificStudent => studentId is { } sid && await _db.Students
                    .AnyAsync(s => s.Id == sid && scope.ClassIds.Contains(s.ClassId), ct),
                _ => false,
            };
            if (!ok)
                ModelState.AddModelError("Input.Audience",
                    "Teachers can schedule classes for their own classes or students only.");
        }

        // Re-renders Index with the posted input so the form keeps its values; Model reloads the
        // lists.
        if (!ModelState.IsValid)
        {
            var model = await Model(input, ct);
            return View("Index", model);
        }

        // JoinUrl! holds because the link was validated whenever the built-in room is off. For a
        // restricted user, EmployeeId stores their own id even for class or student audiences,
        // which lets Visible keep showing them a student-targeted class they scheduled; for admins
        // it is null unless a teacher is targeted. StartsOn joins the date and time with no time
        // zone.
        _db.LiveClasses.Add(new LiveClass
        {
            Title = input.Title.Trim(),
            Audience = input.Audience,
            UseBuiltInRoom = input.UseBuiltInRoom,
            JoinUrl = input.UseBuiltInRoom ? "" : input.JoinUrl!.Trim(),
            RoomName = input.UseBuiltInRoom ? LiveRooms.NewRoomName(_currentUser.SchoolId) : null,
            ClassId = input.Audience == LiveClassAudience.SpecificClass ? input.ClassId : null,
            StudentId = studentId,
            EmployeeId = input.Audience == LiveClassAudience.SpecificTeacher
                ? employeeId
                : scope.IsRestricted ? await _teacherScope.EmployeeIdAsync(ct) : null,
            StartsOn = input.Date.ToDateTime(input.Time),
            DurationMinutes = input.DurationMinutes,
            Message = input.Message?.Trim(),
        });
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"Live class \"{input.Title.Trim()}\" scheduled.";
        return RedirectToAction(nameof(Index));
    }

    /// <summary>Opens the built-in meeting room — any schedulable user who's signed in (admin or teacher) can
    /// join as a moderator; the room name is server-generated, so it can't be guessed from another class.</summary>
    public async Task<IActionResult> Room(int id, CancellationToken ct)
    {
        // Read-only query; classes that use an external link return NotFound here.
        var lc = await _db.LiveClasses.AsNoTracking()
            .FirstOrDefaultAsync(x => x.Id == id && x.UseBuiltInRoom, ct);
        if (lc == null) return NotFound();
        if (!await Visible(lc, ct)) return Forbid();
        // Ended classes redirect with an error instead of opening the room.
        if (LiveRooms.HasEnded(lc))
        {
            TempData["Error"] = "This live class has ended.";
            return RedirectToAction(nameof(Index));
        }

        ViewData["Title"] = lc.Title;
        // Display name falls back from the full_name claim to the identity name, then to
        // "Teacher".
        var name = User.FindFirst("full_name")?.Value ?? User.Identity?.Name ?? "Teacher";
        // The shared page takes a tuple: the class, the meeting domain from configuration, the
        // display name, the URL back to Index and a constant true.
        return View("/Views/Shared/LiveRoomPage.cshtml",
            (lc, LiveRooms.Domain(_config), name, Url.Action(nameof(Index))!, true));
    }

    [HttpPost]
    [HasPermission("LiveClasses.Manage")]
    public async Task<IActionResult> Delete(int id, CancellationToken ct)
    {
        // Loaded with tracking, since Remove needs the tracked entity.
        var lc = await _db.LiveClasses.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (lc == null) return NotFound();
        if (!await Visible(lc, ct)) return Forbid();
        _db.LiveClasses.Remove(lc);
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = "Live class deleted.";
        return RedirectToAction(nameof(Index));
    }

    private async Task<LiveClassesViewModel> Model(LiveClassInput input, CancellationToken ct)
    {
        ViewData["Title"] = "Live Class";
        // Local time, compared with StartsOn, which is stored without a zone. A class starting at
        // 10:00 for 45 minutes stays upcoming through 10:45 (>=) and is past after that.
        var now = DateTime.Now;
        // All rows are loaded with their navigations and filtered in memory, since Visible cannot
        // be translated into the query.
        var all = await _db.LiveClasses
            .AsNoTracking()
            .Include(l => l.Class)
            .Include(l => l.Student)
            .Include(l => l.Employee)
            .OrderBy(l => l.StartsOn)
            .ToListAsync(ct);

        // A teacher sees only the live classes that concern them.
        var scope = await _teacherScope.GetAsync(ct);
        // Each row runs Visible, and SpecificStudent rows may issue one student query apiece.
        if (scope.IsRestricted)
        {
            var visible = new List<LiveClass>();
            foreach (var l in all)
                if (await Visible(l, ct)) visible.Add(l);
            all = visible;
        }

        // Upcoming keeps the ascending start order; Past is re-sorted newest first and capped at
        // 20. Restricted users get their own class options instead of every class by SortOrder.
        return new LiveClassesViewModel
        {
            Input = input,
            IsRestricted = scope.IsRestricted,
            Upcoming = all.Where(l => l.StartsOn.AddMinutes(l.DurationMinutes) >= now).ToList(),
            Past = all.Where(l => l.StartsOn.AddMinutes(l.DurationMinutes) < now)
                .OrderByDescending(l => l.StartsOn).Take(20).ToList(),
            JitsiDomain = LiveRooms.Domain(_config),
            Classes = scope.IsRestricted
                ? await _teacherScope.ClassOptions(ct)
                : await _db.Classes.AsNoTracking().OrderBy(c => c.SortOrder)
                    .Select(c => new SelectListItem(c.Name, c.Id.ToString()))
                    .ToListAsync(ct),
        };
    }

    /// <summary>A live class shows for its class (class audience), its targeted student's class or employee,
    /// or any staff member — never another class's.</summary>
    private async Task<bool> Visible(LiveClass l, CancellationToken ct)
    {
        var scope = await _teacherScope.GetAsync(ct);
        // An unrestricted scope sees every class without further checks.
        if (scope.All) return true;
        var me = await _teacherScope.EmployeeIdAsync(ct);
        // SpecificStudent shows to the employee stored on the row or when the student's class is
        // in the scope; unknown audience values are hidden.
        return l.Audience switch
        {
            LiveClassAudience.AllTeachers => true,
            LiveClassAudience.SpecificTeacher => l.EmployeeId == me,
            LiveClassAudience.SpecificClass => l.ClassId is { } cid && scope.AllowsClass(cid),
            LiveClassAudience.SpecificStudent => l.EmployeeId == me || (l.StudentId is { } sid
                                              && await _db.Students.AnyAsync(s => s.Id == sid && scope.ClassIds.Contains(s.ClassId), ct)),
            _ => false,
        };
    }
}
