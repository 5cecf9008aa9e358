/*
 * Exercises the fee and salary arithmetic on in-memory entities, with no database: invoice totals,
 * choosing the fee particulars that apply, payments with fines, balances, late fines and carrying
 * open balances forward. The Invoice helper fixes the due date at 10 March 2025 and the late fine
 * at 50, and the fine tests rely on both. ApplyPayment and CarryForward change the invoices passed
 * to them, so every test builds fresh ones.
 */
using LMS.Application.Fees;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using Xunit;

namespace LMS.Tests.Application;

public class FeesTests
{
    private static FeeInvoice Invoice(decimal total, decimal paid = 0m,
        InvoiceStatus status = InvoiceStatus.Unpaid) =>
        new() { Total = total, Paid = paid, Status = status, DueDate = new(2025, 3, 10), LateFine = 50m };

    private static FeeParticular Particular(string name, decimal amount,
        DateOnly? month = null, int? classId = null, int? studentId = null) =>
        new() { Name = name, Amount = amount, Month = month, ClassId = classId, StudentId = studentId };

    [Fact]
    public void Build_adds_particulars_and_arrears_to_discounted_tuition()
    {
        // 1000 tuition − 100 discount + 200 + 50 in particulars + 400 arrears = 1550.
        var b = FeeCalculator.Build(1000m, 100m, [new("Lab", 200m), new("Transport", 50m)], 400m);

        Assert.Equal(250m, b.ParticularsTotal);
        Assert.Equal(1550m, b.Total);
    }

    [Fact]
    public void Build_discount_larger_than_tuition_does_not_cancel_other_charges()
    {
        // The discount is capped at the tuition, so 1000 − 1000 + 300 leaves the exam fee of 300
        // in place.
        var b = FeeCalculator.Build(1000m, 1200m, [new("Exam", 300m)], 0m);

        Assert.Equal(300m, b.Total);
        Assert.True(b.Discount <= b.Tuition);
    }

    [Fact]
    public void ApplicableParticulars_filters_by_month_class_student_and_keeps_most_specific()
    {
        var march = new DateOnly(2025, 3, 1);
        // Names are compared trimmed and ignoring case, so the three transport rows compete: the
        // student row beats the class row, which beats the general one. Rows for another month,
        // class or student drop out.
        var all = new[]
        {
            Particular("Transport", 100m),                                  // everyone, every month
            Particular("transport ", 80m, classId: 7),                      // class override
            Particular("TRANSPORT", 60m, studentId: 42),                    // student override wins
            Particular("Exam", 300m, month: march),                         // this month only
            Particular("Trip", 500m, month: new DateOnly(2025, 4, 1)),      // another month
            Particular("Lab", 150m, classId: 8),                            // another class
            Particular("Sports", 90m, studentId: 43),                       // another student
        };

        // Any date inside March selects March's particulars.
        var lines = FeeCalculator.ApplicableParticulars(all, 42, 7, new DateOnly(2025, 3, 17));

        // Only Exam and the student's transport remain, and the kept line keeps that row's own
        // spelling and amount.
        Assert.Equal(2, lines.Count);
        Assert.Contains(new FeeLine("Exam", 300m), lines);
        Assert.Contains(new FeeLine("TRANSPORT", 60m), lines);
    }

    [Fact]
    public void ApplyPayment_partial_then_full_payment_moves_status()
    {
        var inv = Invoice(1000m);

        // Paying 400 of 1000 leaves 600 and Partial. Paying the 600 gives Paid and writes that
        // status onto the invoice itself.
        Assert.Equal(InvoiceStatus.Partial, FeeCalculator.ApplyPayment(inv, 400m, 0m));
        Assert.Equal(600m, FeeCalculator.Balance(inv));
        Assert.Equal(InvoiceStatus.Paid, FeeCalculator.ApplyPayment(inv, 600m, 0m));
        Assert.Equal(InvoiceStatus.Paid, inv.Status);
        Assert.Equal(0m, FeeCalculator.Balance(inv));
    }

    [Fact]
    public void ApplyPayment_fine_part_does_not_count_toward_the_invoice()
    {
        var inv = Invoice(1000m);

        // A 1,200 receipt with 200 fine leaves 1,000 for the fee.
        Assert.Equal(InvoiceStatus.Paid, FeeCalculator.ApplyPayment(inv, 1200m, 200m));
        // The fine is taken off before crediting: 1200 − 200 = 1000 is added to Paid.
        Assert.Equal(1000m, inv.Paid);
    }

