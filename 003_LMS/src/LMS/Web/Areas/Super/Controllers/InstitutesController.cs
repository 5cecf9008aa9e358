/*
 * Runs the super-admin screens that list, create and edit institutes (School rows) and manage each
 * institute's staff logins. Index fetches rows from SuperData, then filters and sorts them in
 * memory. Create saves the school, seeds its defaults and creates its first admin login inside one
 * database transaction. Create and Edit share the same input model and the Apply/Clean mapping.
 * Details builds a login list and live counts for one school. AddLogin, ResetPassword and
 * ToggleLogin change that school's logins and always redirect back to Details with a TempData
 * message. School lookups bypass global query filters and exclude soft-deleted rows by hand.
 */
using LMS.Application.Abstractions;
using LMS.Domain.Enums;
using LMS.Domain.Entities;
using LMS.Infrastructure.Persistence;
using LMS.Web.Areas.Super.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using DateOnly = System.DateOnly;

namespace LMS.Web.Areas.Super.Controllers;

/// <summary>Super admin → institutes: the tenants. Each "create" here spins up a tenant plus its
/// first login in one go (via <see cref="LoginService"/>), since a new institute with no admin
/// would be unusable.</summary>
[Area("Super")]
[UserType(UserType.SuperAdmin)]
public sealed class InstitutesController : Controller
{
    private readonly AppDbContext db;
    private readonly SuperData data;
    private readonly LoginService logins;
    private readonly UserManager<Domain.Identity.ApplicationUser> users;
    private readonly ISchoolContext schoolContext;
    public InstitutesController(AppDbContext db, SuperData data, LoginService logins,
        UserManager<Domain.Identity.ApplicationUser> users, ISchoolContext schoolContext)
    { this.db = db; this.data = data; this.logins = logins; this.users = users; this.schoolContext = schoolContext; }

