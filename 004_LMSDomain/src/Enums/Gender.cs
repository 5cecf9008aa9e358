/*
 * Gender choices numbered 1 to 3; an unset value reads as zero.
 */
namespace LMS.Domain.Enums;

public enum Gender
{
    Male = 1,
    Female,
    Other,
}
