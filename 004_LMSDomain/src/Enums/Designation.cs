/*
 * Employee job roles numbered 1 to 7; zero is not a defined value.
 */
namespace LMS.Domain.Enums;

public enum Designation
{
    Principal = 1,
    ManagementStaff,
    Teacher,
    Accountant,
    Librarian,
    SupportStaff,
    Other,
}
