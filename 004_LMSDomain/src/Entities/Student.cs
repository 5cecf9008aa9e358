using LMS.Domain.Common;
using LMS.Domain.Enums;

namespace LMS.Domain.Entities;

/// <summary>
/// A student, with the father/mother details split out so each guardian can be
/// contacted directly (name, education, CNIC, mobile, occupation, income).
/// </summary>
public class Student : TenantEntity
{
    /// <summary>
    /// Filled in automatically; it is not meant to be typed in.
    /// </summary>
    public string RegistrationNo { get; set; } = string.Empty;  // auto
    public string Name { get; set; } = string.Empty;
    public string? PhotoPath { get; set; }
    /// <summary>
    /// Current class; earlier moves are kept in ClassHistory.
    /// </summary>
    public int ClassId { get; set; }
    public SchoolClass Class { get; set; } = null!;
    public DateOnly AdmissionDate { get; set; }
    public StudentStatus Status { get; set; } = StudentStatus.Active;

    /// <summary>
    /// Fixed monthly fee concession for this student. Default 0.
    /// </summary>
    public decimal FeeDiscount { get; set; }

    /// <summary>
    /// Optional guardian mobile number.
    /// </summary>
    public string? GuardianPhone { get; set; }

    /// <summary>Optional manual card/ID number printed on this student's ID card.</summary>
    public string? CardNo { get; set; }

    /// <summary>
    /// Portal login linked to this student's record; null until an account is created.
    /// </summary>
    public string? UserId { get; set; }

    public Family? Family { get; set; }
    /// <summary>
    /// Null when the student is not grouped with siblings in a family.
    /// </summary>
    public int? FamilyId { get; set; }

    /// <summary>Past/future class assignments (promotions, transfers).</summary>
    public List<StudentClassHistory> ClassHistory { get; set; } = new();

    // ---- Student personal information -----------------------------------------
    public DateOnly? DateOfBirth { get; set; }
    public Gender? Gender { get; set; }
    public string? BloodGroup { get; set; }
    public string? IdentificationMark { get; set; }   // "Identification Mark"
    public string? MedicalCondition { get; set; }     // "Medical Condition"
    public string? BirthFormNo { get; set; }          // "Birth Form #"
    public string? Caste { get; set; }
    public string? Religion { get; set; }
    public bool IsOrphan { get; set; }
    public string? PreviousSchool { get; set; }
    public string? PreviousId { get; set; }
    public string? AdditionalInfo { get; set; }
    public string? Address { get; set; }

    /// <summary>
    /// Owned value objects with no key of their own; initialised so Father and Mother are never
    /// null, even when all fields are empty.
    /// </summary>
    public ParentInfo Father { get; set; } = new();
    public ParentInfo Mother { get; set; } = new();
}

/// <summary>Records a student being moved between classes (promotion / transfer).</summary>
public class StudentClassHistory : TenantEntity
{
    public int StudentId { get; set; }
    public Student Student { get; set; } = null!;
    /// <summary>
    /// Null for the first placement at admission, when there is no earlier class.
    /// </summary>
    public int? FromClassId { get; set; }
    public SchoolClass? FromClass { get; set; }
    public int ToClassId { get; set; }
    public SchoolClass ToClass { get; set; } = null!;
    public DateOnly Date { get; set; }
    /// <summary>
    /// Says whether the move was a promotion, a transfer or another listed reason.
    /// </summary>
    public ClassChangeReason Reason { get; set; }
}

/// <summary>Father or Mother details captured during student admission.</summary>
public class ParentInfo
{
    public string? Name { get; set; }
    public string? Education { get; set; }
    public string? NationalId { get; set; }     // "NIC / B-Form"
    public string? Mobile { get; set; }
    public string? Occupation { get; set; }
    public string? Profession { get; set; }     // Professional
    public decimal? MonthlyIncome { get; set; }
}
