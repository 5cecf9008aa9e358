/*
 * Admin pages that list, search, create, edit and delete families, move students into and out of
 * them, and manage one parent login per family. Most actions on a single family return NotFound
 * when the row is missing. Changes are saved through the database context, and the outcome is
 * reported in a TempData message before redirecting to Edit, or to Index after a delete.
 * Credentials go through LoginService, and the family stores only the login's user id. Whether
 * that id is set decides if SetLogin creates a login or resets its password. Viewing needs
 * Students.View, while every POST action, and the Create form, also needs Students.Manage.
 */
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using LMS.Web.Authorization;
using LMS.Web.Areas.Admin.Models;
using LMS.Domain.Enums;
using LMS.Web.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

/// <summary>Families, their student members and the login credentials (create / reset / remove) for the family parent account.</summary>
[Area("Admin")]
[HasPermission("Students.View")]
public class FamiliesController : Controller
{
    private readonly IAppDbContext _db;
    private readonly ICurrentUser _currentUser;
    /// <summary>
    /// Set only by the constructor, like the two fields above.
    /// </summary>
    private LoginService _logins;
    public FamiliesController(IAppDbContext db, ICurrentUser currentUser, LoginService logins)
    { _db = db; _currentUser = currentUser; _logins = logins; }

    [HttpPost, HasPermission("Students.Manage")]
    public async Task<IActionResult> SetLogin(int id, string? userName, string? password, CancellationToken ct)
    {
        // The family is loaded tracked, so setting UserId below is written by SaveChangesAsync.
        var family = await _db.Families.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (family == null) return NotFound();

        // Checked before either branch, so the 8-character minimum covers both new logins and
        // resets; for example, "abc" (length 3) is rejected.
        if (string.IsNullOrEmpty(password) || password.Length < 8)
        {
            TempData["Error"] = "Password must be at least 8 characters.";
            return RedirectToAction(nameof(Edit), new { id });
        }

        if (family.UserId == null)
        {
            // A blank or missing user name falls back to one built from the family id, for example
            // "family-42" for family 42; a given name is trimmed.
            var name = string.IsNullOrWhiteSpace(userName) ? $"family-{family.Id}" : userName.Trim();
            var create = await _logins.CreateAsync(name, password!, family.Name, null, _currentUser.SchoolId!.Value,
                UserType.Parent, "Parent");
            // On failure the family is left unchanged and the service's error messages are joined
            // into one line.
            if (!create.Succeeded) { TempData["Error"] = string.Join(" ", create.Errors); return RedirectToAction(nameof(Edit), new { id }); }
            // Linking the new login to the family is what makes later calls take the reset branch
            // instead of creating a second login.
            family.UserId = create.UserId;
            await _db.SaveChangesAsync(ct);
            TempData["Success"] = $"Parent login created (username {name}). Share the password with the parent; it cannot be viewed later.";
        }
        else
        {
            // The reset changes only the login; the family row is not modified, so nothing is
            // saved here.
            var reset = await _logins.ResetPasswordAsync(family.UserId, password!);
            TempData[reset.Succeeded ? "Success" : "Error"] = reset.Succeeded ? "Parent password reset." : string.Join(" ", reset.Errors);
        }
        return RedirectToAction(nameof(Edit), new { id });
    }

    [HttpPost, HasPermission("Students.Manage")]
    public async Task<IActionResult> RemoveLogin(int id, CancellationToken ct)
    {
        var family = await _db.Families.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (family == null) return NotFound();
        // The login is deleted before the link is cleared, and the family is saved without a login
        // afterwards.
        await _logins.DeleteAsync(family.UserId);
        family.UserId = null;
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = "Parent login removed.";
        return RedirectToAction(nameof(Edit), new { id });
    }

    public async Task<IActionResult> Index(string? q, CancellationToken ct)
    {
        ViewData["Title"] = "Manage Families";
        ViewBag.Q = q;
        var query = _db.Families.AsNoTracking();
        if (!string.IsNullOrWhiteSpace(q))
        {
            var term = q.Trim();
            // Matches names or non-null phone numbers that contain the trimmed term; for example,
            // q " 0300 " searches for "0300".
            query = query.Where(f => f.Name.Contains(term) || (f.Phone != null && f.Phone.Contains(term)));
        }
        // Results are sorted by name and capped at 500 rows. The student count is taken in the
        // projection, so no student rows are loaded.
        var items = await query.OrderBy(f => f.Name)
            .Select(f => new FamilyListItem { Id = f.Id, Name = f.Name, Phone = f.Phone, Students = f.Students.Count })
            .Take(500)
            .ToListAsync(ct);
        return View(items);
    }

    [HttpGet, HasPermission("Students.Manage")]
    public IActionResult Create()
    {
        ViewData["Title"] = "New Family";
        return View("Edit", new FamilyEditViewModel());
    }

