/*
 * Serves the parent portal: each per-child action resolves the signed-in parent's family, confirms
 * the requested child belongs to it, and then builds the same view models the student portal uses,
 * rendering student, admin or shared views with that child's data. The home page gathers every
 * child in the family into cards showing today's attendance, this month's summary and open fee
 * balances. Per-child screens either query the database directly or hand off to StudentPortalData.
 * Most call Tabs before rendering so the shared views get a title, a tab strip and the child id.
 * Live classes are opened either by redirect or through the built-in room page.
 */
using LMS.Application.Abstractions;
using LMS.Application.Attendance;
using LMS.Application.Exams;
using LMS.Application.Fees;
using LMS.Application.Reports;
using LMS.Application.Timetable;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.ParentPortal.Models;
using LMS.Web.Areas.StudentPortal.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.ParentPortal.Controllers;

/// <summary>
/// Everything a parent can see: the same screens the student portal shows, aimed at one of the
/// parent's own children. Every screen goes through a child this login actually parents.
/// </summary>
[Area("Parent")]
[UserType(UserType.Parent)]
public class PortalController(IAppDbContext db, ICurrentUser currentUser, StudentPortalData data) : Controller
{
    // The student area's views, shared by the parent screens.
    private const string StudentViews = "/Areas/Student/Views/Portal/";

    /// <summary>
    /// The server's local calendar date, read again on each use. The current-month defaults and
    /// today's attendance lookup both come from it.
    /// </summary>
    private static DateOnly Today => DateOnly.FromDateTime(DateTime.Today);

    /// <summary>
    /// Read-only lookup of the family row tied to the signed-in user. A null result means the login
    /// has no family: Index shows NotLinked, and Child returns null, which the per-child actions
    /// turn into 404.
    /// </summary>
    private async Task<Family?> MyFamily(CancellationToken ct) =>
        await db.Families.AsNoTracking().FirstOrDefaultAsync(f => f.UserId == currentUser.UserId, ct);

    // A child counts only if this family has them. Every action checks, so someone who typed a
    // child's id by hand gets a 404 rather than another family's attendance.
    private async Task<Student?> Child(int childId, CancellationToken ct)
    {
        // Two queries per call: the family first, then the student filtered by both id and family
        // id. A real student id from another family matches nothing, so the caller sees null.
        var family = await MyFamily(ct);
        // Class is included because Tabs and Timetable read the class name from the returned
        // student.
        return family == null ? null : await db.Students.AsNoTracking().Include(s => s.Class)
            .FirstOrDefaultAsync(s => s.Id == childId && s.FamilyId == family.Id, ct);
    }

    // --- Home: one card per child ---------------------------------------------------------

