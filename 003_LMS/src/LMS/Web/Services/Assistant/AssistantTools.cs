/*
 * Exposes school data queries and SMS drafting as AI function tools for a chat assistant. Build
 * wraps each method with AIFunctionFactory, giving it the name and description the model sees, and
 * registers it only when the caller's permission check passes. Query tools read the database
 * without change tracking and return anonymous objects, which Serialize turns into camelCase JSON.
 * ShowChart and the draft methods return a small result to the model and also store charts or a
 * pending SMS action on the shared turn object.
 */
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Services.Assistant;

public sealed partial class AssistantTools
{
    /// <summary>
    /// Returns counts per day and status for staff or for students. The student report also
    /// includes totals per class, and classId narrows it to one class.
    /// </summary>
    public async Task<object> GetAttendanceReportAsync(
        string who, string? from, string? to, int? classId, CancellationToken ct)
    {
        // With no dates given, end is today and start is six days earlier, giving a seven-day
        // window that includes both ends.
        var end = ParseDate(to) ?? Today;
        var start = ParseDate(from) ?? end.AddDays(-6);
        // Reversed bounds are swapped rather than rejected.
        if (start > end) (start, end) = (end, start);
        // Caps the window at 93 days inclusive. For example, a 120-day span keeps end and moves
        // start to end minus 92 days.
        if (end.DayNumber - start.DayNumber > 92) start = end.AddDays(-92);

        // Any other value, including null, falls through to the student report.
        if (string.Equals(who, "staff", StringComparison.OrdinalIgnoreCase))
        {
            // Staff attendance is company-wide by design — no class scope.
            var staffRows = await db.EmployeeAttendance.AsNoTracking()
                .Where(a => a.Date >= start && a.Date <= end)
                .GroupBy(a => new { a.Date, a.Status })
                .Select(g => new { g.Key.Date, g.Key.Status, Count = g.Count() })
                .ToListAsync(ct);

            return new
            {
                from = start, to = end, who = "staff",
                perDay = PerDay(staffRows.Select(s => (s.Date, s.Status, s.Count))),
            };
        }

        // This is still an unexecuted query. Both aggregates below reuse it, and each sends its
        // own database query.
        var rows = db.StudentAttendance.AsNoTracking()
            .Where(a => a.Date >= start && a.Date <= end);
        if (classId.HasValue) rows = rows.Where(a => a.ClassId == classId.Value);

        var summary = await rows
            .GroupBy(a => new { a.Date, a.Status })
            .Select(g => new { g.Key.Date, g.Key.Status, Count = g.Count() })
            .ToListAsync(ct);
        // Groups by class name, so two classes with the same name are merged into one entry.
        var byClass = await rows
            .GroupBy(a => new { Class = a.Class.Name, a.Status })
            .Select(g => new { g.Key.Class, g.Key.Status, Count = g.Count() })
            .ToListAsync(ct);

        // Each class column sums the counts of one status. The Leave status is reported as
        // Excused.
        return new
        {
            from = start, to = end, who = "students",
            note = "Only days on which attendance was marked appear.",
            perDay = PerDay(summary.Select(s => (s.Date, s.Status, s.Count))),
            classBreakdown = byClass.GroupBy(x => x.Class).OrderBy(g => g.Key)
                .Select(g => new
                {
                    @class = g.Key,
                    Present = g.Where(x => x.Status == AttendanceStatus.Present).Sum(x => x.Count),
                    Late = g.Where(x => x.Status == AttendanceStatus.Late).Sum(x => x.Count),
                    Excused = g.Where(x => x.Status == AttendanceStatus.Leave).Sum(x => x.Count),
                    Absent = g.Where(x => x.Status == AttendanceStatus.Absent).Sum(x => x.Count),
                }),
        };
    }
}

public sealed partial class AssistantTools
{
    /// <summary>
    /// Web defaults give camelCase property names when writing and case-insensitive matching when
    /// reading.
    /// </summary>
    private static readonly System.Text.Json.JsonSerializerOptions Json = new(System.Text.Json.JsonSerializerDefaults.Web);

    public static string Serialize(object value) => System.Text.Json.JsonSerializer.Serialize(value, Json);

    /// <summary>
    /// A null string yields default, which is null for reference types, instead of calling the
    /// serializer.
    /// </summary>
    public static T? Deserialize<T>(string? json) => json is null ? default : System.Text.Json.JsonSerializer.Deserialize<T>(json, Json);

    /// <summary>
    /// Uses the server's local date, so "today" follows the host clock.
    /// </summary>
    private static DateOnly Today => DateOnly.FromDateTime(DateTime.Today);

    /// <summary>A yyyy-MM-dd date (or any invariant date); null when missing or unreadable.</summary>
    private static DateOnly? ParseDate(string? s) =>
        DateOnly.TryParse(s, System.Globalization.CultureInfo.InvariantCulture, out var d) ? d : null;

    /// <summary>The first of the month named by "yyyy-MM" or by any date in it; null when unreadable.</summary>
    private static DateOnly? ParseMonth(string? s) =>
        DateOnly.TryParseExact(s, "yyyy-MM", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var m) ? m
        : ParseDate(s) is { } d ? new DateOnly(d.Year, d.Month, 1) : null;

    /// <summary>Daily counts per status, oldest day first.</summary>
    private static object PerDay(IEnumerable<(DateOnly Date, AttendanceStatus Status, int Count)> rows) =>
        rows.GroupBy(r => r.Date).OrderBy(g => g.Key)
            .Select(g => new { date = g.Key.ToString("yyyy-MM-dd"), counts = g.ToDictionary(x => x.Status.ToString(), x => x.Count) })
            .ToList();

