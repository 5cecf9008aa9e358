/*
 * Tests for timetable rules and teacher scoping. The rules detect a teacher booked in two classes
 * at the same day and period, and check that periods neither invert nor overlap. ClassScope limits
 * a teacher to classes they lead or teach in, with fixed Everything and Nothing scopes.
 */
using LMS.Application.Scoping;
using LMS.Application.Timetable;
using LMS.Domain.Entities;
using Xunit;

namespace LMS.Tests.Application;

public class TimetableTests
{
    private const DayOfWeek Mon = DayOfWeek.Monday;

    /// <summary>
    /// Class is left null unless a name is given, to test clash text when the class is not loaded.
    /// </summary>
    private static TimetableEntry Entry(int classId, DayOfWeek day, int period, int? teacher,
        int subject = 1, string? className = null) =>
        new()
        {
            ClassId = classId, Day = day, PeriodId = period, TeacherId = teacher, SubjectId = subject,
            Class = className is null ? null! : new SchoolClass { Id = classId, Name = className },
        };

    private static Period P(string name, string start, string end) =>
        new() { Name = name, StartTime = TimeOnly.Parse(start), EndTime = TimeOnly.Parse(end) };

    [Fact]
    public void TeacherClashes_finds_same_teacher_same_day_and_period_in_another_class()
    {
        // The proposed entries are for class 1; the third slot has no teacher and so cannot clash.
        var proposed = new[] { Entry(1, Mon, 1, 10), Entry(1, Mon, 2, 11), Entry(1, Mon, 3, null) };
        var existing = new[]
        {
            Entry(2, Mon, 1, 10, className: "Grade 2"),       // clash
            Entry(3, Mon, 1, 10),                             // clash, class not loaded
            Entry(2, Mon, 1, 10, subject: 9, className: "Grade 2"), // same clash again
            Entry(1, Mon, 2, 11, className: "Grade 1"),       // own class: ignored
            Entry(2, DayOfWeek.Tuesday, 2, 11),               // other day
            Entry(2, Mon, 3, 12),                             // other teacher
            Entry(4, Mon, 3, null),                           // no teacher on either side
        };

        var clashes = TimetableRules.TeacherClashes(1, proposed, existing);

        // Two clashes, not three: the repeated Grade 2 booking, differing only in subject, is
        // reported once, and class 1's own entry is ignored.
        Assert.Equal(2, clashes.Count);
        Assert.Contains(new Clash(Mon, 1, 10, "Grade 2"), clashes);
        // Without a loaded class the clash names the class by its id.
        Assert.Contains(new Clash(Mon, 1, 10, "3"), clashes);
    }

    [Fact]
    public void ValidatePeriods_accepts_back_to_back_periods()
    {
        // Input order does not matter, and a period ending exactly when the next begins is not an
        // overlap.
        Assert.Empty(TimetableRules.ValidatePeriods(
            [P("Second", "08:45", "09:30"), P("First", "08:00", "08:45")]));
    }

    [Fact]
    public void ValidatePeriods_reports_inverted_and_overlapping_periods()
    {
        // Second starts five minutes before First ends, and Broken has zero length.
        var problems = TimetableRules.ValidatePeriods(
            [P("First", "08:00", "08:45"), P("Second", "08:40", "09:20"), P("Broken", "10:00", "10:00")]);

        // Sorted because the order in which problems are reported is not asserted.
        Assert.Equal(["Broken: end time must be after start time.", "First and Second overlap."],
            problems.OrderBy(p => p));
    }

    [Fact]
    public void ClassScope_built_for_a_teacher_reaches_own_classes_and_timetabled_subjects()
    {
        var classes = new[]
        {
            new SchoolClass { Id = 1, ClassTeacherId = 10 },
            new SchoolClass { Id = 2, ClassTeacherId = 99 },
            new SchoolClass { Id = 3 },
        };
        // Teacher 10 teaches subject 5 in class 2; the class 3 entry belongs to another teacher.
        var timetable = new[] { Entry(2, Mon, 1, 10, subject: 5), Entry(3, Mon, 1, 99, subject: 6) };

        var scope = ClassScope.Build(10, classes, timetable);

        Assert.True(scope.IsRestricted);
        Assert.True(scope.AllowsClass(1));      // class teacher, nothing timetabled
        Assert.True(scope.AllowsClass(2));      // teaches one subject there
        Assert.False(scope.AllowsClass(3));
        // Leading a class allows any subject there, even one never timetabled.
        Assert.True(scope.AllowsSubject(1, 42)); // any subject of own class
        Assert.True(scope.AllowsSubject(2, 5));
        // In a class where the teacher only teaches, access is limited to their own subjects.
        Assert.False(scope.AllowsSubject(2, 6));
    }

    [Fact]
    public void ClassScope_everything_allows_all_and_an_unassigned_teacher_nothing()
    {
        Assert.True(ClassScope.Everything.AllowsClass(7));
        Assert.True(ClassScope.Everything.AllowsSubject(7, 3));
        Assert.False(ClassScope.Nothing.AllowsClass(7));

        // Teacher 10 leads no class and has no entries, so the built scope allows nothing, yet it
        // is not the all-access scope.
        var none = ClassScope.Build(10, [new SchoolClass { Id = 1 }], [Entry(1, Mon, 1, 11)]);
        Assert.False(none.All);
        Assert.False(none.AllowsClass(1));
        Assert.False(none.AllowsSubject(1, 1));
    }
}
