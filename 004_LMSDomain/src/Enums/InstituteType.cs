namespace LMS.Domain.Enums;

// What kind of institution this is.
public enum InstituteType
{
    /// <summary>
    /// Numbered 1 to 4 by position; append rather than insert.
    /// </summary>
    School = 1,
    College,
    University,
    Academy,
}
