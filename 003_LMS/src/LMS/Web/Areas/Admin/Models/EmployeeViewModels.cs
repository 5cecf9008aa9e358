/*
 * View models for the admin employee screens: a list row, the index filter with one page of
 * results, and the add/edit form. The index starts with its status filter set to Active, so a
 * fresh request filters on active employees until another status is chosen. The edit form applies
 * data-annotation length and range limits to each field. It pairs an uploaded Photo file with
 * PhotoUrl, which points to the stored image.
 */
using LMS.Domain.Enums;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.ComponentModel.DataAnnotations;

namespace LMS.Web.Areas.Admin.Models;

public sealed class EmployeeListItem
{
    public int Id { get; set; }
    public string EmployeeNo { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public Designation Designation { get; set; }
    public string? PhotoPath { get; set; }
    public string? Mobile { get; set; }
    public EmployeeStatus Status { get; set; }
    /// <summary>
    /// Set when the employee has a login account; the list only shows it.
    /// </summary>
    public bool HasLogin { get; set; }
}

public sealed class EmployeeIndexViewModel
{
    public string? Q { get; set; }
    public Designation? Designation { get; set; }
    public EmployeeStatus? Status { get; set; } = EmployeeStatus.Active;
    public PagedList<EmployeeListItem> Results { get; set; } = new();
}

public sealed class EmployeeEditViewModel
{
    public int? Id { get; set; }

    [Required, StringLength(150)]
    [Display(Name = "Employee name")]
    public string Name { get; set; } = string.Empty;

    [Required, StringLength(30)]
    [Display(Name = "Employee no.")]
    public string EmployeeNo { get; set; } = string.Empty;

    /// <summary>
    /// A non-nullable enum always binds to some value. The initializer makes Teacher the starting
    /// choice on a new form.
    /// </summary>
    [Required]
    [Display(Name = "Designation")]
    public Designation Designation { get; set; } = Designation.Teacher;

    [Required]
    [Display(Name = "Joining date"), DataType(DataType.Date)]
    public DateOnly JoiningDate { get; set; } = DateOnly.FromDateTime(DateTime.Today);

    /// <summary>
    /// Zero is allowed, and the upper bound is 100,000,000.
    /// </summary>
    [Range(0, 100_000_000)]
    [Display(Name = "Monthly salary")]
    public decimal MonthlySalary { get; set; }

    [StringLength(30)]
    [Display(Name = "Mobile (SMS/WhatsApp)")]
    public string? Mobile { get; set; }

    [StringLength(40)]
    [Display(Name = "Card / device user id")]
    public string? CardNo { get; set; }

    /// <summary>
    /// EmailAddress lets null through, so the field stays optional, but any value given must look
    /// like an address.
    /// </summary>
    [EmailAddress, StringLength(256)]
    public string? Email { get; set; }

    [StringLength(150)]
    [Display(Name = "Father / husband name")]
    public string? FatherOrHusbandName { get; set; }

    [StringLength(30)]
    [Display(Name = "National ID (CNIC)")]
    public string? NationalId { get; set; }

    /// <summary>
    /// Nullable and not required, so the date of birth may be left blank.
    /// </summary>
    [Display(Name = "Date of birth"), DataType(DataType.Date)]
    public DateOnly? DateOfBirth { get; set; }

    public Gender? Gender { get; set; }

    [StringLength(50)]
    public string? Religion { get; set; }

    [StringLength(5)]
    [Display(Name = "Blood group")]
    public string? BloodGroup { get; set; }

    [StringLength(150)]
    public string? Qualification { get; set; }

    [StringLength(150)]
    public string? Experience { get; set; }

    [StringLength(500)]
    [Display(Name = "Home address")]
    public string? Address { get; set; }

    /// <summary>
    /// Points to the photo that is already stored. Photo carries a newly uploaded file, if any.
    /// </summary>
    public string? PhotoUrl { get; set; }
    [Display(Name = "Photo")] public IFormFile? Photo { get; set; }
}