    [Fact]
    public void ApplyPayment_within_half_a_cent_is_accepted_but_any_balance_left_stays_partial()
    {
        var over = Invoice(100m);
        // Half a cent of tolerance lets 100.004 settle a 100 invoice without an overpayment error.
        // 99.996 still leaves a remainder and stays Partial.
        Assert.Equal(InvoiceStatus.Paid, FeeCalculator.ApplyPayment(over, 100.004m, 0m));

        var under = Invoice(100m);
        Assert.Equal(InvoiceStatus.Partial, FeeCalculator.ApplyPayment(under, 99.996m, 0m));
    }

    [Fact]
    public void ApplyPayment_rejects_invalid_amounts_without_changing_the_invoice()
    {
        var inv = Invoice(100m, paid: 40m, status: InvoiceStatus.Partial);

        // Zero and negative amounts are out of range, and 60.01 exceeds the 60 still owed.
        Assert.Throws<ArgumentOutOfRangeException>(() => FeeCalculator.ApplyPayment(inv, 0m, 0m));
        Assert.Throws<ArgumentOutOfRangeException>(() => FeeCalculator.ApplyPayment(inv, -5m, 0m));
        Assert.Throws<InvalidOperationException>(() => FeeCalculator.ApplyPayment(inv, 60.01m, 0m));
        // A fine larger than the amount paid is an entry error too.
        Assert.Throws<InvalidOperationException>(() => FeeCalculator.ApplyPayment(inv, 10m, 20m));

        // Every refused call leaves Paid and Status as they were, so the checks run before any
        // change.
        Assert.Equal(40m, inv.Paid);
        Assert.Equal(InvoiceStatus.Partial, inv.Status);
    }

    [Fact]
    public void Balance_never_goes_negative()
    {
        // An overpaid invoice shows a zero balance, not a credit.
        Assert.Equal(0m, FeeCalculator.Balance(Invoice(100m, paid: 150m)));
        Assert.Equal(30m, FeeCalculator.Balance(Invoice(100m, paid: 70m)));
    }

    [Fact]
    public void FineDue_only_after_due_date_on_an_untouched_unpaid_invoice()
    {
        var due = new DateOnly(2025, 3, 10);

        // On the due date itself no fine is due, and a Paid invoice owes none after it.
        Assert.Equal(50m, FeeCalculator.FineDue(Invoice(1000m), due.AddDays(1)));
        Assert.Equal(0m, FeeCalculator.FineDue(Invoice(1000m), due));
        Assert.Equal(0m, FeeCalculator.FineDue(Invoice(1000m, 1000m, InvoiceStatus.Paid), due.AddDays(1)));
    }

    [Fact]
    public void CarryForward_sums_open_balances_marks_them_and_skips_closed_ones()
    {
        var unpaid = Invoice(500m);
        var partial = Invoice(300m, paid: 100m, status: InvoiceStatus.Partial);
        var paid = Invoice(200m, paid: 200m, status: InvoiceStatus.Paid);
        var carried = Invoice(900m, status: InvoiceStatus.CarriedForward);
        var cancelled = Invoice(700m, status: InvoiceStatus.Cancelled);
        var all = new[] { unpaid, partial, paid, carried, cancelled };

        // Only Unpaid and Partial invoices count: 500 + (300 − 100) = 700. Both are marked
        // CarriedForward, so a second call finds nothing. Paid, already carried and Cancelled
        // invoices are left alone.
        Assert.Equal(700m, FeeCalculator.CarryForward(all));
        Assert.Equal(InvoiceStatus.CarriedForward, unpaid.Status);
        Assert.Equal(InvoiceStatus.CarriedForward, partial.Status);
        Assert.Equal(InvoiceStatus.Paid, paid.Status);
        Assert.Equal(InvoiceStatus.Cancelled, cancelled.Status);

        // Running it again never carries the same balance twice.
        Assert.Equal(0m, FeeCalculator.CarryForward(all));
    }

    [Fact]
    public void Salary_net_is_basic_plus_bonus_less_deduction_floored_at_zero()
    {
        // 30000 + 2000 − 1500 = 30500. In the second call, 500 + 50 − 600 would be −50 and is
        // floored to 0.
        Assert.Equal(30500m, SalaryCalculator.Net(30000m, 2000m, 1500m));
        Assert.Equal(0m, SalaryCalculator.Net(500m, 50m, 600m));
    }

    [Fact]
    public void Salary_rejects_any_negative_amount()
    {
        Assert.Throws<ArgumentOutOfRangeException>(() => SalaryCalculator.Net(-1m, 0m, 0m));
        Assert.Throws<ArgumentOutOfRangeException>(() => SalaryCalculator.Net(100m, -1m, 0m));
        Assert.Throws<ArgumentOutOfRangeException>(() => SalaryCalculator.Net(100m, 0m, -1m));
    }
}
