using LMS.Application.Attendance;
using LMS.Domain.Entities;
using LMS.Domain.Enums;

namespace LMS.Web.Areas.ParentPortal.Models;

/// <summary>
/// One child's summary on the parent home page, holding today's attendance, this month's totals and
/// the fee balance.
/// </summary>
public sealed class ChildCard
{
    public Student Student { get; set; } = null!;
    /// <summary>
    /// Null when no attendance has been recorded for the child today.
    /// </summary>
    public AttendanceStatus? TodayStatus { get; set; }
    public AttendanceSummary MonthAttendance { get; set; } = AttendanceSummary.Empty;
    public decimal FeeBalance { get; set; }
}
