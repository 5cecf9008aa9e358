using LMS.Application.Abstractions;
using LMS.Application.Communication;
using LMS.Application.Fees;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Services;

/// <summary>
/// Turns an audience into a list of SMS recipients and sends one message each.
/// </summary>
public sealed class SmsBroadcaster
{
    private readonly IAppDbContext _db;
    private readonly ISmsSender _sender;

    public SmsBroadcaster(IAppDbContext db, ISmsSender sender)
    {
        _db = db;
        _sender = sender;
    }

    public string ProviderName => _sender.ProviderName;

    /// <summary>
    /// Active students, optionally narrowed to one class. Each recipient carries the
    /// template values a message can reference, so the body is personalised per number.
    /// </summary>
    public async Task<List<SmsRecipient>> StudentsAsync(int? classId, CancellationToken ct = default)
    {
        // The school name and date are read once, so every recipient in one list gets the same
        // values.
        var school = await SchoolNameAsync(ct);
        var today = Today();

        var query = _db.Students.AsNoTracking()
            .Include(s => s.Class)
            .Where(s => s.Status == StudentStatus.Active);
        // A null classId means every class.
        if (classId.HasValue) query = query.Where(s => s.ClassId == classId);

        var students = await query.ToListAsync(ct);
        // Students with no usable number after normalisation are dropped rather than sent a blank,
        // so the list can be shorter than the query result. The guardian phone wins whenever it is
        // set, and the father's mobile is only the fallback.
        return students
            .Select(s => new { s, number = PhoneNumbers.Normalize(s.GuardianPhone ?? s.Father.Mobile) })
            .Where(x => x.number is not null)
            .Select(x => new SmsRecipient(x.number!, x.s.Name, new Dictionary<string, string?>
            {
                ["Name"] = x.s.Name,
                ["Class"] = x.s.Class?.Name,
                ["School"] = school,
                ["Date"] = today,
            }))
            .ToList();
    }

    /// <summary>
    /// Every active employee, teaching and non-teaching. Students already have
    /// a guardian-contact rule; staff numbers live on the employee record.
    /// </summary>
    public async Task<List<SmsRecipient>> StaffAsync(CancellationToken ct = default)
    {
        var school = await SchoolNameAsync(ct);
        var today = Today();

        var staff = await _db.Employees.AsNoTracking()
            .Where(e => e.Status == EmployeeStatus.Active)
            .ToListAsync(ct);

        return staff
            .Select(e => new { e, number = PhoneNumbers.Normalize(e.Mobile) })
            .Where(x => x.number is not null)
            .Select(x => new SmsRecipient(x.number!, x.e.Name, new Dictionary<string, string?>
            {
                ["Name"] = x.e.Name,
                ["School"] = school,
                ["Date"] = today,
            }))
            .ToList();
    }

    /// <summary>
    /// Students with an outstanding balance. One reminder per student, even
    /// when the student has several invoices open — the message reports the
    /// student's total, not a line per invoice.
    /// </summary>
    public async Task<List<SmsRecipient>> FeeDefaultersAsync(int? classId, CancellationToken ct = default)
    {
        var school = await SchoolNameAsync(ct);

        var query = _db.FeeInvoices.AsNoTracking()
            .Include(i => i.Student).ThenInclude(s => s.Class)
            .Where(i => i.Status == InvoiceStatus.Unpaid || i.Status == InvoiceStatus.Partial);
        if (classId.HasValue) query = query.Where(i => i.Student.ClassId == classId);

        var invoices = await query.ToListAsync(ct);

        return invoices
            .GroupBy(i => i.StudentId)
            .Select(g =>
            {
                // Every invoice in a group belongs to the same student, so the first one stands
                // for all of them.
                var student = g.First().Student;
                var number = PhoneNumbers.Normalize(student.GuardianPhone ?? student.Father.Mobile);
                // Returning null here keeps the projection simple; the nulls are filtered out
                // below.
                if (number is null) return null;

                // Balances of all open invoices add up to one figure. For example, 1500 and 2500
                // give 4000, which "N0" renders with no decimals and with the current culture's
                // group separator.
                var balance = g.Sum(FeeCalculator.Balance);
                // The soonest unpaid due date is the one that has been overlooked the
                // longest, so it is the one a reminder should name.
                var oldest = g.OrderBy(i => i.DueDate).First();
                return new SmsRecipient(number, student.Name, new Dictionary<string, string?>
                {
                    ["Name"] = student.Name,
                    ["Class"] = student.Class?.Name,
                    ["Amount"] = balance.ToString("N0"),
                    ["Month"] = string.Join(", ", g.OrderBy(i => i.Month).Select(i => i.Month.ToString("MMM yyyy"))),
                    ["DueDate"] = oldest.DueDate.ToString("dd MMM yyyy"),
                    ["School"] = school,
                });
            })
            .Where(r => r is not null)
            .Select(r => r!)
            .ToList();
    }

    /// <summary>The fee-reminder template's body, or <c>null</c> when it is missing.</summary>
    public async Task<string?> FeeReminderTemplateAsync(CancellationToken ct = default) =>
        (await _db.SmsTemplates.AsNoTracking().FirstOrDefaultAsync(t => t.Name == "Fee Reminder", ct))?.Body;

    /// <summary>
    /// Sends <paramref name="template"/> to every recipient in turn, logging each one.
    /// A gateway failure on one number does not stop the rest — the delivery log shows
    /// exactly which numbers went and which did not.
    /// </summary>
    public async Task<(int Sent, int Failed)> SendAllAsync(
        IReadOnlyList<SmsRecipient> recipients, string template, string? purpose, CancellationToken ct = default)
    {
        var sent = 0;
        var failed = 0;

        foreach (var r in recipients)
        {
            // Personalise per recipient first.
            var body = TemplateRenderer.Render(template, r.Values).Trim();

            var row = new SmsMessage
            {
                ToNumber = r.Number,
                ToName = r.Name,
                Body = body,
                Purpose = purpose,
            };

            // The row's outcome fields come from this result, so the row is only added once the
            // gateway has answered.
            var result = await _sender.SendAsync(r.Number, body, ct);
            // The configured sender knows its provider only once it has sent.
            row.Provider = _sender.ProviderName;
            row.Status = result.Succeeded ? SmsStatus.Sent : SmsStatus.Failed;
            row.ProviderMessageId = result.ProviderMessageId;
            row.Error = result.Error;
            // SentOn stays null for failures and is recorded in UTC when set.
            row.SentOn = result.Succeeded ? DateTime.UtcNow : null;

            _db.SmsMessages.Add(row);
            if (result.Succeeded) sent++; else failed++;
        }

        // All log rows are saved together in one call after the loop. An exception or cancellation
        // before this line leaves none of the rows from this batch stored.
        await _db.SaveChangesAsync(ct);
        return (sent, failed);
    }

    /// <summary>
    /// FirstAsync throws when no school row exists, so every audience method needs at least one
    /// school.
    /// </summary>
    private async Task<string> SchoolNameAsync(CancellationToken ct) =>
        (await _db.Schools.AsNoTracking().FirstAsync(ct)).Name;

    /// <summary>
    /// This uses the server's local date, not UTC, and drops the time of day.
    /// </summary>
    private static string Today() => DateOnly.FromDateTime(DateTime.Today).ToString("dd MMM yyyy");
}
