using System.Net;
using System.Text.RegularExpressions;
using ClosedXML.Excel;
using LMS.Domain.Enums;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace LMS.Tests.Web;

/// <summary>Admin → Reports, on data entered through the app's own actions. Each test uses its own
/// class and an out-of-the-way month, so the totals it checks are its own.</summary>
[Collection("web")]
public sealed class ReportsTests(WebApp web)
{
    [Fact]
    public async Task Catalogue_and_student_lists_filter_print_and_download()
    {
        var c = await web.SignedInAsync();
        var (classId, a, b, _) = await ClassWithTwoStudentsAsync(c, "list");

        var index = await WebApp.PageAsync(c, "/Admin/Reports");
        foreach (var title in new[] { "Student Report Card", "Fee Collection Report", "Accounts Report", "Student Progress Report" })
            Assert.Contains(title, index);

        var students = await WebApp.PageAsync(c, $"/Admin/Reports/Students?classId={classId}");
        Assert.Contains("2 student(s)", students);
        Assert.Contains(a.Name, students);
        var parents = await WebApp.PageAsync(c, $"/Admin/Reports/Parents?classId={classId}");
        Assert.Contains("I12 Father of " + b.Name, parents);
        Assert.Contains("2 student(s)", parents);

        var print = await WebApp.PageAsync(c, $"/Admin/Reports/Students?classId={classId}&format=print");
        Assert.Contains("Test School", print);
        Assert.Contains("window.print()", print);

        var xlsx = await c.GetAsync($"/Admin/Reports/Students?classId={classId}&format=xlsx");
        Assert.Equal("application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", xlsx.Content.Headers.ContentType!.MediaType);
        using var book = new XLWorkbook(await xlsx.Content.ReadAsStreamAsync());
        var sheet = book.Worksheet(1);
        Assert.Equal("Students Info Report", sheet.Name);
        Assert.Equal(["#", "Reg. no.", "Student"], [sheet.Cell(1, 1).GetString(), sheet.Cell(1, 2).GetString(), sheet.Cell(1, 3).GetString()]);
        Assert.Equal([a.Reg, b.Reg], new[] { sheet.Cell(2, 2).GetString(), sheet.Cell(3, 2).GetString() }.Order());
        Assert.True(sheet.Cell(4, 1).IsEmpty());
    }

    [Fact]
    public async Task Fee_collection_and_fee_status_total_the_payments()
    {
        var c = await web.SignedInAsync();
        var (classId, a, b, className) = await ClassWithTwoStudentsAsync(c, "fees");
        Assert.Equal(HttpStatusCode.Redirect, (await WebApp.PostAsync(c, "/Admin/Fees/Generate", new()
            { ["Month"] = "2003-05", ["DueDate"] = "2003-05-10", ["Mode"] = "class", ["ClassId"] = classId.ToString() })).StatusCode);
        var invoices = await web.QueryAsync(db => db.FeeInvoices.IgnoreQueryFilters().Where(i => i.Student.ClassId == classId)
            .ToDictionaryAsync(i => i.StudentId, i => (i.Id, i.Total)));
        var full = invoices[a.Id].Total;
        foreach (var (student, amount) in new[] { (a.Id, full), (b.Id, 400m) })
            Assert.Equal(HttpStatusCode.Redirect, (await WebApp.PostAsync(c, "/Admin/Fees/Pay", new()
            {
                ["InvoiceId"] = invoices[student].Id.ToString(), ["Amount"] = amount.ToString(System.Globalization.CultureInfo.InvariantCulture),
                ["Date"] = "2003-05-08", ["Method"] = "Cash", ["IncludeFine"] = "false",
            })).StatusCode);

        var collection = await WebApp.PageAsync(c, $"/Admin/Reports/FeeCollection?from=2003-05-01&to=2003-05-31&classId={classId}");
        Assert.Contains("2 receipt(s)", collection);
        Assert.Equal((full + 400).ToString("N0"), Totals(collection)[^1]);

        var status = await WebApp.PageAsync(c, "/Admin/Reports/FeeStatus?month=2003-05");
        var billed = invoices.Values.Sum(i => i.Total);
        Assert.Equal([className, "2", billed.ToString("N0"), (full + 400).ToString("N0"), (billed - full - 400).ToString("N0")], Row(status, className)[..5]);
        Assert.Equal("1", Row(status, className)[^1]);                  // one defaulter: the part payer
        Assert.Equal(billed.ToString("N0"), Totals(status)[2]);
    }

