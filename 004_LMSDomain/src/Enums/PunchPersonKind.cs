/*
 * Whether a punch belongs to a student or to an employee record.
 */
namespace LMS.Domain.Enums;

public enum PunchPersonKind
{
    Student = 1,
    Employee,
}
