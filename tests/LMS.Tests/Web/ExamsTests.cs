using System.Net;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace LMS.Tests.Web;

/// <summary>Set-up steps and table reading shared by the exam, test, behaviour, question and certificate tests.</summary>
public static class SchoolWork
{
    /// <summary>Adds a class with the given subjects (name, total marks) and returns the class and subject ids.</summary>
    public static async Task<(int ClassId, int[] SubjectIds)> ClassWithSubjectsAsync(WebApp web, HttpClient c, string name, params (string Name, int Marks)[] subjects)
    {
        var classId = await WebApp.CreateClassAsync(c, name);
        var fields = new Dictionary<string, string> { ["ClassId"] = classId.ToString() };
        for (var i = 0; i < subjects.Length; i++)
        {
            fields[$"Subjects[{i}].Name"] = subjects[i].Name;
            fields[$"Subjects[{i}].TotalMarks"] = subjects[i].Marks.ToString();
        }
        Assert.Equal(HttpStatusCode.Redirect, (await WebApp.PostAsync(c, "/Admin/Subjects/Edit", fields)).StatusCode);
        return (classId, await web.QueryAsync(db => db.Subjects.IgnoreQueryFilters()
            .Where(s => s.ClassId == classId).OrderBy(s => s.SortOrder).Select(s => s.Id).ToArrayAsync()));
    }

    /// <summary>Adds an exam through Exams/Save and returns its id.</summary>
    public static async Task<int> ExamAsync(HttpClient c, string name)
    {
        var r = await WebApp.PostAsync(c, "/Admin/Exams/Save", new() { ["Input.Name"] = name, ["Input.StartDate"] = "2026-03-01", ["Input.EndDate"] = "2026-03-10" });
        return int.Parse(Regex.Match(r.Headers.Location!.OriginalString, @"examId=(\d+)").Groups[1].Value);
    }

    /// <summary>The table row of the page that holds the text.</summary>
    public static string Row(string html, string text) =>
        Regex.Matches(html, @"<tr[\s>].*?</tr>", RegexOptions.Singleline).Select(m => m.Value).Single(r => r.Contains(text));

