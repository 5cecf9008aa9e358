/*
 * Employment state: Active is 1, Inactive is 2, and zero is undefined.
 */
namespace LMS.Domain.Enums;

public enum EmployeeStatus
{
    Active = 1,
    Inactive,
}
