/*
 * Builds the sidebar for a signed-in user from the user's claims. For first checks the "user_type"
 * claim: students, parents and the platform owner each get their own fixed menu. Everyone else
 * gets the main Menu, pruned in two passes. The group pass keeps a group only if Can grants that
 * module's View permission. The link pass drops Manage links unless the Manage permission is held,
 * and drops OfficeOnly links when the caller sets restricted. Groups left with no links are then
 * removed. Only claims are read and no state is shared, so the same principal always yields the
 * same menu.
 */
using System.Security.Claims;
using LMS.Domain.Authorization;

namespace LMS.Web.Services;

/// <summary>
/// Sidebar navigation definition. Headings and links follow the reference UI
/// (General Settings / Classes / Students / Accounts / Salary / Attendance /
/// Timetable / Exams / Messaging / Certificates / Reports / SMS + dashboard
/// and roles). A link marked <see cref="NavLink.Manage"/> is only shown when
/// the user can manage the group's module; links marked
/// <see cref="NavLink.OfficeOnly"/> are hidden for restricted users, so only
/// the pages a role can act on are listed.
/// </summary>
public static class Navigation
{
    /// <summary>
    /// A principal in the "Admin" role passes every check, whatever its permission claims. Anyone
    /// else needs a "permission" claim whose value equals the name passed in. So a Manage-gated
    /// link appears for a non-admin only if that exact Manage name was issued as a claim.
    /// </summary>
    public static bool Can(ClaimsPrincipal user, string permission) =>
        user.IsInRole("Admin") || user.HasClaim("permission", permission);

    /// <summary>Students get a reduced, personalized menu (everything else is hidden).</summary>
    public static bool IsStudent(ClaimsPrincipal user) =>
        user.FindFirst("user_type")?.Value == nameof(UserType.Student);

    /// <summary>Parents get a reduced, child-scoped menu (like the student menu, for guardians).</summary>
    public static bool IsParent(ClaimsPrincipal user) =>
        user.FindFirst("user_type")?.Value == nameof(UserType.Parent);

    /// <summary>The platform owner gets the cross-institute console.</summary>
    public static bool IsSuperAdmin(ClaimsPrincipal user) =>
        user.FindFirst("user_type")?.Value == nameof(UserType.SuperAdmin);

    /// <summary>
    /// Uses the unrestricted view: links marked OfficeOnly stay in the menu, and only the View and
    /// Manage permission checks trim it. Callers that must hide office pages have to call the
    /// two-argument overload with restricted set to true.
    /// </summary>
    public static IEnumerable<NavGroup> For(ClaimsPrincipal user) => For(user, false);

    /// <summary>
    /// The result is a deferred LINQ query, not a list. Each enumeration re-reads the principal's
    /// claims and rebuilds every kept group's link list. A caller that walks it twice does the
    /// filtering twice, and sees any claim changes made in between. The group pass runs before the
    /// link pass, and the empty-group pass runs last. This order keeps a group header off screen
    /// when the group is visible but every one of its links is filtered out.
    /// </summary>
    public static IEnumerable<NavGroup> For(ClaimsPrincipal user, bool restricted)
    {
        // The student check runs before any role or permission test. A principal whose first
        // "user_type" claim is Student therefore gets StudentMenu even if it also holds the Admin
        // role. The shared static list is returned as is, with no Can checks, and the restricted
        // flag is ignored.
        if (IsStudent(user)) return StudentMenu;
        // Parents are matched only after the student test fails. ParentMenu is returned
        // unfiltered, just like the student menu, so restricted and permission claims have no
        // effect on it.
        if (IsParent(user)) return ParentMenu;
        // The platform owner is matched after the student and parent tests, and SuperMenu is
        // returned without permission checks. A principal with no "user_type" claim, or any other
        // value, falls through to the permission-filtered Menu below.
        if (IsSuperAdmin(user)) return SuperMenu;
        // A group with a Phase is shown to the Admin role only and is passed through with its
        // links untouched, so OfficeOnly and Manage flags inside it are not applied. Other groups
        // need View permission on the group's Module. Their links are rebuilt on a copy made with
        // "with", so the shared Menu records are never changed. For example, a non-admin with View
        // but not Manage on "Students" keeps 3 of the 8 Students links. Under restricted, a user
        // with View and Manage on "Attendance" loses the 3 OfficeOnly entries and keeps 4 of 7.
        return Menu
            .Where(g => g.Phase is not null // "coming soon" groups have no real page yet — shown to admin only
                ? user.IsInRole("Admin")
                : Can(user, Permissions.View(g.Module)))
            .Select(g => g.Phase is not null ? g : g with
            {
                Links = g.Links
                    .Where(l => !(l.OfficeOnly && restricted)
                             && (!l.Manage || Can(user, Permissions.Manage(g.Module))))
                    .ToList()
            })
            .Where(g => g.Links.Count > 0);
    }

