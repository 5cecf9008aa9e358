/*
 * Drives the behaviour pages: traits are added and removed through the traits form, rated per
 * student for an exam and class, averaged in a report, and observations are recorded and deleted.
 * The tests build classes, exams and table checks with the SchoolWork helpers, and read trait ids
 * straight from the database through web.QueryAsync. TraitFields rebuilds the traits form from the
 * rendered page, so a post carries the same fields a browser would send, with one value changed.
 */
using System.Net;
using System.Text.RegularExpressions;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace LMS.Tests.Web;

[Collection("web")]
public sealed class BehaviourTests(WebApp web)
{
    [Fact]
    public async Task Traits_are_added_rated_averaged_in_the_report_and_removed()
    {
        var c = await web.SignedInAsync();
        var (classId, _) = await SchoolWork.ClassWithSubjectsAsync(web, c, "I11 Rate Class");
        var fay = await WebApp.CreateStudentAsync(c, classId, "I11 Fay", "I11B01");
        var gus = await WebApp.CreateStudentAsync(c, classId, "I11 Gus", "I11B02");
        var examId = await SchoolWork.ExamAsync(c, "I11 Rated Exam");
        // The bare route redirects to the rating page, and RateSkills redirects to Rate with the
        // same exam and class plus domain Psychomotor.
        Assert.Equal("/Admin/Behaviour/Rate", (await c.GetAsync("/Admin/Behaviour")).Headers.Location!.OriginalString);
        Assert.Equal($"/Admin/Behaviour/Rate?examId={examId}&classId={classId}&domain=Psychomotor", (await c.GetAsync($"/Admin/Behaviour/RateSkills?examId={examId}&classId={classId}")).Headers.Location!.OriginalString);

        // The traits form posts back every row it shows; a named blank row adds a trait.
        var fields = TraitFields(await WebApp.DecodedPageAsync(c, "/Admin/Behaviour/Traits"));
        // Picks the first Affective name field with an empty value, the blank row the form offers
        // for a new trait.
        var blank = fields.First(f => f.Key.StartsWith("Affective") && f.Key.EndsWith(".Name") && f.Value == "").Key;
        fields[blank] = "I11 Kindness";
        await WebApp.PostAsync(c, "/Admin/Behaviour/Traits", fields);
        // Reads the trait id by name with query filters off, scoped to the fixture's school;
        // SingleAsync fails the test if the name is missing or appears twice. Punctuality is a
        // trait the school already has.
        Task<int> Trait(string name) => web.QueryAsync(db => db.Traits.IgnoreQueryFilters().Where(t => t.SchoolId == web.SchoolId && t.Name == name).Select(t => t.Id).SingleAsync());
        int kindness = await Trait("I11 Kindness"), punctuality = await Trait("Punctuality");

        // Fay 3 and 4 average 3.5 (Very good); Gus's 9 is out of scale and stays unrated.
        await WebApp.PostAsync(c, "/Admin/Behaviour/Rate", new()
        {
            ["examId"] = examId.ToString(), ["classId"] = classId.ToString(), ["domain"] = "Affective",
            ["cells[0].StudentId"] = fay.ToString(), ["cells[0].TraitId"] = punctuality.ToString(), ["cells[0].Score"] = "3",
            ["cells[1].StudentId"] = fay.ToString(), ["cells[1].TraitId"] = kindness.ToString(), ["cells[1].Score"] = "4",
            ["cells[2].StudentId"] = gus.ToString(), ["cells[2].TraitId"] = punctuality.ToString(), ["cells[2].Score"] = "5",
            ["cells[3].StudentId"] = gus.ToString(), ["cells[3].TraitId"] = kindness.ToString(), ["cells[3].Score"] = "9",
        });
        // Of the four cells, the score of 9 is refused, so three ratings are reported saved and
        // the first student's row shows 4 selected.
        var rate = await WebApp.DecodedPageAsync(c, $"/Admin/Behaviour/Rate?examId={examId}&classId={classId}");
        Assert.Contains("3 rating(s) saved.", rate);
        Assert.Contains("I11 Kindness", rate);
        Assert.Contains("<option value=\"4\" selected=\"selected\">", SchoolWork.Row(rate, "I11 Fay"));

        var report = await WebApp.DecodedPageAsync(c, $"/Admin/Behaviour/Report?examId={examId}&classId={classId}&domain=Affective");
        Assert.Equal("I11 Fay I11B01|3|4|3.5|Very good", SchoolWork.Cells(SchoolWork.Row(report, "I11 Fay")));
        // The second student has only the 5 for punctuality, so the blank kindness cell is left
        // out of the average, not counted as zero, and 5.0 falls in the Excellent band.
        Assert.Equal("I11 Gus I11B02|5||5.0|Excellent", SchoolWork.Cells(SchoolWork.Row(report, "I11 Gus")));
        // Class averages are per trait: punctuality (3 + 5) / 2 = 4.0, and kindness 4.0 from its
        // single valid rating.
        Assert.Equal("Class average|4.0|4.0|", SchoolWork.Cells(SchoolWork.Row(report, "Class average")));

        // Removing rated Kindness only hides it; the rating page then leaves it out.
        fields = TraitFields(await WebApp.DecodedPageAsync(c, "/Admin/Behaviour/Traits"));
        // Blanking a trait's name in the posted form is how it is removed.
        fields[fields.Single(f => f.Value == "I11 Kindness").Key] = "";
        await WebApp.PostAsync(c, "/Admin/Behaviour/Traits", fields);
        Assert.DoesNotContain("I11 Kindness", await WebApp.DecodedPageAsync(c, $"/Admin/Behaviour/Rate?examId={examId}&classId={classId}"));
        // The report still shows the hidden trait, since ratings for it remain.
        Assert.Contains("I11 Kindness", await WebApp.DecodedPageAsync(c, $"/Admin/Behaviour/Report?examId={examId}&classId={classId}"));
    }

