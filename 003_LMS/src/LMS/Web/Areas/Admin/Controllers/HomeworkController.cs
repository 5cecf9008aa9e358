/*
 * Lists, creates, edits and deletes homework rows in the admin area, with every read and write
 * limited by what TeacherScope reports for the current user. Index builds a filtered list. Create
 * and Edit prefill an edit model and render the shared "Edit" view. Save validates the posted
 * model, writes the entity and replaces the stored attachment through IFileStorage. Fill loads the
 * class, teacher and subject dropdowns, so a first render and a failed Save offer the same
 * choices, and each successful write redirects to Index filtered by the row's date and class.
 */
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

/// <summary>
/// Homework: one entity per (date, class, subject, teacher) plus optional
/// details and an optional attachment. Teacher-scoped: a teacher can manage
/// the rows for their own class+subject combinations; admins can manage any.
/// </summary>
[Area("Admin")]
[HasPermission("Homework.View")]
public class HomeworkController : Controller
{
    private readonly IAppDbContext      db;
    private readonly ICurrentUser       currentUser;
    private readonly IFileStorage       files;
    private readonly TeacherScope teacherScope;

    public HomeworkController(
        IAppDbContext db, ICurrentUser currentUser, IFileStorage files,
        TeacherScope teacherScope)
    {
        this.db = db;
        this.currentUser = currentUser;
        this.files = files;
        this.teacherScope = teacherScope;
    }

    /// <summary>
    /// Throws InvalidOperationException when the user has no school; Save reads it only when
    /// storing an attachment, to build the storage folder.
    /// </summary>
    private int SchoolId => currentUser.SchoolId ?? throw new InvalidOperationException("No school.");

    private static readonly string[] AllowedExt = [".png", ".jpg", ".jpeg", ".webp", ".pdf"];
    /// <summary>
    /// 5 × 1024 × 1024 = 5,242,880 bytes; Save's request limit adds 64 KiB so the other form fields
    /// fit beside a maximum-size file.
    /// </summary>
    private const long MaxBytes = 5 * 1024 * 1024;

    public async Task<IActionResult> Index(
        DateOnly? date, int? classId, int? teacherId, CancellationToken ct)
    {
        ViewData["Title"] = "Homework";

        // A restricted scope limits the list to rows whose class is in the teacher's ClassIds; an
        // unrestricted one leaves every row visible.
        var scope = await teacherScope.GetAsync(ct);

        var q = db.Homework.AsNoTracking()
            .Include(h => h.Class)
            .Include(h => h.Subject)
            .Include(h => h.Teacher)
            .AsQueryable();

        if (scope.IsRestricted)
        {
            // Copied into a list that the query turns into a membership test on ClassId.
            var mine = scope.ClassIds.ToList();
            q = q.Where(h => mine.Contains(h.ClassId));
        }

        // Each filter is optional and they combine with AND; a null parameter leaves that column
        // unfiltered.
        if (date is { } d) q = q.Where(h => h.Date == d);
        if (classId is { } c) q = q.Where(h => h.ClassId == c);
        if (teacherId is { } t) q = q.Where(h => h.TeacherId == t);

        // Sorted newest date first, then by class sort order, then subject name; at most 200 rows
        // load, so older rows need a date or class filter to appear.
        var model = new HomeworkIndexViewModel
        {
            Date      = date,
            ClassId   = classId,
            TeacherId = teacherId,
            Items     = await q.OrderByDescending(h => h.Date)
                               .ThenBy(h => h.Class.SortOrder)
                               .ThenBy(h => h.Subject.Name)
                               .Take(200)
                               .ToListAsync(ct),
            Classes   = await ClassOptions(ct),
            Teachers  = await TeacherOptions(ct),
        };

        return View(model);
    }

    [HttpGet]
    [HasPermission("Homework.Manage")]
    public async Task<IActionResult> Create(int? classId, CancellationToken ct)
    {
        // Id stays null, which Fill and Save both treat as a new row.
        var model = await Fill(new() { ClassId = classId }, ct);
        return View("Edit", model);
    }