    /// <summary>
    /// List order is sidebar order. Each group's Module string is used to build its View and Manage
    /// permission names, so renaming a Module changes which permissions gate that group. The Area
    /// value is not read by For.
    /// </summary>
    public static readonly IReadOnlyList<NavGroup> Menu =
    [
        new("Dashboard", "bi-speedometer2", "Dashboard",
        [
            new("Dashboard", "Dashboard", "Index")
        ], Area: "Admin"),

        new("AI Assistant", "bi-stars", "AiAssistant",
        [
            new("Chat with Adam", "Assistant", "Index", OfficeOnly: true),
            new("Assistant Settings", "Assistant", "Settings", OfficeOnly: true, Manage: true)
        ], Area: "Admin"),

        new("General Settings", "bi-gear", "Settings",
        [
            new("Institute Profile", "Settings", "Profile"),
            new("Fees Particulars", "Fees", "Particulars"),
            new("Accounts for Fees Invoice", "Settings", "Banks"),
            new("Rules & Regulations", "Settings", "Rules"),
            new("Marks Grading", "Settings", "Grading"),
            new("Theme & Language", "Settings", "Theme"),
            new("Account Settings", "Settings", "Account"),
            new("Cloud Sync", "Settings", "CloudSync", Manage: true)
        ], Area: "Admin"),

        new("Roles & Permissions", "bi-shield-check", "Roles",
        [
            new("Roles & Permissions", "Roles", "Index")
        ], Area: "Admin"),

        new("Classes", "bi-easel", "Classes",
        [
            new("All Classes", "Classes", "Index"),
            new("New Class", "Classes", "Create", Manage: true)
        ], Area: "Admin"),

        new("Subjects", "bi-journal-bookmark", "Subjects",
        [
            new("Classes With Subjects", "Subjects", "Index")
        ], Area: "Admin"),

        new("Students", "bi-people", "Students",
        [
            new("All Students", "Students", "Index"),
            new("Add New", "Students", "Create", Manage: true),
            new("Import Students", "Students", "Import", Manage: true),
            new("Import from eSkooly", "EskoolyImport", "Index", Manage: true),
            new("Manage Families", "Families", "Index"),
            new("Promote Students", "Students", "Promote", Manage: true),
            new("Student ID Cards", "Students", "IdCards"),
            new("Manage Logins", "Students", "Logins", Manage: true)
        ], Area: "Admin"),

        new("Employees", "bi-person-badge", "Employees",
        [
            new("All Employees", "Employees", "Index"),
            new("Add New", "Employees", "Create", Manage: true),
            new("Manage Logins", "Employees", "Logins", Manage: true)
        ], Area: "Admin"),

        new("Accounts", "bi-calculator", "Accounts",
        [
            new("Chart Of Account", "Accounts", "Heads"),
            new("Add Income", "Accounts", "Income"),
            new("Add Expense", "Accounts", "Expense"),
            new("Account Statement", "Accounts", "Statement")
        ], Area: "Admin"),

        new("Fees", "bi-cash-coin", "Fees",
        [
            new("Generate Fees Invoice", "Fees", "Generate", Manage: true),
            new("All Invoices", "Fees", "Invoices"),
            new("Collect Fees", "Fees", "Collect"),
            new("Fees Paid Slip", "Fees", "Receipts"),
            new("Fees Defaulters", "Fees", "Defaulters")
        ], Area: "Admin"),

        new("Salary", "bi-wallet2", "Salary",
        [
            new("Pay Salary", "Salary", "Pay"),
            new("Salary Register", "Salary", "Index")
        ], Area: "Admin"),

        new("Attendance", "bi-calendar-check", "Attendance",
        [
            new("Students Attendance", "Attendance", "Students"),
            new("Scan Attendance (card / QR)", "Attendance", "Scan"),
            new("Devices & Cards", "Attendance", "Devices", OfficeOnly: true, Manage: true),
            new("Employees Attendance", "Attendance", "Employees", OfficeOnly: true),
            new("Class wise Report", "Attendance", "ClassReport"),
            new("Students Attendance Report", "Attendance", "StudentReport"),
            new("Employees Attendance Report", "Attendance", "EmployeeReport", OfficeOnly: true)
        ], Area: "Admin"),

        new("Timetable", "bi-table", "Timetable",
        [
            new("Time Periods", "Timetable", "Periods", Manage: true),
            new("Create Timetable", "Timetable", "Index", Manage: true),
            new("Teacher Timetable", "Timetable", "Teacher")
        ], Area: "Admin"),

        new("Homework", "bi-pencil-square", "Homework",
        [
            new("Homework", "Homework", "Index")
        ], Area: "Admin"),

        new("Behaviour & Skills", "bi-emoji-smile", "Behaviour",
        [
            new("Rate Behaviours", "Behaviour", "Rate"),
            new("Rate Skills", "Behaviour", "RateSkills"),
            new("Observations", "Behaviour", "Observations"),
            new("Domain Rating Report", "Behaviour", "Report"),
            new("Behaviours & Skills List", "Behaviour", "Traits", OfficeOnly: true)
        ], Area: "Admin"),

        new("Question Paper", "bi-file-earmark-text", "QuestionBank",
        [
            new("Subject Chapters", "QuestionBank", "Chapters"),
            new("Question Bank", "QuestionBank", "Questions"),
            new("Create Question Paper", "QuestionBank", "CreatePaper", Manage: true),
            new("All Papers", "QuestionBank", "Papers")
        ], Area: "Admin"),

        new("Exams", "bi-clipboard-data", "Exams",
        [
            new("Create New Exam", "Exams", "Index", OfficeOnly: true),
            new("Exam Setup", "Exams", "Setup"),
            new("Add / Update Exam Marks", "Exams", "Marks"),
            new("Result Card", "Exams", "Results")
        ], Area: "Admin"),

        new("Class Tests", "bi-ui-checks", "ClassTests",
        [
            new("Manage Test Marks", "ClassTests", "Marks"),
            new("Test Result", "ClassTests", "Results")
        ], Area: "Admin"),

        new("Messaging & SMS", "bi-chat-dots", "Messaging",
        [
            new("Messages", "Messages", "Index"),
            new("Send SMS", "Sms", "Index"),
            new("SMS Templates", "Sms", "Templates", OfficeOnly: true),
            new("SMS Gateway Setup", "Sms", "Gateway", OfficeOnly: true, Manage: true),
            new("SMS Log", "Sms", "Log")
        ], Area: "Admin"),

        new("Live Classes", "bi-camera-video", "LiveClasses",
        [
            new("Live Class", "LiveClasses", "Index")
        ], Area: "Admin"),

        new("Certificates", "bi-award", "Certificates",
        [
            new("Generate Certificate", "Certificates", "Index"),
            new("Certificate Templates", "Certificates", "Templates")
        ], Area: "Admin"),

        new("Reports", "bi-bar-chart", "Reports",
        [
            new("All Reports", "Reports", "Index"),
            new("Student Report Card", "Reports", "ReportCard"),
            new("Students Info Report", "Reports", "Students"),
            new("Parents Info Report", "Reports", "Parents"),
            new("Fee Collection Report", "Reports", "FeeCollection", OfficeOnly: true),
            new("Fee Status Report", "Reports", "FeeStatus", OfficeOnly: true),
            new("Students Monthly Attendance", "Reports", "StudentAttendance"),
            new("Staff Monthly Attendance", "Reports", "StaffAttendance", OfficeOnly: true),
            new("Accounts Report", "Reports", "Accounts", OfficeOnly: true),
            new("Student Progress Report", "Reports", "Progress")
        ], Area: "Admin")
    ];

