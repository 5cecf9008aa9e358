using LMS.Domain.Entities;

namespace LMS.Application.Migration;

/// <summary>
/// What an Eskooly import would do, computed against the current database without touching it: which
/// rows are new, what already exists, and what was skipped and why. The page shows this before the
/// person decides to go ahead.
/// </summary>
public sealed class ImportPlan
{
    /// <summary>
    /// Rows are only built here; nothing is saved while the plan is filled in.
    /// </summary>
    public List<SchoolClass> NewClasses { get; } = [];
    /// <summary>
    /// A new subject keeps its class name, since the class it belongs to may itself be new and have
    /// no id yet.
    /// </summary>
    public List<(string Class, Subject Subject)> NewSubjects { get; } = [];
    public List<Employee> NewEmployees { get; } = [];
    public List<Student> NewStudents { get; } = [];
    public int ExistingClasses { get; set; }
    public int ExistingStudents { get; set; }
    public List<string> Skipped { get; } = [];
    public List<string> Warnings { get; } = [];
}
