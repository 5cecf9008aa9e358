/*
 * Tests for the planner that turns a parsed JSON export of classes, employees, subjects and
 * students into lists of new rows plus skip and warning messages. Each test builds an export in
 * memory and runs it through the Plan helper. That helper supplies the existing data to compare
 * against: one class, one teacher, optional subjects and existing registration numbers, with a
 * fixed date. Name matching ignores case and surrounding spaces, while skip messages quote the
 * incoming text as given.
 */
using System.Text.Json;
using LMS.Application.Migration;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using Xunit;

namespace LMS.Tests.Application;

public class MigrationTests
{
    /// <summary>
    /// Fixed date handed to the planner, so joining dates, admission fallbacks and warnings compare
    /// exactly.
    /// </summary>
    private static readonly DateOnly Today = new(2025, 6, 1);

    /// <summary>
    /// The single existing class (Id 3) that incoming classes, subjects and students are matched
    /// against.
    /// </summary>
    private static readonly SchoolClass ExistingClass = new() { Id = 3, Name = "Grade 1" };
    /// <summary>
    /// The existing teacher (Id 8); new employee numbers continue after its 0004 as EMP-0005, in
    /// upper case even though this number is stored lower case.
    /// </summary>
    private static readonly Employee ExistingTeacher = new() { Id = 8, Name = "Nadia", EmployeeNo = "emp-0004" };

    /// <summary>
    /// Always passes the same existing class and teacher, the S- prefix for generated student
    /// numbers and Today; subjects and registration numbers default to empty.
    /// </summary>
    private static ImportPlan Plan(EskoolyExport data, string[]? regNos = null, Subject[]? subjects = null) =>
        EskoolyImport.Plan(data, [ExistingClass], subjects ?? [], [ExistingTeacher], regNos ?? [], "S-", Today);

    [Fact]
    public void Parse_reads_field_names_in_any_case_and_refuses_an_empty_file()
    {
        // Keys in different case (CLASSES, NAME) still bind, and the fee stays a string for the
        // planner to clean later.
        var data = EskoolyExport.Parse("""{"CLASSES":[{"name":"Grade 2","fee":"2500"}],"students":[{"NAME":"Ali","class":"Grade 2"}]}""");

        Assert.Equal("Grade 2", Assert.Single(data.Classes).Name);
        Assert.Equal("2500", data.Classes[0].Fee);
        Assert.Equal("Ali", Assert.Single(data.Students).Name);
        // A JSON null document produces no object, and Parse reports that as a JsonException
        // rather than returning an empty export.
        Assert.Throws<JsonException>(() => EskoolyExport.Parse("null"));
    }

    [Fact]
    public void Employees_are_matched_by_name_and_new_ones_numbered_after_existing()
    {
        // Of nine rows, the padded name of the existing teacher and the second BILAL are skipped,
        // the blank name is dropped, and six become new employees.
        var plan = Plan(new EskoolyExport
        {
            Employees =
            [
                new() { Name = " nadia " }, new() { Name = "Bilal", Role = "Principal Teacher" },
                new() { Name = "BILAL" }, new() { Name = "Sana", Role = "" }, new() { Name = "Omar", Role = "Accounts" },
                new() { Name = "Zara", Role = "Head Librarian" }, new() { Name = "Kamran", Role = "Driver" },
                new() { Name = "Huma", Role = "Management" }, new() { Name = "  " },
            ],
        });

        Assert.Equal(["Bilal", "Sana", "Omar", "Zara", "Kamran", "Huma"], plan.NewEmployees.Select(e => e.Name));
        // Numbers continue in input order after the existing 0004, so the six new staff take 0005
        // to 0010.
        Assert.Equal(["EMP-0005", "EMP-0006", "EMP-0007", "EMP-0008", "EMP-0009", "EMP-0010"],
            plan.NewEmployees.Select(e => e.EmployeeNo));
        // Designation comes from the role text: Principal Teacher gives Principal, an empty role
        // Teacher, Accounts Accountant, Head Librarian Librarian, an unrecognised role Other, and
        // Management ManagementStaff.
        Assert.Equal([Designation.Principal, Designation.Teacher, Designation.Accountant, Designation.Librarian,
                      Designation.Other, Designation.ManagementStaff], plan.NewEmployees.Select(e => e.Designation));
        Assert.All(plan.NewEmployees, e => Assert.Equal((Today, EmployeeStatus.Active), (e.JoiningDate, e.Status)));
        // Skip messages quote the name exactly as given, padding included, while the blank name
        // produces no message at all.
        Assert.Equal(["Employee  nadia  already exists.", "Employee BILAL already exists."], plan.Skipped);
    }

