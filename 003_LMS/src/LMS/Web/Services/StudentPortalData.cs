using LMS.Application.Abstractions;
using LMS.Application.Attendance;
using LMS.Application.Exams;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.StudentPortal.Models;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Services;

/// <summary>
/// The child-facing compositions of the academic data itself —
/// the dashboard, the exam-result profile, the report card and the
/// long-list shapes.
/// </summary>
public sealed class StudentPortalData
{
    private readonly IAppDbContext _db;
    public StudentPortalData(IAppDbContext db) => _db = db;

    private static DateOnly Today => DateOnly.FromDateTime(DateTime.Today);

    // ───────────── helpers ─────────────

    /// <summary>The child's exam outcomes (latest exams first) — the
    /// per-exam figure the dashboard and the report card both read.
    /// This child's own row out of the class ranking; nothing of
    /// anyone else leaves the class.</summary>
    public async Task<List<ExamOutcome>> ExamOutcomesAsync(Student me, CancellationToken ct)
    {
        // One entry per exam-and-class pair the child has marks in. An exam sat in two classes
        // would yield two outcomes.
        var sat = await _db.ExamMarks.AsNoTracking()
            .Where(m => m.StudentId == me.Id)
            .Select(m => new { m.ExamId, m.ClassId })
            .Distinct()
            .ToListAsync(ct);
        var outcomes = new List<ExamOutcome>();
        foreach (var x in sat)
        {
            var exam = await _db.Exams.AsNoTracking().FirstOrDefaultAsync(e => e.Id == x.ExamId, ct);
            // An exam row that no longer exists is skipped, not reported.
            if (exam is null) continue;
            var ranking = await ClassResults.ComputeAsync(_db, [exam], x.ClassId, ct);
            var mine = ranking.FirstOrDefault(c => c.StudentId == me.Id);
            // A child missing from his own class ranking is skipped, so the list may be shorter
            // than the number of exams sat.
            if (mine is null) continue;
            outcomes.Add(new ExamOutcome(exam, mine.Result, ClassResults.Compare(ranking, me.Id)));
        }
        // Newest start date first. Exam id breaks ties, so exams sharing a start date keep a
        // stable order.
        return outcomes.OrderByDescending(e => e.Exam.StartDate).ThenByDescending(e => e.Exam.Id).ToList();
    }

    /// <summary>Test marks grouped by subject — count, and the honest
    /// score fraction (earned marks of the per-subject maximum).
    /// Absent counts increase the test count but contribute no
    /// marks.</summary>
    public async Task<List<SubjectTestSummary>> TestsBySubjectAsync(
        Student me, CancellationToken ct)
    {
        // Only subjects of the child's current class appear. Tests in subjects of any earlier
        // class are not summed here.
        var subject = await _db.Subjects.AsNoTracking()
            .Where(s => s.ClassId == me.ClassId)
            .OrderBy(s => s.SortOrder).ThenBy(s => s.Name)
            .Select(s => new { s.Id, s.Name })
            .ToListAsync(ct);
        var marks = await _db.ClassTestMarks.AsNoTracking()
            .Include(m => m.Test)
            .Where(m => m.StudentId == me.Id)
            .ToListAsync(ct);
        return subject
            .Select(s =>
            {
                var m = marks.Where(x => x.Test.SubjectId == s.Id).ToList();
                // Example: two tests of 20 and 30 marks, scored 15 and absent, give count 2,
                // maximum 50 and earned 15. A mark left null also counts as 0.
                return new SubjectTestSummary(s.Name, m.Count,
                    m.Sum(x => x.Test.TotalMarks),
                    m.Sum(x => x.IsAbsent ? 0m : x.Marks ?? 0m));
            })
            .ToList();
    }

    // ───────────── dashboard ─────────────

