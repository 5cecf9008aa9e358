namespace LMS.Domain.Enums;

public enum AttendanceStatus
{
    /// <summary>
    /// Numbered 1 to 4 in order; inserting a member would renumber those after it.
    /// </summary>
    Present = 1,
    Absent,
    Leave,
    Late,
    HalfDay,
    NotMarked,   // no mark recorded yet
}
