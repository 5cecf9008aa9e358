using LMS.Domain.Entities;
using LMS.Domain.Enums;

namespace LMS.Application.Fees;

/// <summary>
/// The parts of a monthly invoice: tuition, the discount on it, the particulars
/// and last month's unpaid balance.
/// </summary>
public sealed record FeeBreakdown(
    decimal Tuition,
    decimal Discount,
    IReadOnlyList<FeeLine> Particulars,
    decimal Arrears)
{
    public decimal ParticularsTotal => Particulars.Sum(p => p.Amount);
    /// <summary>
    /// Tuition less discount is floored at zero before particulars and arrears are added, so a
    /// large discount cannot cancel other charges: tuition 1000, discount 1200, particulars 300
    /// gives 300.
    /// </summary>
    public decimal Total => Math.Max(0m, Tuition - Discount) + ParticularsTotal + Arrears;
}

/// <summary>Fee and salary arithmetic, with no database access so it is testable.</summary>
public static class FeeCalculator
{
    /// <summary>The first day of the month a date falls in — invoices are monthly.</summary>
    public static DateOnly MonthStart(DateOnly d) => new(d.Year, d.Month, 1);

    /// <summary>
    /// The particulars that apply to one student for one month: those set for that
    /// month or for every month, and for that student, that class or everyone.
    /// A name that appears more than once keeps only its most specific entry.
    /// </summary>
    public static IReadOnlyList<FeeLine> ApplicableParticulars(
        IEnumerable<FeeParticular> all, int studentId, int classId, DateOnly month)
    {
        // Particulars store the first day of their month, so any date in the month has to be
        // normalised before the comparison.
        month = MonthStart(month);

        return all
            .Where(p => (p.Month is null || p.Month == month)
                     && (p.StudentId is null || p.StudentId == studentId)
                     && (p.ClassId is null || p.ClassId == classId))
            .GroupBy(p => p.Name.Trim(), StringComparer.OrdinalIgnoreCase)
            .Select(g => g.OrderByDescending(p => p.StudentId is not null ? 2
                                                : p.ClassId is not null ? 1 : 0).First())
            .OrderBy(p => p.Name)
            .Select(p => new FeeLine(p.Name.Trim(), p.Amount))
            .ToList();
    }

    /// <summary>
    /// The monthly invoice for a student: the class tuition less the negotiated
    /// discount, last month's unpaid amount and this month's particulars. The
    /// discount never makes the invoice negative.
    /// </summary>
    public static FeeBreakdown Build(decimal classFee, decimal studentDiscount,
        IReadOnlyList<FeeLine> particulars, decimal arrears) =>
        new(classFee, Math.Min(studentDiscount, classFee), particulars, arrears);

    /// <summary>What is still owed on an invoice.</summary>
    public static decimal Balance(FeeInvoice i) => Math.Max(0m, i.Total - i.Paid);

    /// <summary>
    /// The fine a student pays when they pay after the due date: the fixed LateFine
    /// once an unpaid invoice passes its DueDate, and nothing otherwise.
    /// </summary>
    public static decimal FineDue(FeeInvoice i, DateOnly payDate) =>
        payDate > i.DueDate && i.Paid == 0m && i.Status == InvoiceStatus.Unpaid
            ? i.LateFine
            : 0m;

    /// <summary>
    /// Applies a payment against an invoice, returning the invoice's new status.
    /// Overpayment is refused — overpayment is treated as the entry error that it
    /// almost always is.
    /// </summary>
    public static InvoiceStatus ApplyPayment(FeeInvoice i, decimal amount, decimal fineIncluded)
    {
        if (amount <= 0) throw new ArgumentOutOfRangeException(nameof(amount));

        // The fine is extra money the student owes when they pay late, so only the
        // part of the payment beyond it reduces the invoice balance.
        var reducesInvoice = amount - fineIncluded;
        // The 0.005 allowance lets a payment that differs from the balance by under half a cent
        // through, so rounding in the displayed balance does not refuse an exact payment.
        if (reducesInvoice < 0 || reducesInvoice > Balance(i) + 0.005m)
            throw new InvalidOperationException("Payment exceeds the outstanding balance.");

        // Only the non-fine part is added to Paid, so the fine never shows up as money paid toward
        // the invoice total.
        i.Paid += reducesInvoice;
        // Any balance left, however small, leaves the invoice Partial; an exact or
        // near-exact payment marks it Paid.
        i.Status = Balance(i) <= 0m ? InvoiceStatus.Paid : InvoiceStatus.Partial;
        return i.Status;
    }

    /// <summary>
    /// What is carried to next month — the unpaid balance of every invoice that is
    /// still open when the new month's invoices are raised — which also marks those
    /// invoices CarriedForward so they stop appearing as current.
    /// </summary>
    public static decimal CarryForward(IEnumerable<FeeInvoice> earlierOpenInvoices)
    {
        var total = 0m;
        // Paid invoices and ones already marked CarriedForward are skipped, so running this twice never
        // carries the same balance forward again.
        foreach (var inv in earlierOpenInvoices.Where(i => i.Status is InvoiceStatus.Unpaid
                                                            or InvoiceStatus.Partial))
        {
            total += Balance(inv);
            // The status changes while the total is being summed, so the sequence is changed in
            // place and callers must save these invoices along with the new month's.
            inv.Status = InvoiceStatus.CarriedForward;
        }
        return total;
    }
}
