/*
 * Kind of message recipient: Student is 1 and Staff is 2.
 */
namespace LMS.Domain.Enums;

public enum RecipientType
{
    Student = 1,
    Staff,
}
