/*
 * Tests time periods, class and teacher timetables, and homework as the seeded school admin. The
 * tests read ids straight out of the rendered forms with regular expressions (period ids, day
 * values, subject option values) and post them back, so they depend on the exact markup.
 * SavePeriodsAsync posts the periods form back as shown, so periods exist before any lesson is
 * saved.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace LMS.Tests.Web;

/// <summary>Time periods, class and teacher timetables, and homework.</summary>
[Collection("web")]
public sealed class TimetableTests(WebApp web)
{
    /// <summary>The periods form as the page shows it (the stored periods, or the default day when none are, and blank rows).</summary>
    private static async Task<Dictionary<string, string>> PeriodFieldsAsync(HttpClient c)
    {
        // The regex takes each input named Rows[n].Field. A checkbox is kept only when it is
        // checked, as a browser would submit it. TryAdd keeps the first of any repeated name.
        // Values are HTML-decoded, and an input without a value attribute gives "".
        var html = await c.GetStringAsync("/Admin/Timetable/Periods");
        var fields = new Dictionary<string, string>();
        foreach (Match m in Regex.Matches(html, "<input[^>]*name=\"(Rows\\[\\d+\\]\\.\\w+)\"[^>]*>"))
            if (!m.Value.Contains("checkbox") || m.Value.Contains("checked"))
                fields.TryAdd(m.Groups[1].Value, WebUtility.HtmlDecode(Regex.Match(m.Value, "value=\"([^\"]*)\"").Groups[1].Value));
        return fields;
    }

    /// <summary>
    /// Internal so other test classes can make sure periods exist first.
    /// </summary>
    internal static async Task SavePeriodsAsync(HttpClient c) =>
        Assert.Contains("period(s) saved", await WebApp.PostAndFollowAsync(c, "/Admin/Timetable/Periods", await PeriodFieldsAsync(c)));

    private static async Task<int> ClassWithSubjectAsync(HttpClient c, string className, string subject)
    {
        var id = await WebApp.CreateClassAsync(c, className);
        // Gives the class one subject worth 100 marks; the response is not checked.
        await WebApp.PostAsync(c, "/Admin/Subjects/Edit", new() { ["ClassId"] = id.ToString(), ["Subjects[0].Name"] = subject, ["Subjects[0].TotalMarks"] = "100" });
        return id;
    }

    [Fact]
    public async Task Class_timetable_saves_shows_per_teacher_prints_and_refuses_a_teacher_booked_twice()
    {
        var c = await web.SignedInAsync();
        await SavePeriodsAsync(c);
        var a = await ClassWithSubjectAsync(c, "I10 TT A", "I10 Maths");
        var b = await ClassWithSubjectAsync(c, "I10 TT B", "I10 Art");
        var teacher = await WebApp.CreateEmployeeAsync(c, "I10 Tia Teacher", "I10-TT1");

        var page = await c.GetStringAsync($"/Admin/Timetable?classId={a}");
        // The first cell of class A's grid gives a day and period; both lessons reuse that slot so
        // the same teacher is booked twice.
        var day = Regex.Match(page, "cells\\[0\\]\\.Day\" value=\"(\\w+)\"").Groups[1].Value;
        var period = Regex.Match(page, "cells\\[0\\]\\.PeriodId\" value=\"(\\d+)\"").Groups[1].Value;
        // Both pages are joined so the subject lookup in Lesson finds either class's option.
        page += await c.GetStringAsync($"/Admin/Timetable?classId={b}");
        Dictionary<string, string> Lesson(int classId, string subject) => new()
        {
            ["classId"] = classId.ToString(), ["cells[0].Day"] = day, ["cells[0].PeriodId"] = period, ["cells[0].TeacherId"] = teacher.ToString(),
            ["cells[0].SubjectId"] = Regex.Match(page, $"<option value=\"(\\d+)\">{subject}<").Groups[1].Value, ["cells[0].Room"] = "I10 R1",
        };
        Assert.Contains("Timetable saved: 1 lesson(s)", await WebApp.PostAndFollowAsync(c, "/Admin/Timetable", Lesson(a, "I10 Maths")));

        var clash = await WebApp.PostAndFollowAsync(c, "/Admin/Timetable", Lesson(b, "I10 Art"));
        Assert.Contains($"Not saved. Teacher already busy: I10 Tia Teacher on {day}", clash);

        // First throws if no period row has the used period's id. Clearing the matching .Name
        // field is how the page removes a period.
        var periods = await PeriodFieldsAsync(c);   // a period in use cannot be removed by clearing its name
        periods[periods.First(f => f.Key.EndsWith(".Id") && f.Value == period).Key.Replace(".Id", ".Name")] = "";
        // Not followed: the refusal shows on the returned form.
        Assert.Contains("cannot be removed", await (await WebApp.PostAsync(c, "/Admin/Timetable/Periods", periods)).Content.ReadAsStringAsync());

        var week = await c.GetStringAsync($"/Admin/Timetable/Teacher?teacherId={teacher}");
        Assert.Contains("1 lesson(s) per week", week);
        Assert.Contains("I10 TT A", week);
        Assert.DoesNotContain("I10 TT B", week);
        var print = await c.GetStringAsync($"/Admin/Timetable/Print?classId={a}");
        Assert.Contains("I10 TT A — Timetable", print);
        Assert.Contains("I10 Maths", print);
        // A class id with no class gives 404.
        Assert.Equal(HttpStatusCode.NotFound, (await c.GetAsync("/Admin/Timetable/Print?classId=999999")).StatusCode);
    }

    [Fact]
    public async Task Homework_is_set_with_an_attachment_checked_edited_and_deleted()
    {
        var c = await web.SignedInAsync();
        var cls = await ClassWithSubjectAsync(c, "I10 HW", "I10 Science");
        var other = await ClassWithSubjectAsync(c, "I10 HW Other", "I10 Music");
        var form = await c.GetStringAsync($"/Admin/Homework/Create?classId={cls}");
        // The data-class attribute ties each subject option to its class; Music belongs to the
        // other class and is used for the mismatch check.
        var science = Regex.Match(form, $"<option value=\"(\\d+)\" data-class=\"{cls}\">I10 Science<").Groups[1].Value;
        var music = Regex.Match(form, $"<option value=\"(\\d+)\" data-class=\"{other}\">I10 Music<").Groups[1].Value;
        var day = DateTime.Today.ToString("yyyy-MM-dd");

        // Builds the multipart form itself with the token, so the attachment part can be left out.
        async Task<HttpResponseMessage> Save(Dictionary<string, string> fields, string? file = null)
        {
            var content = new MultipartFormDataContent { { new StringContent(await WebApp.TokenAsync(c)), "__RequestVerificationToken" } };
            foreach (var (k, v) in fields) content.Add(new StringContent(v), k);
            // The bytes only begin with a PDF header; the upload is sent as field "Attachment"
            // under the given file name.
            if (file is not null) content.Add(new ByteArrayContent("%PDF-1.4 I10"u8.ToArray()), "Attachment", file);
            return await c.PostAsync("/Admin/Homework/Save", content);
        }
        Dictionary<string, string> Fields(string subject, string details) =>
            new() { ["Date"] = day, ["ClassId"] = cls.ToString(), ["SubjectId"] = subject, ["Details"] = details };

        var added = await WebApp.FollowAsync(c, await Save(Fields(science, "I10 Read page 12"), "sheet.pdf"));
        Assert.Contains("Homework added.", added);
        Assert.Contains("I10 Read page 12", added);
        // The link to the stored upload must be served with 200.
        var file = Regex.Match(added, "href=\"(/uploads/[^\"]+\\.pdf)\"").Groups[1].Value;
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync(file)).StatusCode);
        var id = Regex.Match(added, "/Admin/Homework/Edit/(\\d+)").Groups[1].Value;
        Assert.Contains("I10 Read page 12", await c.GetStringAsync("/Admin/Homework/Edit/" + id));

        Assert.Contains("Choose a subject of the selected class.", await (await Save(Fields(music, "I10 x"))).Content.ReadAsStringAsync());
        // A .txt name is refused even though the content is the same.
        Assert.Contains("Only images or PDF files are allowed.", await (await Save(Fields(science, "I10 x"), "notes.txt")).Content.ReadAsStringAsync());
        var late = Fields(science, "I10 x");
        // Yesterday is before today's Date, so it must be refused.
        late["DueDate"] = DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd");
        Assert.Contains("Due date cannot be before the homework date.", await (await Save(late)).Content.ReadAsStringAsync());

        var edit = Fields(science, "I10 Read page 13");
        edit["Id"] = id;
        // Edits by Id and drops the attachment, so the file link must vanish from the page.
        edit["RemoveAttachment"] = "true";
        var updated = await WebApp.FollowAsync(c, await Save(edit));
        Assert.Contains("I10 Read page 13", updated);
        Assert.DoesNotContain(file, updated);

        // An empty dictionary still gets the antiforgery token added by PostAsync.
        var deleted = await WebApp.PostAndFollowAsync(c, "/Admin/Homework/Delete/" + id, []);
        Assert.Contains("Homework deleted.", deleted);
        Assert.DoesNotContain("I10 Read page 13", deleted);
    }
}
