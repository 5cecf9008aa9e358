using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

/// <summary>
/// Admin: assign a subject set to each class - subject names and total marks used for
/// the exams of that class.
/// </summary>
[Area("Admin")]
[HasPermission("Subjects.View")]
public class SubjectsController : Controller
{
    private readonly IAppDbContext _db;
    private readonly TeacherScope _teacherScope;

    public SubjectsController(IAppDbContext db, TeacherScope teacherScope)
    {
        _db = db;
        _teacherScope = teacherScope;
    }

    public async Task<IActionResult> Index(CancellationToken ct)
    {
        ViewData["Title"] = "Classes With Subjects";

        // Only the classes visible through the teacher scope are listed.
        var classes = await _teacherScope.Classes(ct);
        var items = await classes
            .OrderBy(c => c.SortOrder).ThenBy(c => c.Name)
            .Select(c => new
            {
                c.Id,
                c.Name,
                // Ordered list of (subject name, total marks) per class.
                Subjects = c.Subjects
                    .OrderBy(s => s.SortOrder)
                    .Select(s => new { s.Name, s.TotalMarks })
                    .ToList()
            })
            .ToListAsync(ct);

        // Tuples are built after the query runs, since the database query projects to anonymous
        // types first.
        var model = items.Select(c => new ClassSubjectsSummary
        {
            ClassId = c.Id,
            ClassName = c.Name,
            Subjects = c.Subjects.Select(s => (s.Name, s.TotalMarks)).ToList()
        }).ToList();
        return View(model);
    }

    [HttpGet]
    [HasPermission("Subjects.Manage")]
    public async Task<IActionResult> Edit(int id, CancellationToken ct)
    {
        // Only classes visible through the teacher scope can be opened.
        var classes = await _teacherScope.Classes(ct);
        var cls = await classes.AsNoTracking().FirstOrDefaultAsync(c => c.Id == id, ct);
        if (cls is null) return NotFound();

        var subjects = await _db.Subjects.AsNoTracking()
            .Where(s => s.ClassId == id)
            .OrderBy(s => s.SortOrder)
            .Select(s => new SubjectRow { Id = s.Id, Name = s.Name, TotalMarks = s.TotalMarks })
            .ToListAsync(ct);
        if (subjects.Count == 0) subjects.Add(new SubjectRow()); // empty class gets a blank row

        ViewData["Title"] = "Assign Subjects";
        return View(new SubjectsEditViewModel { ClassId = id, ClassName = cls.Name, Subjects = subjects });
    }

    [HttpPost]
    [HasPermission("Subjects.Manage")]
    public async Task<IActionResult> Edit(SubjectsEditViewModel model, CancellationToken ct)
    {
        // Only classes visible through the teacher scope can be changed.
        var classes = await _teacherScope.Classes(ct);
        // The posted ClassId is checked against the scope again; the GET check does not cover the
        // POST.
        var cls = await classes.AsNoTracking().FirstOrDefaultAsync(c => c.Id == model.ClassId, ct);
        if (cls is null) return NotFound();
        // The class name comes from the database, not the post, so a redisplayed form shows the
        // stored name.
        model.ClassName = cls.Name;

        // Drop rows without a name before validating - a stray blank
        // row should not block saving the real subjects.
        model.Subjects = model.Subjects.Where(s => !string.IsNullOrWhiteSpace(s.Name)).ToList();
        ModelState.Clear();
        TryValidateModel(model);

        // Reject duplicate subject names within the class early, with a clear message.
        foreach (var dup in model.Subjects
                     .GroupBy(s => s.Name.Trim(), StringComparer.OrdinalIgnoreCase)
                     .Where(g => g.Count() > 1)
                     .Select(g => g.Key))
        {
            ModelState.AddModelError(nameof(model.Subjects), $"Subject \"{dup}\" is listed more than once.");
        }

        if (!ModelState.IsValid)
        {
            ViewData["Title"] = "Assign Subjects";
            // Every blank row may have been dropped, so one empty row is restored to keep the form
            // editable.
            if (model.Subjects.Count == 0) model.Subjects.Add(new SubjectRow());
            return View(model);
        }

        var existing = await _db.Subjects.Where(s => s.ClassId == model.ClassId).ToListAsync(ct);
        // Ids from the posted rows decide what survives; any existing subject whose id was not
        // posted, including rows blanked out above, is deleted on save.
        var keepIds = model.Subjects.Where(s => s.Id.HasValue).Select(s => s.Id!.Value).ToHashSet();

        // Subjects no longer in the posted list are removed.
        _db.Subjects.RemoveRange(existing.Where(e => !keepIds.Contains(e.Id)));

        for (int i = 0; i < model.Subjects.Count; i++)
        {
            var row = model.Subjects[i];
            // A posted Id that matches no subject of this class is not trusted; the row is
            // inserted as a new subject instead, so ids from other classes never get edited here.
            var entity = row.Id is { } sid ? existing.FirstOrDefault(e => e.Id == sid) : null;
            if (entity is null)
            {
                entity = new Subject { ClassId = model.ClassId };
                _db.Subjects.Add(entity);
            }
            // Names are trimmed on save to match the trimmed comparison used for the duplicate
            // check.
            entity.Name = row.Name.Trim();
            entity.TotalMarks = row.TotalMarks;
            // SortOrder follows the posted row order, 1-based, so three rows save as 1, 2, 3
            // regardless of their previous order.
            entity.SortOrder = i + 1;
        }

        // Removals, updates and inserts are committed together in one SaveChanges call.
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"Subjects for \"{cls.Name}\" saved.";
        return RedirectToAction(nameof(Index));
    }
}
