/*
 * View models for the student portal pages. Controllers fill them, and views read them. Every list
 * starts empty, and attendance summaries start as AttendanceSummary.Empty, so a view can loop or
 * read totals without null checks when nothing was loaded. The few computed members derive
 * percentages and counts from the loaded lists. Each percentage is rounded to one decimal place,
 * and each returns 0 rather than dividing by zero.
 */
using System.ComponentModel.DataAnnotations;
using LMS.Application.Attendance;
using LMS.Application.Exams;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace LMS.Web.Areas.StudentPortal.Models;

public sealed class StudentHomeViewModel
{
    public Student? Student { get; set; }
    /// <summary>
    /// Defaults to the shared empty summary, so a student with no attendance this month still
    /// renders.
    /// </summary>
    public AttendanceSummary MonthAttendance { get; set; } = AttendanceSummary.Empty;
    public AttendanceStatus? TodayStatus { get; set; }
    public decimal FeeBalance { get; set; }
    public int OpenInvoices { get; set; }
    public int UnreadMessages { get; set; }
    public List<Homework> RecentHomework { get; set; } = [];
    public List<LiveClass> UpcomingLive { get; set; } = [];
    public List<TimetableEntry> TodayLessons { get; set; } = [];
    public StudentDashboardExtras Extras { get; set; } = new();
}

/// <summary>Things the parent wants on one screen: yesterday, tests, results, fees and siblings.</summary>
public sealed class StudentDashboardExtras
{
    /// <summary>What happened at school yesterday, if anything was recorded.</summary>
    public AttendanceStatus? YesterdayStatus { get; set; }

    /// <summary>All the class tests the child has sat, across every subject.</summary>
    public List<SubjectTestSummary> Tests { get; set; } = [];

    /// <summary>The latest figures for every exam, with the class average and standing.</summary>
    public List<ExamOutcome> Exams { get; set; } = [];

    /// <summary>The child's fee invoices.</summary>
    public List<FeeInvoice> Invoices { get; set; } = [];

    /// <summary>How many other children the family has at the school.</summary>
    public int Siblings { get; set; }

    /// <summary>Attendance over the school year.</summary>
    public AttendanceSummary Overall { get; set; } = AttendanceSummary.Empty;
}

/// <summary>One exam with the child's figures and the class it was a part of.</summary>
public sealed record ExamOutcome(Exam Exam, StudentResult Result, ClassComparison Class);

public sealed class StudentAttendanceViewModel
{
    public DateOnly Month { get; set; }
    /// <summary>
    /// Keyed by calendar date, so each day of the month holds at most one status. A day with no key
    /// has no recorded status.
    /// </summary>
    public Dictionary<DateOnly, AttendanceStatus> Days { get; set; } = [];
    public AttendanceSummary Summary { get; set; } = AttendanceSummary.Empty;
}

public sealed class StudentFeesViewModel
{
    public decimal Balance { get; set; }
    public List<FeeInvoice> Invoices { get; set; } = [];
    public List<FeePayment> Payments { get; set; } = [];
}

public sealed class StudentHomeworkViewModel
{
    public DateOnly? Date { get; set; }
    public int? TeacherId { get; set; }
    public int? SubjectId { get; set; }
    public List<SelectListItem> Teachers { get; set; } = [];
    public List<SelectListItem> Subjects { get; set; } = [];
    public List<Homework> Items { get; set; } = [];
}

public sealed class StudentLiveClassesViewModel
{
    public string Filter { get; set; } = "all";
    public List<LiveClass> All { get; set; } = [];
    public List<LiveClass> Items { get; set; } = [];
    public DateOnly? Day { get; set; }
    /// <summary>
    /// Counts over All rather than Items, so the per-day badges ignore the active filter. It
    /// compares only the date part of StartsOn: a class starting at 14:30 on 3 May counts for 3
    /// May.
    /// </summary>
    public int CountOn(DateOnly d) => this.All.Count(l => DateOnly.FromDateTime(l.StartsOn) == d);
    public int LiveNow { get; set; }
    public int Today { get; set; }
    public int Tomorrow { get; set; }
    public int Week { get; set; }
    public int Past { get; set; }
}

/// <summary>A child's marks and behaviour across one or all exams.</summary>
public sealed class StudentExamResultViewModel
{
    public Student? Student { get; set; }
    public int? ExamId { get; set; }
    public List<SelectListItem> Exams { get; set; } = [];
    public ExamOutcome? Outcome { get; set; }
    public List<TraitRating> Ratings { get; set; } = [];
    public AttendanceSummary? Attendance { get; set; }
}

