/*
 * Builds a one-call snapshot of the school for the assistant: student counts by status, today's
 * attendance, active staff and class counts, and this month's billing plus the overall outstanding
 * balance, included only when the hasPermission delegate grants "Fees.View". Every query is
 * read-only, and the result is an anonymous object.
 */
using System.Text.Json;
using LMS.Application.Abstractions;
using LMS.Application.Fees;
using Microsoft.EntityFrameworkCore;
using OpenAI.Chat;

namespace LMS.Web.Services.Assistant;

/// <summary>
/// The assistant's read-only tool belt. Fee figures are only included when the caller may view fees.
/// </summary>
public sealed partial class AssistantTools(IAppDbContext db, SmsBroadcaster broadcaster, AssistantTurn turn, Func<string, bool> hasPermission)
{
    public async Task<object> GetSchoolOverviewAsync(CancellationToken ct)
    {
        var today = Today;
        var month = FeeCalculator.MonthStart(today);

        // One grouped query returns a count per status. A status with no students is absent from
        // the list, and the ?? 0 lookups below turn that into zero.
        var studentsByStatus = await db.Students.AsNoTracking()
            .GroupBy(s => s.Status)
            .Select(g => new { Status = g.Key, Count = g.Count() })
            .ToListAsync(ct);
        var attendanceByStatus = await db.StudentAttendance.AsNoTracking()
            .Where(a => a.Date == today)
            .GroupBy(a => a.Status)
            .Select(g => new { Status = g.Key, Count = g.Count() })
            .ToListAsync(ct);

        object? fees = null;
        if (hasPermission("Fees.View"))
        {
            // Grouping on a constant puts every matching invoice into one group, so both sums come
            // back in a single row. If there are no invoices this month the row is null.
            var totals = await db.FeeInvoices.AsNoTracking()
                .Where(i => i.Month == month && i.Status != Domain.Enums.InvoiceStatus.Cancelled)
                .GroupBy(_ => 1)
                .Select(g => new { Billed = g.Sum(i => i.Total), Paid = g.Sum(i => i.Paid) })
                .FirstOrDefaultAsync(ct);
            // Unlike the totals above, this sum spans all months: it adds up the unpaid remainder
            // of every Unpaid and Partial invoice.
            var outstanding = await db.FeeInvoices.AsNoTracking()
                .Where(i => i.Status == Domain.Enums.InvoiceStatus.Unpaid || i.Status == Domain.Enums.InvoiceStatus.Partial)
                .SumAsync(i => i.Total - i.Paid, ct);
            fees = new
            {
                month = month.ToString("MMM yyyy"),
                amountBilled = totals?.Billed ?? 0m,
                amountCollected = totals?.Paid ?? 0m,
                totalOutstanding = outstanding
            };
        }

        var active = studentsByStatus.FirstOrDefault(s => s.Status == Domain.Enums.StudentStatus.Active)?.Count ?? 0;
        var enrolled = studentsByStatus.FirstOrDefault(s => s.Status == Domain.Enums.StudentStatus.Active)?.Count ?? 0;
        var graduated = studentsByStatus.FirstOrDefault(s => s.Status == Domain.Enums.StudentStatus.Graduated)?.Count ?? 0;
        // Counts students of any status admitted on or after month, the same date that selects
        // this month's invoices.
        var newIntake = await db.Students.CountAsync(s => s.AdmissionDate >= month, ct);

        var employees = await db.Employees.CountAsync(e => e.Status == Domain.Enums.EmployeeStatus.Active, ct);
        var classes = await db.Classes.CountAsync(ct);

        return new
        {
            asOf = today.ToString("yyyy-MM-dd"),
            students = new { active, enrolled, graduated, newAdmissionsThisMonth = newIntake },
            activeEmployees = employees,
            classesConfigured = classes,
            studentAttendanceToday = attendanceByStatus.Count != 0
                ? attendanceByStatus.ToDictionary(a => a.Status.ToString(), a => a.Count)
                : (object)"not marked yet",
            fees
        };
    }
}
