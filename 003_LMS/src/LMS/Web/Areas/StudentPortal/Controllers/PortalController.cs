/*
 * Builds the pages of the student portal for the signed-in user. Each action first loads that
 * user's student record through Me, with its class. If no record is linked, most actions show the
 * NotLinked view, while Invoice and Receipt return NotFound. The action then either queries the
 * database itself or passes the student to StudentPortalData to build the view model. Queries are
 * filtered by the student's Id or ClassId, so a student only reaches their own records. Several
 * actions render Admin-area views by absolute path, so those views must accept the model shapes
 * passed here.
 */
using LMS.Application.Abstractions;
using LMS.Application.Attendance;
using LMS.Application.Exams;
using LMS.Application.Fees;
using LMS.Application.Reports;
using LMS.Application.Timetable;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.StudentPortal.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace LMS.Web.Areas.StudentPortal.Controllers;

[Area("Student")]
[UserType(UserType.Student)]
public class PortalController(IAppDbContext db, ICurrentUser currentUser, StudentPortalData data) : Controller
{
    private readonly IAppDbContext _db = db;
    private readonly ICurrentUser _currentUser = currentUser;
    private readonly StudentPortalData _data = data;

    /// <summary>
    /// Recomputed on every read from the server's local clock, so the date is the server's, not the
    /// student's.
    /// </summary>
    private static DateOnly Today => DateOnly.FromDateTime(DateTime.Today);

    /// <summary>The student linked to the signed-in user.</summary>
    private async Task<Student?> Me(CancellationToken ct) =>
        await _db.Students.AsNoTracking().Include(s => s.Class)
            .FirstOrDefaultAsync(s => s.UserId == _currentUser.UserId, ct);

    public async Task<IActionResult> Index(CancellationToken ct)
    {
        ViewData["Title"] = "My Dashboard";
        var me = await Me(ct);
        if (me == null) return View("NotLinked");

        // First day of the current month; today being the 17th gives the 1st of the same month.
        // The month attendance query has no upper bound, so it takes everything from this date
        // onward.
        var monthStart = new DateOnly(Today.Year, Today.Month, 1);
        // Only Unpaid and Partial invoices are loaded. FeeBalance sums FeeCalculator.Balance over
        // them, and OpenInvoices is their count.
        var invoices = await _db.FeeInvoices.AsNoTracking()
            .Where(i => i.StudentId == me!.Id && (i.Status == InvoiceStatus.Unpaid || i.Status == InvoiceStatus.Partial))
            .ToListAsync(ct);
        // Captured once so that every live class is compared against the same local instant.
        var now = DateTime.Now;

        // TodayStatus is null when there is no attendance row for today. UpcomingLive filters by
        // end time (start plus duration) in the database, then filters by audience in memory after
        // ToList. Because of that order, Take(5) returns five classes this student can actually
        // see. UnreadMessages counts unread messages sent by the other party in conversations
        // where the user is either side, and is 0 when there is no UserId.
        var model = new StudentHomeViewModel
        {
            Student = me!,
            TodayStatus = (await _db.StudentAttendance.AsNoTracking()
                .FirstOrDefaultAsync(a => a.StudentId == me!.Id && a.Date == Today, ct))?.Status,
            MonthAttendance = AttendanceSummary.Of(await _db.StudentAttendance.AsNoTracking()
                .Where(a => a.StudentId == me.Id && a.Date >= monthStart)
                .Select(a => a.Status).ToListAsync(ct)),
            FeeBalance = invoices.Sum(FeeCalculator.Balance),
            OpenInvoices = invoices.Count,
            RecentHomework = await _db.Homework.AsNoTracking()
                .Include(h => h.Subject)
                .Where(h => h.ClassId == me.ClassId)
                .OrderByDescending(h => h.Date).Take(5).ToListAsync(ct),
            UpcomingLive = (await _db.LiveClasses.AsNoTracking()
                .Where(l => l.StartsOn.AddMinutes(l.DurationMinutes) >= now)
                .OrderBy(l => l.StartsOn).ToListAsync(ct))
                .Where(l => l.Audience == LiveClassAudience.AllStudents
                            || (l.Audience == LiveClassAudience.SpecificClass && l.ClassId == me.ClassId)
                            || (l.Audience == LiveClassAudience.SpecificStudent && l.StudentId == me.Id))
                .Take(5).ToList(),
            TodayLessons = await _db.Timetable.AsNoTracking()
                .Include(t => t.Period).Include(t => t.Subject).Include(t => t.Teacher)
                .Where(t => t.ClassId == me.ClassId && t.Day == (DayOfWeek)Today.DayOfWeek)
                .OrderBy(t => t.Period.SortOrder).ToListAsync(ct),
            UnreadMessages = _currentUser.UserId == null ? 0 : await _db.ChatMessages.CountAsync(m =>
                m.ReadOn == null && m.SenderId != _currentUser.UserId
                && (m.Conversation.UserAId == _currentUser.UserId || m.Conversation.UserBId == _currentUser.UserId), ct),
            Extras = await _data.DashboardAsync(me, ct),
        };
        return View(model);
    }

