/*
 * Gathers cross-school figures for the Super area. InstitutesAsync counts active students,
 * employees and logins per school in the database and joins those counts onto the school list in
 * memory. LoginsAsync filters Identity users, counts the matches, loads one page of them and adds
 * each user's roles and school name.
 */
using LMS.Domain.Enums;
using LMS.Domain.Identity;
using LMS.Infrastructure.Persistence;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Super.Models;

/// <summary>
/// Platform-wide reads for the Super area. They step around the tenant filters, since the
/// platform owner belongs to no school; soft-deleted schools and rows stay out.
/// </summary>
public sealed class SuperData(AppDbContext db, UserManager<ApplicationUser> users)
{
    public async Task<List<InstituteRow>> InstitutesAsync(CancellationToken ct)
    {
        // Each count is grouped by school in the database. A school with no matching rows has no
        // key, and GetValueOrDefault below turns that into 0.
        var students = await db.Students.IgnoreQueryFilters().Where(x => !x.IsDeleted && x.Status == StudentStatus.Active)
            .GroupBy(x => x.SchoolId).Select(g => new { g.Key, Count = g.Count() }).ToDictionaryAsync(x => x.Key, x => x.Count, ct);
        var employees = await db.Employees.IgnoreQueryFilters().Where(x => !x.IsDeleted && x.Status == EmployeeStatus.Active)
            .GroupBy(x => x.SchoolId).Select(g => new { g.Key, Count = g.Count() }).ToDictionaryAsync(x => x.Key, x => x.Count, ct);
        // Users without a school are left out of the login counts.
        var logins = await users.Users.Where(u => u.SchoolId != null)
            .GroupBy(u => u.SchoolId!.Value).Select(g => new { g.Key, Count = g.Count() }).ToDictionaryAsync(x => x.Key, x => x.Count, ct);
        var schools = await db.Schools.IgnoreQueryFilters().AsNoTracking().Where(s => !s.IsDeleted).OrderBy(s => s.Name).ToListAsync(ct);
        return schools.Select(s => new InstituteRow(s.Id, s.Name, s.Type, null, s.Phone, s.ContactEmail, s.IsActive, s.CreatedOn,
            students.GetValueOrDefault(s.Id), employees.GetValueOrDefault(s.Id), logins.GetValueOrDefault(s.Id))).ToList();
    }

    /// <summary>Logins matching the filters (a null school means every school), at most <paramref name="take"/>, with the full count.</summary>
    public async Task<(List<LoginRowVm> Rows, int Total)> LoginsAsync(int? schoolId, string? q, UserType? userType, int take, CancellationToken ct)
    {
        var query = users.Users;
        if (schoolId is not null) query = query.Where(u => u.SchoolId == schoolId);
        if (userType is not null) query = query.Where(u => u.UserType == userType);
        if (!string.IsNullOrWhiteSpace(q))
        {
            var t = q.Trim();
            query = query.Where(u => u.FullName.Contains(t) || u.UserName!.Contains(t) || (u.Email != null && u.Email.Contains(t)));
        }
        // The total is counted before Take, so a page can show, say, 50 rows out of 230 matches.
        var total = await query.CountAsync(ct);
        var found = await query.OrderBy(u => u.FullName).Take(take).ToListAsync(ct);
        // The names come from every school, soft-deleted ones included, so a login can still show
        // the name of a school that was deleted.
        var names = await db.Schools.IgnoreQueryFilters().AsNoTracking().ToDictionaryAsync(s => s.Id, s => s.Name, ct);
        var rows = new List<LoginRowVm>();
        // Roles are fetched one user at a time, in order, so a page of n users makes n role
        // lookups.
        foreach (var u in found)
            rows.Add(new LoginRowVm(u.Id, u.FullName, u.UserName!, u.Email, u.UserType, u.IsActive,
                string.Join(", ", await users.GetRolesAsync(u)),
                u.SchoolId is { } sid && names.TryGetValue(sid, out var n) ? n : "—", u.SchoolId,
                u.LockoutEnd is { } end && end > DateTimeOffset.UtcNow));
        return (rows, total);
    }
}
