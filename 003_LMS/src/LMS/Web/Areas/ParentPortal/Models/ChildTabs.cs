using System.Text.RegularExpressions;

namespace LMS.Web.Areas.ParentPortal.Models;

/// <summary>
/// Section tabs shown across the per-child pages.
/// </summary>
public sealed record ChildTabs(int ChildId, string ChildName, string ClassName, string Current)
{
    /// <summary>
    /// The order of this array is the order of the tabs.
    /// </summary>
    public static readonly string[] Sections =
        ["Attendance", "Fees", "Timetable", "Homework", "Results", "ReportCard", "Tests", "ExamResult", "LiveClasses"];

    /// <summary>
    /// Puts a space where a lowercase letter is followed by an uppercase one, so "ReportCard"
    /// becomes "Report Card" and "LiveClasses" becomes "Live Classes".
    /// </summary>
    public static string Label(string section) =>
        Regex.Replace(section, "(?<=[a-z])(?=[A-Z])", " ");
}