    public async Task<IActionResult> AdmissionLetter([FromServices] LoginService logins, CancellationToken ct)
    {
        var me = await Me(ct);
        if (me == null) return View("NotLinked");
        ViewData["Title"] = "Admission Letter";
        ViewBag.Rules = (await _db.SchoolSettings.AsNoTracking().FirstOrDefaultAsync(ct))?.StudentRules;
        // Login link built from the current request's scheme and host, so it matches the address
        // the student used.
        ViewBag.PortalUrl = $"{Request.Scheme}://{Request.Host}/Account/Login";
        // The login name is looked up through LoginService using the linked UserId. It stays null
        // when the student has no user account.
        ViewBag.Username = me.UserId == null ? null : (await logins.DescribeAsync(new[] { me.UserId }))
            .GetValueOrDefault(me.UserId).UserName;
        // Reuses the Admin view with the Student entity, including its Class, as the model.
        return View("/Areas/Admin/Views/Students/AdmissionLetter.cshtml", me);
    }

    public async Task<IActionResult> ReportCard(bool print, CancellationToken ct)
    {
        ViewData["Title"] = "My Report Card";
        var me = await Me(ct);
        if (me == null) return View("NotLinked");
        return View(await _data.ReportCardAsync(me, print, ct));
    }

    public async Task<IActionResult> Tests(int? subjectId, DateOnly? from, DateOnly? to, CancellationToken ct)
    {
        ViewData["Title"] = "Test Results";
        var me = await Me(ct);
        if (me == null) return View("NotLinked");
        return View(await _data.TestsAsync(me, subjectId, from, to, ct));
    }

    public async Task<IActionResult> ExamResult(int? examId, CancellationToken ct)
    {
        ViewData["Title"] = "Exam Result";
        var me = await Me(ct);
        if (me == null) return View("NotLinked");
        return View(await _data.ExamResultAsync(me, examId, ct));
    }

    // Open one of your own live classes.
    public async Task<IActionResult> Join(int id, [FromServices] IConfiguration config, CancellationToken ct)
    {
        var me = await Me(ct);
        if (me == null) return View("NotLinked");
        // Returns null unless the live class is one the student may join, which the action turns
        // into NotFound.
        var live = await _data.LiveClassForAsync(me, id, ct);
        if (live == null) return NotFound();
        // Classes without a built-in room just redirect to their external JoinUrl. The ended check
        // below applies only to built-in rooms.
        if (!live.UseBuiltInRoom) return Redirect(live.JoinUrl);
        // An ended built-in room sends the student back to the list, with the message carried in
        // TempData across the redirect.
        if (LiveRooms.HasEnded(live))
        {
            TempData["Error"] = "This live class has ended.";
            return RedirectToAction(nameof(LiveClasses));
        }
        ViewData["Title"] = live.Title;
        // The shared view takes a positional tuple, so the order of these five values must match
        // what that view reads.
        return View("/Views/Shared/LiveRoomPage.cshtml",
            (live, LiveRooms.Domain(config), me.Name, Url.Action(nameof(LiveClasses)), false));
    }

    public async Task<IActionResult> LiveClasses(string? filter, DateOnly? day, CancellationToken ct)
    {
        ViewData["Title"] = "Live Classes";
        var me = await Me(ct);
        if (me == null) return View("NotLinked");
        return View(await _data.LiveClassesAsync(me, filter, day, ct));
    }