    [Fact]
    public void Classes_are_matched_by_name_and_linked_to_their_teacher()
    {
        // The lower-case class name with a trailing space matches the existing class; the other
        // three are new and name a new employee, the existing teacher and an unknown person.
        var plan = Plan(new EskoolyExport
        {
            Employees = [new() { Name = "Bilal" }],
            Classes =
            [
                new() { Name = "grade 1 " }, new() { Name = "Grade 2", Fee = "2,500", Teacher = "bilal" },
                new() { Name = "Grade 3", Teacher = "Nadia" }, new() { Name = "Grade 4", Teacher = "Nobody" },
            ],
        });

        Assert.Equal(["Class grade 1  already exists."], plan.Skipped);
        Assert.Equal(1, plan.ExistingClasses);
        var (g2, g3, g4) = (plan.NewClasses[0], plan.NewClasses[1], plan.NewClasses[2]);
        // The comma in 2,500 is stripped before parsing, and sort order counts on from the one
        // existing class, so the new classes get 2 and 3.
        Assert.Equal((2500m, 2), (g2.MonthlyFee, g2.SortOrder));
        // A teacher created in the same plan has no Id yet, so it is linked by object; an existing
        // teacher is linked by Id only.
        Assert.Same(plan.NewEmployees[0], g2.ClassTeacher);
        Assert.Null(g2.ClassTeacherId);
        Assert.Equal((8, null, 3), (g3.ClassTeacherId, g3.ClassTeacher, g3.SortOrder));
        // An unknown teacher leaves both links empty without a warning, and a missing fee becomes
        // zero.
        Assert.Equal((null, null, 0m), (g4.ClassTeacherId, g4.ClassTeacher, g4.MonthlyFee));
    }

    [Fact]
    public void Subjects_are_unique_per_class_and_default_to_100_marks()
    {
        // Duplicates are judged per class: stored maths in class 3 blocks Maths for Grade 1, and
        // in Grade 2 MATHS repeats the Maths given just before it.
        var plan = Plan(new EskoolyExport
        {
            Classes = [new() { Name = "Grade 2" }],
            Subjects =
            [
                new() { Class = "Grade 1", Name = "Maths" },  new() { Class = "Grade 1", Name = "English", Marks = "75" },
                new() { Class = "grade 2", Name = "Maths", Marks = "abc" }, new() { Class = "Grade 2", Name = "MATHS" },
                new() { Class = "Grade 9", Name = "Urdu" },
            ],
        }, subjects: [new Subject { ClassId = 3, Name = "maths" }]);

        // Unreadable marks fall back to 100, the same as missing marks; SortOrder numbers the
        // accepted subjects 1 and 2.
        Assert.Equal([("Grade 1", "English", 75m, 1), ("Grade 2", "Maths", 100m, 2)],
            plan.NewSubjects.Select(s => (s.Class, s.Subject.Name, s.Subject.TotalMarks, s.Subject.SortOrder)));
        Assert.Equal(["Subject Maths (Grade 1) already exists.", "Subject MATHS (Grade 2) already exists."], plan.Skipped);
        // A subject whose class is in neither the database nor the export becomes a warning, not a
        // skip.
        Assert.Equal(["Subject Urdu: class Grade 9 not found."], plan.Warnings);
    }

