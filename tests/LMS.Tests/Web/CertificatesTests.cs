/*
 * Drives certificate templates and issuing end to end. A student template with placeholders is
 * saved, a duplicate name and the deletion of a built-in template are refused, certificates are
 * issued to a student by registration no. and to an employee by employee no., and the printed text
 * shows each placeholder filled. The certificate and the template are then deleted. Ids are
 * scraped from edit and print links in the rendered pages, so each step depends on the pages
 * fetched before it.
 */
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace LMS.Tests.Web;

[Collection("web")]
public sealed class CertificatesTests(WebApp web)
{
    [Fact]
    public async Task A_template_is_saved_issued_with_placeholders_filled_printed_and_deleted()
    {
        var c = await web.SignedInAsync();
        var classId = await WebApp.CreateClassAsync(c, "I11 Cert Class");
        await WebApp.CreateStudentAsync(c, classId, "I11 Ida", "I11C01", new() { ["Father.Name"] = "I11 Ivan" });

        // The body uses the placeholders an issue fills in, plus {Unknown}, which the print keeps
        // as written.
        var template = new Dictionary<string, string> { ["Input.Name"] = "I11 Chess Award", ["Input.Title"] = "Award for {Name}", ["Input.RecipientType"] = "Student", ["Input.Body"] = "{Name} ({RegNo}), child of {FatherName}, {Class}, won {Achievement} at {School} on {Date}. {Unknown}" };
        await WebApp.PostAsync(c, "/Admin/Certificates/SaveTemplate", template);
        var templates = await WebApp.DecodedPageAsync(c, "/Admin/Certificates/Templates");
        Assert.Contains("Template \"I11 Chess Award\" saved.", templates);
        // Saving the same name a second time re-renders the form with a duplicate-name error.
        Assert.Contains("A template with this name already exists.", WebUtility.HtmlDecode(await (await WebApp.PostAsync(c, "/Admin/Certificates/SaveTemplate", template)).Content.ReadAsStringAsync()));
        // The template's id is the edit=N value in its row on the list.
        var templateId = Regex.Match(SchoolWork.Row(templates, "I11 Chess Award"), @"edit=(\d+)").Groups[1].Value;

        // Built-in templates can be edited but not deleted.
        var builtIn = Regex.Match(SchoolWork.Row(templates, "Leave Certificate"), @"edit=(\d+)").Groups[1].Value;
        // Opening a built-in template for editing shows its stored name in the form.
        Assert.Contains("value=\"School Leaving Certificate\"", await WebApp.DecodedPageAsync(c, $"/Admin/Certificates/Templates?edit={builtIn}"));
        // Deleting a built-in template is refused; the list page reports why and still shows it.
        await WebApp.PostAsync(c, $"/Admin/Certificates/DeleteTemplate/{builtIn}", []);
        templates = await WebApp.DecodedPageAsync(c, "/Admin/Certificates/Templates");
        Assert.Contains("Built-in templates cannot be deleted; edit them instead.", templates);
        Assert.Contains("Leave Certificate", templates);

        // Achievement is padded with spaces on both sides, and the print shows it trimmed.
        var issue = new Dictionary<string, string> { ["Input.TemplateId"] = templateId, ["Input.StudentRegNo"] = "I11C99", ["Input.Achievement"] = " the I11 chess cup ", ["Input.Date"] = "2026-06-15" };
        Assert.Contains("Enter an existing registration no.", await (await WebApp.PostAsync(c, "/Admin/Certificates/Issue", issue)).Content.ReadAsStringAsync());
        // With a valid registration no. but no template chosen, the template error is shown.
        Assert.Contains("Choose a template.", await (await WebApp.PostAsync(c, "/Admin/Certificates/Issue", new() { ["Input.StudentRegNo"] = "I11C01", ["Input.Date"] = "2026-06-15" })).Content.ReadAsStringAsync());
        // The number is entered with an inner space and still matches, and a successful issue
        // redirects to the certificates index.
        issue["Input.StudentRegNo"] = "I11 C01";
        Assert.Equal("/Admin/Certificates", (await WebApp.PostAsync(c, "/Admin/Certificates/Issue", issue)).Headers.Location!.OriginalString);

        var index = await WebApp.DecodedPageAsync(c, "/Admin/Certificates");
        // The certificate number is CERT- followed by five digits.
        Assert.Matches(@"Certificate CERT-\d{5} generated for I11 Ida\.", index);
        // The print id comes from the link in the success notice, which opens in a new tab.
        var id = Regex.Match(index, @"alert-link"" target=""_blank"" href=""/Admin/Certificates/Print/(\d+)""").Groups[1].Value;
        Assert.NotEmpty(id);
        var print = await WebApp.DecodedPageAsync(c, $"/Admin/Certificates/Print/{id}");
        Assert.Contains("Award for I11 Ida", print);
        // {Date} prints as day, full month name and year, {School} as the fixture school's name,
        // and {Class} and {FatherName} from the student's record.
        Assert.Contains("I11 Ida (I11C01), child of I11 Ivan, I11 Cert Class, won the I11 chess cup at Test School on 15 June 2026. {Unknown}", print);

        // A staff template goes to an employee by employee no.
        await WebApp.CreateEmployeeAsync(c, "I11 Jon", "I11-CE1");
        // The staff template's id comes from the templates list fetched earlier, and an employee
        // no. that matches no one is refused first.
        var staff = new Dictionary<string, string> { ["Input.TemplateId"] = Regex.Match(SchoolWork.Row(templates, "Experience Certificate"), @"edit=(\d+)").Groups[1].Value, ["Input.EmployeeNo"] = "I11-CE9", ["Input.Date"] = "2026-06-15" };
        Assert.Contains("Enter an existing employee no.", await (await WebApp.PostAsync(c, "/Admin/Certificates/Issue", staff)).Content.ReadAsStringAsync());
        staff["Input.EmployeeNo"] = "I11-CE1";
        await WebApp.PostAsync(c, "/Admin/Certificates/Issue", staff);
        var staffIndex = await WebApp.DecodedPageAsync(c, "/Admin/Certificates");
        Assert.Contains("generated for I11 Jon.", staffIndex);
        var staffId = Regex.Match(staffIndex, @"alert-link"" target=""_blank"" href=""/Admin/Certificates/Print/(\d+)""").Groups[1].Value;
        // The built-in staff template fills in the employee's name, the school and the role
        // Teacher.
        Assert.Contains("I11 Jon has served Test School as Teacher.", await WebApp.DecodedPageAsync(c, $"/Admin/Certificates/Print/{staffId}"));

        await WebApp.PostAsync(c, $"/Admin/Certificates/Delete/{id}", []);
        Assert.Contains("deleted.", await WebApp.DecodedPageAsync(c, "/Admin/Certificates"));
        // Once deleted, the certificate's print page is 404.
        Assert.Equal(HttpStatusCode.NotFound, (await c.GetAsync($"/Admin/Certificates/Print/{id}")).StatusCode);
        await WebApp.PostAsync(c, $"/Admin/Certificates/DeleteTemplate/{templateId}", []);
        Assert.Contains("Template \"I11 Chess Award\" deleted.", await WebApp.DecodedPageAsync(c, "/Admin/Certificates/Templates"));
    }
}
