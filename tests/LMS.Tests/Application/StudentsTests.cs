/*
 * Tests for student import from sheet rows and for class promotion. Each row is a header-to-text
 * dictionary, validated against a case-insensitive class lookup, existing registration numbers,
 * the R prefix and a fixed Today. The result is one RowResult per row, holding either errors or a
 * mapped student. Promotion moves students to a target class and adds a history entry for each
 * student that moves.
 */
using LMS.Application.Students;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using Xunit;

namespace LMS.Tests.Application;

public class StudentsTests
{
    private static readonly DateOnly Today = new(2025, 6, 1);

    /// <summary>
    /// Case-insensitive lookup from class name to class, holding the single class One with Id 1.
    /// </summary>
    private static readonly Dictionary<string, SchoolClass> Classes =
        new(StringComparer.OrdinalIgnoreCase) { ["One"] = new SchoolClass { Id = 1, Name = "One" } };

    /// <summary>
    /// Starts from a minimal valid row (name and class) and overrides or adds cells by header.
    /// </summary>
    private static Dictionary<string, string> Row(params (string header, string value)[] cells)
    {
        var row = new Dictionary<string, string> { ["Student Name"] = "Ali Khan", ["Class"] = "One" };
        foreach (var (h, v) in cells) row[h] = v;
        return row;
    }

    /// <summary>
    /// The header counts as row 1, so the first data row reports RowNumber 2.
    /// </summary>
    private static List<StudentImport.RowResult> Import(string[] existing, params Dictionary<string, string>[] rows) =>
        StudentImport.Validate(rows, Classes, existing, "R", Today);

    /// <summary>
    /// Imports one row with no existing numbers and returns its result.
    /// </summary>
    private static StudentImport.RowResult One(params (string, string)[] cells) => Import([], Row(cells))[0];

    [Fact]
    public void Valid_row_maps_to_a_student_with_an_admission_history_entry()
    {
        // Name and number are trimmed, the inner space of R 77 removed, and 1,500.50 parses with
        // its comma.
        var r = One(("Student Name", "  Sara  "), ("Registration No", " R 77 "), ("Admission Date", "2024-04-01"),
            ("Gender", "female"), ("Fee Discount", "1,500.50"), ("Father Name", "Aslam"), ("Mother Name", "Hina"));

        Assert.True(r.IsValid);
        Assert.Equal(2, r.RowNumber);
        var s = r.Student!;
        Assert.Equal(("Sara", "R77", 1, Gender.Female, 1500.50m), (s.Name, s.RegistrationNo, s.ClassId, s.Gender!.Value, s.FeeDiscount));
        Assert.Equal(new DateOnly(2024, 4, 1), s.AdmissionDate);
        Assert.Equal(("Aslam", "Hina"), (s.Father.Name, s.Mother.Name));
        var h = Assert.Single(s.ClassHistory);
        Assert.Equal((1, new DateOnly(2024, 4, 1), ClassChangeReason.Admission), (h.ToClassId, h.Date, h.Reason));
    }

    [Fact]
    public void Required_and_unknown_values_are_reported()
    {
        // The first row lacks both required values, the second names an unknown class, and the
        // third has a 151-character name, one over the limit.
        var r = Import([], new Dictionary<string, string> { ["Student Name"] = " ", ["Class"] = "" },
            Row(("Class", "Nine")), Row(("Student Name", new string('x', 151))));

        Assert.Equal(["Student Name is required.", "Class is required."], r[0].Errors);
        Assert.Equal(["Class \"Nine\" does not exist. Create it first."], r[1].Errors);
        Assert.Equal(["Student Name is longer than 150 characters."], r[2].Errors);
        Assert.Equal([2, 3, 4], r.Select(x => x.RowNumber));
        // A row with any error yields no student.
        Assert.All(r, x => Assert.Null(x.Student));
    }

