/*
 * View models for the admin student screens: the paged index, the admission/edit form with its
 * parent sub-forms, the details page, class promotion and the workbook import. PagedList holds one
 * page of items together with the overall count and works out the number of pages. ParentInput
 * fills a form from a stored parent record with From, and writes posted values back with ApplyTo,
 * which trims text and turns blanks into null. StudentEditViewModel nests two ParentInput
 * instances, so their fields bind under the Father and Mother prefixes.
 */
using LMS.Domain.Enums;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Rendering;
using System.ComponentModel.DataAnnotations;

namespace LMS.Web.Areas.Admin.Models;

/// <summary>One page of a filtered list.</summary>
public sealed class PagedList<T>
{
    public List<T> Items { get; init; } = new();
    public int Page { get; init; }
    public int PageSize { get; init; }
    public int Total { get; init; }
    /// <summary>
    /// Takes the ceiling of Total divided by PageSize, with a floor of 1. For Total 45 and PageSize
    /// 20 that is 2.25, which rounds up to 3, and Total 0 gives 1. The double cast avoids integer
    /// division, which would give 2 for the first case.
    /// </summary>
    public int Pages => Math.Max(1, (int)Math.Ceiling(Total / (double)PageSize));
}

/// <summary>A student row in the index table.</summary>
public sealed class StudentListItem
{
    public int Id { get; set; }
    public string RegistrationNo { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string ClassName { get; set; } = string.Empty;
    public string? PhotoPath { get; set; }
    public string? FatherName { get; set; }
    public string? Phone { get; set; }
    public StudentStatus Status { get; set; }
    public bool HasLogin { get; set; }
}

/// <summary>Search and filter for the students index.</summary>
public sealed class StudentIndexViewModel
{
    public string? Q { get; set; }
    public int? ClassId { get; set; }
    /// <summary>
    /// Starts filtered to active students.
    /// </summary>
    public StudentStatus? Status { get; set; } = StudentStatus.Active;
    public PagedList<StudentListItem> Results { get; set; } = new();
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
}

/// <summary>Add or edit one parent.</summary>
public sealed class ParentInput
{
    [StringLength(150)] [Display(Name = "Name")] public string? Name { get; set; }
    [StringLength(100)] [Display(Name = "Education")] public string? Education { get; set; }
    [StringLength(30)] [Display(Name = "National ID (CNIC)")] public string? NationalId { get; set; }
    [StringLength(30)] [Display(Name = "Mobile")] public string? Mobile { get; set; }
    [StringLength(100)] [Display(Name = "Occupation")] public string? Occupation { get; set; }
    [StringLength(100)] [Display(Name = "Profession")] public string? Profession { get; set; }
    [Range(0, 1_000_000_000)] [Display(Name = "Monthly income")] public decimal? MonthlyIncome { get; set; }

    /// <summary>
    /// Copies the stored values as they are, with no trimming. Trimming happens only on the way
    /// back in ApplyTo.
    /// </summary>
    public static ParentInput From(Domain.Entities.ParentInfo p) => new()
    {
        Name = p.Name, Education = p.Education, NationalId = p.NationalId, Mobile = p.Mobile,
        Occupation = p.Occupation, Profession = p.Profession, MonthlyIncome = p.MonthlyIncome,
    };

    /// <summary>
    /// Overwrites every field of p. A blank posted field therefore clears the stored value instead
    /// of leaving it unchanged.
    /// </summary>
    public void ApplyTo(Domain.Entities.ParentInfo p)
    {
        p.Name = Clean(Name); p.Education = Clean(Education); p.NationalId = Clean(NationalId);
        p.Mobile = Clean(Mobile); p.Occupation = Clean(Occupation); p.Profession = Clean(Profession);
        // Copied without cleaning, so a null income clears the stored one.
        p.MonthlyIncome = MonthlyIncome;
    }

    /// <summary>
    /// Trims the value, and maps null, empty or whitespace-only text to null. For example, " 0300 "
    /// becomes "0300" and "   " becomes null.
    /// </summary>
    internal static string? Clean(string? v) => string.IsNullOrWhiteSpace(v) ? null : v.Trim();
}

/// <summary>The admission / edit form.</summary>
public sealed class StudentEditViewModel
{
    public int? Id { get; set; }

    [Required, StringLength(150)]
    [Display(Name = "Student name")]
    public string Name { get; set; } = string.Empty;

    [Required, StringLength(30)]
    [Display(Name = "Registration no.")]
    public string RegistrationNo { get; set; } = string.Empty;

    [Required]
    [Display(Name = "Admission date"), DataType(DataType.Date)]
    public DateOnly AdmissionDate { get; set; } = DateOnly.FromDateTime(DateTime.Today);