    /// <summary>The child dashboard: overall attendance and yesterday's
    /// status, latest exam outcome(s), siblings/fee summary, test
    /// counts.</summary>
    public async Task<StudentDashboardExtras> DashboardAsync(Student me, CancellationToken ct)
    {
        var today = Today;
        // Yesterday is the calendar day before the server's local date, and weekends are not
        // skipped. With no row for that day the status stays null.
        var yesterday = today.AddDays(-1);
        var history = await _db.StudentAttendance.AsNoTracking()
            .Where(a => a.StudentId == me.Id)
            .Select(a => a.Status)
            .ToListAsync(ct);
        var summary = new StudentDashboardExtras
        {
            Overall = AttendanceSummary.Of(history),
            YesterdayStatus = (await _db.StudentAttendance.AsNoTracking()
                .FirstOrDefaultAsync(a => a.StudentId == me.Id && a.Date == yesterday, ct))?.Status,
        };
        summary.Tests = await TestsBySubjectAsync(me, ct);
        var exams = await ExamOutcomesAsync(me, ct);
        // Only the three most recent outcomes are shown, in the order ExamOutcomesAsync returns
        // them.
        summary.Exams = exams.Take(3).ToList();
        // Cancelled invoices are left out. The six latest months are kept, newest first.
        summary.Invoices = await _db.FeeInvoices.AsNoTracking()
            .Where(i => i.StudentId == me.Id && i.Status != InvoiceStatus.Cancelled)
            .OrderByDescending(i => i.Month).Take(6).ToListAsync(ct);
        // Siblings are other students with the same family id. A child with no family id has 0 and
        // no query is run.
        summary.Siblings = me.FamilyId is null ? 0 : await _db.Students
            .CountAsync(s => s.FamilyId == me.FamilyId && s.Id != me.Id, ct);
        return summary;
    }

    // ───────────── exam result profile ─────────────

    /// <summary>The child's own past exam profile for an exam sat
    /// by him: per-subject marks, rank + percent, attendance behind
    /// it, and the trait ratings given for that exam.</summary>
    public async Task<StudentExamResultViewModel> ExamResultAsync(
        Student me, int? examId, CancellationToken ct)
    {
        var sat = await _db.ExamMarks.AsNoTracking().Where(m => m.StudentId == me.Id)
            .Select(m => m.ExamId).Distinct().ToListAsync(ct);
        var model = new StudentExamResultViewModel
        {
            Student = me,
            ExamId = examId,
            Exams = await _db.Exams.AsNoTracking()
                .Where(e => sat.Contains(e.Id))
                .OrderByDescending(e => e.StartDate)
                .Select(e => new SelectListItem(e.Name, e.Id.ToString()))
                .ToListAsync(ct),
        };
        // An exam the child has no marks for, or no exam id, returns only the picker. This keeps
        // other exams' results off the page even when their id is guessed.
        if (examId is not { } id || !sat.Contains(id)) return model;
        var exam = await _db.Exams.AsNoTracking().FirstAsync(e => e.Id == id, ct);
        // The class is taken from the child's marks row for this exam, not from his current class.
        // A child who has since moved class is ranked among the classmates he sat with.
        var classId = await _db.ExamMarks.AsNoTracking()
            .Where(m => m.StudentId == me.Id && m.ExamId == id)
            .Select(m => m.ClassId)
            .FirstAsync(ct);
        var classResults = await ClassResults.ComputeAsync(_db, [exam], classId, ct);
        var myClassResult = classResults.FirstOrDefault(c => c.StudentId == me.Id);
        // A marks row can exist while the class ranking has no entry for this child. In that case
        // the page shows the empty state rather than a partial outcome.
        if (myClassResult is null) return model;            // marks row mismatch — render the empty state honestly
        model.Outcome = new ExamOutcome(exam, myClassResult.Result,
            ClassResults.Compare(classResults, me.Id));
        // attendance window runs from 3 months before the exam's
        // start to the exam's end
        var ok = await _db.StudentAttendance.AsNoTracking()
            .Where(a => a.StudentId == me.Id && a.Date >= exam.StartDate.AddMonths(-3) && a.Date <= exam.EndDate)
            .Select(a => a.Status).ToListAsync(ct);
        // Null rather than an empty summary when no attendance falls in the window, so the view
        // can tell "no data" from zero percent.
        model.Attendance = ok.Count > 0 ? AttendanceSummary.Of(ok) : null;
        model.Ratings = await _db.TraitRatings.AsNoTracking()
            .Include(r => r.Trait)
            .Where(r => r.StudentId == me.Id && r.ExamId == id)
            .OrderBy(r => r.Trait.Domain).ThenBy(r => r.Trait.SortOrder)
            .ToListAsync(ct);
        return model;
    }