    public async Task<IActionResult> Attendance(string? month, CancellationToken ct)
    {
        ViewData["Title"] = "My Attendance";
        var me = await Me(ct);
        if (me == null) return View("NotLinked");
        // Uses the requested month when MonthRange can parse it, otherwise the first day of the
        // current month.
        var m = MonthRange.TryParse(month, out var chosen) ? chosen : new DateOnly(Today.Year, Today.Month, 1);
        // Last day of that month: a 30-day month starting on the 1st gives 1 plus one month minus
        // one day, which is the 30th.
        var end = m.AddMonths(1).AddDays(-1);

        // Keyed by date, so ToDictionaryAsync throws if two rows for this student share a date.
        var days = await _db.StudentAttendance.AsNoTracking()
            .Where(a => a.StudentId == me.Id && a.Date >= m && a.Date <= end)
            .ToDictionaryAsync(a => a.Date, a => a.Status, ct);

        return View(new StudentAttendanceViewModel
        {
            Month = m,
            Days = days,
            Summary = AttendanceSummary.Of(days.Values),
        });
    }

    public async Task<IActionResult> Fees(CancellationToken ct)
    {
        ViewData["Title"] = "My Fees";
        var me = await Me(ct);
        if (me == null) return View("NotLinked");

        // Cancelled invoices are left out entirely, and the rest are newest month first with their
        // lines.
        var invoices = await _db.FeeInvoices.AsNoTracking().Include(i => i.Lines)
            .Where(i => i.StudentId == me!.Id && i.Status != InvoiceStatus.Cancelled)
            .OrderByDescending(i => i.Month).ToListAsync(ct);
        // Payments are found through their invoice's student, limited to the latest 50.
        var payments = await _db.FeePayments.AsNoTracking().Include(p => p.Invoice)
            .Where(p => p.Invoice.StudentId == me.Id)
            .OrderByDescending(p => p.Date).Take(50).ToListAsync(ct);

        return View(new StudentFeesViewModel
        {
            Invoices = invoices,
            Payments = payments,
            Balance = invoices.Where(i => i.Status is InvoiceStatus.Unpaid or InvoiceStatus.Partial)
                .Sum(FeeCalculator.Balance),
        });
    }

    public async Task<IActionResult> Invoice(int id, CancellationToken ct)
    {
        var me = await Me(ct);
        // Matching on StudentId means another student's invoice id gives NotFound, the same as a
        // missing one.
        var invoice = me == null ? null : await _db.FeeInvoices.AsNoTracking()
            .Include(i => i.Student).ThenInclude(s => s.Class)
            .Include(i => i.Bank).Include(i => i.Lines)
            .FirstOrDefaultAsync(i => i.Id == id && i.StudentId == me.Id, ct);
        if (invoice == null) return NotFound();

        ViewData["Title"] = "Fee Invoice";
        // The print view takes a list of invoices, so the single invoice is wrapped in one.
        return View("/Areas/Admin/Views/Fees/Print.cshtml", new List<FeeInvoice> { invoice });
    }

    public async Task<IActionResult> Receipt(int id, CancellationToken ct)
    {
        var me = await Me(ct);
        // Scoped through the payment's invoice, so only receipts for the student's own invoices
        // are found.
        var payment = me == null ? null : await _db.FeePayments.AsNoTracking()
            .Include(x => x.Invoice).ThenInclude(i => i.Student).ThenInclude(s => s.Class)
            .FirstOrDefaultAsync(x => x.Id == id && x.Invoice.StudentId == me.Id, ct);
        if (payment == null) return NotFound();

        ViewData["Title"] = "Fee Receipt";
        return View("/Areas/Admin/Views/Fees/Receipt.cshtml", payment);
    }

    public async Task<IActionResult> Homework(DateOnly? date, int? teacherId, int? subjectId, CancellationToken ct)
    {
        ViewData["Title"] = "Home Assignments";
        var me = await Me(ct);
        if (me == null) return View("NotLinked");
        return View(await _data.HomeworkAsync(me, date, teacherId, subjectId, ct));
    }

