/*
 * Turns a parsed export into an ImportPlan of new employees, classes, subjects and students
 * without saving anything, in that order because each step looks up what the previous one built.
 * Existing and newly planned rows share the same lookup maps and sets, keyed by trimmed lower-case
 * name, class-plus-subject name, or normalized registration number, so matches against existing
 * data and repeats inside the export both land in Skipped. Rows whose class cannot be found go to
 * Warnings and are dropped. The code treats Id 0 as an unsaved row and links such rows through
 * navigation properties instead of ids.
 */
using LMS.Application.Common;
using LMS.Domain.Entities;
using LMS.Domain.Enums;

namespace LMS.Application.Migration;

public static class EskoolyImport
{
    // Turn an export into a plan of new rows - matching existing
    // classes/staff by name and students by registration number so a
    // re-run doesn't create duplicates.
    public static ImportPlan Plan(
        EskoolyExport data,
        IReadOnlyList<SchoolClass> existingClasses,
        IReadOnlyList<Subject> existingSubjects,
        IReadOnlyList<Employee> existingEmployees,
        IReadOnlyCollection<string> existingRegNos,
        string regPrefix, DateOnly today)
    {
        var plan = new ImportPlan();
        var classByName = existingClasses.ToDictionary(c => Key(c.Name), c => c);
        plan.ExistingClasses = existingClasses.Count;

        // Staff first, so a class teacher can be linked to someone.
        var empByName = existingEmployees.GroupBy(e => Key(e.Name)).ToDictionary(g => g.Key, g => g.First());
        // Holds every employee number already taken, case-insensitive; each generated number is
        // added right after creation so the next new employee gets a different one.
        var usedEmpNos = new HashSet<string>(
            existingEmployees.Select(e => e.EmployeeNo), StringComparer.OrdinalIgnoreCase);
        foreach (var e in data.Employees.Where(e => !string.IsNullOrWhiteSpace(e.Name)))
        {
            if (empByName.ContainsKey(Key(e.Name)))
            {
                plan.Skipped.Add($"Employee {e.Name} already exists.");
                continue;
            }
            var emp = new Employee
            {
                EmployeeNo = NumberSequence.Next("EMP-", usedEmpNos, 4),
                Name = e.Name.Trim(),
                Designation = ParseDesignation(e.Role),
                JoiningDate = today,
                Status = EmployeeStatus.Active,
            };
            usedEmpNos.Add(emp.EmployeeNo);
            // Registering the new employee lets the class step find it as teacher and makes a
            // repeat of the same name later in the export skip.
            empByName[Key(emp.Name)] = emp;
            plan.NewEmployees.Add(emp);
        }

        foreach (var c in data.Classes.Where(c => !string.IsNullOrWhiteSpace(c.Name)))
        {
            if (classByName.ContainsKey(Key(c.Name)))
            {
                plan.Skipped.Add($"Class {c.Name} already exists.");
                continue;
            }
            // SortOrder counts existing plus already planned classes, so with 5 existing the first
            // new class gets 6 and the next 7.
            var cls = new SchoolClass
            {
                Name = c.Name.Trim(),
                MonthlyFee = Money(c.Fee),
                SortOrder = classByName.Count + 1,
            };
            // An unsaved teacher (Id 0) is linked by object here, a saved one by ClassTeacherId in
            // the next check; an unknown teacher name leaves both empty.
            if (c.Teacher is not null && empByName.TryGetValue(Key(c.Teacher), out var teacher))
            {
                // A new teacher has no id yet, so link it through the navigation.
                cls.ClassTeacher = teacher.Id == 0 ? teacher : null;
            }
            if (c.Teacher is not null && empByName.TryGetValue(Key(c.Teacher), out var teacher2)
                && teacher2.Id != 0)
                cls.ClassTeacherId = teacher2.Id;
            classByName[Key(cls.Name)] = cls;
            plan.NewClasses.Add(cls);
        }

        // Subjects once the classes exist.
        var usedSubjectKeys = new HashSet<string>(
            existingSubjects.Select(s => Key(
                existingClasses.FirstOrDefault(c => c.Id == s.ClassId)?.Name ?? "") + "|" + Key(s.Name)));
        // This order counter runs across all imported subjects, not per class.
        var order = 0;
        foreach (var su in data.Subjects.Where(s =>
                     !string.IsNullOrWhiteSpace(s.Name) && !string.IsNullOrWhiteSpace(s.Class)))
        {
            if (!classByName.TryGetValue(Key(su.Class), out var cls))
            {
                plan.Warnings.Add($"Subject {su.Name}: class {su.Class} not found.");
                continue;
            }
            // Existing subjects whose ClassId matches no given class were keyed with an empty
            // class part, so they never match here.
            var key = Key(cls.Name) + "|" + Key(su.Name);
            // Add returns false both for an existing subject and for a repeat earlier in this
            // export.
            if (!usedSubjectKeys.Add(key))
            {
                plan.Skipped.Add($"Subject {su.Name} ({cls.Name}) already exists.");
                continue;
            }
            // The subject is paired with the class name and gets no ClassId here; missing, zero or
            // unreadable marks give 100.
            plan.NewSubjects.Add((cls.Name, new Subject
            {
                Name = su.Name.Trim(),
                TotalMarks = Money(su.Marks) > 0 ? Money(su.Marks) : 100m,
                SortOrder = ++order,
            }));
        }

        // Students.
        var usedRegNos = new HashSet<string>(
            existingRegNos.Select(NumberSequence.Normalize), StringComparer.OrdinalIgnoreCase);
        // Incoming ids go through the same Normalize as the existing numbers above, so differently
        // formatted copies of one number compare equal.
        plan.ExistingStudents = existingRegNos.Count;
        foreach (var s in data.Students.Where(s => !string.IsNullOrWhiteSpace(s.Name)))
        {
            if (!classByName.TryGetValue(Key(s.Class), out var cls))
            {
                plan.Warnings.Add($"Student {s.Name}: class {s.Class} not found; skipped.");
                continue;
            }
            // A blank id or one starting with NOID gets a fresh number under regPrefix; any other
            // id is kept after normalizing.
            var regNo = string.IsNullOrWhiteSpace(s.Id) || s.Id.StartsWith("NOID", StringComparison.OrdinalIgnoreCase)
                ? NumberSequence.Next(regPrefix, usedRegNos, 4)
                : NumberSequence.Normalize(s.Id);
            // Whether generated or given, each number enters the set here, so a later student with
            // the same number is skipped.
            if (!usedRegNos.Add(regNo))
            {
                plan.Skipped.Add($"Student {s.Name} ({regNo}) already exists.");
                continue;
            }

            // Class and ClassId are both set so a class planned in this run is linked by object; a
            // status containing "inactive" becomes Left, anything else Active, and GuardianPhone
            // copies the father's mobile.
            var st = new Student
            {
                RegistrationNo = regNo,
                Name = s.Name.Trim(),
                Class = cls,
                ClassId = cls.Id,
                AdmissionDate = Dates.TryParse(s.Admission) is { } adm1 ? adm1 : today,
                Status = s.Status is not null && s.Status.Contains("inactive", StringComparison.OrdinalIgnoreCase)
                    ? StudentStatus.Left : StudentStatus.Active,
                FeeDiscount = Discount(s.Discount, cls.MonthlyFee),
                DateOfBirth = Dates.TryParse(s.Dob),
                Gender = ParseGender(s.Gender),
                BirthFormNo = Text(s.Nic),
                Religion = Text(s.Religion),
                Caste = Text(s.Cast),
                GuardianPhone = Text(s.FatherMobile),
                Father = new ParentInfo
                {
                    Name = Text(s.Father), NationalId = Text(s.FatherNic),
                    Education = Text(s.FatherEdu), Mobile = Text(s.FatherMobile),
                    Occupation = Text(s.FatherOcc), Profession = Text(s.FatherProf),
                    MonthlyIncome = MoneyOrNull(s.FatherIncome),
                },
                Mother = new ParentInfo
                {
                    Name = Text(s.Mother), NationalId = Text(s.MotherNic),
                    Education = Text(s.MotherEdu), Mobile = Text(s.MotherMobile),
                    Occupation = Text(s.MotherOcc), Profession = Text(s.MotherProf),
                    MonthlyIncome = MoneyOrNull(s.MotherIncome),
                },
                AdditionalInfo = $"Imported from eSkooly on {today:yyyy-MM-dd} (ID {s.Id})",
                ClassHistory =
                [
                    new StudentClassHistory
                    {
                        ToClass = cls, ToClassId = cls.Id,
                        Date = Dates.TryParse(s.Admission) ?? today,
                        Reason = ClassChangeReason.Admission,
                    },
                ],
            };
            // Only an admission text that fails to parse warns; a missing one falls back to today
            // silently.
            if (s.Admission is not null && Dates.TryParse(s.Admission) is null)
                plan.Warnings.Add($"Student {s.Name}: admission date \"{s.Admission}\" unreadable, used today.");
            plan.NewStudents.Add(st);
        }
        return plan;
    }