    /// <summary>The page-centric report card. <paramref name="forPrint"/>
    /// is passed on to the view. Built from the child's own data
    /// only.</summary>
    public async Task<StudentReportCardViewModel> ReportCardAsync(
        Student me, bool forPrint, CancellationToken ct)
    {
        // the report card's qualitative section shows the most
        // recent rated exam
        var ratings = await _db.TraitRatings.AsNoTracking()
            .Include(r => r.Trait)
            .Include(r => r.Exam)
            .Where(r => r.StudentId == me.Id)
            .ToListAsync(ct);
        // Ratings are grouped per exam, and the group whose exam started latest is shown. With no
        // ratings, RatingsExam is null and the list is empty.
        var latest = ratings.GroupBy(r => r.ExamId).OrderByDescending(g => g.First().Exam.StartDate).FirstOrDefault();
        var model = new StudentReportCardViewModel
        {
            Student = me,
            Print = forPrint,
            Attendance = AttendanceSummary.Of(await _db.StudentAttendance.AsNoTracking()
                .Where(a => a.StudentId == me.Id).Select(a => a.Status).ToListAsync(ct)),
            Exams = await ExamOutcomesAsync(me, ct),
            Tests = await TestsBySubjectAsync(me, ct),
            RatingsExam = latest?.First().Exam.Name,
            Ratings = latest?.OrderBy(r => r.Trait.Domain).ThenBy(r => r.Trait.SortOrder).ToList() ?? new(),
        };
        // the parent-visible notes — the ten most recent
        model.Observations = await _db.Observations.AsNoTracking()
            .Include(o => o.Teacher)
            .Where(o => o.StudentId == me.Id && o.VisibleToParents)
            .OrderByDescending(o => o.Date)
            .Take(10)
            .ToListAsync(ct);
        return model;
    }

    // ───────────── tests ─────────────

    /// <summary>Time-period test list, newest first, optionally for
    /// one subject.</summary>
    public async Task<StudentTestsViewModel> TestsAsync(
        Student me, int? subjectId, DateOnly? from, DateOnly? to, CancellationToken ct)
    {
        var q = _db.ClassTestMarks.AsNoTracking()
            .Include(m => m.Test).ThenInclude(t => t.Subject)
            .Where(m => m.StudentId == me.Id);
        if (subjectId is { } sid) q = q.Where(m => m.Test.SubjectId == sid);
        if (from is { } f) q = q.Where(m => m.Test.Date >= f);
        if (to is { } t) q = q.Where(m => m.Test.Date <= t);
        // The per-subject summary below is built from these same filtered marks. Unlike the
        // dashboard, it reflects the chosen subject and dates and groups by subject name.
        var marks = await q.OrderByDescending(m => m.Test.Date).ToListAsync(ct);
        var model = new StudentTestsViewModel
        {
            SubjectId = subjectId, From = from, To = to, Tests = marks,
            Subjects = await _db.Subjects.AsNoTracking()
                .Where(s => s.ClassId == me.ClassId)
                .OrderBy(s => s.SortOrder).ThenBy(s => s.Name)
                .Select(s => new SelectListItem(s.Name, s.Id.ToString()))
                .ToListAsync(ct),
            BySubject = marks.GroupBy(m => m.Test.Subject.Name).OrderBy(g => g.Key)
                .Select(g => new SubjectTestSummary(g.Key, g.Count(),
                    g.Sum(m => m.Test.TotalMarks),
                    g.Sum(m => m.IsAbsent ? 0m : m.Marks ?? 0m))).ToList()
        };
        return model;
    }

    // ───────────── homework ─────────────

    /// <summary>Recent homework for the class, with optional date /
    /// teacher / subject cascade.</summary>
    public async Task<StudentHomeworkViewModel> HomeworkAsync(
        Student me, DateOnly? date, int? teacherId, int? subjectId, CancellationToken ct)
    {
        // a picked day shows both the homework set on it and the
        // homework due on it
        var q = _db.Homework.AsNoTracking()
            .Include(h => h.Subject).Include(h => h.Teacher)
            .Where(h => h.ClassId == me.ClassId);
        // Both bounds are optional and inclusive on the test date; here a picked date matches
        // either the set date or the due date.
        if (date is { } d) q = q.Where(h => h.Date == d || h.DueDate == d);
        if (teacherId is { } tid) q = q.Where(h => h.TeacherId == tid);
        if (subjectId is { } sid) q = q.Where(h => h.SubjectId == sid);
        // At most 100 items, newest set date first.
        var items = await q.OrderByDescending(h => h.Date).Take(100).ToListAsync(ct);
        // distinct teachers + subjects from the full class list (so the
        // filter dropdowns don't shrink with the picked day/teacher).
        var all = _db.Homework.AsNoTracking().Where(h => h.ClassId == me.ClassId);
        // The options come from the class's homework, not from the filtered items. A teacher or
        // subject only appears here once some homework for this class uses it.
        var teachers = await all.Where(h => h.Teacher != null).Select(h => h.Teacher!).Distinct()
            .OrderBy(t => t.Name)
            .Select(t => new SelectListItem(t.Name, t.Id.ToString()))
            .ToListAsync(ct);
        var subjects = await all.Select(h => h.Subject).Distinct()
            .OrderBy(s => s.Name)
            .Select(s => new SelectListItem(s.Name, s.Id.ToString()))
            .ToListAsync(ct);
        return new StudentHomeworkViewModel
        {
            Date = date,
            TeacherId = teacherId,
            SubjectId = subjectId,
            Items = items,
            Teachers = teachers,
            Subjects = subjects
        };
    }

