/*
 * Account kinds numbered 1 to 5, with SuperAdmin last at 5.
 */
namespace LMS.Domain.Enums;

public enum UserType
{
    Admin = 1,
    Employee,
    Student,
    Parent,
    SuperAdmin,
}
