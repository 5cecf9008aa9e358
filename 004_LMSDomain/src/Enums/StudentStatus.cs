/*
 * Student enrolment state, numbered from Active at 1 to Graduated at 4; zero is undefined.
 */
namespace LMS.Domain.Enums;

public enum StudentStatus
{
    Active = 1,
    Inactive,
    Left,
    Graduated,
}