    [Fact]
    public async Task Observations_are_recorded_for_a_known_student_and_deleted()
    {
        var c = await web.SignedInAsync();
        var classId = await WebApp.CreateClassAsync(c, "I11 Note Class");
        await WebApp.CreateStudentAsync(c, classId, "I11 Hal", "I11N01");
        var note = new Dictionary<string, string> { ["Input.StudentRegNo"] = "I11N99", ["Input.Date"] = "2026-05-01", ["Input.Kind"] = "Positive", ["Input.Note"] = "I11 helped a classmate", ["Input.VisibleToParents"] = "true" };
        // A registration no. that matches no student re-renders the form with an error instead of
        // redirecting.
        Assert.Contains("Enter an existing registration no.", await (await WebApp.PostAsync(c, "/Admin/Behaviour/AddObservation", note)).Content.ReadAsStringAsync());

        // The number is typed with an inner space; the redirect carries it as I11N01, so spaces
        // are removed before the lookup.
        note["Input.StudentRegNo"] = "I11 N01";
        var added = await WebApp.PostAsync(c, "/Admin/Behaviour/AddObservation", note);
        Assert.Equal("/Admin/Behaviour/Observations?q=I11N01", added.Headers.Location!.OriginalString);
        var list = await WebApp.DecodedPageAsync(c, "/Admin/Behaviour/Observations?q=I11N01");
        Assert.Contains("Observation recorded for I11 Hal.", list);
        // The row holding the note text also holds its kind and its delete link.
        var row = SchoolWork.Row(list, "I11 helped a classmate");
        Assert.Contains("Positive", row);

        var id = Regex.Match(row, @"DeleteObservation/(\d+)").Groups[1].Value;
        await WebApp.PostAsync(c, $"/Admin/Behaviour/DeleteObservation/{id}", []);
        Assert.DoesNotContain("I11 helped a classmate", await WebApp.DecodedPageAsync(c, "/Admin/Behaviour/Observations?q=I11N01"));
        // Deleting the same observation a second time is 404.
        Assert.Equal(HttpStatusCode.NotFound, (await WebApp.PostAsync(c, $"/Admin/Behaviour/DeleteObservation/{id}", [])).StatusCode);
    }

    /// <summary>The traits form as the browser posts it: ids and names, with ticked rows active.</summary>
    private static Dictionary<string, string> TraitFields(string html)
    {
        var fields = new Dictionary<string, string>();
        // Keeps only inputs named Affective[n].x or Psychomotor[n].x and skips unticked
        // checkboxes, as a browser does; an input with no value attribute gives an empty string,
        // and TryAdd keeps the first value when a name repeats.
        foreach (var input in Regex.Matches(html, "<input[^>]*>").Select(m => m.Value))
            if (Regex.Match(input, @"name=""((?:Affective|Psychomotor)\[\d+\]\.\w+)""") is { Success: true } name
                && (!input.Contains("checkbox") || input.Contains("checked")))
                fields.TryAdd(name.Groups[1].Value, Regex.Match(input, @"value=""([^""]*)""").Groups[1].Value);
        return fields;
    }
}