    [Route("Parent")]
    [Route("Parent/Portal")]
    [Route("Parent/Portal/Index")]
    public async Task<IActionResult> Index(CancellationToken ct)
    {
        ViewData["Title"] = "My Children";
        var family = await MyFamily(ct);
        if (family == null) return View("NotLinked");

        // Children sorted by name set the order of the cards. A family with no children gives
        // empty lists below, no cards, and a total balance of 0.
        var children = await db.Students.AsNoTracking().Include(s => s.Class)
            .Where(s => s.FamilyId == family.Id).OrderBy(s => s.Name).ToListAsync(ct);
        // This id list is used in every query below through Contains, so each table is read once
        // for all the children rather than once per child.
        var ids = children.Select(c => c.Id).ToList();

        // Keyed by student id, so there must be at most one attendance row per student for today.
        // A duplicate would make ToDictionaryAsync throw. A child with no row gets the default
        // status through GetValueOrDefault.
        var today = await db.StudentAttendance.AsNoTracking()
            .Where(a => ids.Contains(a.StudentId) && a.Date == Today)
            .ToDictionaryAsync(a => a.StudentId, a => a.Status, ct);

        // Only Unpaid and Partial invoices count toward the balances on the cards. Paid and cancelled
        // invoices are left out.
        var open = await db.FeeInvoices.AsNoTracking()
            .Where(i => ids.Contains(i.StudentId) && (i.Status == InvoiceStatus.Unpaid || i.Status == InvoiceStatus.Partial))
            .ToListAsync(ct);

        // First day of the current month. The month query below has no upper bound, so it takes
        // every row dated from that day on.
        var monthStart = new DateOnly(Today.Year, Today.Month, 1);
        var month = await db.StudentAttendance.AsNoTracking()
            .Where(a => ids.Contains(a.StudentId) && a.Date >= monthStart)
            .ToListAsync(ct);

        // Each card filters the already loaded lists by child id. For example, a child with open
        // balances of 300 and 200 shows 500. TotalBalance adds the open invoices of every child.
        return View(new ParentHomeViewModel
        {
            Family = family,
            Children = children.Select(c => new ChildCard
            {
                Student = c,
                TodayStatus = today.GetValueOrDefault(c.Id),
                MonthAttendance = AttendanceSummary.Of(month.Where(a => a.StudentId == c.Id).Select(a => a.Status)),
                FeeBalance = open.Where(i => i.StudentId == c.Id).Sum(FeeCalculator.Balance)
            }).ToList(),
            TotalBalance = open.Sum(FeeCalculator.Balance),
            // One number for the whole account, not one per child.
            UnreadMessages = currentUser.UserId == null ? 0 : await db.ChatMessages
                .CountAsync(m => m.ReadOn == null && m.SenderId != currentUser.UserId
                    && (m.Conversation.UserAId == currentUser.UserId || m.Conversation.UserBId == currentUser.UserId), ct)
        });
    }

    // --- Attendance / Fees / Homework: the student screens, re-aimed at a child -----------

    [Route("Parent/Child/{childId:int}/Attendance")]
    public async Task<IActionResult> Attendance(int childId, string? month, CancellationToken ct)
    {
        // Same guard as every per-child action: a null child, whether from no family or someone
        // else's child, ends in 404 before any other data is read.
        var me = await Child(childId, ct);
        if (me == null) return NotFound();
        Tabs(me, "Attendance");

        // A missing or unparseable month falls back to the first of the current month. Either way
        // m is treated as a month start.
        var m = MonthRange.TryParse(month, out var parsed) ? parsed : new DateOnly(Today.Year, Today.Month, 1);
        // Last day of the month: the first of the next month minus one day, so the 31st in a
        // 31-day month and the 29th in a leap February.
        var end = m.AddMonths(1).AddDays(-1);
        // Keyed by date, which assumes one attendance row per day for this student. The summary is
        // computed from the same values the calendar shows.
        var days = await db.StudentAttendance.AsNoTracking()
            .Where(a => a.StudentId == me.Id && a.Date >= m && a.Date <= end)
            .ToDictionaryAsync(a => a.Date, a => a.Status, ct);

        return View(StudentViews + "Attendance.cshtml", new StudentAttendanceViewModel
        {
            Month = m,
            Days = days,
            Summary = AttendanceSummary.Of(days.Values)
        });
    }

    [Route("Parent/Child/{childId:int}/Fees")]
    public async Task<IActionResult> Fees(int childId, CancellationToken ct)
    {
        var me = await Child(childId, ct);
        if (me == null) return NotFound();
        Tabs(me, "Fees");

        // Cancelled invoices are hidden. The balance below counts only Unpaid and Partial invoices,
        // so a paid invoice is listed but adds nothing.
        var invoices = await db.FeeInvoices.AsNoTracking().Include(i => i.Lines)
            .Where(i => i.StudentId == me.Id && i.Status != InvoiceStatus.Cancelled)
            .OrderByDescending(i => i.Month).ToListAsync(ct);
        // The latest 50 payments across all of this child's invoices, found through the invoice's
        // student id, whatever the invoice's status.
        var payments = await db.FeePayments.AsNoTracking().Include(p => p.Invoice)
            .Where(p => p.Invoice.StudentId == me.Id)
            .OrderByDescending(p => p.Date).Take(50).ToListAsync(ct);

        return View(StudentViews + "Fees.cshtml", new StudentFeesViewModel
        {
            Invoices = invoices,
            Payments = payments,
            Balance = invoices.Where(i => i.Status is InvoiceStatus.Unpaid or InvoiceStatus.Partial).Sum(FeeCalculator.Balance)
        });
    }