public sealed record SubjectTestSummary(string Subject, int Tests, decimal TotalMarks, decimal Obtained)
{
    /// <summary>
    /// Zero total marks yields 0 instead of a division error. For example, 45 obtained out of 60
    /// gives 4500 / 60 = 75.0.
    /// </summary>
    public decimal Percent => TotalMarks == 0 ? 0 : Math.Round(Obtained * 100 / TotalMarks, 1);
}

public sealed class StudentTestsViewModel
{
    public int Total => Tests.Count;

    public decimal Average
    {
        get
        {
            // Absent entries and tests with no total are excluded. A missing mark on a non-absent
            // entry counts as 0 below.
            var marked = Tests.Where(x => !x.IsAbsent && x.Test.TotalMarks > 0).ToList();
            // This is a ratio of summed marks, not a mean of per-test percentages. For example,
            // 18/20 and 30/50 give 48 * 100 / 70 = 68.6, not 74.0.
            return marked.Count == 0 ? 0 : Math.Round(marked.Sum(x => x.Marks ?? 0) * 100 / marked.Sum(x => x.Test.TotalMarks), 1);
        }
    }

    /// <summary>
    /// Subjects with no tests are skipped. On equal percentages, the earlier subject in BySubject
    /// wins because OrderByDescending keeps input order. It is null when no subject has tests.
    /// </summary>
    public SubjectTestSummary? Best => BySubject.Where(s => s.Tests > 0).OrderByDescending(s => s.Percent).FirstOrDefault();

    public int ThisMonth
    {
        get
        {
            // Uses the server's local date to find the first of the current month. There is no
            // upper bound, so tests dated later this month or beyond are also counted.
            var month = new DateOnly(DateTime.Today.Year, DateTime.Today.Month, 1);
            return Tests.Count(t => t.Test.Date >= month);
        }
    }

    public int? SubjectId { get; set; }
    public DateOnly? From { get; set; }
    public DateOnly? To { get; set; }
    public List<SelectListItem> Subjects { get; set; } = [];
    public List<ClassTestMark> Tests { get; set; } = [];
    public List<SubjectTestSummary> BySubject { get; set; } = [];
}

/// <summary>Everything for a standard tick-sheet report card.</summary>
public sealed class StudentReportCardViewModel
{
    public Student? Student { get; set; }
    public List<ExamOutcome> Exams { get; set; } = [];
    public List<SubjectTestSummary> Tests { get; set; } = [];
    public AttendanceSummary Attendance { get; set; } = AttendanceSummary.Empty;
    /// <summary>Teacher ratings for the most recent exam.</summary>
    public List<TraitRating> Ratings { get; set; } = [];
    /// <summary>The exam those ratings are for, if there are any on record.</summary>
    public string? RatingsExam { get; set; }
    /// <summary>Observation notes kept about the student.</summary>
    public List<Observation> Observations { get; set; } = [];

    /// <summary>
    /// Each exam weighs the same regardless of its size. For example, exams at 80 and 65 give 72.5.
    /// </summary>
    public decimal OverallPercent => Exams.Count == 0 ? 0 : Math.Round(Exams.Average(e => e.Result.Percent), 1);

    public decimal RatingAverage(TraitDomain d)
    {
        var x = Ratings.Where(r => r.Trait.Domain == d).ToList();
        // Scores are averaged only within the requested domain and then cast to decimal for
        // rounding. A domain with no ratings shows 0.
        return x.Count == 0 ? 0 : Math.Round((decimal)x.Average(r => r.Score), 1);
    }

    public bool Print { get; set; }
}

public sealed class StudentResultsViewModel
{
    public List<(Exam Exam, StudentResult Result)> Exams { get; set; } = [];
    public List<ClassTestMark> Tests { get; set; } = [];
    public List<(string Exam, List<TraitRating> Ratings)> Behaviour { get; set; } = [];
    public List<Observation> Observations { get; set; } = [];
}

public sealed class StudentTimetableViewModel
{
    public string ClassName { get; set; } = string.Empty;
    public List<Period> Periods { get; set; } = [];
    public DayOfWeek[] Days { get; set; } = [];
    /// <summary>
    /// One entry per day and period. A slot with no key is a free period in the grid.
    /// </summary>
    public Dictionary<(DayOfWeek Day, int PeriodId), TimetableEntry> Cells { get; set; } = [];
}
