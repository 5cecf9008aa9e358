using LMS.Domain.Common;
using LMS.Domain.Enums;

namespace LMS.Domain.Entities;

/// <summary>A school (tenant); every TenantEntity row belongs to one through SchoolId.</summary>
public class School : BaseEntity
{
    public string Name { get; set; } = string.Empty;
    public InstituteType Type { get; set; } = InstituteType.School;
    public string? Tagline { get; set; }
    public string? RegistrationPrefix { get; set; }
    public string? Phone { get; set; }
    public string? ContactEmail { get; set; }
    public string? Website { get; set; }
    public string? Address { get; set; }
    public string? Country { get; set; }
    public string? LogoPath { get; set; }
    /// <summary>A suspended school's users cannot sign in.</summary>
    public bool IsActive { get; set; } = true;

    public SchoolSetting? Setting { get; set; }
}

/// <summary>A class (grade/section) students are enrolled in.</summary>
public class SchoolClass : TenantEntity
{
    public string Name { get; set; } = string.Empty;
    public int SortOrder { get; set; }
    public decimal MonthlyFee { get; set; }
    public int? ClassTeacherId { get; set; }
    public Employee? ClassTeacher { get; set; }

    public List<Student> Students { get; set; } = new();
    public List<Subject> Subjects { get; set; } = new();
}

/// <summary>A subject taught in one class.</summary>
public class Subject : TenantEntity
{
    public string Name { get; set; } = string.Empty;
    public int ClassId { get; set; }
    public SchoolClass Class { get; set; } = null!;
    public int SortOrder { get; set; }
    public decimal TotalMarks { get; set; } = 100;
}

/// <summary>Siblings grouped under one guardian, with an optional parent login.</summary>
public class Family : TenantEntity
{
    public string Name { get; set; } = string.Empty;
    public string? Phone { get; set; }
    public string? Address { get; set; }
    public string? UserId { get; set; }

    public List<Student> Students { get; set; } = new();
}