    [Fact]
    public async Task Student_and_staff_attendance_sum_the_marked_days()
    {
        var c = await web.SignedInAsync();
        var (classId, a, b, _) = await ClassWithTwoStudentsAsync(c, "att");
        foreach (var (day, sa, sb) in new[] { ("2003-04-01", "Present", "Absent"), ("2003-04-02", "Present", "Leave") })
            await WebApp.PostAsync(c, "/Admin/Attendance/Students", new()
            {
                ["date"] = day, ["classId"] = classId.ToString(),
                ["marks[0].Id"] = a.Id.ToString(), ["marks[0].Status"] = sa, ["marks[1].Id"] = b.Id.ToString(), ["marks[1].Status"] = sb,
            });
        var report = await WebApp.PageAsync(c, $"/Admin/Reports/StudentAttendance?month=2003-04&classId={classId}");
        Assert.Equal(["2", "1", "1", "0", "4", "50%"], Totals(report)[4..]);
        Assert.Equal(["2", "0", "0", "0", "2", "100%"], Row(report, a.Name)[4..]);

        var empNo = "I12E-" + Guid.NewGuid().ToString("N")[..6];
        var empId = await WebApp.CreateEmployeeAsync(c, "I12 Staff " + empNo, empNo, new() { ["JoiningDate"] = "2003-01-01" });
        await WebApp.PostAsync(c, "/Admin/Attendance/Employees", new() { ["date"] = "2003-04-03", ["marks[0].Id"] = empId.ToString(), ["marks[0].Status"] = "Late" });
        var staff = await WebApp.PageAsync(c, "/Admin/Reports/StaffAttendance?month=2003-04");
        Assert.Equal(["0", "0", "0", "1", "1"], Row(staff, empNo)[4..9]);
        Assert.Equal("1", Totals(staff)[7]);
    }

    [Fact]
    public async Task Accounts_report_sums_heads_per_month_and_shows_profit()
    {
        var c = await web.SignedInAsync();
        var tag = Guid.NewGuid().ToString("N")[..6];
        foreach (var (head, type, amount, date) in new[] { ($"I12 Donations {tag}", "Income", "1000", "2003-06-12"), ($"I12 Rent {tag}", "Expense", "300", "2003-06-20") })
        {
            await WebApp.PostAsync(c, "/Admin/Accounts/SaveHead", new() { ["Input.Name"] = head, ["Input.Type"] = type });
            var headId = await web.QueryAsync(db => db.AccountHeads.IgnoreQueryFilters().Where(h => h.Name == head).Select(h => h.Id).SingleAsync());
            Assert.Equal(HttpStatusCode.Redirect, (await WebApp.PostAsync(c, "/Admin/Accounts/AddEntry", new()
                { ["AccountHeadId"] = headId.ToString(), ["Type"] = type, ["Amount"] = amount, ["Date"] = date, ["Description"] = "I12 entry" })).StatusCode);
        }

        var report = await WebApp.PageAsync(c, "/Admin/Reports/Accounts?from=2003-06&to=2003-06");
        Assert.Equal(["Income", $"I12 Donations {tag}", 1000m.ToString("N0"), 1000m.ToString("N0")], Row(report, $"I12 Donations {tag}"));
        Assert.Equal(300m.ToString("N0"), Row(report, $"I12 Rent {tag}")[^1]);
        Assert.Equal(["", "Profit / (loss)", 700m.ToString("N0"), 700m.ToString("N0")], Totals(report));
    }