    [HttpGet]
    public async Task<IActionResult> Edit(int id, CancellationToken ct)
    {
        var f = await _db.Families.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id, ct);
        if (f == null) return NotFound();
        ViewData["Title"] = f.Name;
        var model = new FamilyEditViewModel
        {
            Id = f.Id, Name = f.Name, Phone = f.Phone, Address = f.Address, HasLogin = f.UserId != null
        };
        // The login description is looked up only when a user id is linked; if it has no entry for
        // that id, LoginUserName stays unset.
        if (f.UserId != null && (await _logins.DescribeAsync([f.UserId])).TryGetValue(f.UserId, out var login))
            model.LoginUserName = login.Item1;
        return View(await WithMembers(model, ct));
    }

    [HttpPost, HasPermission("Students.Manage")]
    public async Task<IActionResult> Save(FamilyEditViewModel model, CancellationToken ct)
    {
        if (!ModelState.IsValid)
        {
            ViewData["Title"] = model.Id == null ? "New Family" : model.Name;
            // Redisplaying an invalid form reloads the member list, so the page still shows the
            // family's students.
            return View("Edit", await WithMembers(model, ct));
        }

        Family f;
        // A posted Id means an update, and an unknown id throws instead of creating a new family.
        // A null Id adds a new Family.
        if (model.Id is int id)
        {
            f = await _db.Families.FirstOrDefaultAsync(x => x.Id == id, ct) ?? throw new KeyNotFoundException();
        }
        else
        {
            f = new Family();
            _db.Families.Add(f);
        }
        f.Name = model.Name.Trim();
        // Blank phone and address are stored as null rather than empty or whitespace text.
        f.Phone = string.IsNullOrWhiteSpace(model.Phone) ? null : model.Phone.Trim();
        f.Address = string.IsNullOrWhiteSpace(model.Address) ? null : model.Address.Trim();
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"Family \"{f.Name}\" saved.";
        // f.Id is read after the save, so for a new family it holds the key set by that save.
        return RedirectToAction(nameof(Edit), new { id = f.Id });
    }

    [HttpPost, HasPermission("Students.Manage")]
    public async Task<IActionResult> AddMember(int id, string? registrationNo, CancellationToken ct)
    {
        var family = await _db.Families.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (family == null) return NotFound();
        // A missing registration number becomes an empty string, and matching is exact after
        // trimming.
        var reg = registrationNo?.Trim() ?? string.Empty;
        var s = await _db.Students.FirstOrDefaultAsync(x => x.RegistrationNo == reg, ct);
        if (s == null)
        {
            TempData["Error"] = $"No student with registration no. \"{reg}\".";
        }
        else
        {
            // The student's FamilyId is overwritten, so a student already in another family is
            // moved to this one.
            s.FamilyId = id;
            await _db.SaveChangesAsync(ct);
            TempData["Success"] = $"{s.Name} added to {family.Name}.";
        }
        return RedirectToAction(nameof(Edit), new { id });
    }

    [HttpPost, HasPermission("Students.Manage")]
    public async Task<IActionResult> RemoveMember(int id, int studentId, CancellationToken ct)
    {
        // Both ids must match, so a student who belongs to a different family gets NotFound.
        var s = await _db.Students.FirstOrDefaultAsync(x => x.Id == studentId && x.FamilyId == id, ct);
        if (s == null) return NotFound();
        s.FamilyId = null;
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"{s.Name} removed from the family.";
        return RedirectToAction(nameof(Edit), new { id });
    }

    [HttpPost, HasPermission("Students.Manage")]
    public async Task<IActionResult> Delete(int id, CancellationToken ct)
    {
        var f = await _db.Families.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (f == null) return NotFound();
        // Deletion is refused while any student still points at this family.
        if (await _db.Students.AnyAsync(s => s.FamilyId == id, ct))
        {
            TempData["Error"] = "Remove the students from this family before deleting it.";
            return RedirectToAction(nameof(Edit), new { id });
        }
        _db.Families.Remove(f);
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"Family \"{f.Name}\" deleted.";
        // Redirects to Index because the deleted family's Edit page no longer exists.
        return RedirectToAction(nameof(Index));
    }

    private async Task<FamilyEditViewModel> WithMembers(FamilyEditViewModel model, CancellationToken ct)
    {
        // A model without an Id, such as a new family, is returned with its Members left as they
        // were.
        if (model.Id is int id)
        {
            model.Members = await _db.Students.AsNoTracking()
                .Where(s => s.FamilyId == id)
                .OrderBy(s => s.Name)
                .Select(s => new StudentListItem
                {
                    Id = s.Id, RegistrationNo = s.RegistrationNo, Name = s.Name, ClassName = s.Class.Name, Status = s.Status
                })
                .ToListAsync(ct);
        }
        return model;
    }
}
