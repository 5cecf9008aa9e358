using LMS.Domain.Entities;
using LMS.Domain.Enums;

namespace LMS.Application.Students;

/// <summary>
/// Promote students into a class and keep their class history.
/// </summary>
public static class StudentPromotion
{
    /// <summary>Returns the number of students actually moved (students already in the target class are skipped).</summary>
    public static int Promote(IEnumerable<Student> students, SchoolClass target, DateOnly date,
        ClassChangeReason reason = ClassChangeReason.Promotion)
    {
        var moved = 0;
        foreach (var s in students)
        {
            // Skipping students already in the target class keeps the history free of rows whose
            // from and to class are the same, and keeps them out of the returned count.
            if (s.ClassId == target.Id) continue;
            s.ClassHistory.Add(new StudentClassHistory
            {
                SchoolId = s.SchoolId,
                StudentId = s.Id,
                FromClassId = s.ClassId,
                ToClassId = target.Id,
                Date = date,
                Reason = reason,
            });
            // The history row reads the old ClassId, so it has to be added before ClassId is
            // overwritten.
            s.ClassId = target.Id;
            moved++;
        }
        return moved;
    }
}
