/*
 * Runs one class test through its whole life. Creating it checks that the subject belongs to the
 * chosen class and reopens the existing test for the same class, subject and date; marks are saved
 * cell by cell with invalid values skipped; results rank students by percentage; and deleting the
 * test makes later calls on its id 404. A second class is made only so one of its subjects can be
 * offered and refused.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace LMS.Tests.Web;

[Collection("web")]
public sealed class ClassTestsTests(WebApp web)
{
    [Fact]
    public async Task A_test_is_created_marked_ranked_by_percent_and_deleted()
    {
        var c = await web.SignedInAsync();
        var (classId, subjects) = await SchoolWork.ClassWithSubjectsAsync(web, c, "I11 Test Class", ("I11 Science", 100));
        var (_, otherSubjects) = await SchoolWork.ClassWithSubjectsAsync(web, c, "I11 Other Class", ("I11 Art", 100));
        var dee = await WebApp.CreateStudentAsync(c, classId, "I11 Dee", "I11T01");
        var eve = await WebApp.CreateStudentAsync(c, classId, "I11 Eve", "I11T02");
        Assert.Equal("/Admin/ClassTests/Marks", (await c.GetAsync("/Admin/ClassTests")).Headers.Location!.OriginalString);

        // The first attempt uses the other class's subject to reach the subject check.
        var test = new Dictionary<string, string> { ["Input.ClassId"] = classId.ToString(), ["Input.SubjectId"] = otherSubjects[0].ToString(), ["Input.Date"] = "2026-04-01", ["Input.TotalMarks"] = "20", ["Input.Title"] = "I11 Quiz" };
        Assert.Contains("Choose a subject of the selected class.", await (await WebApp.PostAsync(c, "/Admin/ClassTests/Create", test)).Content.ReadAsStringAsync());
        test["Input.SubjectId"] = subjects[0].ToString();
        var created = await WebApp.PostAsync(c, "/Admin/ClassTests/Create", test);
        // The new test's id is the testId value in the redirect.
        var testId = int.Parse(Regex.Match(created.Headers.Location!.OriginalString, @"testId=(\d+)").Groups[1].Value);
        // The same class, subject and date opens the same test.
        Assert.EndsWith($"testId={testId}", (await WebApp.PostAsync(c, "/Admin/ClassTests/Create", test)).Headers.Location!.OriginalString);

        // Three cells: 16 and A are valid, while a second cell for the first student holds 25,
        // above the total of 20, so two are saved and the 25 is skipped with the valid range in
        // the message.
        await WebApp.PostAsync(c, "/Admin/ClassTests/SaveMarks", new()
        {
            ["testId"] = testId.ToString(),
            ["cells[0].StudentId"] = dee.ToString(), ["cells[0].Value"] = "16",
            ["cells[1].StudentId"] = eve.ToString(), ["cells[1].Value"] = "A",
            ["cells[2].StudentId"] = dee.ToString(), ["cells[2].Value"] = "25",
        });
        var marks = await WebApp.DecodedPageAsync(c, $"/Admin/ClassTests/Marks?testId={testId}");
        Assert.Contains("2 saved; skipped: \"25\" is not valid (0–20 or A).", marks);
        Assert.Contains("value=\"16\"", SchoolWork.Row(marks, "I11 Dee"));
        Assert.Contains("value=\"A\"", SchoolWork.Row(marks, "I11 Eve"));

        // An absence counts the full 20 with nothing scored: Dee 16/20 = 80%, Eve 0%.
        var results = await WebApp.DecodedPageAsync(c, $"/Admin/ClassTests/Results?classId={classId}");
        // Cells in order are rank, name with registration no., mark and percent.
        Assert.Equal("1|I11 Dee I11T01|16|80", SchoolWork.Cells(SchoolWork.Row(results, "I11 Dee")));
        Assert.Equal("2|I11 Eve I11T02|A|0", SchoolWork.Cells(SchoolWork.Row(results, "I11 Eve")));
        // Filtered by one registration no., only that student is listed and so ranks 1.
        Assert.Equal("1|I11 Eve I11T02|A|0", SchoolWork.Cells(SchoolWork.Row(await WebApp.DecodedPageAsync(c, "/Admin/ClassTests/Results?studentRegNo=I11T02"), "I11 Eve")));
        // An unknown number is reported with its space removed.
        Assert.Contains("No student with registration no. \"I11T99\".", await WebApp.DecodedPageAsync(c, "/Admin/ClassTests/Results?studentRegNo=I11 T99"));

        await WebApp.PostAsync(c, $"/Admin/ClassTests/Delete/{testId}", []);
        // After deletion the marks page for that id reports the deletion.
        Assert.Contains("Test and its marks deleted.", await WebApp.DecodedPageAsync(c, $"/Admin/ClassTests/Marks?testId={testId}"));
        Assert.Equal(HttpStatusCode.NotFound, (await WebApp.PostAsync(c, $"/Admin/ClassTests/Delete/{testId}", [])).StatusCode);
        // Saving marks against the deleted test is 404 as well.
        Assert.Equal(HttpStatusCode.NotFound, (await WebApp.PostAsync(c, "/Admin/ClassTests/SaveMarks", new() { ["testId"] = testId.ToString() })).StatusCode);
    }
}