    // ───────────── live classes ─────────────

    /// <summary>One live class, if the child is the addressee of it
    /// (everyone, his class, or only him).</summary>
    public async Task<LiveClass?> LiveClassForAsync(Student me, int id, CancellationToken ct)
    {
        var l = await _db.LiveClasses.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id, ct);
        if (l is null) return null;
        // The audience rule must stay identical to the one in LiveClassesAsync. Otherwise a class
        // listed for the child could fail to open, or one not listed could open by id.
        var addressed = l.Audience == LiveClassAudience.AllStudents
            || l.Audience == LiveClassAudience.SpecificClass && l.ClassId == me.ClassId
            || l.Audience == LiveClassAudience.SpecificStudent && l.StudentId == me.Id;
        return addressed ? l : null;
    }

    /// <summary>Live classes the child's class (or only him) was offered.
    /// Filter segments — all · today · tomorrow · this week · past —
    /// plus a day-pin so a week-view grid can open the same page
    /// and land on the day the child tapped.</summary>
    public async Task<StudentLiveClassesViewModel> LiveClassesAsync(
        Student me, string? filter, DateOnly? day, CancellationToken ct)
    {
        // Every live class is loaded and the audience is filtered in memory. The segment counts
        // and item lists are then all computed from the same list.
        var all = await _db.LiveClasses.AsNoTracking()
            .Include(l => l.Employee)
            .OrderBy(l => l.StartsOn).ToListAsync(ct);
        var mine = all.Where(l =>
            l.Audience == LiveClassAudience.AllStudents
            || l.Audience == LiveClassAudience.SpecificClass && l.ClassId == me.ClassId
            || l.Audience == LiveClassAudience.SpecificStudent && l.StudentId == me.Id).ToList();

        // Local clock time is used throughout, matching how StartsOn is compared. A class is live
        // from its start through start plus DurationMinutes inclusive. At that last minute it
        // counts as live but not past.
        var now = DateTime.Now;
        var today = now.Date;
        // The week window is [today, today + 7 days), so a class starting at midnight seven days
        // out is excluded.
        var weekEnd = today.AddDays(7);

        // A pinned day always wins over the filter and forces "day". The filter is lower-cased, so
        // "Today" and "today" pick the same segment. An unknown filter string falls through to the
        // "all" ordering.
        var model = new StudentLiveClassesViewModel
        {
            Filter = day is { } ? "day" : (filter ?? "all").ToLowerInvariant(),
            Day = day,
            All = mine,
            LiveNow = mine.Count(l => l.StartsOn <= now && l.StartsOn.AddMinutes(l.DurationMinutes) >= now),
            Today = mine.Count(l => l.StartsOn.Date == today),
            Tomorrow = mine.Count(l => l.StartsOn.Date == today.AddDays(1)),
            Week = mine.Count(l => l.StartsOn >= today && l.StartsOn < weekEnd),
            Past = mine.Count(l => l.StartsOn.AddMinutes(l.DurationMinutes) < now),
        };

        // selected segment → items
        model.Items = model.Filter switch
        {
            "day" => mine.Where(l => DateOnly.FromDateTime(l.StartsOn) == day).ToList(),
            "today" => mine.Where(l => l.StartsOn.Date == today).ToList(),
            "tomorrow" => mine.Where(l => l.StartsOn.Date == today.AddDays(1)).ToList(),
            "week" => mine.Where(l => l.StartsOn >= today && l.StartsOn < weekEnd).ToList(),
            "past" => mine.Where(l => l.StartsOn.AddMinutes(l.DurationMinutes) < now)
                .OrderByDescending(l => l.StartsOn).ToList(),
            _ => mine.Where(l => l.StartsOn.AddMinutes(l.DurationMinutes) >= now)
                   .Concat(mine.Where(l => l.StartsOn.AddMinutes(l.DurationMinutes) < now)
                   .OrderByDescending(l => l.StartsOn)).ToList(),
        };
        // Items follow the filter: "day" keeps classes starting on the pinned date. "today" and
        // "tomorrow" go by calendar date. "week" covers today through the sixth day after. "past"
        // lists classes already finished, newest first. Any other value, "all" included, lists
        // classes not yet over in start order, then finished ones newest first.
        return model;
    }
}
