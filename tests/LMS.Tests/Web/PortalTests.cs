/*
 * Checks the student and parent portals using data made only through the admin endpoints.
 * PupilAsync builds one fully filled-in student per tag, and FamilyAsync puts a student into a new
 * family. Each test signs in as the student or the parent and looks for the expected names, marks
 * and amounts on the portal pages. Invoice, receipt and live class ids are scraped from portal
 * links with Id. They are then requested by another student or another family's parent, who must
 * get 404 or an access-denied redirect.
 */
using System.Net;
using System.Text.RegularExpressions;
using LMS.Domain.Enums;
using Xunit;

namespace LMS.Tests.Web;

/// <summary>The student and parent portals, with every login and record made through the admin pages.</summary>
[Collection("web")]
public sealed class PortalTests(WebApp web)
{
    private const string Password = "Portal12345";
    /// <summary>
    /// Today's date in the form date format, fixed when the class is first used.
    /// </summary>
    private static readonly string Today = DateTime.Today.ToString("yyyy-MM-dd");

    /// <summary>
    /// Values gathered while seeding; Id and SubjectId start at 0 and are filled in with `with` as
    /// each becomes known.
    /// </summary>
    private sealed record Pupil(int ClassId, int Id, string Name, string RegistrationNo, int SubjectId);

