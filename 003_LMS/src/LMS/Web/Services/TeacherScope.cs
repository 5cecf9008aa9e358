using LMS.Application.Abstractions;
using LMS.Application.Scoping;
using LMS.Domain.Entities;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Services;

/// <summary>
/// The single source of truth for "which classes can the current user see".
/// Every surface that lists classes, students, timetable rows or fills a dropdown
/// goes through this, so a teacher is shown — and can therefore update — exactly
/// the classes they are meant to.
/// </summary>
public sealed class TeacherScope(IAppDbContext db, ICurrentUser currentUser, IHttpContextAccessor accessor)
{
    /// <summary>
    /// The scope is computed once per TeacherScope instance and reused, so every check in a request
    /// sees the same classes; data changed after the first call is not picked up.
    /// </summary>
    private ClassScope? _scope;
    public async Task<ClassScope> GetAsync(CancellationToken ct = default)
    {
        if (_scope is not null) return _scope;

        var user = accessor.HttpContext?.User;
        // A request with no principal or an unauthenticated user sees no classes at all rather
        // than failing.
        if (user is null || !currentUser.IsAuthenticated)
            return _scope = ClassScope.Nothing;

        // Admin and anything granted "AllClasses.View": the whole school.
        if (user.IsInRole("Admin") || user.HasClaim("permission", "AllClasses.View"))
            return _scope = ClassScope.Everything;

        // A signed-in user with no employee record gets the empty scope, and the employee id stays
        // null.
        var employee = await db.Employees.AsNoTracking().FirstOrDefaultAsync(e => e.UserId == currentUser.UserId, ct);
        if (employee is null) return _scope = ClassScope.Nothing;
        // Set here so EmployeeIdAsync can answer without a second lookup; Admin and
        // "AllClasses.View" return before this, so their id stays null.
        _employeeId = employee.Id;

        // A teacher's classes are the union of classes they run and classes they have timetable
        // rows in; ClassScope.Build merges the two.
        var classes = await db.Classes.AsNoTracking()
            .Where(c => c.ClassTeacherId == employee.Id)
            .ToListAsync(ct);
        var timetable = await db.Timetable.AsNoTracking()
            .Where(t => t.TeacherId == employee.Id)
            .ToListAsync(ct);
        return _scope = ClassScope.Build(employee.Id, classes, timetable);
    }

    private int? _employeeId;

    /// <summary>The acting teacher's own employee id — null for Admin and for anyone
    /// without a teaching record.</summary>
    public async Task<int?> EmployeeIdAsync(CancellationToken ct = default)
    {
        await GetAsync(ct); // the profile lookup fills this as well
        return _employeeId;
    }

    /// <summary>Classes this user may see.</summary>
    public async Task<IQueryable<SchoolClass>> Classes(CancellationToken ct = default)
    {
        var scope = await GetAsync(ct);
        var q = db.Classes.AsNoTracking();
        // For a limited scope the id list becomes an IN filter in the query, so an empty scope
        // yields no rows rather than every class.
        return scope.All ? q : q.Where(c => scope.ClassIds.Contains(c.Id));
    }

    public async Task<IQueryable<Student>> Students(CancellationToken ct = default)
    {
        var scope = await GetAsync(ct);
        var q = db.Students.AsNoTracking();
        // Students are scoped by their class, so a student appears only while their ClassId is in
        // scope.
        return scope.All ? q : q.Where(s => scope.ClassIds.Contains(s.ClassId));
    }

    /// <summary>Dropdown options for the classes this user may see.</summary>
    public async Task<List<SelectListItem>> ClassOptions(CancellationToken ct = default) =>
        await (await Classes(ct))
            .OrderBy(c => c.SortOrder).ThenBy(c => c.Name)
            .Select(c => new SelectListItem(c.Name, c.Id.ToString()))
            .ToListAsync(ct);

    /// <summary>Check a class id coming back from a form. Use it before writing any
    /// Class*List or Subject*List row for that class.</summary>
    public async Task<bool> AllowsClass(int? classId, CancellationToken ct = default) =>
        classId is { } id && (await GetAsync(ct)).AllowsClass(id);

    /// <summary>
    /// Unlike AllowsClass this takes a non-null class id, so the caller has to handle a missing id
    /// first.
    /// </summary>
    public async Task<bool> AllowsSubject(int classId, int subjectId, CancellationToken ct = default) =>
        (await GetAsync(ct)).AllowsSubject(classId, subjectId);
}
