/*
 * Central registry of permission strings: Modules lists each module with its label, View and
 * Manage build "Module.View" and "Module.Manage" names, and HasManage decides which modules get a
 * Manage permission. All combines these into the full permission set, and IsValid checks a string
 * against it. The nested classes give the same names as literal constants for places that need a
 * compile-time value, such as attribute arguments.
 */
namespace LMS.Domain.Authorization;

// All permission constants live here so they are referenced from
// one place. Never write permission strings inline.
public static class Permissions
{
    // Claim type used on role claims
    public const string ClaimType = "permission";

    // All modules with their display labels
    public static readonly IReadOnlyList<(string Module, string Label)> Modules =
    [
        ("Dashboard", "Dashboard"),
        ("AiAssistant", "AI Assistant"),
        ("AllClasses", "All classes (not only assigned ones)"),
        ("Settings", "General Settings"),
        ("Roles", "Roles & Permissions"),
        ("Classes", "Classes"),
        ("Subjects", "Subjects"),
        ("Students", "Students"),
        ("Employees", "Employees"),
        ("Accounts", "Accounts"),
        ("Fees", "Fees"),
        ("Salary", "Salary"),
        ("Attendance", "Attendance"),
        ("Timetable", "Timetable"),
        ("Homework", "Homework"),
        ("Behaviour", "Behaviour & Skills"),
        ("QuestionBank", "Question Bank & Papers"),
        ("Messaging", "Messaging & SMS"),
        ("LiveClasses", "Live Classes"),
        ("Exams", "Exams"),
        ("ClassTests", "Class Tests"),
        ("Reports", "Reports"),
        ("Certificates", "Certificates"),
    ];

    /// <summary>
    /// Builds the name by plain concatenation with no check that the module exists, so View("Fees")
    /// gives "Fees.View" and View("Nope") gives "Nope.View".
    /// </summary>
    public static string View(string module) => $"{module}.View";
    /// <summary>
    /// Returns a name even for modules without a Manage permission: Manage("Dashboard") gives
    /// "Dashboard.Manage", which IsValid rejects, so check HasManage first when building names from
    /// Modules.
    /// </summary>
    public static string Manage(string module) => $"{module}.Manage";

    /// <summary>
    /// Exact, case-sensitive match against two names; every other string, including unknown or
    /// differently cased module names, returns true.
    /// </summary>
    public static bool HasManage(string module) =>
        module is not ("Dashboard" or "AllClasses");

    /// <summary>
    /// Recomputed on each access from Modules and kept in the same order. Each module yields its
    /// View name, followed by its Manage name when HasManage is true, so Fees adds two entries and
    /// Dashboard adds one.
    /// </summary>
    public static IEnumerable<string> All => Modules.SelectMany(m =>
        HasManage(m.Module) ? new[] { View(m.Module), Manage(m.Module) } : new[] { View(m.Module) });

    /// <summary>
    /// Linear, case-sensitive scan over a freshly built All on each call: "Fees.Manage" is valid,
    /// while "fees.view" and "Dashboard.Manage" are not.
    /// </summary>
    public static bool IsValid(string permission) => All.Contains(permission);

    /// <summary>
    /// Literal constants that must be kept equal by hand to what View and Manage produce; nothing
    /// in this class ties them to Modules.
    /// </summary>
    public static class Dashboard { public const string View = "Dashboard.View"; }
    public static class AiAssistant { public const string View = "AiAssistant.View"; public const string Manage = "AiAssistant.Manage"; }
    public static class AllClasses { public const string View = "AllClasses.View"; }
    public static class Settings { public const string View = "Settings.View"; public const string Manage = "Settings.Manage"; }
    public static class Roles { public const string View = "Roles.View"; public const string Manage = "Roles.Manage"; }
    public static class Classes { public const string View = "Classes.View"; public const string Manage = "Classes.Manage"; }
    public static class Subjects { public const string View = "Subjects.View"; public const string Manage = "Subjects.Manage"; }
    public static class Students { public const string View = "Students.View"; public const string Manage = "Students.Manage"; }
    public static class Employees { public const string View = "Employees.View"; public const string Manage = "Employees.Manage"; }
    public static class Accounts { public const string View = "Accounts.View"; public const string Manage = "Accounts.Manage"; }
    public static class Fees { public const string View = "Fees.View"; public const string Manage = "Fees.Manage"; }
    public static class Salary { public const string View = "Salary.View"; public const string Manage = "Salary.Manage"; }
    public static class Attendance { public const string View = "Attendance.View"; public const string Manage = "Attendance.Manage"; }
    public static class Timetable { public const string View = "Timetable.View"; public const string Manage = "Timetable.Manage"; }
    public static class Homework { public const string View = "Homework.View"; public const string Manage = "Homework.Manage"; }
    public static class Behaviour { public const string View = "Behaviour.View"; public const string Manage = "Behaviour.Manage"; }
    public static class QuestionBank { public const string View = "QuestionBank.View"; public const string Manage = "QuestionBank.Manage"; }
    public static class Messaging { public const string View = "Messaging.View"; public const string Manage = "Messaging.Manage"; }
    public static class LiveClasses { public const string View = "LiveClasses.View"; public const string Manage = "LiveClasses.Manage"; }
    public static class Exams { public const string View = "Exams.View"; public const string Manage = "Exams.Manage"; }
    public static class ClassTests { public const string View = "ClassTests.View"; public const string Manage = "ClassTests.Manage"; }
    public static class Reports { public const string View = "Reports.View"; }
    public static class Certificates { public const string View = "Certificates.View"; public const string Manage = "Certificates.Manage"; }
}