    [HttpGet]
    [HasPermission("Homework.Manage")]
    public async Task<IActionResult> Edit(int id, CancellationToken ct)
    {
        // Loaded without tracking because it is only copied into the view model; the scope check
        // uses the stored class and subject.
        var hw = await db.Homework.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id, ct);
        if (hw is null) return NotFound();
        if (!await teacherScope.AllowsSubject(hw.ClassId, hw.SubjectId, ct))
            return Forbid();

        var model = await Fill(new()
        {
            Id          = hw.Id,
            Date        = hw.Date,
            DueDate     = hw.DueDate,
            ClassId     = hw.ClassId,
            SubjectId   = hw.SubjectId,
            TeacherId   = hw.TeacherId,
            Details     = hw.Details,
            AttachmentPath = hw.AttachmentPath,
            AttachmentName = hw.AttachmentName,
        }, ct);
        return View(model);
    }

    [HttpPost]
    [HasPermission("Homework.Manage")]
    [RequestSizeLimit(MaxBytes + 64 * 1024)]
    public async Task<IActionResult> Save(HomeworkEditViewModel model, CancellationToken ct)
    {
        // The subject must belong to the posted class before the teacher-scope check runs, so only
        // one subject error is reported.
        if (model.ClassId is { } cid && model.SubjectId is { } sid)
        {
            var subjectOk = await db.Subjects.AnyAsync(s => s.Id == sid && s.ClassId == cid, ct);
            if (!subjectOk)
                ModelState.AddModelError(nameof(model.SubjectId), "Choose a subject of the selected class.");
            // Teacher scope: a teacher can only file homework for their own
            // class+subject combos.
            else if (model.ClassId is { } fc && model.SubjectId is { } fs
                     && !await teacherScope.AllowsSubject(fc, fs, ct))
                ModelState.AddModelError(nameof(model.SubjectId),
                    "You can only set homework for your own classes and subjects.");
        }

        // Teacher is optional; any existing employee id passes, active or not.
        if (model.TeacherId is { } tid)
        {
            var teacherOk = await db.Employees.AnyAsync(e => e.Id == tid, ct);
            if (!teacherOk) ModelState.AddModelError(nameof(model.TeacherId), "Choose a teacher from the list.");
        }

        // A due date one day before the homework date fails, the same day passes, and a null due
        // date skips the check.
        if (model.DueDate is { } due && due < model.Date)
            ModelState.AddModelError(nameof(model.DueDate), "Due date cannot be before the homework date.");

        // A file input with zero bytes counts as no upload; the size error takes precedence over
        // the extension check.
        if (model.Attachment is { Length: > 0 } f)
        {
            if (f.Length > MaxBytes)
                ModelState.AddModelError(nameof(model.Attachment), "Attachment must be 5 MB or smaller.");
            else if (!AllowedExt.Contains(Path.GetExtension(f.FileName).ToLowerInvariant()))
                ModelState.AddModelError(nameof(model.Attachment), "Only images or PDF files are allowed.");
        }

        // Fill reloads the dropdowns because they are not posted back.
        if (!ModelState.IsValid)
        {
            return View("Edit", await Fill(model, ct));
        }

        Homework target;
        if (model.Id is { } editId)
        {
            // A missing id throws KeyNotFoundException. The scope check uses the row's stored
            // class and subject; the posted pair was checked above.
            target = await db.Homework.FirstOrDefaultAsync(x => x.Id == editId, ct)
                   ?? throw new KeyNotFoundException();
            if (!await teacherScope.AllowsSubject(target.ClassId, target.SubjectId, ct))
                return Forbid();
        }
        else
        {
            target = new Homework();
            db.Homework.Add(target);
        }

        target.Date      = model.Date;
        target.DueDate   = model.DueDate;
        // ClassId and SubjectId are assumed present once ModelState is valid; a null here throws
        // InvalidOperationException.
        target.ClassId   = model.ClassId!.Value;
        target.SubjectId = model.SubjectId!.Value;
        target.TeacherId = model.TeacherId;
        target.Details   = model.Details.Trim();

        // Handle attachment: removal first, then replacement.
        if (model.RemoveAttachment || model.Attachment is { Length: > 0 })
        {
            // The old file goes when removal is requested or a new file arrives, so a replacement
            // never leaves two files on one row.
            files.Delete(target.AttachmentPath);
            target.AttachmentPath = null;
            target.AttachmentName = null;
        }
        if (model.Attachment is { Length: > 0 } file)
        {
            // Disposed at the end of this block, after SaveAsync has read it.
            await using var stream = model.Attachment.OpenReadStream();
            // Store under the current school.
            target.AttachmentPath = await files.SaveAsync(
                stream, model.Attachment.FileName, $"{SchoolId}/homework", ct);
            // Only the file-name part is kept as the display name; the storage location is
            // whatever SaveAsync returns.
            target.AttachmentName = Path.GetFileName(model.Attachment.FileName);
        }

        // One SaveChangesAsync commits the insert or update together with the attachment fields.
        await db.SaveChangesAsync(ct);

        TempData["Success"] = model.Id is null ? "Homework added." : "Homework updated.";
        // The date is formatted yyyy-MM-dd so Index can bind it back to its DateOnly parameter.
        return RedirectToAction(nameof(Index), new { date = target.Date.ToString("yyyy-MM-dd"), classId = target.ClassId });
    }

    [HttpPost]
    [HasPermission("Homework.Manage")]
    public async Task<IActionResult> Delete(int id, CancellationToken ct)
    {
        var hw = await db.Homework.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (hw is null) return NotFound();
        if (!await teacherScope.AllowsSubject(hw.ClassId, hw.SubjectId, ct))
            return Forbid();

        db.Homework.Remove(hw);
        await db.SaveChangesAsync(ct);

        TempData["Success"] = "Homework deleted.";
        // hw's values stay readable after removal, so the redirect returns to the same date and
        // class.
        return RedirectToAction(nameof(Index), new { date = hw.Date.ToString("yyyy-MM-dd"), classId = hw.ClassId });
    }

    private async Task<HomeworkEditViewModel> Fill(
        HomeworkEditViewModel model, CancellationToken ct)
    {
        ViewData["Title"] = model.Id is null ? "Add Homework" : "Edit Homework";
        model.Classes  = await ClassOptions(ct);
        model.Teachers = await TeacherOptions(ct);

        // All subjects load ordered by SortOrder and are then filtered in memory by
        // scope.AllowsSubject, keeping this dropdown matched to Save's check.
        var scope = await teacherScope.GetAsync(ct);
        var allSubjects = await db.Subjects.AsNoTracking()
            .OrderBy(s => s.SortOrder)
            .Select(s => new { s.Id, s.ClassId, s.Name })
            .ToListAsync(ct);

        // Teachers only see (and can file homework under) their own
        // class+subject combos. Applying it here keeps the dropdown aligned
        // with what Save will accept.
        model.Subjects = allSubjects
            .Where(s => scope.AllowsSubject(s.ClassId, s.Id))
            .Select(s => (s.Id, s.ClassId, s.Name))
            .ToList();

        return model;
    }

    /// <summary>
    /// Delegated to TeacherScope, which supplies the class list for the current user.
    /// </summary>
    private Task<List<SelectListItem>> ClassOptions(CancellationToken ct)
        => teacherScope.ClassOptions(ct);

    /// <summary>
    /// Only Active employees, ordered by name, with the id as the option value.
    /// </summary>
    private async Task<List<SelectListItem>> TeacherOptions(CancellationToken ct) =>
        await db.Employees.AsNoTracking()
            .Where(e => e.Status == LMS.Domain.Enums.EmployeeStatus.Active)
            .OrderBy(e => e.Name)
            .Select(e => new SelectListItem(e.Name, e.Id.ToString()))
            .ToListAsync(ct);
}
