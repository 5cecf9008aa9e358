/*
 * View and form models for the admin fee pages: fee particulars, invoice generation, the invoice
 * list, and collecting payments. Annotations limit amounts and lengths. Each form that can target
 * a class, a student or a family carries every target as its own optional field, and nothing here
 * enforces that one of them is filled.
 */
using System.ComponentModel.DataAnnotations;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace LMS.Web.Areas.Admin.Models;

public sealed class ParticularInput
{
    [Required]
    [StringLength(100)]
    [Display(Name = "Particular")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The range starts at 0, so a particular of zero amount passes validation.
    /// </summary>
    [Range(0, 10_000_000)]
    public decimal Amount { get; set; }

    /// <summary>
    /// Free text with no format attribute.
    /// </summary>
    [Display(Name = "Month")]
    public string? Month { get; set; }

    /// <summary>
    /// Class and student are both optional, and no annotation requires either one or stops both
    /// from being set.
    /// </summary>
    [Display(Name = "Class")]
    public int? ClassId { get; set; }

    [Display(Name = "Student registration no.")]
    public string? StudentRegNo { get; set; }
}

public sealed class ParticularsViewModel
{
    /// <summary>
    /// Each particular is paired with a display string for its scope.
    /// </summary>
    public List<(FeeParticular Particular, string Scope)> Items { get; set; } = [];
    public ParticularInput Input { get; set; } = new();
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
}

public sealed class GenerateInvoicesViewModel
{
    [Required]
    [Display(Name = "Fee month")]
    public string Month { get; set; } = DateTime.Today.ToString("yyyy-MM");

    [Required]
    [DataType(DataType.Date)]
    [Display(Name = "Due date")]
    public DateOnly DueDate { get; set; } = DateOnly.FromDateTime(DateTime.Today.AddDays(10));

    [Range(0, 1_000_000)]
    [Display(Name = "Fine after due date")]
    public decimal LateFine { get; set; }

    [Display(Name = "Add previous unpaid balance as arrears")]
    public bool CarryForward { get; set; } = true;

    [Display(Name = "Bank")]
    public int? BankId { get; set; }

    /// <summary>
    /// Plain string with default "class"; ClassId, StudentRegNo and FamilyId below are the
    /// alternative targets and are all optional.
    /// </summary>
    public string Mode { get; set; } = "class";

    [Display(Name = "Class")]
    public int? ClassId { get; set; }

    [Display(Name = "Student registration no.")]
    public string? StudentRegNo { get; set; }

    [Display(Name = "Family")]
    public int? FamilyId { get; set; }

    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    public IEnumerable<SelectListItem> Banks { get; set; } = [];
    public IEnumerable<SelectListItem> Families { get; set; } = [];
}

public sealed class InvoicesViewModel
{
    public string? Month { get; set; }
    public int? ClassId { get; set; }
    public string? Status { get; set; }
    public string? Q { get; set; }
    public decimal TotalBilled { get; set; }
    public decimal TotalPaid { get; set; }
    /// <summary>
    /// Starts as an empty page so a view can read it before any search has run.
    /// </summary>
    public PagedList<InvoiceListItem> Results { get; set; } = new();
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
}

public sealed class CollectViewModel
{
    public string? Q { get; set; }
    public int? FamilyId { get; set; }
    public Student? Student { get; set; }
    public Family? Family { get; set; }
    public List<FeeInvoice> OpenInvoices { get; set; } = [];
    public IEnumerable<SelectListItem> Families { get; set; } = [];
}

public sealed class PaymentInput
{
    public int InvoiceId { get; set; }

    /// <summary>
    /// The range starts at 0.01, so a zero or negative payment fails validation.
    /// </summary>
    [Range(0.01, 1_000_000_000)]
    public decimal Amount { get; set; }

    [Required]
    [DataType(DataType.Date)]
    public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);

    public PaymentMethod Method { get; set; } = PaymentMethod.Cash;

    [StringLength(100)]
    public string? Reference { get; set; }

    /// <summary>
    /// Defaults to true, so the fine box starts ticked on the form.
    /// </summary>
    public bool IncludeFine { get; set; } = true;

    /// <summary>
    /// Optional text carried through the post; nothing here validates its content.
    /// </summary>
    public string? ReturnQuery { get; set; }
}

/// <summary>One row of the invoice list.</summary>
public sealed class InvoiceListItem
{
    public int Id { get; set; }
    public string InvoiceNo { get; set; } = string.Empty;
    public string StudentName { get; set; } = string.Empty;
    public string RegistrationNo { get; set; } = string.Empty;
    public string? ClassName { get; set; }
    public DateOnly Month { get; set; }
    public DateOnly DueDate { get; set; }
    public decimal Total { get; set; }
    public decimal Paid { get; set; }
    public InvoiceStatus Status { get; set; }
}
