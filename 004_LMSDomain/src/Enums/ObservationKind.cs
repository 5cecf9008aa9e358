namespace LMS.Domain.Enums;

public enum ObservationKind
{
    /// <summary>
    /// Numbered 1 to 3 from praise to concern.
    /// </summary>
    Positive = 1,   // praise / achievement
    Neutral,        // general note
    Concern,        // something needing attention
}
