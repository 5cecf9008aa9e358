using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace LMS.Tests.Web;

[Collection("web")]
public sealed class QuestionBankTests(WebApp web)
{
    [Fact]
    public async Task Chapters_and_questions_make_papers_with_their_total_marks()
    {
        var c = await web.SignedInAsync();
        var (classId, subjects) = await SchoolWork.ClassWithSubjectsAsync(web, c, "I11 Paper Class", ("I11 Physics", 100));
        var (_, other) = await SchoolWork.ClassWithSubjectsAsync(web, c, "I11 Paper Other", ("I11 Music", 100));
        var subject = $"classId={classId}&subjectId={subjects[0]}";
        Assert.Equal("/Admin/QuestionBank/Questions", (await c.GetAsync("/Admin/QuestionBank")).Headers.Location!.OriginalString);

        Assert.Equal(HttpStatusCode.NotFound, (await WebApp.PostAsync(c, "/Admin/QuestionBank/Chapters", new() { ["classId"] = classId.ToString(), ["subjectId"] = other[0].ToString(), ["rows[0].Name"] = "x" })).StatusCode);
        await WebApp.PostAsync(c, "/Admin/QuestionBank/Chapters", new() { ["classId"] = classId.ToString(), ["subjectId"] = subjects[0].ToString(), ["rows[0].Name"] = "I11 Motion", ["rows[1].Name"] = " ", ["rows[2].Name"] = "I11 Light" });
        var chapters = await WebApp.DecodedPageAsync(c, $"/Admin/QuestionBank/Chapters?{subject}");
        Assert.Contains("2 chapter(s) saved.", chapters);
        var motion = Regex.Match(chapters, @"name=""rows\[0\]\.Id"" value=""(\d+)"" /><input name=""rows\[0\]\.Name"" value=""I11 Motion""").Groups[1].Value;
        Assert.NotEmpty(motion);

        Assert.Contains("Add Question", await WebApp.DecodedPageAsync(c, $"/Admin/QuestionBank/Create?{subject}"));
        var mcq = new Dictionary<string, string> { ["ClassId"] = classId.ToString(), ["SubjectId"] = subjects[0].ToString(), ["ChapterId"] = motion, ["Type"] = "MultipleChoice", ["Difficulty"] = "Easy", ["Text"] = "I11 Unit of force?", ["Marks"] = "2", ["OptionA"] = "Joule", ["OptionB"] = "Newton", ["OptionC"] = "Watt", ["OptionD"] = "Pascal", ["Answer"] = "b" };
        Assert.Contains("Choose the correct option (A–D).", WebUtility.HtmlDecode(await (await WebApp.PostAsync(c, "/Admin/QuestionBank/Save", mcq)).Content.ReadAsStringAsync()));
        mcq["Answer"] = "B";
        Assert.Equal($"/Admin/QuestionBank/Questions?{subject}", (await WebApp.PostAsync(c, "/Admin/QuestionBank/Save", mcq)).Headers.Location!.OriginalString);
        foreach (var (type, text, marks) in new[] { ("ShortAnswer", "I11 Define speed.", "3"), ("LongAnswer", "I11 Explain refraction.", "5") })
            await WebApp.PostAsync(c, "/Admin/QuestionBank/Save", new() { ["ClassId"] = classId.ToString(), ["SubjectId"] = subjects[0].ToString(), ["Type"] = type, ["Difficulty"] = "Medium", ["Text"] = text, ["Marks"] = marks, ["Answer"] = "I11 distance over time" });

        var bank = await WebApp.DecodedPageAsync(c, $"/Admin/QuestionBank/Questions?{subject}");
        Assert.Contains("Multiple choice questions (1)", bank);
        var ids = Regex.Matches(bank, @"QuestionBank/Edit/(\d+)").Select(m => m.Groups[1].Value).ToList();
        Assert.Equal(3, ids.Count);
        Assert.Contains("I11 Unit of force?", await WebApp.DecodedPageAsync(c, $"/Admin/QuestionBank/Questions?{subject}&chapterId={motion}"));
        Assert.DoesNotContain("I11 Define speed.", await WebApp.DecodedPageAsync(c, $"/Admin/QuestionBank/Questions?{subject}&chapterId={motion}"));
        Assert.Contains("I11 Explain refraction.", await WebApp.DecodedPageAsync(c, $"/Admin/QuestionBank/Edit/{ids[2]}"));

        Assert.Contains("I11 Explain refraction.", await WebApp.DecodedPageAsync(c, $"/Admin/QuestionBank/CreatePaper?{subject}"));
        // Picked by hand: the MCQ (2) and the long question (5) make 7 marks.
        var paper = new Dictionary<string, string> { ["ClassId"] = classId.ToString(), ["SubjectId"] = subjects[0].ToString(), ["Title"] = "I11 Picked Paper", ["Date"] = "2026-06-01", ["DurationMinutes"] = "45", ["Mode"] = "manual" };
        Assert.Contains("No questions were picked for the paper.", await (await WebApp.PostAsync(c, "/Admin/QuestionBank/CreatePaper", paper)).Content.ReadAsStringAsync());
        // The ids repeat one key, so the form is posted as pairs; the post above left its token in the fields.
        var picked = new FormUrlEncodedContent(paper.Append(new("QuestionIds", ids[0])).Append(new("QuestionIds", ids[2])));
        Assert.Equal("/Admin/QuestionBank/Papers", (await c.PostAsync("/Admin/QuestionBank/CreatePaper", picked)).Headers.Location!.OriginalString);
        var papers = await WebApp.DecodedPageAsync(c, "/Admin/QuestionBank/Papers");
        Assert.Contains("Paper \"I11 Picked Paper\" created: 2 question(s), 7 marks.", papers);
        Assert.EndsWith("|2|7|", SchoolWork.Cells(SchoolWork.Row(papers, "I11 Picked Paper")));

        // Drawn by counts: one MCQ and two short ones, of which the bank has one: 2 + 3 = 5 marks.
        paper["Title"] = "I11 Drawn Paper"; paper["Mode"] = "auto"; paper["McqCount"] = "1"; paper["ShortCount"] = "2"; paper["LongCount"] = "0";
        await WebApp.PostAsync(c, "/Admin/QuestionBank/CreatePaper", paper);
        papers = await WebApp.DecodedPageAsync(c, "/Admin/QuestionBank/Papers");
        Assert.Contains("Paper \"I11 Drawn Paper\" created: 2 question(s), 5 marks. Short: ShortAnswer: wanted 2, bank has 1.", papers);
        var paperId = Regex.Match(SchoolWork.Row(papers, "I11 Picked Paper"), @"Print/(\d+)").Groups[1].Value;

        var print = await WebApp.DecodedPageAsync(c, $"/Admin/QuestionBank/Print/{paperId}");
        Assert.Contains("Total marks: 7", print);
        Assert.Contains("Newton", print);
        var key = await WebApp.DecodedPageAsync(c, $"/Admin/QuestionBank/AnswerKey/{paperId}");
        Assert.Matches(@"<strong>1\.</strong> I11 Unit of force\? .*?<strong>Answer:</strong> B", key);

        await WebApp.PostAsync(c, $"/Admin/QuestionBank/Delete/{ids[0]}", []);
        Assert.Contains("This question is used in a paper and cannot be deleted.", await WebApp.DecodedPageAsync(c, $"/Admin/QuestionBank/Questions?{subject}"));
        await WebApp.PostAsync(c, "/Admin/QuestionBank/Chapters", new() { ["classId"] = classId.ToString(), ["subjectId"] = subjects[0].ToString() });
        Assert.Contains("Chapter \"I11 Motion\" has questions and cannot be removed.", await WebApp.DecodedPageAsync(c, $"/Admin/QuestionBank/Chapters?{subject}"));
        await WebApp.PostAsync(c, $"/Admin/QuestionBank/DeletePaper/{paperId}", []);
        Assert.Contains("Paper \"I11 Picked Paper\" deleted.", await WebApp.DecodedPageAsync(c, "/Admin/QuestionBank/Papers"));
        Assert.Equal(HttpStatusCode.NotFound, (await c.GetAsync($"/Admin/QuestionBank/Print/{paperId}")).StatusCode);
        await WebApp.PostAsync(c, $"/Admin/QuestionBank/Delete/{ids[2]}", []);
        Assert.Contains("Question deleted.", await WebApp.DecodedPageAsync(c, $"/Admin/QuestionBank/Questions?{subject}"));
    }
}
