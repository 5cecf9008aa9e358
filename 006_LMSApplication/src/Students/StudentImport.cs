/*
 * Checks spreadsheet rows of student data and turns each row that passes into a new Student with
 * an admission entry in its class history. Validate works through the rows in order and keeps one
 * error list per row. One set of registration numbers is shared across all rows, so a number is
 * caught as a duplicate whether it clashes with an existing record or with an earlier row in the
 * file. ParseDate accepts several date forms and adds to the row's error list when none of them
 * fits. Every row gets a RowResult, and rows with errors carry a null Student.
 */
using System.Globalization;
using LMS.Application.Common;
using LMS.Domain.Entities;
using LMS.Domain.Enums;

namespace LMS.Application.Students;

/// <summary>
/// Validation + mapping for the spreadsheet import.
/// </summary>
public static class StudentImport
{
    /// <summary>
    /// RowNumber is the position reported back for a row; Validate sets it to index + 2, so the
    /// first data row is reported as row 2, the row after the header.
    /// </summary>
    public sealed record RowResult(
        int RowNumber,
        string? Name,
        string? RegistrationNo,
        IReadOnlyList<string> Errors,
        Student? Student)
    {
        public bool IsValid => Errors.Count == 0;
    }

    public static readonly IReadOnlyList<string> Headers =
    [
        "Registration No", "Student Name", "Class", "Admission Date", "Gender",
        "Date Of Birth", "Guardian Phone", "Father Name", "Father Mobile",
        "Father National ID", "Mother Name", "Address", "Fee Discount", "Religion",
        "Birth Form No",
    ];

    private static readonly string[] DateFormats =
        ["yyyy-MM-dd", "dd/MM/yyyy", "d/M/yyyy", "dd-MM-yyyy", "MM/dd/yyyy", "dd-MMM-yyyy", "d-MMM-yy"];

    public static List<RowResult> Validate(
        IReadOnlyList<IReadOnlyDictionary<string, string>> rows,
        IReadOnlyDictionary<string, SchoolClass> classesByName,
        IEnumerable<string> existingRegNos,
        string prefix,
        DateOnly today)
    {
        // Existing numbers are normalized the same way as imported ones and compared without
        // regard to case, so "abc1" and "ABC1" count as one number.
        var usedRegNos = new HashSet<string>(
            existingRegNos.Select(NumberSequence.Normalize), StringComparer.OrdinalIgnoreCase);
        var results = new List<RowResult>();

        for (var i = 0; i < rows.Count; i++)
        {
            var row = rows[i];
            var errors = new List<string>();

            // A missing header or a blank cell gives null, and any other cell is trimmed, so
            // optional fields are stored as null rather than as empty text.
            string? Cell(string header)
            {
                return row.TryGetValue(header, out var v) && !string.IsNullOrWhiteSpace(v)
                    ? v.Trim()
                    : null;
            }

            var name = Cell("Student Name");
            if (name is null) errors.Add("Student Name is required.");
            else if (name.Length > 150) errors.Add("Student Name is longer than 150 characters.");

            SchoolClass? schoolClass = null;
            var className = Cell("Class");
            if (className is null) errors.Add("Class is required.");
            else if (!classesByName.TryGetValue(className, out schoolClass))
                errors.Add($"Class \"{className}\" does not exist. Create it first.");

            // A blank registration number is not an error; one is generated later, but only if the
            // row passes.
            string? regNo = Cell("Registration No") is { } raw ? NumberSequence.Normalize(raw) : null;
            if (regNo is not null)
            {
                if (regNo.Length > 30)
                    errors.Add("Registration No is longer than 30 characters.");
                else if (usedRegNos.Contains(regNo))
                    errors.Add($"Registration No {regNo} is already used.");
            }

            // A missing admission date becomes today. An unparseable one also falls back to today,
            // but it adds an error, so the row is rejected anyway.
            var admission = ParseDate(Cell("Admission Date"), "Admission Date", errors) ?? today;
            var dob = ParseDate(Cell("Date Of Birth"), "Date Of Birth", errors);

            Gender? gender = null;
            if (Cell("Gender") is { } g)
            {
                // Only the first letter is checked, so "Male", "M" and "man" all map to Male.
                if (g.StartsWith("m", StringComparison.OrdinalIgnoreCase)) gender = Gender.Male;
                else if (g.StartsWith("f", StringComparison.OrdinalIgnoreCase)) gender = Gender.Female;
                else errors.Add($"Gender \"{g}\" should be Male or Female.");
            }

            var discount = 0m;
            // NumberStyles.Number allows a sign and thousands separators, so "1,500.50" parses to
            // 1500.50. A negative amount or text that will not parse is reported as an error.
            if (Cell("Fee Discount") is { } d
                && (!decimal.TryParse(d, NumberStyles.Number, CultureInfo.InvariantCulture, out discount)
                    || discount < 0))
                errors.Add($"Fee Discount \"{d}\" is not a valid amount.");

            Student? student = null;
            // A number is reserved in usedRegNos only for a row that becomes a student, so a
            // rejected row does not block a later row from using its number.
            if (errors.Count == 0 && schoolClass is not null)
            {
                // The generated number is checked against the shared set and then added to it, so
                // later rows cannot get the same number.
                regNo ??= NumberSequence.Next(prefix, usedRegNos, 4);
                usedRegNos.Add(regNo);

                student = new Student
                {
                    RegistrationNo = regNo,
                    Name = name!,
                    ClassId = schoolClass.Id,
                    AdmissionDate = admission,
                    DateOfBirth = dob,
                    Gender = gender,
                    FeeDiscount = discount,
                    GuardianPhone = Cell("Guardian Phone"),
                    Address = Cell("Address"),
                    Religion = Cell("Religion"),
                    BirthFormNo = Cell("Birth Form No"),
                    Father = new ParentInfo
                    {
                        Name = Cell("Father Name"),
                        Mobile = Cell("Father Mobile"),
                        NationalId = Cell("Father National ID"),
                    },
                    Mother = new ParentInfo { Name = Cell("Mother Name") },
                    ClassHistory =
                    [
                        new StudentClassHistory
                        {
                            ToClassId = schoolClass.Id,
                            Date = admission,
                            Reason = ClassChangeReason.Admission,
                        },
                    ],
                };
            }

            results.Add(new RowResult(i + 2, name, regNo, errors, student));
        }
        return results;
    }

    private static DateOnly? ParseDate(string? value, string field, List<string> errors)
    {
        if (value is null) return null;
        // Exact formats are tried first, so an ambiguous value like "03/04/2024" is read as
        // dd/MM/yyyy, giving 3 April.
        if (DateOnly.TryParseExact(value, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
            return d;
        // If no exact format fits, a general invariant-culture parse is tried next. After that, a
        // plain number between 1 and 80000 is read as an OLE Automation serial date, the kind a
        // spreadsheet stores.
        if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dt))
            return DateOnly.FromDateTime(dt);
        // Excel serial dates.
        if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var serial) && serial is > 1 and < 80000)
            return DateOnly.FromDateTime(DateTime.FromOADate(serial));

        // The message suggests YYYY-MM-DD even though other forms are accepted. Returning null
        // lets the caller fall back to a default or leave the field empty.
        errors.Add($"{field} \"{value}\" is not a date (use YYYY-MM-DD).");
        return null;
    }
}
