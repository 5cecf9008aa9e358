using LMS.Domain.Common;
using LMS.Domain.Enums;

namespace LMS.Domain.Entities;

/// <summary>Income or expense line in the school ledger.</summary>
public class LedgerEntry : TenantEntity
{
    public DateOnly Date { get; set; }
    public int AccountHeadId { get; set; }
    public AccountHead AccountHead { get; set; } = null!;

    /// <summary>
    /// An entry fills exactly one of Income or Expense and leaves the other 0.
    /// </summary>
    public decimal Income { get; set; }      // 0 when it's an expense
    public decimal Expense { get; set; }     // 0 when it's income
    public string Description { get; set; } = string.Empty;
    public string? Reference { get; set; }
    public LedgerSource Source { get; set; } = LedgerSource.Manual;
}

/// <summary>A billable particular (e.g. Admission Fee, Tuition Fee, Transport Fee).</summary>
public class FeeParticular : TenantEntity
{
    public string Name { get; set; } = string.Empty;
    public decimal Amount { get; set; }
    /// <summary>
    /// Stored as a date; only the year and month pick which bills it joins.
    /// </summary>
    public DateOnly? Month { get; set; }   // when set, it applies only to that calendar month's bills
    public int? ClassId { get; set; }      // optional: applies only to this class (null = all classes)
    /// <summary>
    /// StudentId narrows further than ClassId; with both null the particular applies to every
    /// student.
    /// </summary>
    public int? StudentId { get; set; }    // optional: applies only to this student (null = whole class)
}

/// <summary>A fee invoice for one student for one month.</summary>
public class FeeInvoice : TenantEntity
{
    public string InvoiceNo { get; set; } = string.Empty;
    public int StudentId { get; set; }
    public Student Student { get; set; } = null!;
    /// <summary>
    /// Set when bills are grouped per family; null for a single-student bill.
    /// </summary>
    public int? FamilyId { get; set; }    // family-level billing
    /// <summary>
    /// Always the first of the month, so 1 March 2025 stands for all of March.
    /// </summary>
    public DateOnly Month { get; set; }    // first day of the billed month

    public DateOnly IssueDate { get; set; }
    public DateOnly DueDate { get; set; }
    public int? BankId { get; set; }       // bank account printed on the voucher
    public Bank? Bank { get; set; }

    public decimal Tuition { get; set; }
    public decimal Discount { get; set; }
    public decimal Particulars { get; set; }
    public decimal Arrears { get; set; }
    public decimal LateFine { get; set; }
    /// <summary>
    /// Total and Paid are stored, not computed here, so code that changes a part must also update
    /// Total and Status.
    /// </summary>
    public decimal Total { get; set; }
    public decimal Paid { get; set; }
    public InvoiceStatus Status { get; set; } = InvoiceStatus.Unpaid;

    public List<FeeInvoiceLine> Lines { get; set; } = new();
    public List<FeePayment> Payments { get; set; } = new();
}

/// <summary>A receipt recorded against a fee invoice.</summary>
public class FeePayment : TenantEntity
{
    public int InvoiceId { get; set; }
    public FeeInvoice Invoice { get; set; } = null!;

    public string ReceiptNo { get; set; } = string.Empty;
    public DateOnly Date { get; set; }
    public decimal Amount { get; set; }
    /// <summary>
    /// Part of Amount that went to the late fine; a 1,200 receipt with 200 fine leaves 1,000 for
    /// the fee.
    /// </summary>
    public decimal FineIncluded { get; set; }
    public PaymentMethod Method { get; set; } = PaymentMethod.Cash;
    public string? Reference { get; set; }

    /// <summary>
    /// Links the receipt to the ledger line it posted, if any; null when nothing was posted.
    /// </summary>
    public int? LedgerEntryId { get; set; }
}

/// <summary>A monthly salary payment to staff.</summary>
public class SalaryPayment : TenantEntity
{
    public int EmployeeId { get; set; }
    public Employee Employee { get; set; } = null!;

    /// <summary>
    /// Always the first of the month, kept apart from the actual payment date below.
    /// </summary>
    public DateOnly Month { get; set; }    // first day of the salary month
    public DateOnly Date { get; set; }     // date paid

    public decimal Basic { get; set; }
    public decimal Bonus { get; set; }
    public decimal Deduction { get; set; }
    /// <summary>
    /// Stored, not computed; expected as Basic + Bonus − Deduction, so 30,000 + 2,000 − 1,500 gives
    /// 30,500.
    /// </summary>
    public decimal Net { get; set; }

    public PaymentMethod Method { get; set; } = PaymentMethod.Cash;
    public string SlipNo { get; set; } = string.Empty;
    public string? Note { get; set; }

    /// <summary>
    /// Ledger line this salary posted, if any.
    /// </summary>
    public int? LedgerEntryId { get; set; }
}

/// <summary>An income or expense head; system heads are created with the school and can't be removed.</summary>
public class AccountHead : TenantEntity
{
    public string Name { get; set; } = string.Empty;
    public AccountType Type { get; set; }
    public bool IsSystem { get; set; }
}

/// <summary>A bank account printed on fee vouchers.</summary>
public class Bank : TenantEntity
{
    public string Name { get; set; } = string.Empty;
    public string AccountNumber { get; set; } = string.Empty;
    public string? Address { get; set; }
    public string? Instructions { get; set; }
    public string? LogoPath { get; set; }
}

/// <summary>One printed line of a fee invoice.</summary>
public class FeeInvoiceLine : TenantEntity
{
    public int InvoiceId { get; set; }
    public string Description { get; set; } = string.Empty;
    public decimal Amount { get; set; }
    public int SortOrder { get; set; }
}
