/*
 * View models for the fee defaulters report and the salary pay and register screens. Both report
 * types expose a Total that is recomputed from Rows on every read, so it cannot drift from the
 * listed rows. PaySalaryViewModel combines a lookup part (search text, the loaded employee and its
 * past payments) with the posted payment fields, and defaults the month and payment date to today.
 */
namespace LMS.Web.Areas.Admin.Models;

/// <summary>Defaulters report, optionally filtered by class.</summary>
public sealed class DefaultersViewModel
{
    public int? ClassId { get; set; }
    public List<DefaulterRow> Rows { get; set; } = new();
    /// <summary>
    /// The empty array default lets a view enumerate Classes without a null check.
    /// </summary>
    public IEnumerable<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem> Classes { get; set; } = Array.Empty<Microsoft.AspNetCore.Mvc.Rendering.SelectListItem>();

    /// <summary>
    /// Sums Balance on each access. Balances of 1200 and 800 give 2000, and an empty Rows gives 0.
    /// </summary>
    public decimal Total => Rows.Sum(r => r.Balance);
}

/// <summary>Pay a salary to one employee.</summary>
public sealed class PaySalaryViewModel
{
    public string? Q { get; set; }
    public Domain.Entities.Employee? Employee { get; set; }
    /// <summary>
    /// Held apart from the nullable Employee so the form can post the id on its own.
    /// </summary>
    public int EmployeeId { get; set; }

    /// <summary>
    /// A year-month string in yyyy-MM form, taken from DateTime.Today when the model is created.
    /// Required rejects an emptied field.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.Display(Name = "Salary month")]
    public string Month { get; set; } = DateTime.Today.ToString("yyyy-MM");

    [System.ComponentModel.DataAnnotations.Required]
    [System.ComponentModel.DataAnnotations.Display(Name = "Payment date"), System.ComponentModel.DataAnnotations.DataType(System.ComponentModel.DataAnnotations.DataType.Date)]
    public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);

    public Domain.Enums.PaymentMethod Method { get; set; } = Domain.Enums.PaymentMethod.Cash;
    /// <summary>
    /// Each amount must lie between 0 and 100,000,000, so a negative value fails. Deduction is
    /// therefore entered as a positive figure.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Range(0, 100000000)] public decimal Basic { get; set; }
    [System.ComponentModel.DataAnnotations.Range(0, 100000000)] public decimal Bonus { get; set; }
    [System.ComponentModel.DataAnnotations.Range(0, 100000000)] public decimal Deduction { get; set; }
    [System.ComponentModel.DataAnnotations.StringLength(250)] public string? Note { get; set; }
    public List<Domain.Entities.SalaryPayment> History { get; set; } = new();
}

/// <summary>Salary register for a month.</summary>
public sealed class SalaryListViewModel
{
    public string Month { get; set; } = default!;
    public List<Domain.Entities.SalaryPayment> Rows { get; set; } = new();
    /// <summary>
    /// Sums Net over the rows on every read, and gives 0 when there are none.
    /// </summary>
    public decimal Total => Rows.Sum(r => r.Net);
}

/// <summary>A student with open invoices, and what they owe.</summary>
public sealed class DefaulterRow
{
    public int StudentId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string RegistrationNo { get; set; } = string.Empty;
    public string? ClassName { get; set; }
    public string? Phone { get; set; }
    public int OpenInvoices { get; set; }
    public decimal Balance { get; set; }
    public DateOnly OldestDue { get; set; }
}