    public async Task<IActionResult> Results(CancellationToken ct)
    {
        ViewData["Title"] = "My Results";
        var me = await Me(ct);
        if (me == null) return View("NotLinked");

        // Grade bands ordered by SortOrder. The fail criteria fall back to a default-constructed
        // FailCriteria when none are stored.
        var scale = await _db.GradeScales.AsNoTracking().OrderBy(g => g.SortOrder).ToListAsync(ct);
        var criteria = await _db.FailCriteria.AsNoTracking().FirstOrDefaultAsync(ct) ?? new FailCriteria();

        var marks = await _db.ExamMarks.AsNoTracking().Include(m => m.Subject)
            .Where(m => m.StudentId == me.Id).ToListAsync(ct);

        var model = new StudentResultsViewModel();
        // One group per exam, and each group runs two more queries, for the exam and for its
        // subject setup.
        foreach (var g in marks.GroupBy(m => m.ExamId))
        {
            var exam = await _db.Exams.AsNoTracking().FirstOrDefaultAsync(e => e.Id == g.Key, ct);
            // Marks whose exam row no longer exists are skipped.
            if (exam == null) continue;
            // Subject totals are taken for the class recorded on the group's first mark, keyed by
            // SubjectId.
            var setup = await _db.ExamSubjects.AsNoTracking()
                .Where(s => s.ExamId == g.Key && s.ClassId == g.First().ClassId)
                .ToDictionaryAsync(s => s.SubjectId, s => s.TotalMarks, ct);

            // Marks for subjects missing from the setup are dropped. An absent student's mark is
            // passed as null rather than the stored value.
            var result = ResultCalculator.Compute(
                g.Where(m => setup.ContainsKey(m.SubjectId))
                 .Select(m => new SubjectResult(m.Subject.Name, setup[m.SubjectId],
                     m.IsAbsent ? null : m.Marks)),
                scale, criteria);

            model.Exams.Add((exam, result));
        }
        // Groups come in arbitrary order, so exams are re-sorted newest StartDate first after the
        // loop.
        model.Exams = model.Exams.OrderByDescending(x => x.Exam.StartDate).ToList();

        model.Tests = await _db.ClassTestMarks.AsNoTracking().Include(m => m.Test).ThenInclude(t => t.Subject)
            .Where(m => m.StudentId == me.Id)
            .OrderByDescending(m => m.Test.Date).Take(50).ToListAsync(ct);

        var behaviour = await _db.TraitRatings.AsNoTracking().Include(r => r.Trait).Include(r => r.Exam)
            .Where(r => r.StudentId == me.Id)
            .ToListAsync(ct);
        // Ratings are grouped per exam, newest exam first, each labelled with the exam name.
        // Traits within a group are ordered by Domain, then SortOrder.
        model.Behaviour = behaviour.GroupBy(r => r.ExamId)
            .OrderByDescending(g => g.First().Exam.StartDate)
            .Select(g => (g.First().Exam.Name, g.OrderBy(r => r.Trait.Domain).ThenBy(r => r.Trait.SortOrder).ToList()))
            .ToList();

        // Only observations flagged VisibleToParents are shown, the latest 20.
        model.Observations = await _db.Observations.AsNoTracking().Include(o => o.Teacher)
            .Where(o => o.StudentId == me.Id && o.VisibleToParents)
            .OrderByDescending(o => o.Date).Take(20).ToListAsync(ct);

        return View(model);
    }

    public async Task<IActionResult> Timetable(CancellationToken ct)
    {
        ViewData["Title"] = "My Timetable";
        var me = await Me(ct);
        if (me == null) return View("NotLinked");

        var model = new StudentTimetableViewModel
        {
            ClassName = me.Class?.Name ?? "",
            Days = TimetableRules.SchoolDays,
            Periods = await _db.Periods.AsNoTracking().OrderBy(p => p.SortOrder).ToListAsync(ct),
        };
        // Cells are keyed by (Day, PeriodId) so the view can look up each slot. ToDictionary
        // throws if one class has two entries for the same slot.
        model.Cells = (await _db.Timetable.AsNoTracking()
            .Include(t => t.Subject).Include(t => t.Teacher)
            .Where(t => t.ClassId == me.ClassId).ToListAsync(ct))
            .ToDictionary(t => (t.Day, t.PeriodId));

        return View(model);
    }
}
