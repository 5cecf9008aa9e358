using LMS.Domain.Entities;

namespace LMS.Application.Scoping;

/// <summary>
/// What a signed-in account is allowed to see and touch.
/// Teachers are scoped to their own classes and subjects; everyone else has <see cref="All"/>.
/// </summary>
public sealed class ClassScope
{
    /// <summary>
    /// Everything and Nothing share one instance each, and their sets are empty; Everything passes
    /// every check through All alone.
    /// </summary>
    public static readonly ClassScope Everything = new(all: true, [], [], []);
    public static readonly ClassScope Nothing    = new(all: false, [], [], []);

    private ClassScope(bool all, HashSet<int> classIds, HashSet<int> classTeacherOf, HashSet<(int ClassId, int SubjectId)> subjects)
    {
        All = all;
        ClassIds = classIds;
        ClassTeacherOf = classTeacherOf;
        Subjects = subjects;
    }

    public bool All { get; }
    public bool IsRestricted => !All;

    /// <summary>Every class the scope reaches.</summary>
    public IReadOnlySet<int> ClassIds { get; }

    /// <summary>The classes this person is <i>the</i> class teacher of.</summary>
    public IReadOnlySet<int> ClassTeacherOf { get; }

    /// <summary>(class, subject) combinations this person actually teaches, per the timetable.</summary>
    public IReadOnlySet<(int ClassId, int SubjectId)> Subjects { get; }

    public bool AllowsClass(int classId) => All || ClassIds.Contains(classId);

    /// <summary>
    /// A class teacher may touch every subject of their own class; any other teacher only the
    /// (class, subject) pairs the timetable gives them.
    /// </summary>
    public bool AllowsSubject(int classId, int subjectId)
        => All || ClassTeacherOf.Contains(classId) || Subjects.Contains((classId, subjectId));

    public static ClassScope Build(int employeeId, IEnumerable<SchoolClass> classes, IEnumerable<TimetableEntry> timetable)
    {
        // A class teacher of a class with no timetable entries still reaches that class through
        // this set.
        var classTeacherOf = classes.Where(c => c.ClassTeacherId == employeeId).Select(c => c.Id).ToHashSet();
        var teaching = timetable.Where(t => t.TeacherId == employeeId).ToList();

        var classIds = new HashSet<int>(classTeacherOf);
        // A teacher who teaches one subject in a class reaches the class as a whole for
        // AllowsClass, though not its other subjects.
        classIds.UnionWith(teaching.Select(t => t.ClassId));

        var subjects = teaching.Select(t => (t.ClassId, t.SubjectId)).ToHashSet();
        // A built scope is never All, even for an employee with no classes; then every check
        // fails.
        return new(all: false, classIds, classTeacherOf, subjects);
    }
}