    /// <summary>
    /// A nullable int with Required, so an unselected class fails with this message instead of
    /// binding as 0.
    /// </summary>
    [Required(ErrorMessage = "Choose a class.")]
    [Display(Name = "Class")]
    public int? ClassId { get; set; }

    /// <summary>
    /// A monthly amount between 0 and 10,000,000.
    /// </summary>
    [Range(0, 10_000_000)]
    [Display(Name = "Monthly fee discount")]
    public decimal FeeDiscount { get; set; }

    [StringLength(30)]
    [Display(Name = "Guardian mobile (SMS/WhatsApp)")]
    public string? GuardianPhone { get; set; }

    [StringLength(40)]
    [Display(Name = "Card no. (RFID / barcode)")]
    public string? CardNo { get; set; }

    [Display(Name = "Date of birth"), DataType(DataType.Date)]
    public DateOnly? DateOfBirth { get; set; }
    public Gender? Gender { get; set; }

    [StringLength(5)]
    [Display(Name = "Blood group")]
    public string? BloodGroup { get; set; }

    [StringLength(150)]
    [Display(Name = "Identification mark")]
    public string? IdentificationMark { get; set; }

    [StringLength(250)]
    [Display(Name = "Disease / medical condition")]
    public string? MedicalCondition { get; set; }

    [StringLength(30)]
    [Display(Name = "Birth form / NIC no.")]
    public string? BirthFormNo { get; set; }

    [StringLength(50)]
    public string? Caste { get; set; }

    [StringLength(50)]
    public string? Religion { get; set; }

    [Display(Name = "Orphan student")]
    public bool IsOrphan { get; set; }

    [StringLength(150)]
    [Display(Name = "Previous school")]
    public string? PreviousSchool { get; set; }

    [StringLength(50)]
    [Display(Name = "Previous ID / board roll no.")]
    public string? PreviousId { get; set; }

    [StringLength(1000)]
    [Display(Name = "Additional information")]
    public string? AdditionalInfo { get; set; }

    [StringLength(500)]
    public string? Address { get; set; }

    /// <summary>
    /// Both parents start non-null, so views and ApplyTo callers can read them even when nothing
    /// was posted for that parent.
    /// </summary>
    public ParentInput Father { get; set; } = new();
    public ParentInput Mother { get; set; } = new();

    [Display(Name = "Family")]
    public int? FamilyId { get; set; }

    [Display(Name = "Create a new family from the father's name and mobile")]
    public bool CreateFamily { get; set; }

    public string? PhotoUrl { get; set; }
    [Display(Name = "Photo")]
    public IFormFile? Photo { get; set; }

    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    public IEnumerable<SelectListItem> Families { get; set; } = [];
}

/// <summary>The view page: profile details plus its history.</summary>
public sealed class StudentDetailsViewModel
{
    public Domain.Entities.Student Student { get; set; } = default!;
    /// <summary>
    /// Each entry is a date, a kind label, a reference and a detail text, filled by whoever builds
    /// the page.
    /// </summary>
    public List<(DateOnly Date, string Kind, string Ref, string Detail)> History { get; set; } = new();

    /// <summary>Their student account's username, or null when they have none yet.</summary>
    public string? LoginUserName { get; set; }
}

/// <summary>Move a class's students to another class.</summary>
public sealed class PromoteViewModel
{
    [Display(Name = "From class")] public int? FromClassId { get; set; }
    [Display(Name = "Promote to")] public int? TargetClassId { get; set; }
    [Display(Name = "Date"), DataType(DataType.Date)] public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);
    /// <summary>
    /// The ids posted back for the students ticked for promotion. Students holds the rows that are
    /// shown.
    /// </summary>
    public List<int> StudentIds { get; set; } = new();
    public List<StudentListItem> Students { get; set; } = new();
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
}

/// <summary>The student roll workbook importer.</summary>
public sealed class ImportViewModel
{
    [Display(Name = "Excel file (.xlsx)")] public IFormFile? File { get; set; }
    /// <summary>
    /// When set, rows with errors are skipped and the valid rows are imported.
    /// </summary>
    [Display(Name = "Import the valid rows and skip rows with errors")] public bool SkipInvalid { get; set; }
    /// <summary>
    /// Stays null until results are filled. That lets a view tell a form with no import run from an
    /// import that returned no rows.
    /// </summary>
    public List<Application.Students.StudentImport.RowResult>? Results { get; set; }
    /// <summary>
    /// The number of rows imported.
    /// </summary>
    public int Imported { get; set; }
}
