namespace LMS.Application.Attendance;

using LMS.Domain.Entities;
using LMS.Domain.Enums;

/// <summary>
/// The four-way attendance a report card prints: present, absent, leave, late.
///
/// The mark sheet is a date against a status, so the figures have to be
/// derived at the point of use, and deriving them once, named, is what keeps
/// every caller agreeing about what "present" means.
/// </summary>
public sealed record AttendanceSummary(
    int Present,
    int Absent,
    int Leave,
    int Late)
{
    /// <summary>
    /// Of an empty sequence gives counts equal to Empty, and Empty is the identity for the +
    /// operator.
    /// </summary>
    public static AttendanceSummary Empty { get; } = new(0, 0, 0, 0);

    /// <summary>Relative to days recorded — a day never taken is not an absence.</summary>
    public int Total => Present + Absent + Leave + Late;

    /// <summary>Late counts as having attended: they are printed as separate
    /// figures, but a late arrival is not an absence.</summary>
    public int Attended => Present + Late;

    /// <remarks>0.0 for an empty period: a truthful "we recorded nothing" is
    /// worth more to the reader than a 100% that was never checked.</remarks>
    public decimal PresentPercent =>
        Total == 0 ? 0m : Math.Round(Attended * 100m / Total, 1);

    public static AttendanceSummary Of(IEnumerable<AttendanceStatus> statuses)
    {
        // Counters start at zero; with 3 present, 1 late and 1 absent, PresentPercent comes to 4 *
        // 100 / 5 = 80.0.
        var (present, absent, leave, late) = (0, 0, 0, 0);
        // A status outside the four known values is skipped, so it counts toward neither Total nor
        // the percentage.
        foreach (var s in statuses)
            _ = s switch
            {
                AttendanceStatus.Present => present++,
                AttendanceStatus.Absent => absent++,
                AttendanceStatus.Leave => leave++,
                AttendanceStatus.Late => late++,
                _ => 0,
            };
        // Counts are ints, so a sequence longer than int.MaxValue entries of one status would
        // overflow.
        return new(present, absent, leave, late);
    }

    /// <remarks>
    /// Lets summaries of shorter periods be combined into a longer one without
    /// re-counting every status by hand.
    /// </remarks>
    public static AttendanceSummary operator +(AttendanceSummary x, AttendanceSummary y) =>
        new(x.Present + y.Present, x.Absent + y.Absent, x.Leave + y.Leave, x.Late + y.Late);
}
