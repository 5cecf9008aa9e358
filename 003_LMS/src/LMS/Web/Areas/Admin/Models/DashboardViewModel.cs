using LMS.Application.Attendance;
using LMS.Domain.Entities;

namespace LMS.Web.Areas.Admin.Models;

public sealed record ChecklistItem(string Title, bool Done, string SettingsAction);
public sealed record ClassStrength(string Name, int Students);

/// <summary>A class this teacher is responsible for (class teacher or subject teacher).</summary>
public sealed record TeacherClass(int Id, string Name, int Students,
    bool IsClassTeacher, int SubjectsTaught,
    bool AttendanceMarkedToday, int AbsentToday);

/// <summary>A student marked absent today, for the dashboard's absent list.</summary>
public sealed record AbsentStudent(string Name, string ClassName, string Phone);

/// <summary>One month of income vs expense for the trend chart.</summary>
public sealed record MonthTrend(string Label, decimal Income, decimal Expense);

public sealed class DashboardViewModel
{
    /// <summary>
    /// Defaults to the office view; the teacher lists below fill the scoped view.
    /// </summary>
    public bool IsOffice { get; set; } = true;

    public string SchoolName { get; set; } = string.Empty;
    public List<ChecklistItem> Checklist { get; set; } = new();

    // Counter cards
    public int TotalStudents { get; set; }
    public int NewStudentsThisMonth { get; set; }
    public int TotalEmployees { get; set; }
    public int NewEmployeesThisMonth { get; set; }
    public List<ClassStrength> ClassStrength { get; set; } = new();

    // Attendance snapshot (today)
    public AttendanceSummary StudentsToday { get; set; } = AttendanceSummary.Empty;
    public AttendanceSummary StaffToday { get; set; } = AttendanceSummary.Empty;
    public List<AbsentStudent> AbsentToday { get; set; } = new();
    public int HomeworkThisWeek { get; set; }

    // Financial snapshot (this month)
    public decimal IncomeThisMonth { get; set; }
    public decimal ExpenseThisMonth { get; set; }
    /// <summary>
    /// Negative when expenses exceed income, e.g. 800 income minus 1,000 expense gives -200.
    /// </summary>
    public decimal ProfitThisMonth => IncomeThisMonth - ExpenseThisMonth;
    public List<MonthTrend> Trend { get; set; } = new();

    // Fee collection progress (this month)
    public decimal FeesBilledThisMonth { get; set; }
    public decimal FeesCollectedThisMonth { get; set; }
    public decimal Outstanding { get; set; }
    /// <summary>
    /// Truncates toward zero: 999 collected of 1,000 billed gives 99. Zero billed gives 0 instead
    /// of dividing by zero. Collecting more than billed can exceed 100.
    /// </summary>
    public int FeeCollectionPercent =>
        FeesBilledThisMonth == 0 ? 0 : (int)(FeesCollectedThisMonth * 100 / FeesBilledThisMonth);

    // Teacher "My Classes" scoped dashboard
    public List<TeacherClass> MyClasses { get; set; } = new();
    public List<TimetableEntry> LessonsToday { get; set; } = new();
    public List<LiveClass> LiveClasses { get; set; } = new();
}