    /// <summary>The tools this caller may use: each data tool needs the View permission of its module.</summary>
    public IList<Microsoft.Extensions.AI.AITool> Build()
    {
        var tools = new List<Microsoft.Extensions.AI.AITool>();
        // A tool that is not allowed is never added, so the model never sees it and cannot call
        // it.
        void Add(bool allowed, Delegate fn, string name, string description)
        {
            if (allowed) tools.Add(Microsoft.Extensions.AI.AIFunctionFactory.Create(fn, name, description));
        }
        Add(hasPermission(Permissions.Dashboard.View), GetSchoolOverviewAsync, "get_school_overview",
            "Today's snapshot of the school: students by status, today's attendance, employees, classes and (if permitted) this month's fees.");
        Add(hasPermission(Permissions.Attendance.View), GetAttendanceReportAsync, "get_attendance_report",
            "Attendance per day between from and to (yyyy-MM-dd). who is \"students\" or \"staff\"; classId narrows students to one class.");
        Add(hasPermission(Permissions.Exams.View), ListExamsAsync, "list_exams", "The latest exams with their ids and dates.");
        Add(hasPermission(Permissions.Exams.View), GetExamResultsAsync, "get_exam_results", "Average percentages per class and subject for one exam id.");
        Add(hasPermission(Permissions.Fees.View), GetDefaulterStudentsAsync, "get_defaulter_students",
            "Students with unpaid fee invoices, largest balance first; optional classId and month (yyyy-MM); limit caps the list.");
        Add(hasPermission(Permissions.Fees.View), FeeBillingLast12Months, "get_fee_billing",
            "Billed, collected and outstanding fees per month for up to 12 months ending upToMonth (yyyy-MM), and per class for the last month.");
        Add(hasPermission(Permissions.Students.View), SearchStudents, "search_students",
            "Find students by name or registration number; optional classId and status (Active, Inactive, Left, Graduated).");
        Add(hasPermission(Permissions.Classes.View), ListClassesAsync, "list_classes", "Every class with its id, monthly fee, active students and class teacher.");
        // Added without any permission check, because it only draws data the model already
        // supplied.
        Add(true, ShowChart, "show_chart",
            "Show a chart under the reply. type is \"bar\", \"line\" or \"pie\"; labels are the x-axis; each series has one value per label.");
        Add(hasPermission(Permissions.Messaging.Manage), DraftSmsAsync, "draft_sms",
            "Prepare (not send) an SMS. audience is \"all\" (every student's guardian), \"class\" (needs classId) or \"staff\". The message may use {placeholders}.");
        // Needs both permissions, because it reads defaulter data and also prepares messages.
        Add(hasPermission(Permissions.Messaging.Manage) && hasPermission(Permissions.Fees.View), DraftFeeRemindersAsync, "draft_fee_reminders",
            "Prepare (not send) pending-fee reminders to defaulters' guardians, optionally for one classId, using the school's Fee Reminder template unless a message is given.");
        return tools;
    }

    private object ShowChart(string title, string type, string[] labels, ChartSeries[] series)
    {
        // Appends to the turn's chart list, so several calls in one turn produce several charts.
        turn.Charts.Add(new AssistantChart(title, type, labels, series));
        return new { shown = true };
    }

    private async Task<object> DraftSmsAsync(string audience, string message, int? classId = null, CancellationToken ct = default)
    {
        // Trims and lowercases the audience. For example, " Class " becomes "class", while null or
        // an unknown value becomes "all".
        audience = audience?.Trim().ToLowerInvariant() switch { "class" => "class", "staff" => "staff", _ => "all" };
        if (audience == "class" && classId is null) return new { error = "A class message needs the classId." };
        // A classId is passed on only for the class audience. For "all", any classId the model
        // sends is ignored.
        var recipients = audience == "staff" ? await broadcaster.StaffAsync(ct)
            : await broadcaster.StudentsAsync(audience == "class" ? classId : null, ct);
        return await DraftAsync(AssistantSmsAction.SmsKind, audience, audience == "class" ? classId : null, message, recipients, ct);
    }

    private async Task<object> DraftFeeRemindersAsync(int? classId = null, string? message = null, CancellationToken ct = default)
    {
        // A blank message falls back to the stored Fee Reminder template.
        message = string.IsNullOrWhiteSpace(message) ? await broadcaster.FeeReminderTemplateAsync(ct) : message;
        if (string.IsNullOrWhiteSpace(message)) return new { error = "There is no Fee Reminder template; give the message text." };
        var recipients = await broadcaster.FeeDefaultersAsync(classId, ct);
        // The audience label comes from classId alone: "class" when it is set, otherwise "all".
        return await DraftAsync(AssistantSmsAction.FeeReminderKind, classId is null ? "all" : "class", classId, message, recipients, ct);
    }

    /// <summary>Attaches the draft to this turn; the user confirms it before anything is sent.</summary>
    private async Task<object> DraftAsync(string kind, string audience, int? classId, string message, List<SmsRecipient> recipients, CancellationToken ct)
    {
        // className stays null when no class matches the id.
        var className = classId is null ? null : await db.Classes.AsNoTracking().Where(c => c.Id == classId).Select(c => c.Name).FirstOrDefaultAsync(ct);
        // The preview fills placeholders with the first recipient's values. With no recipients,
        // the raw message is shown with its placeholders unfilled.
        var preview = recipients.Count == 0 ? message
            : LMS.Application.Communication.TemplateRenderer.Render(message, recipients[0].Values);
        // Replaces any action already set on this turn, so only the last draft in a turn remains.
        turn.Action = new AssistantSmsAction(kind, audience, classId, className, message, recipients.Count, preview);
        // Gives the model the recipient count and preview so it can describe the draft in its
        // reply.
        return new { drafted = true, recipients = recipients.Count, preview };
    }
}
