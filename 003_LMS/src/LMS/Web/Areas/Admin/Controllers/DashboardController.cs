/*
 * Builds the admin dashboard's view model from the database in one request. The teacher scope
 * decides how wide the view is. With scope.All set, the model carries school-wide figures: staff
 * counts, ledger income and expense, fee totals and a six-month trend. Without it, those figures
 * stay zero or empty and only the scope's classes and students are counted. When the scope is
 * restricted, FillTeacher adds the teacher's own classes, lessons, live classes and homework count
 * after the main model is built.
 */
using LMS.Application.Abstractions;
using LMS.Application.Attendance;
using LMS.Application.Reports;
using LMS.Application.Scoping;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

[Area("Admin")]
[HasPermission("Dashboard.View")]
public class DashboardController : Controller
{
    private readonly IAppDbContext _db;
    private readonly TeacherScope _teacherScope;

    public DashboardController(IAppDbContext db, TeacherScope teacherScope)
    {
        _db = db;
        _teacherScope = teacherScope;
    }

    public async Task<IActionResult> Index(CancellationToken ct)
    {
        // Only the first school row is read; it may be null, so every later use of school goes
        // through null-conditional access with a fallback.
        var school = await _db.Schools.AsNoTracking().FirstOrDefaultAsync(ct);

        // A teacher sees only their own classes and students; admin sees the school.
        var scope = await _teacherScope.GetAsync(ct);
        var students = await _teacherScope.Students(ct);
        // The class ids are copied into a list so the Contains filters below can run inside the
        // database queries.
        var mine = scope.ClassIds.ToList();

        // The date comes from the server's local clock, and every "today" and "this month" figure
        // depends on it.
        var today = DateOnly.FromDateTime(DateTime.Today);
        // Fee invoices match this value by equality, so only invoices whose Month is exactly the
        // first of the current month count as this month's.
        var monthStart = new DateOnly(today.Year, today.Month, 1);

        // Billed fees leave out cancelled invoices but collected fees do not. Outstanding sums
        // Total minus Paid over unpaid and partial invoices from any month. AbsentToday holds at
        // most ten rows, taken in no set order.
        var model = new DashboardViewModel
        {
            SchoolName = school?.Name ?? "Your school",
            TotalStudents = await students.CountAsync(s => s.Status == StudentStatus.Active, ct),
            NewStudentsThisMonth = await students.CountAsync(s => s.AdmissionDate >= monthStart, ct),
            TotalEmployees = scope.All
                ? await _db.Employees.CountAsync(e => e.Status == EmployeeStatus.Active, ct)
                : 0,
            NewEmployeesThisMonth = scope.All
                ? await _db.Employees.CountAsync(e => e.JoiningDate >= monthStart, ct)
                : 0,
            IncomeThisMonth = scope.All
                ? await _db.LedgerEntries.Where(e => e.Date >= monthStart).SumAsync(e => e.Income, ct)
                : 0m,
            ExpenseThisMonth = scope.All
                ? await _db.LedgerEntries.Where(e => e.Date >= monthStart).SumAsync(e => e.Expense, ct)
                : 0m,
            FeesBilledThisMonth = scope.All
                ? await _db.FeeInvoices
                    .Where(i => i.Month == monthStart && i.Status != InvoiceStatus.Cancelled)
                    .SumAsync(i => i.Total, ct)
                : 0m,
            FeesCollectedThisMonth = scope.All
                ? await _db.FeeInvoices
                    .Where(i => i.Month == monthStart)
                    .SumAsync(i => i.Paid, ct)
                : 0m,
            // Unpaid balances across every month.
            Outstanding = scope.All
                ? await _db.FeeInvoices
                    .Where(i => i.Status == InvoiceStatus.Unpaid || i.Status == InvoiceStatus.Partial)
                    .SumAsync(i => i.Total - i.Paid, ct)
                : 0m,
            StudentsToday = AttendanceSummary.Of(
                await _db.StudentAttendance
                    .Where(a => a.Date == today && (scope.All || mine.Contains(a.ClassId)))
                    .Select(a => a.Status).ToListAsync(ct)),
            StaffToday = scope.All
                ? AttendanceSummary.Of(
                    await _db.EmployeeAttendance.Where(a => a.Date == today).Select(a => a.Status).ToListAsync(ct))
                : AttendanceSummary.Empty,
            AbsentToday = await _db.StudentAttendance
                .Where(a => a.Date == today && a.Status == AttendanceStatus.Absent
                            && (scope.All || mine.Contains(a.ClassId)))
                .Select(a => new AbsentStudent(a.Student.Name, a.Class.Name, a.Student.GuardianPhone))
                .Take(10).ToListAsync(ct),
            Trend = scope.All ? await Trend(today, ct) : [],
            IsOffice = scope.All,
            ClassStrength = await (await _teacherScope.Classes(ct)).OrderBy(c => c.SortOrder)
                .Select(c => new ClassStrength(
                    c.Name,
                    c.Students.Count(s => s.Status == StudentStatus.Active)))
                .ToListAsync(ct),
            Checklist =
            [
                new ChecklistItem("Institute profile (phone & address)",
                    !string.IsNullOrWhiteSpace(school?.Phone) && !string.IsNullOrWhiteSpace(school?.Address), "Profile"),
                new ChecklistItem("Institute logo", !string.IsNullOrWhiteSpace(school?.LogoPath), "Profile"),
                new ChecklistItem("Bank account for fee invoices", await _db.Banks.AnyAsync(ct), "Banks"),
                new ChecklistItem("Rules & regulations",
                    await _db.SchoolSettings.AnyAsync(s => s.StudentRules != null && s.StudentRules != "", ct), "Rules"),
                new ChecklistItem("Marks grading scale", await _db.GradeScales.AnyAsync(ct), "Grading")
            ]
        };

        // A teacher's day: classes they teach, their timetable and live classes.
        if (scope.IsRestricted)
            await FillTeacher(model, scope, today, ct);

        return View(model);
    }