    [Fact]
    public async Task Progress_and_report_card_show_the_exam_and_refuse_unknown_students()
    {
        var c = await web.SignedInAsync();
        var (classId, a, _, _) = await ClassWithTwoStudentsAsync(c, "exam");
        await WebApp.PostAsync(c, "/Admin/Subjects/Edit", new() { ["ClassId"] = classId.ToString(), ["Subjects[0].Name"] = "I12 Maths", ["Subjects[0].TotalMarks"] = "100" });
        var subjectId = await web.QueryAsync(db => db.Subjects.IgnoreQueryFilters().Where(s => s.ClassId == classId).Select(s => s.Id).SingleAsync());
        var examName = "I12 Term " + a.Reg;
        await WebApp.PostAsync(c, "/Admin/Exams/Save", new() { ["Input.Name"] = examName, ["Input.StartDate"] = "2003-07-01", ["Input.EndDate"] = "2003-07-05" });
        var examId = await web.QueryAsync(db => db.Exams.IgnoreQueryFilters().Where(e => e.Name == examName).Select(e => e.Id).SingleAsync());
        await WebApp.PostAsync(c, "/Admin/Exams/Setup", new()
            { ["examId"] = examId.ToString(), ["classId"] = classId.ToString(), ["rows[0].SubjectId"] = subjectId.ToString(), ["rows[0].Included"] = "true", ["rows[0].TotalMarks"] = "100" });
        await WebApp.PostAsync(c, "/Admin/Exams/Marks", new()
            { ["examId"] = examId.ToString(), ["classId"] = classId.ToString(), ["cells[0].StudentId"] = a.Id.ToString(), ["cells[0].SubjectId"] = subjectId.ToString(), ["cells[0].Value"] = "80" });

        var progress = Row(await WebApp.PageAsync(c, $"/Admin/Reports/Progress?studentRegNo={a.Reg}"), examName);
        Assert.Equal(["01-07-2003", "Exam", examName, "80 / 100", "80%"], progress[..5]);
        Assert.Contains(a.Reg, await WebApp.PageAsync(c, $"/Admin/Reports/ReportCard?q={a.Reg}"));
        Assert.Contains(examName, await WebApp.PageAsync(c, $"/Admin/Reports/ReportCard?studentId={a.Id}"));

        Assert.Contains("No student with registration no. &quot;I12-NOBODY&quot;", await WebApp.PageAsync(c, "/Admin/Reports/Progress?studentRegNo=I12-NOBODY"));
        Assert.Equal(HttpStatusCode.NotFound, (await c.GetAsync("/Admin/Reports/ReportCard?studentId=987654")).StatusCode);
    }

    [Fact]
    public async Task A_class_limited_user_sees_no_office_reports_and_no_other_classes()
    {
        var admin = await web.SignedInAsync();
        var (classId, a, _, _) = await ClassWithTwoStudentsAsync(admin, "scope");
        await WebApp.PostAsync(admin, "/Admin/Roles/Save", new() { ["Name"] = "I12 Reporter", ["Selected"] = "Reports.View" });
        var user = "i12reporter" + a.Id;
        await web.CreateLoginAsync(user, "Report123", UserType.Employee, "I12 Reporter");
        var c = await web.SignedInAsync(user, "Report123");

        var index = await WebApp.PageAsync(c, "/Admin/Reports");
        Assert.Contains("fw-semibold\">Students Info Report", index);          // the tiles, not the menu
        Assert.DoesNotContain("fw-semibold\">Fee Collection Report", index);
        foreach (var url in new[] { "FeeCollection", "FeeStatus", "StaffAttendance", "Accounts", $"Students?classId={classId}" })
            Assert.Contains("AccessDenied", (await c.GetAsync("/Admin/Reports/" + url)).Headers.Location?.OriginalString);
        Assert.Contains("No student with registration no.", await WebApp.PageAsync(c, $"/Admin/Reports/Progress?studentRegNo={a.Reg}"));
    }

    // ------------------------------------------------------------------ helpers

    private sealed record Pupil(int Id, string Name, string Reg);

    private static async Task<(int ClassId, Pupil A, Pupil B, string ClassName)> ClassWithTwoStudentsAsync(HttpClient c, string what)
    {
        var tag = Guid.NewGuid().ToString("N")[..6];
        var className = $"I12 {what} {tag}";
        var classId = await WebApp.CreateClassAsync(c, className, 1000);
        var pupils = new List<Pupil>();
        foreach (var n in new[] { "A", "B" })
        {
            var (name, reg) = ($"I12 {n} {tag}", $"I12-{n}{tag}");
            pupils.Add(new Pupil(await WebApp.CreateStudentAsync(c, classId, name, reg, new() { ["Father.Name"] = "I12 Father of " + name }), name, reg));
        }
        return (classId, pupils[0], pupils[1], className);
    }

    private static List<string> Cells(string html) =>
        Regex.Matches(html, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Select(m => WebUtility.HtmlDecode(m.Groups[1].Value.Trim())).ToList();

    private static List<string> Totals(string html) => Cells(Regex.Match(html, "<tfoot>(.*?)</tfoot>", RegexOptions.Singleline).Groups[1].Value);

    /// <summary>The cells of the first body row that has a cell equal to <paramref name="cell"/>.</summary>
    private static List<string> Row(string html, string cell) =>
        Regex.Matches(html, "<tr>(.*?)</tr>", RegexOptions.Singleline).Select(m => Cells(m.Groups[1].Value)).First(r => r.Contains(cell));
}
