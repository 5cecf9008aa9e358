namespace LMS.Domain.Enums;

// Why a student's current class got set.
public enum ClassChangeReason
{
    /// <summary>
    /// Starts at 1, so an unset 0 names no reason.
    /// </summary>
    Admission = 1,
    Promotion,   // year-end roll-forward
    Transfer,    // moved mid-year (same or lower class)
}
