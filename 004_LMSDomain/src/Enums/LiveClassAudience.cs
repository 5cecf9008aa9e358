/*
 * Live class targets: every student, every teacher, or one class, student or teacher.
 */
namespace LMS.Domain.Enums;

public enum LiveClassAudience
{
    AllStudents = 1,
    AllTeachers,
    SpecificClass,
    SpecificStudent,
    SpecificTeacher,
}