    [Fact]
    public void Registration_numbers_must_be_unique_against_the_school_and_the_sheet()
    {
        // r0005 matches the stored R 0005 once spaces are removed and case ignored; X 1 clashes
        // with X1 from an earlier row of the same sheet; 31 nines exceed the 30-character limit.
        var r = Import(["R 0005"],
            Row(("Registration No", "r0005")),
            Row(("Registration No", "X1")),
            Row(("Registration No", "X 1")),
            Row(("Registration No", new string('9', 31))));

        Assert.Equal(["Registration No r0005 is already used."], r[0].Errors);
        Assert.True(r[1].IsValid);
        // The message shows the number with spaces removed but its case kept, as with r0005 above.
        Assert.Equal(["Registration No X1 is already used."], r[2].Errors);
        Assert.Equal(["Registration No is longer than 30 characters."], r[3].Errors);
    }

    [Fact]
    public void Generated_numbers_follow_existing_ones_and_rejected_rows_take_none()
    {
        // Rows without a number get the next one after R0007; the rejected second row uses none,
        // so the third gets R0009.
        var r = Import(["R0007"], Row(), Row(("Class", "Nine")), Row());

        Assert.Equal("R0008", r[0].RegistrationNo);
        Assert.Null(r[1].RegistrationNo);
        Assert.Equal("R0009", r[2].RegistrationNo);
    }

    [Fact]
    public void Dates_are_read_day_first_from_several_shapes_and_blank_admission_means_today()
    {
        // 03/04 is read day first; 12/25 has no thirteenth month, so it is read month first
        // instead.
        Assert.Equal(new DateOnly(2024, 4, 3), One(("Admission Date", "03/04/2024")).Student!.AdmissionDate);
        Assert.Equal(new DateOnly(2024, 12, 25), One(("Admission Date", "12/25/2024")).Student!.AdmissionDate);
        // A bare number is also accepted as a date.
        Assert.Equal(new DateOnly(2023, 1, 1), One(("Admission Date", "44927")).Student!.AdmissionDate);
        // A blank admission date means Today, while a blank date of birth stays null.
        Assert.Equal(Today, One().Student!.AdmissionDate);
        Assert.Null(One().Student!.DateOfBirth);
        // Date of birth has no fallback, so an unreadable value is an error.
        Assert.Equal(["Date Of Birth \"soon\" is not a date (use YYYY-MM-DD)."], One(("Date Of Birth", "soon")).Errors);
    }

    [Fact]
    public void Gender_and_discount_values_are_checked()
    {
        // The single letter M is accepted, and an empty gender stays null.
        Assert.Equal(Gender.Male, One(("Gender", "M")).Student!.Gender);
        Assert.Null(One().Student!.Gender);
        Assert.Equal(["Gender \"X\" should be Male or Female."], One(("Gender", "X")).Errors);
        // Negative and non-numeric discounts are rejected with the same wording.
        Assert.Equal(["Fee Discount \"-5\" is not a valid amount."], One(("Fee Discount", "-5")).Errors);
        Assert.Equal(["Fee Discount \"ten\" is not a valid amount."], One(("Fee Discount", "ten")).Errors);
    }

    [Fact]
    public void Promote_moves_students_records_history_and_skips_those_already_there()
    {
        var target = new SchoolClass { Id = 5 };
        // a is in class 4 and moves; b is already in target class 5 and is skipped, so Promote
        // returns 1.
        var a = new Student { Id = 1, SchoolId = 3, ClassId = 4 };
        var b = new Student { Id = 2, ClassId = 5 };
        var date = new DateOnly(2025, 4, 1);

        Assert.Equal(1, StudentPromotion.Promote([a, b], target, date));

        Assert.Equal(5, a.ClassId);
        var h = Assert.Single(a.ClassHistory);
        // The entry copies the student's school and id and records the old class as FromClassId.
        Assert.Equal((3, 1, (int?)4, 5, date, ClassChangeReason.Promotion),
            (h.SchoolId, h.StudentId, h.FromClassId, h.ToClassId, h.Date, h.Reason));
        Assert.Empty(b.ClassHistory);
    }

    [Fact]
    public void Promote_records_the_reason_given()
    {
        var s = new Student { ClassId = 4 };
        // Without a reason Promote records Promotion, as the previous test shows; a given reason
        // is recorded instead.
        StudentPromotion.Promote([s], new SchoolClass { Id = 3 }, new DateOnly(2025, 4, 1), ClassChangeReason.Transfer);
        Assert.Equal(ClassChangeReason.Transfer, s.ClassHistory[0].Reason);
    }
}