    /// <summary>A class with one subject and a student in it who has a login, a day's attendance,
    /// a part-paid invoice, homework, a live class, exam marks and a class test mark.</summary>
    private async Task<Pupil> PupilAsync(HttpClient admin, string tag)
    {
        var classId = await WebApp.CreateClassAsync(admin, $"I14 {tag} Class", 1000);
        var p = new Pupil(classId, 0, $"I14 {tag} Pupil", $"I14-{tag}", 0);
        // The student id returned by the create call replaces the 0 in the record.
        p = p with { Id = await WebApp.CreateStudentAsync(admin, classId, p.Name, p.RegistrationNo) };
        await WebApp.PostAsync(admin, "/Admin/Students/SetLogin", new() { ["Id"] = $"{p.Id}", ["UserName"] = $"i14-{tag}", ["Password"] = Password });
        await WebApp.PostAsync(admin, "/Admin/Subjects/Edit", new() { ["ClassId"] = $"{classId}", ["Subjects[0].Name"] = $"I14 {tag} Maths", ["Subjects[0].TotalMarks"] = "100" });
        var student = await web.SignedInAsync($"i14-{tag}", Password);
        // The subject id is read from this subject's option on the student's Tests page, which
        // needs the student login set up just above.
        p = p with { SubjectId = int.Parse(Regex.Match(await WebApp.PageAsync(student, "/Student/Portal/Tests"), $"value=\"(\\d+)\">I14 {tag} Maths<").Groups[1].Value) };

        // One attendance row marks this student present for today.
        await WebApp.PostAsync(admin, "/Admin/Attendance/Students", new() { ["date"] = Today, ["classId"] = $"{classId}", ["marks[0].Id"] = $"{p.Id}", ["marks[0].Status"] = "Present" });
        // Generates one invoice for this student alone, for the current month.
        await WebApp.PostAsync(admin, "/Admin/Fees/Generate", new() { ["Mode"] = "student", ["StudentRegNo"] = p.RegistrationNo, ["Month"] = DateTime.Today.ToString("yyyy-MM"), ["DueDate"] = Today });
        // Pays 400, using the invoice id from the student's own fees page, so the portal shows a
        // Partial invoice and a receipt.
        await WebApp.PostAsync(admin, "/Admin/Fees/Pay", new() { ["InvoiceId"] = Id(await WebApp.PageAsync(student, "/Student/Portal/Fees"), "Invoice"), ["Amount"] = "400", ["Date"] = Today });
        await WebApp.PostAsync(admin, "/Admin/Homework/Save", new() { ["ClassId"] = $"{classId}", ["SubjectId"] = $"{p.SubjectId}", ["Date"] = Today, ["Details"] = $"I14 {tag} read chapter one" });
        // The live class is for this class only and is dated tomorrow at 09:00 for 45 minutes.
        await WebApp.PostAsync(admin, "/Admin/LiveClasses/Create", new() { ["Input.Title"] = $"I14 {tag} Live", ["Input.Audience"] = "SpecificClass", ["Input.ClassId"] = $"{classId}", ["Input.Date"] = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd"), ["Input.Time"] = "09:00", ["Input.DurationMinutes"] = "45" });
        var exam = await WebApp.PostAsync(admin, "/Admin/Exams/Save", new() { ["Input.Name"] = $"I14 {tag} Exam", ["Input.StartDate"] = Today, ["Input.EndDate"] = Today });
        // Save redirects with examId in the query string, and the id is read from there.
        var examId = Regex.Match(exam.Headers.Location!.OriginalString, @"examId=(\d+)").Groups[1].Value;
        // Includes the subject in this exam for the class, out of 100, before a mark of 75 is
        // entered.
        await WebApp.PostAsync(admin, "/Admin/Exams/Setup", new() { ["examId"] = examId, ["classId"] = $"{classId}", ["rows[0].SubjectId"] = $"{p.SubjectId}", ["rows[0].Included"] = "true", ["rows[0].TotalMarks"] = "100" });
        await WebApp.PostAsync(admin, "/Admin/Exams/Marks", new() { ["examId"] = examId, ["classId"] = $"{classId}", ["cells[0].StudentId"] = $"{p.Id}", ["cells[0].SubjectId"] = $"{p.SubjectId}", ["cells[0].Value"] = "75" });
        var test = await WebApp.PostAsync(admin, "/Admin/ClassTests/Create", new() { ["Input.ClassId"] = $"{classId}", ["Input.SubjectId"] = $"{p.SubjectId}", ["Input.Title"] = $"I14 {tag} Quiz", ["Input.Date"] = Today, ["Input.TotalMarks"] = "20" });
        // As with the exam, the new test's id comes from the testId in the redirect address.
        var testId = Regex.Match(test.Headers.Location!.OriginalString, @"testId=(\d+)").Groups[1].Value;
        await WebApp.PostAsync(admin, "/Admin/ClassTests/SaveMarks", new() { ["testId"] = testId, ["cells[0].StudentId"] = $"{p.Id}", ["cells[0].Value"] = "15" });
        return p;
    }

    /// <summary>The id in the first link to the given portal action on a page.</summary>
    private static string Id(string html, string action) => Regex.Match(html, $@"/{action}(?:/|\?id=)(\d+)").Groups[1].Value;

    [Fact]
    public async Task Student_portal_shows_the_students_own_records_on_every_page()
    {
        var admin = await web.SignedInAsync();
        var p = await PupilAsync(admin, "S1");
        var c = await web.SignedInAsync("i14-S1", Password);

        Assert.Contains(p.Name, await WebApp.PageAsync(c, "/Student/Portal"));
        Assert.Contains(p.RegistrationNo, await WebApp.PageAsync(c, "/Student/Portal/AdmissionLetter"));
        Assert.Contains("text-bg-success\">Present<", await WebApp.PageAsync(c, "/Student/Portal/Attendance"));
        var fees = await WebApp.PageAsync(c, "/Student/Portal/Fees");
        Assert.Contains("Partial", fees);
        Assert.Contains(p.Name, await WebApp.PageAsync(c, $"/Student/Portal/Invoice/{Id(fees, "Invoice")}"));
        Assert.Contains("400", await WebApp.PageAsync(c, $"/Student/Portal/Receipt/{Id(fees, "Receipt")}"));
        Assert.Contains($"I14 S1 Class", await WebApp.PageAsync(c, "/Student/Portal/Timetable"));
        Assert.Contains("I14 S1 Exam", await WebApp.PageAsync(c, "/Student/Portal/ReportCard"));
        Assert.Contains(p.Name, await WebApp.PageAsync(c, "/Student/Portal/ReportCard?print=true"));
        Assert.Contains("I14 S1 Quiz", await WebApp.PageAsync(c, "/Student/Portal/Tests"));
        Assert.Contains("I14 S1 Exam", await WebApp.PageAsync(c, "/Student/Portal/ExamResult"));
        // The result page is opened with the first examId found on the Results page, and the mark
        // 75 must appear as a cell.
        Assert.Contains(">75<", await WebApp.PageAsync(c, "/Student/Portal/ExamResult?" + Regex.Match(await WebApp.PageAsync(c, "/Student/Portal/Results"), @"examId=\d+").Value));
        Assert.Contains("I14 S1 read chapter one", await WebApp.PageAsync(c, "/Student/Portal/Homework"));
        var live = await WebApp.PageAsync(c, "/Student/Portal/LiveClasses");
        Assert.Contains("I14 S1 Live", live);
        Assert.Contains("I14 S1 Live", await WebApp.PageAsync(c, $"/Student/Portal/Join/{Id(live, "Join")}"));
        Assert.Contains("I14 S1 Quiz", await WebApp.PageAsync(c, "/Student/Portal/Results"));
    }

    /// <summary>Adds a family holding the student, and returns the family's id.</summary>
    private static async Task<string> FamilyAsync(HttpClient admin, string name, string registrationNo)
    {
        var r = await WebApp.PostAsync(admin, "/Admin/Families/Save", new() { ["Name"] = name });
        var id = r.Headers.Location!.OriginalString.Split('/').Last();
        // Here the family id is sent as a form field, not in the path as the family test does.
        await WebApp.PostAsync(admin, "/Admin/Families/AddMember", new() { ["id"] = id, ["registrationNo"] = registrationNo });
        return id;
    }

    [Fact]
    public async Task Parent_portal_lists_the_children_and_opens_each_childs_pages()
    {
        var admin = await web.SignedInAsync();
        var p = await PupilAsync(admin, "P1");
        var family = await FamilyAsync(admin, "I14 P1 Family", p.RegistrationNo);
        await WebApp.PostAsync(admin, "/Admin/Families/SetLogin", new() { ["id"] = family, ["userName"] = "i14-p1-parent", ["password"] = Password });
        var c = await web.SignedInAsync("i14-p1-parent", Password);

        Assert.Contains(p.Name, await WebApp.PageAsync(c, "/Parent"));
        var child = $"/Parent/Child/{p.Id}";
        // Each child section must show the child's name; the attendance page is asked for the
        // current month.
        foreach (var section in new[] { $"Attendance?month={DateTime.Today:yyyy-MM}", "Timetable", "Results", "ReportCard", "ExamResult", "AdmissionLetter" })
            Assert.Contains(p.Name, await WebApp.PageAsync(c, $"{child}/{section}"));
        var fees = await WebApp.PageAsync(c, $"{child}/Fees");
        Assert.Contains(p.Name, await WebApp.PageAsync(c, $"{child}/Invoice?id={Id(fees, "Invoice")}"));
        Assert.Contains("400", await WebApp.PageAsync(c, $"{child}/Receipt?id={Id(fees, "Receipt")}"));
        Assert.Contains(p.Name, await WebApp.PageAsync(c, $"{child}/ReportCard?print=true"));
        Assert.Contains("I14 P1 Quiz", await WebApp.PageAsync(c, $"{child}/Tests?subjectId={p.SubjectId}&from={Today}&to={Today}"));
        Assert.Contains("I14 P1 read chapter one", await WebApp.PageAsync(c, $"{child}/Homework?date={Today}&subjectId={p.SubjectId}"));
        var live = await WebApp.PageAsync(c, $"{child}/LiveClasses?filter=week");
        Assert.Contains("I14 P1 Live", await WebApp.PageAsync(c, $"{child}/Join/{Id(live, "Join")}"));
    }

    [Fact]
    public async Task Logins_not_linked_to_a_student_or_family_see_the_not_linked_page()
    {
        // These logins are made with a user type but are never tied to a student or a family.
        await web.CreateLoginAsync("i14-unlinked-student", Password, UserType.Student, "Student");
        await web.CreateLoginAsync("i14-unlinked-parent", Password, UserType.Parent, "Parent");
        Assert.Contains("not linked to a student", await WebApp.PageAsync(await web.SignedInAsync("i14-unlinked-student", Password), "/Student/Portal"));
        Assert.Contains("not linked to a family", await WebApp.PageAsync(await web.SignedInAsync("i14-unlinked-parent", Password), "/Parent"));
    }

    [Fact]
    public async Task Portals_refuse_another_familys_child_and_another_students_records()
    {
        var admin = await web.SignedInAsync();
        var owner = await PupilAsync(admin, "R1");
        await FamilyAsync(admin, "I14 R1 Family", owner.RegistrationNo);
        var ownerClient = await web.SignedInAsync("i14-R1", Password);
        var fees = await WebApp.PageAsync(ownerClient, "/Student/Portal/Fees");
        // The owner's invoice and receipt ids are scraped from the owner's fees page so that
        // others can request them below.
        var (invoice, receipt) = (Id(fees, "Invoice"), Id(fees, "Receipt"));
        var live = Id(await WebApp.PageAsync(ownerClient, "/Student/Portal/LiveClasses"), "Join");

        // The other student is in a different class, so the owner's class-only live class is not
        // theirs.
        var otherClass = await WebApp.CreateClassAsync(admin, "I14 R2 Class");
        var other = await WebApp.CreateStudentAsync(admin, otherClass, "I14 R2 Pupil", "I14-R2");
        await WebApp.PostAsync(admin, "/Admin/Students/SetLogin", new() { ["Id"] = $"{other}", ["UserName"] = "i14-R2", ["Password"] = Password });
        var family = await FamilyAsync(admin, "I14 R2 Family", "I14-R2");
        await WebApp.PostAsync(admin, "/Admin/Families/SetLogin", new() { ["id"] = family, ["userName"] = "i14-r2-parent", ["password"] = Password });

        var student = await web.SignedInAsync("i14-R2", Password);
        // Another student who asks for the owner's invoice, receipt or live class gets 404.
        foreach (var url in new[] { $"/Student/Portal/Invoice/{invoice}", $"/Student/Portal/Receipt/{receipt}", $"/Student/Portal/Join/{live}" })
            Assert.Equal(HttpStatusCode.NotFound, (await student.GetAsync(url)).StatusCode);
        Assert.DoesNotContain("I14 R1", await WebApp.PageAsync(student, "/Student/Portal/Fees"));

        var parent = await web.SignedInAsync("i14-r2-parent", Password);
        Assert.DoesNotContain(owner.Name, await WebApp.PageAsync(parent, "/Parent"));
        // This parent gets 404 for the owner's child pages, and also for the owner's records when
        // they are requested under the parent's own child.
        foreach (var url in new[] { $"/Parent/Child/{owner.Id}/Attendance", $"/Parent/Child/{owner.Id}/Fees", $"/Parent/Child/{other}/Invoice?id={invoice}", $"/Parent/Child/{other}/Receipt?id={receipt}", $"/Parent/Child/{other}/Join/{live}" })
            Assert.Equal(HttpStatusCode.NotFound, (await parent.GetAsync(url)).StatusCode);

        // Each role is redirected to access denied when it opens the other role's portal.
        Assert.Contains("/Account/AccessDenied", (await student.GetAsync("/Parent")).Headers.Location!.OriginalString);
        Assert.Contains("/Account/AccessDenied", (await parent.GetAsync("/Student/Portal")).Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task Student_and_parent_open_their_messages()
    {
        var admin = await web.SignedInAsync();
        var classId = await WebApp.CreateClassAsync(admin, "I14 M1 Class");
        var id = await WebApp.CreateStudentAsync(admin, classId, "I14 M1 Pupil", "I14-M1");
        await WebApp.PostAsync(admin, "/Admin/Students/SetLogin", new() { ["Id"] = $"{id}", ["UserName"] = "i14-M1", ["Password"] = Password });
        var family = await FamilyAsync(admin, "I14 M1 Family", "I14-M1");
        await WebApp.PostAsync(admin, "/Admin/Families/SetLogin", new() { ["id"] = family, ["userName"] = "i14-m1-parent", ["password"] = Password });

        // The student portal links to the messages page; the two requests that follow ignore the
        // page text and only need to complete.
        Assert.Contains("/Admin/Messages", await WebApp.PageAsync(await web.SignedInAsync("i14-M1", Password), "/Student/Portal"));
        await WebApp.PageAsync(await web.SignedInAsync("i14-M1", Password), "/Admin/Messages");
        await WebApp.PageAsync(await web.SignedInAsync("i14-m1-parent", Password), "/Admin/Messages");
    }
}
