namespace LMS.Domain.Enums;

public enum TraitDomain
{
    /// <summary>
    /// Starts at 1; Psychomotor is 2.
    /// </summary>
    Affective = 1,   // e.g. Honesty — from Affective Domain
    Psychomotor,     // e.g. Physical fitness — from Psychomotor Domain
}