    /// <summary>
    /// Runs only for a restricted scope and writes the teacher-specific properties onto the model
    /// that Index already built.
    /// </summary>
    private async Task FillTeacher(DashboardViewModel model, ClassScope scope, DateOnly today, CancellationToken ct)
    {
        // This may be null. In that case LessonsToday stays empty and the homework count covers
        // every teacher's homework in the scoped classes.
        var employeeId = await _teacherScope.EmployeeIdAsync(ct);

        // Today's attendance marking, per class.
        var ids = scope.ClassIds.ToList();
        // Each scoped class with at least one attendance row today gives one group, which carries
        // its count of absences.
        var marked = await _db.StudentAttendance.AsNoTracking()
            .Where(a => a.Date == today && ids.Contains(a.ClassId))
            .GroupBy(a => a.ClassId)
            .Select(g => new { ClassId = g.Key, Absent = g.Count(a => a.Status == AttendanceStatus.Absent) })
            .ToListAsync(ct);

        // Every class they may teach.
        model.MyClasses = (await (await _teacherScope.Classes(ct)).OrderBy(c => c.SortOrder)
                .Select(c => new { c.Id, c.Name, Students = c.Students.Count(s => s.Status == StudentStatus.Active) })
                .ToListAsync(ct))
            .Select(c =>
            {
                // A null match means no attendance has been recorded today for this class, so it
                // is reported as unmarked with zero absent.
                var m = marked.FirstOrDefault(x => x.ClassId == c.Id);
                // A class teacher gets the sentinel -1. Anyone else gets the number of their
                // subject assignments in that class, which can be 0.
                var subjects = scope.ClassTeacherOf.Contains(c.Id) ? -1    // -1 = class teacher
                    : scope.Subjects.Count(s => s.ClassId == c.Id);
                return new TeacherClass(c.Id, c.Name, c.Students, scope.ClassTeacherOf.Contains(c.Id),
                    subjects, m != null, m?.Absent ?? 0);
            }).ToList();

        // Today's timetable.
        model.LessonsToday = employeeId is null ? [] : await _db.Timetable.AsNoTracking()
            .Include(t => t.Period).Include(t => t.Subject).Include(t => t.Class)
            .Where(t => t.TeacherId == employeeId && (int)t.Day == (int)today.DayOfWeek)
            .OrderBy(t => t.Period.SortOrder)
            .ToListAsync(ct);

        // Live classes that haven't finished yet.
        var now = DateTime.Now;
        // Only live classes whose start plus duration has not yet passed the current local time
        // are loaded, earliest first. The audience check follows in memory.
        var live = await _db.LiveClasses.AsNoTracking().Include(l => l.Class)
            .Where(l => l.StartsOn.AddMinutes((double)l.DurationMinutes) >= now)
            .OrderBy(l => l.StartsOn)
            .ToListAsync(ct);
        // AllStudents and AllTeachers sessions pass for every teacher. SpecificTeacher sessions
        // pass only when they match this employee, and SpecificClass sessions only when the scope
        // allows that class. The first five are kept.
        model.LiveClasses = live
            .Where(l => l.Audience == LiveClassAudience.AllStudents
                        || (l.Audience == LiveClassAudience.SpecificTeacher && l.EmployeeId == employeeId)
                        || l.Audience == LiveClassAudience.AllTeachers
                        || (l.Audience == LiveClassAudience.SpecificClass && l.ClassId.HasValue
                            && scope.AllowsClass(l.ClassId.Value)))
            .Take(5).ToList();

        // Homework they've set this week.
        var weekStart = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
        // weekStart is the Monday of the current week. For a Sunday, (0+6)%7 gives 6 days back;
        // for a Wednesday, (3+6)%7 gives 2.
        model.HomeworkThisWeek = await _db.Homework.CountAsync(h =>
            h.Date >= weekStart && ids.Contains(h.ClassId)
            && (employeeId == null || h.TeacherId == employeeId), ct);
    }

    /// <summary>Income and expense for each of the last six months.</summary>
    private async Task<List<MonthTrend>> Trend(DateOnly today, CancellationToken ct)
    {
        // The month values come from MonthRange, and months[0] serves as the lower bound for the
        // ledger query.
        var months = MonthRange.Last(6, today);
        var start = months[0];

        // Group in SQL rather than pulling every ledger row up to months ago.
        var sums = await _db.LedgerEntries
            .Where(e => e.Date >= start)
            .GroupBy(e => new { e.Date.Year, e.Date.Month })
            .Select(g => new
            {
                g.Key.Year,
                g.Key.Month,
                Income = g.Sum(e => e.Income),
                Expense = g.Sum(e => e.Expense)
            })
            .ToListAsync(ct);

        // Every month in the range gets a row, so a month with no ledger entries still appears,
        // with zero income and expense.
        return months.Select(m =>
        {
            // Months are matched on both year and month number, so the same month name in
            // different years is not mixed up.
            var b = sums.FirstOrDefault(x => x.Year == m.Year && x.Month == m.Month);
            // "MMM" gives the abbreviated month name in the current culture as the chart label.
            return new MonthTrend(m.ToString("MMM"), b?.Income ?? 0m, b?.Expense ?? 0m);
        }).ToList();
    }
}