    /// <summary>
    /// Filters run in order: text, then type, then status. The text is trimmed and matched
    /// case-insensitively against Name or ContactEmail, with a null email treated as empty.
    /// </summary>
    public async Task<IActionResult> Index(string? q, string? status, InstituteType? type,
        CancellationToken ct)
    {
        ViewData["Title"] = "Institutes";
        var rows = await data.InstitutesAsync(ct);
        if (!string.IsNullOrWhiteSpace(q))
            rows = rows.Where(r => r.Name.Contains(q.Trim(), StringComparison.OrdinalIgnoreCase) ||
                                   (r.ContactEmail ?? "").Contains(q.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
        if (type is { } t) rows = rows.Where(r => r.Type == t).ToList();
        // The match is exact, so only "active" and "suspended" filter the rows. Any other value,
        // including "Active" or a missing one, shows every row.
        rows = (status ?? "all") switch
        {
            "active" => rows.Where(r => r.IsActive).ToList(),
            "suspended" => rows.Where(r => !r.IsActive).ToList(),
            _ => rows,
        };
        // Sorting happens after filtering, and a missing status is echoed back as "all" so the
        // view can show the filter that was applied.
        return View(new InstitutesViewModel { Q = q, Status = status ?? "all", Type = type, Rows = rows.OrderBy(r => r.Name).ToList() });
    }

    // ---------------- create / edit ----------------
    [HttpGet]
    public IActionResult Create()
    {
        ViewData["Title"] = "Add Institute";
        return View("Edit", new InstituteInput());
    }

    [HttpPost]
    public async Task<IActionResult> Create(InstituteInput input, CancellationToken ct)
    {
        ViewData["Title"] = "Add Institute";
        // These admin checks exist only on create, because Edit removes the admin keys from
        // ModelState before validating.
        if (string.IsNullOrWhiteSpace(input.AdminFullName)) ModelState.AddModelError(nameof(input.AdminFullName), "Enter the admin's name.");
        if (string.IsNullOrWhiteSpace(input.AdminUserName)) ModelState.AddModelError(nameof(input.AdminUserName), "Choose a username for the admin.");
        if (string.IsNullOrWhiteSpace(input.AdminPassword)) ModelState.AddModelError(nameof(input.AdminPassword), "Set a password (8+ characters, upper, lower and a digit).");
        // Only schools that are not soft-deleted count as duplicates, so a deleted school's name
        // can be reused. The posted name is trimmed before comparing, just as Apply trims it
        // before saving.
        if (await db.Schools.IgnoreQueryFilters().AnyAsync(s => !s.IsDeleted && s.Name == input.Name.Trim(), ct))
            ModelState.AddModelError(nameof(input.Name), "An institute with this name already exists.");
        if (!ModelState.IsValid) return View("Edit", input);

        // The tenant row and its admin login should land together — if the login half fails
        // we don't want an orphan shell sitting next to an error.
        using IDbContextTransaction tx = await db.Database.BeginTransactionAsync(ct);

        var school = new School();
        Apply(school, input);
        db.Schools.Add(school);
        // The school is saved first so that school.Id is assigned before the defaults and the
        // admin login, which both need it.
        await db.SaveChangesAsync(ct);

        // A newly created tenant would otherwise come up empty — spin up the usual lookup
        // tables so it's usable from day one.
        await SchoolProvisioner.EnsureDefaultsAsync(db, school.Id, ct);

        // The display name is trimmed here, while the username, password and email are passed on
        // as typed.
        var result = await logins.CreateAsync(
            input.AdminUserName, input.AdminPassword, input.AdminFullName.Trim(), input.AdminEmail,
            school.Id, UserType.Admin, "Admin");
        if (!result.Succeeded)
        {
            // Undo the whole thing — no orphan tenants.
            await tx.RollbackAsync(ct);
            // After rollback the context still tracks the school and any provisioned rows.
            // Clearing the tracker stops a later SaveChanges on this context from writing them.
            db.ChangeTracker.Clear();
            // Every login error is attached to the username field, whichever input caused it.
            foreach (var e in result.Errors) ModelState.AddModelError(nameof(input.AdminUserName), e);
            return View("Edit", input);
        }

        // The commit happens only after the login succeeded, so the school, its defaults and its
        // admin are kept or discarded together.
        await tx.CommitAsync(ct);
        TempData["Success"] = $"{school.Type} \"{school.Name}\" created. Admin login: {input.AdminUserName.Trim()}";
        return RedirectToAction(nameof(Details), new { id = school.Id });
    }

    [HttpGet]
    public async Task<IActionResult> Edit(int id, CancellationToken ct)
    {
        var s = await Find(id, ct);
        if (s is null) return NotFound();
        ViewData["Title"] = "Edit Institute";
        // The admin fields stay empty, because editing never touches logins.
        return View(new InstituteInput
        {
            Id = s.Id, Name = s.Name, Type = s.Type, Tagline = s.Tagline, RegistrationPrefix = s.RegistrationPrefix,
            Phone = s.Phone, ContactEmail = s.ContactEmail, Website = s.Website,
            Address = s.Address, Country = s.Country,
        });
    }

    [HttpPost]
    public async Task<IActionResult> Edit(int id, InstituteInput input, CancellationToken ct)
    {
        var s = await Find(id, ct);
        if (s is null) return NotFound();
        ViewData["Title"] = "Edit Institute";
        // The school's own id is excluded, so saving without changing the name passes the check.
        if (await db.Schools.IgnoreQueryFilters().AnyAsync(x => !x.IsDeleted && x.Id != id && x.Name == input.Name.Trim(), ct))
            ModelState.AddModelError(nameof(input.Name), "Another institute already uses this name.");
        // Removing these keys means any validation state for the admin fields, which this action
        // ignores, cannot block saving the profile.
        foreach (var f in new[] { nameof(input.AdminPassword), nameof(input.AdminUserName), nameof(input.AdminFullName), nameof(input.AdminEmail) })
            ModelState.Remove(f);
        // Id comes from the route rather than the form, so the redisplayed view posts back to the
        // same school.
        if (!ModelState.IsValid) { input.Id = id; return View(input); }
        Apply(s, input);
        await db.SaveChangesAsync(ct);
        // This runs only after the save, so anything ISchoolContext holds for this id is refreshed
        // from the stored values.
        schoolContext.Invalidate(id);          // branding (name, tagline, school no.) changes
        TempData["Success"] = "Institute profile saved.";
        return RedirectToAction(nameof(Details), new { id });
    }

    // ---------------- details + access ----------------
    public async Task<IActionResult> Details(int id, string? q, UserType? userType, CancellationToken ct)
    {
        var s = await Find(id, ct);
        if (s is null) return NotFound();
        ViewData["Title"] = s.Name;
        // The month start uses the server's local date. Any day of a month gives day 1 of that
        // month, and payments dated on or after it are summed.
        var monthStart = new DateOnly(DateTime.Today.Year, DateTime.Today.Month, 1);
        // At most 200 logins are loaded, and total reports the full match count so the view can
        // tell when more exist.
        var (logins, total) = await data.LoginsAsync(id, q, userType, 200, ct);
        var vm = new InstituteDetailsViewModel
        {
            School = s,
            Q = q, UserType = userType,
            Logins = logins, LoginTotal = total,
            Students = await db.Students.IgnoreQueryFilters().CountAsync(x => x.SchoolId == id && !x.IsDeleted && x.Status == StudentStatus.Active, ct),
            Employees = await db.Employees.IgnoreQueryFilters().CountAsync(x => x.SchoolId == id && !x.IsDeleted && x.Status == EmployeeStatus.Active, ct),
            Classes = await db.Classes.IgnoreQueryFilters().CountAsync(x => x.SchoolId == id && !x.IsDeleted, ct),
            Families = await db.Families.IgnoreQueryFilters().CountAsync(x => x.SchoolId == id && !x.IsDeleted, ct),
            FeesCollectedThisMonth = await db.FeePayments.IgnoreQueryFilters()
                .Where(x => x.SchoolId == id && !x.IsDeleted && x.Date >= monthStart).SumAsync(x => x.Amount, ct),
        };
        return View(vm);
    }

    [HttpPost]
    public async Task<IActionResult> AddLogin(int id, [Bind(Prefix = "NewLogin")] StaffLoginInput input, CancellationToken ct)
    {
        // Checking that the school exists and is not deleted keeps logins from being created for
        // an unknown id.
        if (await Find(id, ct) is null) return NotFound();
        // The role must be one listed in InstituteDetailsViewModel.StaffRoles. The same string is
        // later stored as the login's role.
        if (!InstituteDetailsViewModel.StaffRoles.Contains(input.Role))
            ModelState.AddModelError("NewLogin.Role", "Choose a role.");
        if (!ModelState.IsValid)
        {
            // A redirect loses ModelState, so all the errors are joined into one TempData message
            // for Details to show.
            TempData["Error"] = string.Join(" ", ModelState.Values.SelectMany(v => v.Errors).Select(e => e.ErrorMessage));
            return RedirectToAction(nameof(Details), new { id });
        }
        // Only the exact role "Admin" produces UserType.Admin. Every other allowed role becomes
        // Employee.
        var type = input.Role == "Admin" ? UserType.Admin : UserType.Employee;
        var result = await logins.CreateAsync(input.UserName, input.Password, input.FullName.Trim(), input.Email, id, type, input.Role);
        TempData[result.Succeeded ? "Success" : "Error"] = result.Succeeded
            ? $"Login \"{input.UserName.Trim()}\" ({input.Role}) created."
            : string.Join(" ", result.Errors);
        return RedirectToAction(nameof(Details), new { id });
    }

    [HttpPost]
    public async Task<IActionResult> ResetPassword(int id, string userId, string password, CancellationToken ct)
    {
        var u = await users.FindByIdAsync(userId);
        // The login must belong to the school in the route. A user id from another school gets
        // NotFound even if it exists.
        if (u is null || u.SchoolId != id) return NotFound();
        // A missing password is passed on as an empty string, and LoginService decides whether to
        // reject it.
        var result = await logins.ResetPasswordAsync(userId, password ?? "");
        TempData[result.Succeeded ? "Success" : "Error"] = result.Succeeded
            ? $"Password for \"{u.UserName}\" reset and account unlocked."
            : string.Join(" ", result.Errors);
        return RedirectToAction(nameof(Details), new { id });
    }

    [HttpPost]
    public async Task<IActionResult> ToggleLogin(int id, string userId, CancellationToken ct)
    {
        var u = await users.FindByIdAsync(userId);
        // The same ownership check as in ResetPassword applies before the login's state is
        // flipped.
        if (u is null || u.SchoolId != id) return NotFound();
        // One action handles both directions: an active login is disabled and an inactive one is
        // enabled.
        u.IsActive = !u.IsActive;
        await users.UpdateAsync(u);
        await users.UpdateSecurityStampAsync(u);    // a disabled login stops working at once
        TempData["Success"] = $"Login \"{u.UserName}\" {(u.IsActive ? "enabled" : "disabled")}.";
        return RedirectToAction(nameof(Details), new { id });
    }

    // ---------------- helpers ----------------
    private Task<School?> Find(int id, CancellationToken ct) =>
        db.Schools.IgnoreQueryFilters().FirstOrDefaultAsync(s => s.Id == id && !s.IsDeleted, ct);

    /// <summary>
    /// Create and Edit both call this, so the field mapping lives in one place. Name is trimmed but
    /// never nulled, and the optional fields go through Clean.
    /// </summary>
    private static void Apply(School s, InstituteInput i)
    {
        s.Name = i.Name.Trim();
        s.Type = i.Type;
        s.Tagline = Clean(i.Tagline);
        s.RegistrationPrefix = Clean(i.RegistrationPrefix);
        s.Phone = Clean(i.Phone);
        s.ContactEmail = Clean(i.ContactEmail);
        s.Website = Clean(i.Website);
        s.Address = Clean(i.Address);
        s.Country = Clean(i.Country);
    }

    /// <summary>
    /// Blank or whitespace-only text becomes null, and anything else is trimmed. For example, "   "
    /// becomes null and " +44 1 " becomes "+44 1".
    /// </summary>
    private static string? Clean(string? v) => string.IsNullOrWhiteSpace(v) ? null : v.Trim();
}