    public static string Cells(string row) =>
        string.Join("|", Regex.Matches(row, @"<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Select(m => Regex.Replace(m.Groups[1].Value, "<[^>]+>", "").Trim()));
}

[Collection("web")]
public sealed class ExamsTests(WebApp web)
{
    [Fact]
    public async Task Exams_are_created_renamed_closed_and_deleted_with_their_rules()
    {
        var c = await web.SignedInAsync();
        var examId = await SchoolWork.ExamAsync(c, "I11 Spring Exam");
        Assert.Contains("I11 Spring Exam", await WebApp.DecodedPageAsync(c, $"/Admin/Exams/Setup?examId={examId}"));

        var twice = await WebApp.PostAsync(c, "/Admin/Exams/Save", new() { ["Input.Name"] = " I11 Spring Exam ", ["Input.StartDate"] = "2026-03-01", ["Input.EndDate"] = "2026-03-10" });
        Assert.Contains("An exam with this name already exists.", await twice.Content.ReadAsStringAsync());
        var backwards = await WebApp.PostAsync(c, "/Admin/Exams/Save", new() { ["Input.Name"] = "I11 Backwards", ["Input.StartDate"] = "2026-03-10", ["Input.EndDate"] = "2026-03-01" });
        Assert.Contains("End date cannot be before the start date.", await backwards.Content.ReadAsStringAsync());

        // An edit keeps its own name and returns to the list.
        var edit = await WebApp.PostAsync(c, "/Admin/Exams/Save", new() { ["Input.Id"] = examId.ToString(), ["Input.Name"] = "I11 Spring Exam", ["Input.StartDate"] = "2026-03-02", ["Input.EndDate"] = "2026-03-10" });
        Assert.Equal("/Admin/Exams", edit.Headers.Location!.OriginalString);
        Assert.Contains("value=\"I11 Spring Exam\"", await WebApp.DecodedPageAsync(c, $"/Admin/Exams?edit={examId}"));

        await WebApp.PostAsync(c, $"/Admin/Exams/Toggle/{examId}", []);
        Assert.Contains("Closed", SchoolWork.Row(await WebApp.DecodedPageAsync(c, "/Admin/Exams"), "I11 Spring Exam"));
        Assert.Contains("I11 Spring Exam (closed)", await WebApp.DecodedPageAsync(c, "/Admin/Exams/Marks"));

        await WebApp.PostAsync(c, $"/Admin/Exams/Delete/{examId}", []);
        var list = await WebApp.DecodedPageAsync(c, "/Admin/Exams");
        Assert.Contains("Exam \"I11 Spring Exam\" deleted.", list);
        Assert.DoesNotContain(">I11 Spring Exam</td>", list);
        Assert.Equal(HttpStatusCode.NotFound, (await WebApp.PostAsync(c, $"/Admin/Exams/Delete/{examId}", [])).StatusCode);
    }

    [Fact]
    public async Task Marks_give_grades_positions_result_sheet_and_cards()
    {
        var c = await web.SignedInAsync();
        var (classId, subjects) = await SchoolWork.ClassWithSubjectsAsync(web, c, "I11 Exam Class", ("I11 Maths", 100), ("I11 English", 50));
        var ann = await WebApp.CreateStudentAsync(c, classId, "I11 Ann", "I11E01");
        var ben = await WebApp.CreateStudentAsync(c, classId, "I11 Ben", "I11E02");
        var cal = await WebApp.CreateStudentAsync(c, classId, "I11 Cal", "I11E03");
        var examId = await SchoolWork.ExamAsync(c, "I11 Term Exam");

        // A class with no setup offers every subject at its usual marks.
        var setup = await WebApp.DecodedPageAsync(c, $"/Admin/Exams/Setup?examId={examId}&classId={classId}");
        Assert.Contains("I11 English", setup);
        Assert.Contains("is not set up for", await WebApp.DecodedPageAsync(c, $"/Admin/Exams/Marks?examId={examId}&classId={classId}"));
        var saved = await WebApp.PostAsync(c, "/Admin/Exams/Setup", new()
        {
            ["examId"] = examId.ToString(), ["classId"] = classId.ToString(),
            ["rows[0].SubjectId"] = subjects[0].ToString(), ["rows[0].Included"] = "true", ["rows[0].TotalMarks"] = "100",
            ["rows[1].SubjectId"] = subjects[1].ToString(), ["rows[1].Included"] = "true", ["rows[1].TotalMarks"] = "50",
        });
        Assert.Equal($"/Admin/Exams/Marks?examId={examId}&classId={classId}", saved.Headers.Location!.OriginalString);

        var cells = new Dictionary<string, string> { ["examId"] = examId.ToString(), ["classId"] = classId.ToString() };
        var i = 0;
        foreach (var (student, subject, value) in new[] { (ann, 0, "90"), (ann, 1, "45"), (ben, 0, "60"), (ben, 1, "a"), (cal, 0, "40"), (cal, 1, "20"), (cal, 1, "51") })
        {
            cells[$"cells[{i}].StudentId"] = student.ToString(); cells[$"cells[{i}].SubjectId"] = subjects[subject].ToString(); cells[$"cells[{i++}].Value"] = value;
        }
        await WebApp.PostAsync(c, "/Admin/Exams/Marks", cells);
        var grid = await WebApp.DecodedPageAsync(c, $"/Admin/Exams/Marks?examId={examId}&classId={classId}");
        Assert.Contains("6 mark(s) saved; 1 skipped: \"51\" is not valid (0–50 or A).", grid);
        Assert.Contains("value=\"A\"", SchoolWork.Row(grid, "I11 Ben"));

        // Ann 135/150 = 90% A+; Ben 60/150 with English absent and Cal 60/150 tie at 40% (E) and share 2nd.
        var sheet = await WebApp.DecodedPageAsync(c, $"/Admin/Exams/ResultSheet?examId={examId}&classId={classId}");
        Assert.Equal("1|I11 Ann I11E01|90|45|135 / 150|90|A+|Pass", SchoolWork.Cells(SchoolWork.Row(sheet, "I11 Ann")));
        Assert.Equal("2|I11 Ben I11E02|60|A|60 / 150|40|E|Pass", SchoolWork.Cells(SchoolWork.Row(sheet, "I11 Ben")));
        Assert.Equal("2|I11 Cal I11E03|40|20|60 / 150|40|E|Pass", SchoolWork.Cells(SchoolWork.Row(sheet, "I11 Cal")));

        var cards = await WebApp.DecodedPageAsync(c, $"/Admin/Exams/ResultCards?examId={examId}&combine=1&classId={classId}");
        Assert.Equal(3, Regex.Matches(cards, "Result Card — I11 Term Exam").Count);
        Assert.Contains("1 of 3", cards);
        var one = await WebApp.DecodedPageAsync(c, $"/Admin/Exams/ResultCards?examId={examId}&combine=1&studentRegNo=I11%20E02");
        Assert.Contains("2 of 3", one);
        Assert.Contains("Absent", SchoolWork.Row(one, "I11 English"));
        Assert.Contains("Result cards", await WebApp.DecodedPageAsync(c, "/Admin/Exams/Results"));

        // Subjects with marks stay in the setup, and an exam with marks stays.
        await WebApp.PostAsync(c, "/Admin/Exams/Setup", new() { ["examId"] = examId.ToString(), ["classId"] = classId.ToString(), ["rows[0].SubjectId"] = subjects[0].ToString(), ["rows[0].Included"] = "true", ["rows[0].TotalMarks"] = "100" });
        Assert.Contains("Some subjects already have marks entered", await WebApp.DecodedPageAsync(c, $"/Admin/Exams/Setup?examId={examId}&classId={classId}"));
        await WebApp.PostAsync(c, $"/Admin/Exams/Delete/{examId}", []);
        Assert.Contains("\"I11 Term Exam\" has marks entered and cannot be deleted.", await WebApp.DecodedPageAsync(c, "/Admin/Exams"));

        // Clearing removes the absence too; then there is nothing to print.
        await WebApp.PostAsync(c, "/Admin/Exams/ClearMarks", new() { ["examId"] = examId.ToString(), ["classId"] = classId.ToString() });
        Assert.Contains("6 mark(s) deleted.", await WebApp.DecodedPageAsync(c, $"/Admin/Exams/Marks?examId={examId}&classId={classId}"));
        var none = await c.GetAsync($"/Admin/Exams/ResultCards?examId={examId}&combine=1&classId={classId}");
        Assert.Equal("/Admin/Exams/Results", none.Headers.Location!.OriginalString);
        Assert.Contains("No marks entered for this exam and class yet.", await WebApp.DecodedPageAsync(c, "/Admin/Exams/Results"));
        Assert.Equal(HttpStatusCode.NotFound, (await c.GetAsync($"/Admin/Exams/ResultSheet?examId=0&classId={classId}")).StatusCode);
    }
}