    // The office's printed invoice and receipt pages, limited to this family's children.
    [Route("Parent/Child/{childId:int}/Invoice")]
    public async Task<IActionResult> Invoice(int childId, int id, CancellationToken ct)
    {
        // The child check and the invoice filter work together. An invoice id that belongs to
        // another child, or a child outside the family, gives null and so 404.
        var me = await Child(childId, ct);
        var invoice = me == null ? null : await db.FeeInvoices.AsNoTracking()
            .Include(i => i.Student).ThenInclude(s => s.Class).Include(i => i.Bank).Include(i => i.Lines)
            .FirstOrDefaultAsync(i => i.Id == id && i.StudentId == me.Id, ct);
        if (invoice == null) return NotFound();

        ViewData["Title"] = "Fee Invoice";
        // The admin print view takes a list of invoices, so the single invoice is wrapped in a
        // one-item list.
        return View("/Areas/Admin/Views/Fees/Print.cshtml", new List<FeeInvoice> { invoice });
    }

    [Route("Parent/Child/{childId:int}/Receipt")]
    public async Task<IActionResult> Receipt(int childId, int id, CancellationToken ct)
    {
        // As with Invoice, the payment must belong to an invoice of this child, or the result is
        // 404.
        var me = await Child(childId, ct);
        var payment = me == null ? null : await db.FeePayments.AsNoTracking().Include(p => p.Invoice).ThenInclude(i => i.Student).ThenInclude(s => s.Class)
            .FirstOrDefaultAsync(p => p.Id == id && p.Invoice.StudentId == me.Id, ct);
        if (payment == null) return NotFound();

        ViewData["Title"] = "Fee Receipt";
        return View("/Areas/Admin/Views/Fees/Receipt.cshtml", payment);
    }

    [Route("Parent/Child/{childId:int}/Homework")]
    public async Task<IActionResult> Homework(int childId, DateOnly? date, int? teacherId, int? subjectId, CancellationToken ct)
    {
        var me = await Child(childId, ct);
        if (me == null) return NotFound();
        Tabs(me, "Homework");
        // The filters pass straight through to StudentPortalData, which builds the model the
        // student homework view expects.
        return View(StudentViews + "Homework.cshtml", await data.HomeworkAsync(me, date, teacherId, subjectId, ct));
    }

    // The admission letter with the school's rules for students.
    [Route("Parent/Child/{childId:int}/AdmissionLetter")]
    public async Task<IActionResult> AdmissionLetter(int childId, [FromServices] LoginService logins, CancellationToken ct)
    {
        var me = await Child(childId, ct);
        if (me == null) return NotFound();
        ViewData["Title"] = "Admission Letter";
        // Settings are read from the first row, if any. With no row the rules are null.
        var setting = await db.SchoolSettings.AsNoTracking().FirstOrDefaultAsync(ct);
        ViewBag.Rules = setting?.StudentRules;
        // Built from the current request's scheme and host, so the link points at the address the
        // parent is using.
        ViewBag.PortalUrl = $"{Request.Scheme}://{Request.Host}/Account/Login";
        // DescribeAsync is given just this child's user id. A child without a login gets no
        // username, and an id missing from the result gives the default tuple's first item.
        ViewBag.Username = me.UserId == null ? null : (await logins.DescribeAsync([me.UserId])).GetValueOrDefault(me.UserId).Item1;
        return View("/Areas/Admin/Views/Students/AdmissionLetter.cshtml", me);
    }

    [Route("Parent/Child/{childId:int}/ReportCard")]
    public async Task<IActionResult> ReportCard(int childId, bool print, CancellationToken ct)
    {
        var me = await Child(childId, ct);
        if (me == null) return NotFound();
        Tabs(me, "ReportCard");
        return View(StudentViews + "ReportCard.cshtml", await data.ReportCardAsync(me, print, ct));
    }