    /// <summary>
    /// Student-only menu: just their own data, no staff functions.
    /// </summary>
    public static readonly IReadOnlyList<NavGroup> StudentMenu =
    [
        new("My Dashboard", "bi-speedometer2", "Portal",
        [
            new("My Dashboard", "Portal", "Index")
        ], Area: "Student"),

        new("Admission Letter", "bi-file-earmark-text", "Portal",
        [
            new("Admission Letter", "Portal", "AdmissionLetter")
        ], Area: "Student"),

        new("My Attendance", "bi-calendar-check", "Portal",
        [
            new("My Attendance", "Portal", "Attendance")
        ], Area: "Student"),

        new("My Fees", "bi-cash-coin", "Portal",
        [
            new("My Fees", "Portal", "Fees")
        ], Area: "Student"),

        new("My Timetable", "bi-table", "Portal",
        [
            new("My Timetable", "Portal", "Timetable")
        ], Area: "Student"),

        new("My Report Card", "bi-award", "Portal",
        [
            new("My Report Card", "Portal", "ReportCard")
        ], Area: "Student"),

        new("Test Results", "bi-clipboard-check", "Portal",
        [
            new("Test Results", "Portal", "Tests")
        ], Area: "Student"),

        new("Exam Result", "bi-clipboard-data", "Portal",
        [
            new("Exam Result", "Portal", "ExamResult")
        ], Area: "Student"),

        new("Home Assignments", "bi-pencil-square", "Portal",
        [
            new("Home Assignments", "Portal", "Homework")
        ], Area: "Student"),

        new("Live Classes", "bi-camera-video", "Portal",
        [
            new("Live Classes", "Portal", "LiveClasses")
        ], Area: "Student"),

        new("Messages", "bi-chat-dots", "Messaging",
        [
            new("Messages", "Messages", "Index")
        ], Area: "Admin")
    ];

    /// <summary>Platform-owner-only menu: the cross-institute console.</summary>
    public static readonly IReadOnlyList<NavGroup> SuperMenu =
    [
        new("Platform Dashboard", "bi-speedometer2", "Super",
        [
            new("Platform Dashboard", "Dashboard", "Index")
        ], Area: "Super"),

        new("Institutes", "bi-buildings", "Super",
        [
            new("All Institutes", "Institutes", "Index"),
            new("Add Institute", "Institutes", "Create")
        ], Area: "Super"),

        new("Platform Users", "bi-people", "Super",
        [
            new("All Users", "Users", "Index")
        ], Area: "Super")
    ];

    /// <summary>
    /// Parent-only menu: like the student menu, but it's the guardian logging
    /// in. One person can be a guardian of several students, so this home is a
    /// child picker rather than one student's own dashboard.
    /// </summary>
    public static readonly IReadOnlyList<NavGroup> ParentMenu =
    [
        new("My Children", "bi-people", "Portal",
        [
            new("My Children", "Portal", "Index")
        ], Area: "Parent"),

        new("Messages", "bi-chat-dots", "Messaging",
        [
            new("Messages", "Messages", "Index")
        ], Area: "Admin")
    ];
}
