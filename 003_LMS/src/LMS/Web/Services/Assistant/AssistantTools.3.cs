using LMS.Domain.Enums;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Services.Assistant;

/// <summary>
/// Read-only fee-status queries the AI assistant can run against the finance
/// data. Queries are read-only (AsNoTracking) and their results are bounded, so
/// a model can never request a whole-ledger dump.
/// </summary>
public sealed partial class AssistantTools
{
    /// <summary>
    /// Defaulters: students with an unpaid Issued/PartiallyPaid invoice,
    /// optionally narrowed to one class and to one billing month. Consolidated
    /// to one row per student, largest balance first, capped at
    /// <paramref name="limit"/>.
    /// </summary>
    public async Task<object> GetDefaulterStudentsAsync(
        int? classId, string? month, CancellationToken ct, int limit)
    {
        // Outstanding invoices only, with every predicate pushed into one SQL WHERE.
        var items = db.FeeInvoices.AsNoTracking()
            .Where(i => i.Status == InvoiceStatus.Unpaid || i.Status == InvoiceStatus.Partial);

        // A null classId leaves every class in scope.
        if (classId is int c) items = items.Where(i => i.Student.ClassId == c);

        // If ParseMonth does not return a DateOnly, no month filter is applied and all months
        // count.
        if (ParseMonth(month) is DateOnly m) items = items.Where(i => i.Month == m);

        // Name, registration number and class come from the same student, so grouping on them
        // alongside StudentId still gives one row per student.
        var rows = await items
            .GroupBy(i => new
            {
                i.StudentId,
                i.Student.Name,
                i.Student.RegistrationNo,
                ClassName = i.Student.Class!.Name,
            })
            .Select(g => new
            {
                Name = g.Key.Name,
                RegistrationNo = g.Key.RegistrationNo,
                Class = g.Key.ClassName,
                OpenInvoices = g.Count(),
                Balance = g.Sum(i => i.Total - i.Paid),
                OldestDue = g.Min(i => i.DueDate),
            })
            .ToListAsync(ct);

        // Largest balance first, bounded: the answer needs the top of the list,
        // not all of it.
        var take = Math.Clamp(limit, 1, 200);
        // count and totalBalance cover every matching student, not just the capped list, and the
        // sort and Take run in memory after all grouped rows load. With 350 defaulters and a limit
        // of 500, take is 200 and count stays 350.
        return new
        {
            count = rows.Count,
            totalBalance = rows.Sum(r => r.Balance),
            students = rows.OrderByDescending(r => r.Balance).Take(take),
        };
    }
}