    [Route("Parent/Child/{childId:int}/Tests")]
    public async Task<IActionResult> Tests(int childId, int? subjectId, DateOnly? from, DateOnly? to, CancellationToken ct)
    {
        var me = await Child(childId, ct);
        if (me == null) return NotFound();
        Tabs(me, "Tests");
        return View(StudentViews + "Tests.cshtml", await data.TestsAsync(me, subjectId, from, to, ct));
    }

    [Route("Parent/Child/{childId:int}/ExamResult")]
    public async Task<IActionResult> ExamResult(int childId, int? examId, CancellationToken ct)
    {
        var me = await Child(childId, ct);
        if (me == null) return NotFound();
        Tabs(me, "ExamResult");
        return View(StudentViews + "ExamResult.cshtml", await data.ExamResultAsync(me, examId, ct));
    }

    [Route("Parent/Child/{childId:int}/LiveClasses")]
    public async Task<IActionResult> LiveClasses(int childId, string? filter, DateOnly? day, CancellationToken ct)
    {
        var me = await Child(childId, ct);
        if (me == null) return NotFound();
        Tabs(me, "LiveClasses");
        return View(StudentViews + "LiveClasses.cshtml", await data.LiveClassesAsync(me, filter, day, ct));
    }

    // --- Results in one piece: exam results, class tests, behaviour and observations ------

    [Route("Parent/Child/{childId:int}/Results")]
    public async Task<IActionResult> Results(int childId, CancellationToken ct)
    {
        var me = await Child(childId, ct);
        if (me == null) return NotFound();
        Tabs(me, "Results");

        // The grade scale in sort order and the first fail-criteria row, or a default
        // FailCriteria, feed ResultCalculator for every exam below.
        var scale = await db.GradeScales.AsNoTracking().OrderBy(g => g.SortOrder).ToListAsync(ct);
        var criteria = await db.FailCriteria.AsNoTracking().FirstOrDefaultAsync(ct) ?? new FailCriteria();

        var marks = await db.ExamMarks.AsNoTracking().Include(m => m.Subject)
            .Where(m => m.StudentId == me.Id).ToListAsync(ct);

        var model = new StudentResultsViewModel();
        // One group per exam. For example, marks in two exams mean two Exams lookups and two
        // ExamSubjects lookups. An exam id with no matching exam row is skipped.
        foreach (var g in marks.GroupBy(m => m.ExamId))
        {
            var exam = await db.Exams.AsNoTracking().FirstOrDefaultAsync(e => e.Id == g.Key, ct);
            if (exam == null) continue;
            // Maximum marks are looked up for the class on the first mark in the group, so every
            // mark in one exam is treated as belonging to that class.
            var max = await db.ExamSubjects.AsNoTracking()
                .Where(s => s.ExamId == g.Key && s.ClassId == g.First().ClassId)
                .ToDictionaryAsync(s => s.SubjectId, s => s.TotalMarks, ct);
            // Only subjects with a configured maximum are kept. An absent student's mark goes in
            // as null rather than as the stored number.
            model.Exams.Add((exam,
                ResultCalculator.Compute(g.Where(m => max.ContainsKey(m.SubjectId))
                    .Select(m => new SubjectResult(m.Subject.Name, max[m.SubjectId], m.IsAbsent ? null : m.Marks)), scale, criteria)));
        }
        // Exams are added in grouping order, so they are sorted afterwards, newest start date
        // first.
        model.Exams = model.Exams.OrderByDescending(x => x.Item1.StartDate).ToList();

        model.Tests = await db.ClassTestMarks.AsNoTracking().Include(m => m.Test).ThenInclude(t => t.Subject)
            .Where(m => m.StudentId == me.Id)
            .OrderByDescending(m => m.Test.Date).Take(50).ToListAsync(ct);

        var traits = await db.TraitRatings.AsNoTracking().Include(r => r.Trait).Include(r => r.Exam)
            .Where(r => r.StudentId == me.Id).ToListAsync(ct);
        // Ratings are grouped per exam with the newest exam first, and within each exam ordered by
        // trait domain and then by trait sort order.
        model.Behaviour = traits.GroupBy(r => r.ExamId).OrderByDescending(g => g.First().Exam.StartDate)
            .Select(g => (g.First().Exam.Name,
                g.OrderBy(r => r.Trait.Domain).ThenBy(r => r.Trait.SortOrder).ToList())).ToList();

        // Only observations flagged for parents are shown, at most the latest 20.
        model.Observations = await db.Observations.AsNoTracking().Include(o => o.Teacher)
            .Where(o => o.StudentId == me.Id && o.VisibleToParents)
            .OrderByDescending(o => o.Date).Take(20).ToListAsync(ct);

        return View(StudentViews + "Results.cshtml", model);
    }

