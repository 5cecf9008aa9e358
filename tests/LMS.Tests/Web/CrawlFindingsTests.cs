using System.Net;
using LMS.Domain.Enums;
using Xunit;

namespace LMS.Tests.Web;

/// <summary>Defects found by walking the app as its users: a built-in role's first page, hidden links, a raw Razor block.</summary>
[Collection("web")]
public sealed class CrawlFindingsTests(WebApp web)
{
    private static async Task<string> Html(HttpClient c, string page) => await (await c.GetAsync(page)).Content.ReadAsStringAsync();

    [Fact]
    public async Task Built_in_roles_start_with_permissions_and_see_only_the_links_they_can_open()
    {
        await web.CreateLoginAsync("cf.teacher", "Teacher123", UserType.Employee, "Teacher");
        var teacher = await web.SignedInAsync("cf.teacher", "Teacher123");
        var home = await teacher.GetAsync("/Admin/Dashboard");
        Assert.Equal(HttpStatusCode.OK, home.StatusCode);
        var dashboard = await home.Content.ReadAsStringAsync();
        // A teacher sees only assigned classes, so the office-only links are left out.
        Assert.Contains("/Admin/Attendance/Students", dashboard);
        Assert.DoesNotContain("/Admin/Attendance/Devices", dashboard);
        Assert.DoesNotContain("/Admin/Reports", dashboard);

        // Every View permission but no Manage: pages open, Manage links and buttons are hidden, Manage posts are refused.
        await web.CreateLoginAsync("cf.staff", "Staff1234", UserType.Employee, "Management Staff");
        var staff = await web.SignedInAsync("cf.staff", "Staff1234");
        var admin = await web.SignedInAsync();
        var family = (await WebApp.PostAsync(admin, "/Admin/Families/Save", new() { ["Name"] = "CF Viewed Family" })).Headers.Location!.OriginalString;
        var menu = await Html(staff, "/Admin/Families");
        Assert.Contains("CF Viewed Family", menu);
        Assert.DoesNotContain("/Admin/Families/Create", menu);
        Assert.DoesNotContain("/Admin/Families/Delete", menu);
        Assert.DoesNotContain("/Admin/Fees/Generate", menu);
        Assert.DoesNotContain("/Admin/QuestionBank/CreatePaper", menu);
        var edit = await Html(staff, family);
        Assert.DoesNotContain("fa-floppy-disk", edit);
        Assert.DoesNotContain("/Admin/Families/AddMember", edit);
        var r = await WebApp.PostAsync(staff, "/Admin/Families/Save", new() { ["Id"] = family.Split('/').Last(), ["Name"] = "CF Renamed" });
        Assert.Contains("/Account/AccessDenied", r.Headers.Location!.OriginalString);
    }

    [Fact]
    public async Task Parent_home_shows_the_unread_badge_not_razor_text()
    {
        var admin = await web.SignedInAsync();
        var family = (await WebApp.PostAsync(admin, "/Admin/Families/Save", new() { ["Name"] = "CF Parent Family" })).Headers.Location!.OriginalString;
        await WebApp.PostAsync(admin, "/Admin/Families/SetLogin", new() { ["id"] = family.Split('/').Last(), ["userName"] = "cf.parent", ["password"] = "Parent123" });
        var home = await Html(await web.SignedInAsync("cf.parent", "Parent123"), "/Parent");
        Assert.Contains("CF Parent Family", home);
        Assert.DoesNotContain("@if", home);
    }
}
