using LMS.Domain.Common;
using LMS.Domain.Enums;

namespace LMS.Domain.Entities;

/// <summary>A term exam; marks can be entered while it is active.</summary>
public class Exam : TenantEntity
{
    public string Name { get; set; } = string.Empty;
    public DateOnly StartDate { get; set; }
    public DateOnly EndDate { get; set; }
    public bool IsActive { get; set; } = true;
}

/// <summary>A subject set up for an exam in one class, with its total marks.</summary>
public class ExamSubject : TenantEntity
{
    public int ExamId { get; set; }
    public int ClassId { get; set; }
    public SchoolClass Class { get; set; } = null!;
    public int SubjectId { get; set; }
    public Subject Subject { get; set; } = null!;
    public decimal TotalMarks { get; set; }
    public int SortOrder { get; set; }
}

/// <summary>A student's marks in one exam subject; Marks is null while not entered.</summary>
public class ExamMark : TenantEntity
{
    public int ExamId { get; set; }
    public int ClassId { get; set; }
    public int StudentId { get; set; }
    public int SubjectId { get; set; }
    public Subject Subject { get; set; } = null!;
    public decimal? Marks { get; set; }
    public bool IsAbsent { get; set; }
}

/// <summary>A behaviour or skill rated on report cards.</summary>
public class Trait : TenantEntity
{
    public string Name { get; set; } = string.Empty;
    public TraitDomain Domain { get; set; }
    public int SortOrder { get; set; }
    /// <summary>Retired instead of deleted once rated.</summary>
    public bool IsActive { get; set; } = true;
}

/// <summary>A student's score on one trait for one exam.</summary>
public class TraitRating : TenantEntity
{
    public int ExamId { get; set; }
    public Exam Exam { get; set; } = null!;
    public int ClassId { get; set; }
    public int StudentId { get; set; }
    public int TraitId { get; set; }
    public Trait Trait { get; set; } = null!;
    public int Score { get; set; }
}

/// <summary>A timetable slot (or break) of the school day.</summary>
public class Period : TenantEntity
{
    public string Name { get; set; } = string.Empty;
    public TimeOnly StartTime { get; set; }
    public TimeOnly EndTime { get; set; }
    public bool IsBreak { get; set; }
    public int SortOrder { get; set; }
}

/// <summary>What a class has in one period on one weekday.</summary>
public class TimetableEntry : TenantEntity
{
    public int ClassId { get; set; }
    public SchoolClass Class { get; set; } = null!;
    public DayOfWeek Day { get; set; }
    public int PeriodId { get; set; }
    public Period Period { get; set; } = null!;
    public int SubjectId { get; set; }
    public Subject Subject { get; set; } = null!;
    public int? TeacherId { get; set; }
    public Employee? Teacher { get; set; }
    public string? Room { get; set; }
}

/// <summary>A chapter of a subject; questions may be filed under one.</summary>
public class Chapter : TenantEntity
{
    public int SubjectId { get; set; }
    public string Name { get; set; } = string.Empty;
    public int SortOrder { get; set; }
}

/// <summary>A printed question paper built from the question bank.</summary>
public class QuestionPaper : TenantEntity
{
    public string Title { get; set; } = string.Empty;
    public DateOnly Date { get; set; }
    public int ClassId { get; set; }
    public SchoolClass Class { get; set; } = null!;
    public int SubjectId { get; set; }
    public Subject Subject { get; set; } = null!;
    public int? ExamId { get; set; }
    public Exam? Exam { get; set; }
    public int DurationMinutes { get; set; }
    public string? Instructions { get; set; }
    public decimal TotalMarks { get; set; }
    public List<QuestionPaperItem> Items { get; set; } = new();
}

/// <summary>A question placed on a paper.</summary>
public class QuestionPaperItem : TenantEntity
{
    public int PaperId { get; set; }
    public int QuestionId { get; set; }
    public Question Question { get; set; } = null!;
    public decimal Marks { get; set; }
    public int SortOrder { get; set; }
}