    [Route("Parent/Child/{childId:int}/Timetable")]
    public async Task<IActionResult> Timetable(int childId, CancellationToken ct)
    {
        var me = await Child(childId, ct);
        if (me == null) return NotFound();
        Tabs(me, "Timetable");

        // A child without a class gets an empty class name here.
        var model = new StudentTimetableViewModel
        {
            ClassName = me.Class?.Name ?? "",
            Days = TimetableRules.SchoolDays,
            Periods = await db.Periods.AsNoTracking().OrderBy(p => p.SortOrder).ToListAsync(ct)
        };
        // Every timetable cell for the child's class, keyed next by (day, period). Two cells
        // sharing a day and period would make ToDictionary throw.
        var cells = await db.Timetable.AsNoTracking().Include(t => t.Subject).Include(t => t.Teacher)
            .Where(t => t.ClassId == me.ClassId).ToListAsync(ct);
        model.Cells = cells.ToDictionary(t => (t.Day, t.PeriodId));
        return View(StudentViews + "Timetable.cshtml", model);
    }

    // --- Joining a child's live class ----------------------------------------------------

    [Route("Parent/Child/{childId:int}/Join/{id:int}")]
    public async Task<IActionResult> Join(int childId, int id, [FromServices] IConfiguration config, CancellationToken ct)
    {
        // The child is checked first, and then LiveClassForAsync decides whether this live class
        // is one the child can see. Either failing gives 404.
        var me = await Child(childId, ct);
        if (me == null) return NotFound();
        var live = await data.LiveClassForAsync(me, id, ct);
        if (live == null) return NotFound();

        // An external call opens at its own link.
        if (!live.UseBuiltInRoom) return Redirect(live.JoinUrl);

        // Ended built-in sessions go back to the child's live-class list, with the message carried
        // in TempData across the redirect.
        if (LiveRooms.HasEnded(live))
        {
            TempData["Error"] = "This live class has ended.";
            return Redirect($"/Parent/Child/{childId}/LiveClasses");
        }
        // The tuple passed below is the order the shared room view reads: the class, the room
        // domain from configuration, the display name, the return link and the end-session flag.
        ViewData["Title"] = live.Title;
        // The parent joins under the child's name marked as a parent, cannot end the session,
        // and leaving returns to the child's live classes.
        return View("/Views/Shared/LiveRoomPage.cshtml", (live, LiveRooms.Domain(config), me.Name + " (parent)", $"/Parent/Child/{childId}/LiveClasses", false));
    }

    // Sets the page title and the child's tab strip for the shared student views.
    private void Tabs(Student child, string current)
    {
        // The title combines the child's name with the label for the current tab.
        ViewData["Title"] = $"{child.Name} — {ChildTabs.Label(current)}";
        // The tab strip is built from the child's id, name, class name and the current tab, with
        // an empty class name when the child has none.
        ViewData["ChildTabs"] = new ChildTabs(child.Id, child.Name, child.Class?.Name ?? "", current);
        // The child id is also stored on its own, for the shared student views to use.
        ViewData["ChildId"] = child.Id;
    }
}
