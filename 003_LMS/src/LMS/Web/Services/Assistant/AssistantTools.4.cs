/*
 * Two read-only queries answer assistant questions: one searches students by status, class and
 * text, the other summarises fee invoices by month and, for the final month, by class. Both run
 * without change tracking and return anonymous objects. The billing summary lists every month in
 * its window, even those with no invoices.
 */
using LMS.Application.Fees;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Services.Assistant;

public sealed partial class AssistantTools
{
    public async Task<object> SearchStudents(string? query = null, int? classId = null, string? status = "Active", int limit = 25, CancellationToken ct = default)
    {
        var q = db.Students.AsNoTracking();
        // A null or unparsable status falls back to Active rather than failing, and matching
        // ignores case.
        var st = Enum.TryParse<Domain.Enums.StudentStatus>(status, true, out var parsed) ? parsed : Domain.Enums.StudentStatus.Active;
        q = q.Where(s => s.Status == st);
        if (classId is int c) q = q.Where(s => s.ClassId == c);
        if (!string.IsNullOrWhiteSpace(query)) { var t = query.Trim(); q = q.Where(s => s.Name.Contains(t) || s.RegistrationNo.Contains(t)); }
        // The count runs before Take, so total counts every match while shown is capped by the
        // clamped limit (0 becomes 1, 500 becomes 100).
        var total = await q.CountAsync(ct);
        var results = await q.OrderBy(s => s.Name).Take(Math.Clamp(limit, 1, 100))
            .Select(s => new { s.Id, s.Name, s.RegistrationNo, Class = s.Class != null ? s.Class.Name : null, Father = s.Father.Name, s.AdmissionDate, Status = s.Status.ToString() })
            .ToListAsync(ct);
        return new { total = total, shown = results.Count, results = results };
    }

    public async Task<object> FeeBillingLast12Months(string? upToMonth = null, int months = 12, CancellationToken ct = default)
    {
        var last = ParseMonth(upToMonth) ?? LMS.Application.Fees.FeeCalculator.MonthStart(Today);
        months = Math.Clamp(months, 1, 12);
        // With months = 12 and last = June, first is July of the previous year, so the window
        // includes both ends.
        var first = last.AddMonths(-(months - 1));

        var perMonth = await db.FeeInvoices.AsNoTracking()
            .Where(i => i.Month >= first && i.Month <= last && i.Status != Domain.Enums.InvoiceStatus.Cancelled)
            .GroupBy(i => i.Month)
            .Select(g => new { Month = g.Key, Invoices = g.Count(), Billed = g.Sum(i => i.Total), Collected = g.Sum(i => i.Paid) })
            .ToListAsync(ct);

        // The class breakdown covers only the window's final month.
        var perClass = await db.FeeInvoices.AsNoTracking()
            .Where(i => i.Month == last && i.Status != Domain.Enums.InvoiceStatus.Cancelled)
            .GroupBy(i => i.Student.Class!.Name)
            .Select(g => new { Class = g.Key, Billed = g.Sum(i => i.Total), Collected = g.Sum(i => i.Paid) })
            .ToListAsync(ct);

        return new
        {
            description = "Billed includes arrears carried into the month. Outstanding = Billed - Collected.",
            byMonth = Enumerable.Range(0, months).Select(i => first.AddMonths(i)).Select(mo =>
            {
                // A month with no non-cancelled invoices gets zero counts and amounts instead of
                // being dropped.
                var p = perMonth.FirstOrDefault(x => x.Month == mo);
                var billed = p?.Billed ?? 0m;
                var collected = p?.Collected ?? 0m;
                return new { month = mo.ToString("yyyy-MM"), invoices = p?.Invoices ?? 0, billed, collected, outstanding = billed - collected };
            }),
            byClass = perClass.OrderBy(c => c.Class).Select(c => new { className = c.Class, billed = c.Billed, collected = c.Collected, outstanding = c.Billed - c.Collected })
        };
    }
}