    /// <summary>
    /// Matching key: trimmed and lower-case, with null treated as empty.
    /// </summary>
    private static string Key(string? s) => (s ?? "").Trim().ToLowerInvariant();
    /// <summary>
    /// The placeholders "-", "N/A" and "null" count as empty only on an exact, case-sensitive match
    /// after trimming, so "n/a" is kept.
    /// </summary>
    private static string? Text(string? s) => string.IsNullOrWhiteSpace(s) || s.Trim() is "-" or "N/A" or "null" ? null : s.Trim();
    private static decimal Money(string? s) => MoneyOrNull(s) ?? 0m;
    private static decimal? MoneyOrNull(string? s)
    {
        if (string.IsNullOrWhiteSpace(s)) return null;
        // Keeps only digits, '.' and '-', so "Rs 1,500" parses as 1500; zero or an unparsable
        // remainder such as "1.2.3" gives null, which Money turns into 0.
        var cleaned = new string(s.Where(c => char.IsDigit(c) || c is '.' or '-').ToArray());
        return decimal.TryParse(cleaned, System.Globalization.NumberStyles.Number,
                   System.Globalization.CultureInfo.InvariantCulture, out var v) && v != 0 ? v : null;
    }

    // "10%" of the class fee, or a flat rupee figure.
    public static decimal Discount(string? raw, decimal classFee)
    {
        // Example: "10%" with a 2500 fee gives 250.00; "300" gives 300; text with no digits gives
        // 0.
        if (string.IsNullOrWhiteSpace(raw)) return 0m;
        var val = Money(raw);
        if (!raw.Contains('%')) return val;
        return Math.Round(classFee * val / 100m, 2);
    }

    /// <summary>
    /// Only the first letter counts, case-insensitive: "Male" and "m" map to Male, "F" to Female,
    /// anything else to null.
    /// </summary>
    private static Gender? ParseGender(string? g) => g is null ? null
        : g.StartsWith("m", StringComparison.OrdinalIgnoreCase) ? Gender.Male
        : g.StartsWith("f", StringComparison.OrdinalIgnoreCase) ? Gender.Female : null;

    /// <summary>
    /// Checks run in order, so "Principal and Teacher" becomes Principal; a blank or null role
    /// counts as Teacher, unmatched text as Other.
    /// </summary>
    private static Designation ParseDesignation(string? role)
    {
        var r = (role ?? "").ToLowerInvariant();
        return r switch
        {
            _ when r.Contains("principal") => Designation.Principal,
            _ when r.Contains("management") => Designation.ManagementStaff,
            _ when r.Contains("account") => Designation.Accountant,
            _ when r.Contains("librar") => Designation.Librarian,
            _ when r.Contains("teacher") => Designation.Teacher,
            "" => Designation.Teacher,
            _ => Designation.Other,
        };
    }
}
