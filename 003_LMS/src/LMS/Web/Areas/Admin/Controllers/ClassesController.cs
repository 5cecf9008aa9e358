/*
 * Admin pages for listing, creating, editing and deleting school classes. Index reads from the
 * query TeacherScope supplies, not from db.Classes directly. Create and Edit both render the
 * "Edit" view through Fill, which sets the title and loads the teacher choices. Save checks the
 * name and teacher, then inserts or updates; new classes go on to subject setup. Delete is refused
 * while any student still belongs to the class, and otherwise removes the class's subjects along
 * with it.
 */
using LMS.Application.Abstractions;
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
[HasPermission("Classes.View")]
public class ClassesController(IAppDbContext db, TeacherScope teacherScope) : Controller
{
    public async Task<IActionResult> Index(CancellationToken ct)
    {
        ViewData["Title"] = "All Classes";
        var query = await teacherScope.Classes(ct);
        var cards = await query
            .OrderBy(c => c.SortOrder).ThenBy(c => c.Name)
            .Select(c => new ClassCard
            {
                Id = c.Id, Name = c.Name, MonthlyFee = c.MonthlyFee,
                TeacherName = c.ClassTeacher != null ? c.ClassTeacher.Name : null,
                Students = c.Students.Count(s => s.Status == StudentStatus.Active),
                Boys = c.Students.Count(s => s.Status == StudentStatus.Active && s.Gender == Gender.Male),
                Girls = c.Students.Count(s => s.Status == StudentStatus.Active && s.Gender == Gender.Female),
                Subjects = c.Subjects.Count,
            })
            .ToListAsync(ct);
        return View(cards);
    }

    [HttpGet, HasPermission("Classes.Manage")]
    public async Task<IActionResult> Create(CancellationToken ct) =>
        View("Edit", await Fill(new ClassEditViewModel(), ct));

    [HttpGet, HasPermission("Classes.Manage")]
    public async Task<IActionResult> Edit(int id, CancellationToken ct)
    {
        var c = await db.Classes.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id, ct);
        if (c is null) return NotFound();
        return View(await Fill(new ClassEditViewModel
        {
            Id = c.Id, Name = c.Name, MonthlyFee = c.MonthlyFee, ClassTeacherId = c.ClassTeacherId
        }, ct));
    }

    [HttpPost, HasPermission("Classes.Manage")]
    public async Task<IActionResult> Save(ClassEditViewModel model, CancellationToken ct)
    {
        // The name is trimmed before the duplicate check, so " Grade 1 " clashes with an existing
        // "Grade 1".
        var name = model.Name?.Trim() ?? string.Empty;
        // For a new class model.Id is null, so any class with this name conflicts; when editing,
        // the class's own row is excluded.
        if (await db.Classes.AnyAsync(c => c.Name == name && c.Id != model.Id, ct))
            ModelState.AddModelError(nameof(model.Name), "A class with this name already exists.");
        // The teacher is only checked when one was chosen, and any employee passes, including one
        // who is no longer active.
        if (model.ClassTeacherId is int tid && !await db.Employees.AnyAsync(e => e.Id == tid, ct))
            ModelState.AddModelError(nameof(model.ClassTeacherId), "Choose a teacher from the list.");

        // Fill runs again here so the redisplayed form still has its teacher list.
        if (!ModelState.IsValid) return View("Edit", await Fill(model, ct));

        SchoolClass entity;
        if (model.Id is int id)
            entity = await db.Classes.FirstOrDefaultAsync(c => c.Id == id, ct) ?? throw new KeyNotFoundException();
        else
        {
            // A new class is placed after the existing ones: with 5 classes it gets SortOrder 6.
            entity = new SchoolClass { SortOrder = await db.Classes.CountAsync(ct) + 1 };
            db.Classes.Add(entity);
        }

        entity.Name = name;
        entity.MonthlyFee = model.MonthlyFee;
        entity.ClassTeacherId = model.ClassTeacherId;
        await db.SaveChangesAsync(ct);

        TempData["Success"] = $"Class \"{entity.Name}\" saved.";
        // For a new class, go straight on to declare its subjects.
        return model.Id is null
            ? RedirectToAction("Edit", "Subjects", new { id = entity.Id })
            : RedirectToAction(nameof(Index));
    }

    [HttpPost, HasPermission("Classes.Manage")]
    public async Task<IActionResult> Delete(int id, CancellationToken ct)
    {
        var c = await db.Classes.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (c is null) return NotFound();
        // Students of every status are counted, so inactive students also block the delete.
        var hasStudents = await db.Students.CountAsync(s => s.ClassId == id, ct);
        if (hasStudents > 0)
        {
            TempData["Error"] = $"\"{c.Name}\" has {hasStudents} student(s). Move or promote them before deleting the class.";
            return RedirectToAction(nameof(Index));
        }
        // The class's subjects are removed in the same SaveChangesAsync as the class itself.
        db.Subjects.RemoveRange(await db.Subjects.Where(s => s.ClassId == id).ToListAsync(ct));
        db.Classes.Remove(c);
        await db.SaveChangesAsync(ct);
        TempData["Success"] = $"Class \"{c.Name}\" deleted.";
        return RedirectToAction(nameof(Index));
    }

    private async Task<ClassEditViewModel> Fill(ClassEditViewModel model, CancellationToken ct)
    {
        ViewData["Title"] = model.Id is null ? "New Class" : "Edit Class";
        // The list holds active employees plus the currently assigned teacher, so an inactive
        // teacher stays selected on edit. Each item shows "Name (Designation)" and uses the Id as
        // its value.
        model.Teachers = await db.Employees.AsNoTracking()
            .Where(e => e.Status == EmployeeStatus.Active || e.Id == model.ClassTeacherId)
            .OrderBy(e => e.Name)
            .Select(e => new SelectListItem($"{e.Name} ({e.Designation})", e.Id.ToString()))
            .ToListAsync(ct);
        return model;
    }
}