    [Fact]
    public void Students_keep_their_id_or_get_a_new_number_and_duplicates_are_skipped()
    {
        // Ids drop spaces and compare without case, so A 12 is kept as A12 and a12 is then a
        // duplicate; S-0009 clashes with the stored number.
        var plan = Plan(new EskoolyExport
        {
            Students =
            [
                new() { Id = "A 12", Name = "Ali", Class = "Grade 1" },
                new() { Id = "a12", Name = "Ali again", Class = "Grade 1" },
                new() { Id = "S-0009", Name = "Existing", Class = "Grade 1" },
                new() { Id = "NOID-1", Name = "Sara", Class = "Grade 1" },
                new() { Name = "Hina", Class = "Grade 1" },
                new() { Id = "77", Name = "Lost", Class = "Grade 7" },
            ],
        }, regNos: ["S-0009"]);

        // The NOID-1 row and the row without an id both get generated numbers, continuing after
        // the stored S-0009.
        Assert.Equal([("Ali", "A12"), ("Sara", "S-0010"), ("Hina", "S-0011")],
            plan.NewStudents.Select(s => (s.Name, s.RegistrationNo)));
        Assert.Equal(["Student Ali again (a12) already exists.", "Student Existing (S-0009) already exists."], plan.Skipped);
        Assert.Equal(["Student Lost: class Grade 7 not found; skipped."], plan.Warnings);
        // Only the id that matched a stored number counts as existing, not the duplicate within
        // the file.
        Assert.Equal(1, plan.ExistingStudents);
        // New students hold the class object itself, so they share the existing class instance.
        Assert.All(plan.NewStudents, s => Assert.Same(ExistingClass, s.Class));
    }

    [Fact]
    public void Student_fields_are_mapped_and_cleaned()
    {
        var plan = Plan(new EskoolyExport
        {
            Classes = [new() { Name = "Grade 2", Fee = "2000" }],
            Students =
            [
                new() { Name = " Ali ", Class = "Grade 2", Discount = "10%", Admission = "03/04/2024", Status = "InActive",
                        Gender = "m", Father = "N/A", FatherMobile = " 0300 ", Mother = "-", FatherIncome = "50,000" },
                new() { Name = "Sara", Class = "Grade 2", Discount = "300", Admission = "someday", Status = "Active", Gender = "x" },
                new() { Name = "Hina", Class = "Grade 2" },
            ],
        });

        var (ali, sara, hina) = (plan.NewStudents[0], plan.NewStudents[1], plan.NewStudents[2]);
        // 10% is taken of the class fee of 2000, giving 200; InActive in any case maps to Left,
        // and m maps to Male.
        Assert.Equal(("Ali", 200m, StudentStatus.Left, Gender.Male), (ali.Name, ali.FeeDiscount, ali.Status, ali.Gender!.Value));
        Assert.Equal(new DateOnly(2024, 4, 3), ali.AdmissionDate);
        // Placeholders such as N/A and - become null names; the trimmed father mobile also fills
        // GuardianPhone, and 50,000 loses its comma.
        Assert.Equal((null, "0300", "0300", 50000m), (ali.Father.Name, ali.Father.Mobile, ali.GuardianPhone, ali.Father.MonthlyIncome));
        Assert.Null(ali.Mother.Name);
        // The admission entry points at the new class object and carries the admission date.
        var h = Assert.Single(ali.ClassHistory);
        Assert.Equal((new DateOnly(2024, 4, 3), ClassChangeReason.Admission), (h.Date, h.Reason));
        Assert.Same(plan.NewClasses[0], h.ToClass);

        // An unreadable date falls back to Today with a warning, an unknown gender letter becomes
        // null, and a plain 300 is a flat discount.
        Assert.Equal((300m, StudentStatus.Active, null, Today), (sara.FeeDiscount, sara.Status, sara.Gender, sara.AdmissionDate));
        // A blank admission date uses Today silently, which is why only one warning is expected.
        Assert.Equal((0m, Today), (hina.FeeDiscount, hina.AdmissionDate));
        Assert.Equal(["Student Sara: admission date \"someday\" unreadable, used today."], plan.Warnings);
    }

    [Fact]
    public void Discount_is_a_percentage_of_the_fee_or_a_flat_amount()
    {
        // A percentage applies to the fee: 10% of 2500 is 250.
        Assert.Equal(250m, EskoolyImport.Discount("10%", 2500m));
        // 33.3333% of 1000 is 333.333, rounded to two places as 333.33; a space before the percent
        // sign is accepted.
        Assert.Equal(333.33m, EskoolyImport.Discount("33.3333 %", 1000m));
        // Without a percent sign the value is a flat amount with commas removed, whatever the fee.
        Assert.Equal(1500m, EskoolyImport.Discount("1,500", 2500m));
        Assert.Equal(0m, EskoolyImport.Discount(" ", 2500m));
    }
}
