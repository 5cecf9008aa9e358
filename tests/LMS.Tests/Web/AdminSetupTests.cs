/*
 * Drives the admin settings, role, class and subject pages over HTTP with a signed-in HttpClient.
 * Forms go through WebApp.PostAsync and PostFileAsync. Results are checked on the rendered page
 * from WebApp.DecodedPageAsync, or straight in the database through web.Query with
 * IgnoreQueryFilters and an IsDeleted check. Tests that change shared settings read them first and
 * post them back at the end. The view-only role test removes its login and role in a finally
 * block. PostRawAsync exists for form bodies that need one key several times, which a dictionary
 * cannot hold.
 */
using System.Net;
using System.Text.RegularExpressions;
using LMS.Domain.Enums;
using LMS.Domain.Identity;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace LMS.Tests.Web;

/// <summary>General settings, roles, classes and subjects through HTTP. Settings every other test
/// reads (name, theme, currency, grade scale, fail criteria) are put back before each test ends.</summary>
[Collection("web")]
public sealed class AdminSetupTests(WebApp web)
{
    [Fact]
    public async Task Profile_saves_with_a_logo_that_the_layout_shows_at_once()
    {
        var c = await web.SignedInAsync();
        // The settings root redirects to the profile page.
        Assert.Equal("/Admin/Settings/Profile", (await c.GetAsync("/Admin/Settings")).Headers.Location!.PathAndQuery());
        // Everything but the tagline and logo is posted back as it stands.
        var school = web.Query(db => db.Schools.IgnoreQueryFilters().Single(s => s.Id == web.SchoolId));
        var form = new Dictionary<string, string> { ["Tagline"] = "I7 Learning first" };
        foreach (var (key, value) in new[] { ("Name", school.Name), ("Phone", school.Phone), ("Website", school.Website),
                     ("Address", school.Address), ("Country", school.Country), ("RegistrationPrefix", school.RegistrationPrefix) })
            if (value != null) form[key] = value;
        // A redirect means the profile and the uploaded Logo file were accepted.
        Assert.Equal(HttpStatusCode.Redirect, (await WebApp.PostFileAsync(c, "/Admin/Settings/Profile", form, "Logo", "logo.png", [137, 80, 78, 71])).StatusCode);

        var html = await WebApp.DecodedPageAsync(c, "/Admin/Settings/Profile");
        Assert.Contains("I7 Learning first", html);
        // The regex takes the upload path from the 32-high logo image in the layout. The logo
        // appears on the very next page without a new sign-in.
        var logo = Regex.Match(html, "<img src=\"(/uploads/[^\"]+)\" alt=\"\" height=\"32\"").Groups[1].Value;
        Assert.NotEmpty(logo);
        // Fetching that path proves the file was stored and is served.
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync(logo)).StatusCode);
    }

    [Fact]
    public async Task Banks_are_added_and_deleted_and_one_without_an_account_number_is_refused()
    {
        var c = await web.SignedInAsync();
        // A bank with no account number renders the form again with the required-field message.
        // The check further down shows it was not saved.
        var missing = await WebApp.PostAsync(c, "/Admin/Settings/AddBank", new() { ["Input.Name"] = "I7 No Account Bank" });
        Assert.Contains("The Account number field is required.", await missing.Content.ReadAsStringAsync());

        // The file field is named Input.Logo, to match the Input. prefix of the other fields.
        Assert.Equal(HttpStatusCode.Redirect, (await WebApp.PostFileAsync(c, "/Admin/Settings/AddBank",
            new() { ["Input.Name"] = "I7 Bank", ["Input.AccountNumber"] = "I7-0001" }, "Input.Logo", "bank.png", [137, 80, 78, 71])).StatusCode);
        var banks = await WebApp.DecodedPageAsync(c, "/Admin/Settings/Banks");
        Assert.Contains("I7-0001", banks);
        // The bank's logo is shown in the list as a 32-wide image, and its upload path must be
        // served.
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync(Regex.Match(banks, "<img src=\"(/uploads/[^\"]+)\" alt=\"\" width=\"32\"").Groups[1].Value)).StatusCode);
        Assert.DoesNotContain("I7 No Account Bank", await WebApp.DecodedPageAsync(c, "/Admin/Settings/Banks"));

        // The id is looked up among undeleted banks by the account number just saved.
        var id = web.Query(db => db.Banks.IgnoreQueryFilters().Single(b => b.AccountNumber == "I7-0001" && !b.IsDeleted).Id);
        await WebApp.PostAsync(c, $"/Admin/Settings/DeleteBank/{id}", new());
        Assert.DoesNotContain("I7-0001", await WebApp.DecodedPageAsync(c, "/Admin/Settings/Banks"));
    }

    [Fact]
    public async Task Rules_are_saved()
    {
        var c = await web.SignedInAsync();
        await WebApp.PostAsync(c, "/Admin/Settings/Rules", new() { ["StudentRules"] = "I7 Be on time.", ["EmployeeRules"] = "I7 Sign the register." });
        var html = await WebApp.DecodedPageAsync(c, "/Admin/Settings/Rules");
        Assert.Contains("I7 Be on time.", html);
        Assert.Contains("I7 Sign the register.", html);
    }

    [Fact]
    public async Task Grading_saves_the_scale_highest_first_and_the_fail_criteria_and_refuses_overlaps()
    {
        var c = await web.SignedInAsync();
        // The current bands are sorted lowest PercentFrom first, the opposite of how they should
        // be saved.
        var scale = web.Query(db => db.GradeScales.IgnoreQueryFilters().Where(g => g.SchoolId == web.SchoolId && !g.IsDeleted).ToList()).OrderBy(g => g.PercentFrom).ToList();
        Assert.NotEmpty(scale);
        // The same bands, lowest first, plus a row left blank: saved highest first, the blank row dropped.
        var fields = new Dictionary<string, string>();
        // Indexed names such as Grades[0].Grade bind as a list. The row order posted is the order
        // of this loop.
        for (var i = 0; i < scale.Count; i++)
        {
            fields[$"Grades[{i}].Grade"] = scale[i].Grade;
            // Invariant culture keeps a dot as the decimal separator whatever culture the tests
            // run under.
            fields[$"Grades[{i}].PercentFrom"] = scale[i].PercentFrom.ToString(System.Globalization.CultureInfo.InvariantCulture);
            fields[$"Grades[{i}].PercentTo"] = scale[i].PercentTo.ToString(System.Globalization.CultureInfo.InvariantCulture);
            fields[$"Grades[{i}].IsPass"] = scale[i].IsPass ? "true" : "false";
        }
        // An extra row with only an empty grade sits at index scale.Count.
        fields[$"Grades[{scale.Count}].Grade"] = "";
        Assert.Equal(HttpStatusCode.Redirect, (await WebApp.PostAsync(c, "/Admin/Settings/SaveGrades", fields)).StatusCode);
        var saved = web.Query(db => db.GradeScales.IgnoreQueryFilters().Where(g => g.SchoolId == web.SchoolId && !g.IsDeleted).OrderBy(g => g.SortOrder).Select(g => g.Grade).ToList());
        // If bands B at 60 and A at 80 are posted as B then A, they must come back by SortOrder as
        // A then B, with the blank row gone.
        Assert.Equal(scale.OrderByDescending(g => g.PercentFrom).Select(g => g.Grade), saved);

        // I7A covers 50 to 100 and I7B covers 0 to 60, so they share 50 to 60.
        var overlap = await WebApp.PostAsync(c, "/Admin/Settings/SaveGrades", new()
        {
            ["Grades[0].Grade"] = "I7A", ["Grades[0].PercentFrom"] = "50", ["Grades[0].PercentTo"] = "100",
            ["Grades[1].Grade"] = "I7B", ["Grades[1].PercentFrom"] = "0", ["Grades[1].PercentTo"] = "60",
        });
        // The page is HTML-decoded before the check, so the comparison is on text rather than HTML
        // escapes.
        Assert.Contains("Grades I7B and I7A overlap.", WebUtility.HtmlDecode(await overlap.Content.ReadAsStringAsync()));

        // The current fail criteria, or a new object if there are none, are kept so they can be
        // restored at the end.
        var before = web.Query(db => db.FailCriteria.IgnoreQueryFilters().FirstOrDefault(f => f.SchoolId == web.SchoolId && !f.IsDeleted)) ?? new();
        // Builds the fail-criteria form with a fixed subject pass percent of 33; only the overall
        // percent and the maximum failed subjects vary.
        var fail = (string overall, string max) => new Dictionary<string, string>
            { ["Fail.OverallPassPercent"] = overall, ["Fail.SubjectPassPercent"] = "33", ["Fail.MaxFailedSubjects"] = max };
        // An overall pass percent of 150 is outside 0 to 100 and is refused.
        Assert.Contains("must be between 0 and 100", await (await WebApp.PostAsync(c, "/Admin/Settings/SaveFailCriteria", fail("150", "1"))).Content.ReadAsStringAsync());
        await WebApp.PostAsync(c, "/Admin/Settings/SaveFailCriteria", fail("40", "7"));
        // The second post saves, and the stored maximum of failed subjects is read back as 7.
        Assert.Equal(7, web.Query(db => db.FailCriteria.IgnoreQueryFilters().Single(f => f.SchoolId == web.SchoolId && !f.IsDeleted).MaxFailedSubjects));
        await WebApp.PostAsync(c, "/Admin/Settings/SaveFailCriteria", new()
        {
            ["Fail.OverallPassPercent"] = before.OverallPassPercent.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["Fail.SubjectPassPercent"] = before.SubjectPassPercent.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["Fail.MaxFailedSubjects"] = before.MaxFailedSubjects.ToString(),
        });
    }

    [Fact]
    public async Task Urdu_turns_the_layout_right_to_left_until_the_theme_is_reset()
    {
        var c = await web.SignedInAsync();
        // Urdu is posted with IsRtl set, along with navbar, header and accent colours, and the
        // save answers with a redirect.
        Assert.Equal(HttpStatusCode.Redirect, (await WebApp.PostAsync(c, "/Admin/Settings/Theme", new()
        {
            ["LanguageCode"] = "ur", ["IsRtl"] = "true", ["NavbarTheme"] = "Light", ["HeaderColor"] = "#b91c1c", ["AccentColor"] = "#123456",
        })).StatusCode);
        var rtl = await WebApp.DecodedPageAsync(c, "/Admin/Settings/Theme");
        // The layout's html element takes the saved language and text direction.
        Assert.Contains("<html lang=\"ur\" dir=\"rtl\">", rtl);
        // The accent colour is written out as a CSS custom property.
        Assert.Contains("--lms-accent: #123456", rtl);

        await WebApp.PostAsync(c, "/Admin/Settings/ResetTheme", new());
        // After a reset the layout goes back to left-to-right.
        Assert.Contains("dir=\"ltr\"", await WebApp.DecodedPageAsync(c, "/Admin/Settings/Theme"));
    }

    [Fact]
    public async Task Account_settings_save_a_time_zone_and_currency_and_refuse_an_unknown_currency()
    {
        var c = await web.SignedInAsync();
        // The current account settings are kept so they can be restored at the end of the test.
        var before = web.Query(db => db.SchoolSettings.IgnoreQueryFilters().Single(s => s.SchoolId == web.SchoolId && !s.IsDeleted));
        // ZZZ is not a currency in the list, so it is refused.
        var bad = await WebApp.PostAsync(c, "/Admin/Settings/Account", new() { ["TimeZoneId"] = "UTC", ["CurrencyCode"] = "ZZZ", ["CurrencySymbol"] = "Z" });
        Assert.Contains("Choose a currency from the list.", await bad.Content.ReadAsStringAsync());

        await WebApp.PostAsync(c, "/Admin/Settings/Account", new() { ["TimeZoneId"] = "UTC", ["CurrencyCode"] = "EUR", ["CurrencySymbol"] = "I7€" });
        // The saved symbol comes back as the value of the input on the account page.
        Assert.Contains("value=\"I7€\"", await WebApp.DecodedPageAsync(c, "/Admin/Settings/Account"));
        await WebApp.PostAsync(c, "/Admin/Settings/Account", new()
            { ["TimeZoneId"] = before.TimeZoneId, ["CurrencyCode"] = before.CurrencyCode, ["CurrencySymbol"] = before.CurrencySymbol });
    }

    [Fact]
    public async Task Roles_are_created_and_deleted_but_not_duplicated_and_built_in_ones_stay()
    {
        var c = await web.SignedInAsync();
        // The create page offers the Fees.Manage permission.
        Assert.Contains("Fees.Manage", await WebApp.DecodedPageAsync(c, "/Admin/Roles/Create"));
        var role = new Dictionary<string, string> { ["Name"] = "I7 Clerk", ["Description"] = "Front desk" };
        // new(role) copies the dictionary before Selected is added, so the later duplicate post
        // sends no permission.
        Assert.Equal(HttpStatusCode.Redirect, (await WebApp.PostAsync(c, "/Admin/Roles/Save", new(role) { ["Selected"] = "Fees.Manage" })).StatusCode);
        var id = web.Query(db => db.Roles.Single(r => r.Name == "I7 Clerk").Id);
        // Manage brings its View along.
        var edit = await WebApp.DecodedPageAsync(c, $"/Admin/Roles/Edit/{id}");
        // Only Fees.Manage was posted, yet the edit page shows Fees.View checked as well.
        Assert.Contains("value=\"Fees.View\" checked=\"checked\"", edit);

        // Posting the same name again is refused.
        Assert.Contains("A role with this name already exists.", await (await WebApp.PostAsync(c, "/Admin/Roles/Save", role)).Content.ReadAsStringAsync());

        var teacher = web.Query(db => db.Roles.Single(r => r.Name == "Teacher").Id);
        // Teacher is a built-in role, so its delete is refused and the message shows on the role
        // list.
        await WebApp.PostAsync(c, $"/Admin/Roles/Delete/{teacher}", new());
        Assert.Contains("Built-in roles cannot be deleted.", await WebApp.DecodedPageAsync(c, "/Admin/Roles"));

        await WebApp.PostAsync(c, $"/Admin/Roles/Delete/{id}", new());
        // The custom role is gone from Roles altogether.
        Assert.False(web.Query(db => db.Roles.Any(r => r.Name == "I7 Clerk")));
    }

    [Fact]
    public async Task A_view_only_role_sees_no_manage_links_is_refused_manage_actions_and_gets_a_changed_menu_at_once()
    {
        var admin = await web.SignedInAsync();
        // Each permission becomes its own Selected=value pair, so the key repeats in the body.
        var fields = string.Join("&", new[] { "Settings.View", "Roles.View", "Classes.View", "Subjects.View", "AllClasses.View" }
            .Select(p => "Selected=" + p));
        await PostRawAsync(admin, "/Admin/Roles/Save", "Name=I7+Viewer&" + fields);
        // The admin makes a class so the viewer has one to see.
        var classId = await WebApp.CreateClassAsync(admin, "I7 Viewed Class");
        await web.CreateLoginAsync("i7viewer", "Viewer123", UserType.Employee, "I7 Viewer");
        try
        {
            var c = await web.SignedInAsync("i7viewer", "Viewer123");

            // On every page the check-mark submit button and any Delete link must be missing.
            foreach (var page in new[] { "/Admin/Settings/Profile", "/Admin/Settings/Banks", "/Admin/Settings/Rules", "/Admin/Settings/Grading",
                         "/Admin/Settings/Theme", "/Admin/Settings/Account", "/Admin/Roles", "/Admin/Classes", "/Admin/Subjects" })
            {
                var html = await WebApp.DecodedPageAsync(c, page);
                Assert.DoesNotContain("type=\"submit\"><i class=\"bi bi-check2", html);
                Assert.DoesNotContain("/Delete", html);
            }
            var classes = await WebApp.DecodedPageAsync(c, "/Admin/Classes");
            Assert.Contains("I7 Viewed Class", classes);
            Assert.DoesNotContain("/Admin/Classes/Create", classes);
            Assert.DoesNotContain("/Admin/Subjects/Edit", await WebApp.DecodedPageAsync(c, "/Admin/Subjects"));

            // The same form goes to each manage action. It carries a real ClassId, and each post
            // must still redirect to the access-denied page.
            foreach (var action in new[] { "/Admin/Classes/Save", $"/Admin/Classes/Delete/{classId}", "/Admin/Subjects/Edit", "/Admin/Roles/Save", "/Admin/Settings/Rules" })
            {
                var r = await WebApp.PostAsync(c, action, new() { ["Name"] = "I7 Hacked", ["ClassId"] = classId.ToString() });
                Assert.StartsWith("/Account/AccessDenied", r.Headers.Location!.PathAndQuery());
            }
            // Settings.View is not enough even for a GET of CloudSync.
            Assert.StartsWith("/Account/AccessDenied", (await c.GetAsync("/Admin/Settings/CloudSync")).Headers.Location!.PathAndQuery());

            // The admin grants Classes.Manage: the viewer's next request has the New Class link.
            var id = web.Query(db => db.Roles.Single(r => r.Name == "I7 Viewer").Id);
            // The Id makes Save update the existing role. The full permission list is sent again
            // with Classes.Manage added.
            await PostRawAsync(admin, "/Admin/Roles/Save", $"Id={id}&Name=I7+Viewer&{fields}&Selected=Classes.Manage");
            // The viewer's client is not signed in again, so the new permission applies from the
            // next request.
            Assert.Contains("/Admin/Classes/Create", await WebApp.DecodedPageAsync(c, "/Admin/Classes"));
        }
        finally
        {
            // Other tests count the roles: the login and its role go again.
            using var scope = web.App.Services.CreateScope();
            var users = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
            // The viewer login is deleted first and its role after it.
            await users.DeleteAsync((await users.FindByNameAsync("i7viewer"))!);
            var roles = scope.ServiceProvider.GetRequiredService<RoleManager<ApplicationRole>>();
            await roles.DeleteAsync((await roles.FindByNameAsync("I7 Viewer"))!);
        }
    }

    /// <summary>Posts a body with repeated keys (several Selected values) and the antiforgery token.</summary>
    private static async Task PostRawAsync(HttpClient c, string action, string body)
    {
        // The antiforgery token from WebApp.TokenAsync is URL-escaped and appended under
        // __RequestVerificationToken, the ASP.NET Core default field name.
        var r = await c.PostAsync(action, new StringContent($"{body}&__RequestVerificationToken={Uri.EscapeDataString(await WebApp.TokenAsync(c))}",
            System.Text.Encoding.UTF8, "application/x-www-form-urlencoded"));
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
    }

    [Fact]
    public async Task Classes_are_created_edited_and_deleted_with_their_checks()
    {
        var c = await web.SignedInAsync();
        // The employee id returned here is used later as ClassTeacherId.
        var teacher = await WebApp.CreateEmployeeAsync(c, "I7 Class Teacher", "I7-CT1");
        // The new employee is offered on the class form.
        Assert.Contains("I7 Class Teacher", await WebApp.DecodedPageAsync(c, "/Admin/Classes/Create"));
        var r = await WebApp.PostAsync(c, "/Admin/Classes/Save", new() { ["Name"] = "I7 Grade 1", ["MonthlyFee"] = "1500" });
        // A new class goes straight on to its subjects.
        Assert.Matches(@"^/Admin/Subjects/Edit/\d+$", r.Headers.Location!.PathAndQuery());
        Assert.Contains("Subjects of I7 Grade 1", await WebApp.DecodedPageAsync(c, r.Headers.Location!.PathAndQuery()));
        // The new class's id is the last segment of the redirect path.
        var id = int.Parse(r.Headers.Location!.OriginalString.Split('/').Last());

        Assert.Contains("The Class name field is required.", await (await WebApp.PostAsync(c, "/Admin/Classes/Save", new() { ["Name"] = "" })).Content.ReadAsStringAsync());
        // The name is matched with its outer spaces ignored, so " I7 Grade 1 " collides with "I7
        // Grade 1".
        Assert.Contains("A class with this name already exists.", await (await WebApp.PostAsync(c, "/Admin/Classes/Save", new() { ["Name"] = " I7 Grade 1 " })).Content.ReadAsStringAsync());

        Assert.Contains("value=\"I7 Grade 1\"", await WebApp.DecodedPageAsync(c, $"/Admin/Classes/Edit/{id}"));
        // A ClassTeacherId that names no teacher is refused.
        Assert.Contains("Choose a teacher from the list.", await (await WebApp.PostAsync(c, "/Admin/Classes/Save", new() { ["Id"] = id.ToString(), ["Name"] = "I7 Grade One", ["ClassTeacherId"] = "987654" })).Content.ReadAsStringAsync());
        await WebApp.PostAsync(c, "/Admin/Classes/Save", new() { ["Id"] = id.ToString(), ["Name"] = "I7 Grade One", ["MonthlyFee"] = "1750", ["ClassTeacherId"] = teacher.ToString() });
        // On the class list the teacher's name follows the class heading.
        Assert.Matches("I7 Grade One</h2>\\s*<div[^>]*><i[^>]*></i>I7 Class Teacher</div>", await WebApp.DecodedPageAsync(c, "/Admin/Classes"));

        var full = await WebApp.CreateClassAsync(c, "I7 Full Class");
        await WebApp.CreateStudentAsync(c, full, "I7 Pupil", "I7-S-1", new() { ["Gender"] = "Female" });
        await WebApp.PostAsync(c, "/Admin/Subjects/Edit", new() { ["ClassId"] = full.ToString(), ["Subjects[0].Name"] = "I7 Art", ["Subjects[0].TotalMarks"] = "50" });
        // One female student and one subject show as Students 1 (0 boys, 1 girls) and Subjects 1.
        Assert.Matches("I7 Full Class</h2>(?s:.*?)Students: <span class=\"fw-semibold\">1</span> <span class=\"small text-muted\">\\(0 boys, 1 girls\\)</span></div>\\s*<div>Subjects: <span class=\"fw-semibold\">1<",
            await WebApp.DecodedPageAsync(c, "/Admin/Classes"));
        // A class that still has students is not deleted, and the list shows why.
        await WebApp.PostAsync(c, $"/Admin/Classes/Delete/{full}", new());
        Assert.Contains("\"I7 Full Class\" has 1 student(s).", await WebApp.DecodedPageAsync(c, "/Admin/Classes"));

        await WebApp.PostAsync(c, $"/Admin/Classes/Delete/{id}", new());
        // The empty class keeps its row, marked IsDeleted.
        Assert.True(web.Query(db => db.Classes.IgnoreQueryFilters().Single(x => x.Id == id).IsDeleted));
    }

    [Fact]
    public async Task Subjects_are_added_reordered_renamed_and_removed_and_a_duplicate_is_refused()
    {
        var c = await web.SignedInAsync();
        var classId = await WebApp.CreateClassAsync(c, "I7 Subject Class");
        // Each tuple becomes Subjects[i] fields. The Id is sent only when given, so a row without
        // it is a new subject.
        var save = (params (int? Id, string Name, string Marks)[] rows) =>
        {
            var f = new Dictionary<string, string> { ["ClassId"] = classId.ToString() };
            for (var i = 0; i < rows.Length; i++)
            {
                if (rows[i].Id is int sid) f[$"Subjects[{i}].Id"] = sid.ToString();
                f[$"Subjects[{i}].Name"] = rows[i].Name;
                f[$"Subjects[{i}].TotalMarks"] = rows[i].Marks;
            }
            return WebApp.PostAsync(c, "/Admin/Subjects/Edit", f);
        };
        // Reads the class's undeleted subjects in SortOrder. Projecting to an anonymous type keeps
        // the query translatable, and the tuples are built in memory.
        List<(int Id, string Name, decimal TotalMarks)> Subjects() => web.Query(db => db.Subjects.IgnoreQueryFilters()
            .Where(s => s.ClassId == classId && !s.IsDeleted).OrderBy(s => s.SortOrder).Select(s => new { s.Id, s.Name, s.TotalMarks }).ToList())
            .Select(s => (s.Id, s.Name, s.TotalMarks)).ToList();

        // A row left blank is dropped rather than blocking the save.
        Assert.Equal(HttpStatusCode.Redirect, (await save((null, "English", "100"), (null, "Maths", "75"), (null, "", "100"))).StatusCode);
        var first = Subjects();
        Assert.Equal(new[] { "English", "Maths" }, first.Select(s => s.Name));

        // "Art" and "art" count as the same subject, so case is ignored when checking for
        // duplicates.
        var dup = await save((null, "Art", "50"), (null, "art", "50"));
        Assert.Contains("Subject \"Art\" is listed more than once.", WebUtility.HtmlDecode(await dup.Content.ReadAsStringAsync()));

        // Maths moves up and gets 80 marks, English becomes Urdu, and a new one is added.
        await save((first[1].Id, "Maths", "80"), (first[0].Id, "Urdu", "100"), (null, "Science", "60"));
        var second = Subjects();
        Assert.Equal(new[] { "Maths", "Urdu", "Science" }, second.Select(s => s.Name));
        // Maths keeps its id with 80 marks, so the save updated the existing row rather than
        // replacing it.
        Assert.Equal((first[1].Id, 80m), (second[0].Id, second[0].TotalMarks));
        Assert.Contains("Science", await WebApp.DecodedPageAsync(c, "/Admin/Subjects"));

        // Posting only Science removes the subjects left out of the form.
        await save((second[2].Id, "Science", "60"));
        Assert.Equal(new[] { "Science" }, Subjects().Select(s => s.Name));
    }
}
