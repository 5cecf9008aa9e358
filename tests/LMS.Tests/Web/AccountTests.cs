/*
 * Tests seeding, sign-in, lockout, sign-out, password change and access checks through the shared
 * WebApp host. Each test signs in with WebApp.SignInAsync on a client from web.Client(). It then
 * follows the Location header of each redirect to see where the app sends the user. Logins are
 * made per test with web.CreateLoginAsync under their own names. UriExtensions.PathAndQuery lets
 * redirect targets be compared whether HttpClient reports them as absolute or relative.
 */
using System.Net;
using LMS.Domain.Enums;
using LMS.Domain.Identity;
using LMS.Infrastructure.Persistence;
using LMS.Web;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace LMS.Tests.Web;

/// <summary>
/// xUnit runs every class in the "web" collection one after another on one shared WebApp instance,
/// so data written by one test is still there for the next.
/// </summary>
[Collection("web")]
public sealed class AccountTests(WebApp web)
{
    [Fact]
    public async Task Starting_again_seeds_nothing_twice()
    {
        // Runs the startup initializer again on a database that is already seeded. The counts
        // below show that the second run added nothing.
        await LmsHost.InitializeAsync(web.App);

        using var scope = web.App.Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<AppDbContext>();
        var users = scope.ServiceProvider.GetRequiredService<UserManager<ApplicationUser>>();
        // IgnoreQueryFilters turns off the context's global filters, so a copy hidden by a filter
        // would still be counted.
        Assert.Equal(1, await db.Schools.IgnoreQueryFilters().CountAsync(s => s.Name == "Test School"));
        // Expects one system role per entry in LmsHost.Roles.
        Assert.Equal(LmsHost.Roles.Length, await db.Roles.CountAsync(r => r.IsSystem));
        // The owner login is a SuperAdmin tied to no school.
        Assert.Equal(1, await users.Users.CountAsync(u => u.Email == WebApp.OwnerEmail && u.UserType == UserType.SuperAdmin && u.SchoolId == null));
        var admin = await users.FindByEmailAsync(WebApp.AdminEmail);
        Assert.True(await users.IsInRoleAsync(admin!, "Admin"));
        // The new school got its defaults once: system ledger heads and a settings row.
        Assert.Equal(1, await db.SchoolSettings.IgnoreQueryFilters().CountAsync(s => s.SchoolId == web.SchoolId));
        var heads = LMS.Application.Accounts.SystemHeads.Defaults(web.SchoolId).Select(h => h.Name).ToList();
        // Counts live heads whose name is one of the defaults. A missing head would leave the
        // count below the number of names, and a duplicate would push it above.
        Assert.Equal(heads.Count, await db.AccountHeads.IgnoreQueryFilters().CountAsync(h => h.SchoolId == web.SchoolId && !h.IsDeleted && heads.Contains(h.Name)));
    }

    [Fact]
    public async Task Admin_signs_in_by_email_and_sees_the_dashboard()
    {
        var c = web.Client();
        var r = await WebApp.SignInAsync(c, WebApp.AdminEmail, WebApp.AdminPassword);
        // A successful sign-in answers with a redirect. A refused one renders the form again with
        // 200, as the lockout test relies on.
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);

        var home = await c.GetAsync("/");
        // The root path sends each user to the area for their user type.
        Assert.Equal("/Admin", home.Headers.Location!.OriginalString);
        var dash = await c.GetAsync("/Admin/Dashboard");
        Assert.Equal(HttpStatusCode.OK, dash.StatusCode);
        Assert.Contains("Test School", await dash.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Each_user_type_signs_in_by_user_name_and_lands_in_its_area()
    {
        await web.CreateLoginAsync("student1", "Student123", UserType.Student, "Student");
        await web.CreateLoginAsync("parent1", "Parent123", UserType.Parent, "Parent");
        foreach (var (user, password, area) in new[]
                 {
                     ("student1", "Student123", "/Student/Portal"), ("parent1", "Parent123", "/Parent"),
                     (WebApp.OwnerEmail, WebApp.OwnerPassword, "/Super"),
                 })
        {
            // A separate client for each user keeps one sign-in from carrying over into the next.
            var c = web.Client();
            Assert.Equal(HttpStatusCode.Redirect, (await WebApp.SignInAsync(c, user, password)).StatusCode);
            var home = await c.GetAsync("/");
            // The query string is cut off, so only the path has to match.
            Assert.Equal(area, home.Headers.Location!.OriginalString.Split('?')[0]);
            // Let in: not sent on to the sign-in or access-denied page.
            var landing = await c.GetAsync(area);
            // Any status other than a redirect passes here.
            Assert.False(landing.StatusCode == HttpStatusCode.Redirect, $"{user}: {area} redirected to {landing.Headers.Location}");
        }
    }

    [Fact]
    public async Task Wrong_password_is_refused_and_repeated_failures_lock_the_login()
    {
        await web.CreateLoginAsync("locked1", "Locked123", UserType.Employee, "Teacher");
        var c = web.Client();
        var first = await (await WebApp.SignInAsync(c, "locked1", "wrong-one")).Content.ReadAsStringAsync();
        Assert.Contains("Invalid username or password.", first);

        string last = "";
        // These five wrong attempts come on top of the first, six in all, and the last reply shows
        // the lockout message.
        for (var i = 0; i < 5; i++)
            last = await (await WebApp.SignInAsync(c, "locked1", "wrong-one")).Content.ReadAsStringAsync();
        Assert.Contains("Too many failed attempts. Try again in 15 minutes.", last);
        // Even the right password is refused while locked out.
        var right = await WebApp.SignInAsync(c, "locked1", "Locked123");
        // 200 means the sign-in form came back again rather than the sign-in redirect.
        Assert.Equal(HttpStatusCode.OK, right.StatusCode);
    }

    [Fact]
    public async Task Signing_out_ends_the_session()
    {
        var c = web.Client();
        await WebApp.SignInAsync(c, WebApp.AdminEmail, WebApp.AdminPassword);
        // The logout post sends no fields and redirects to the sign-in page with no return URL.
        var r = await WebApp.PostFormAsync(c, "/Account/ChangePassword", "/Account/Logout", new());
        Assert.Equal("/Account/Login", r.Headers.Location!.OriginalString);
        var after = await c.GetAsync("/Admin/Dashboard");
        // The old cookie no longer gets in. StartsWith allows a return URL after the sign-in path.
        Assert.StartsWith("/Account/Login", after.Headers.Location!.PathAndQuery());
    }

    [Fact]
    public async Task Password_change_needs_a_matching_confirmation_then_takes_effect()
    {
        await web.CreateLoginAsync("changer1", "Changer123", UserType.Employee, "Teacher");
        var c = web.Client();
        await WebApp.SignInAsync(c, "changer1", "Changer123");

        var mismatch = await WebApp.PostFormAsync(c, "/Account/ChangePassword", "/Account/ChangePassword", new()
            { ["CurrentPassword"] = "Changer123", ["NewPassword"] = "Changed123", ["ConfirmPassword"] = "Other1234" });
        Assert.Contains("Passwords do not match.", await mismatch.Content.ReadAsStringAsync());

        var ok = await WebApp.PostFormAsync(c, "/Account/ChangePassword", "/Account/ChangePassword", new()
            { ["CurrentPassword"] = "Changer123", ["NewPassword"] = "Changed123", ["ConfirmPassword"] = "Changed123" });
        Assert.Equal(HttpStatusCode.Redirect, ok.StatusCode);
        // Still signed in after the change, and the new password works for a new sign-in.
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync("/Account/ChangePassword")).StatusCode);
        // A new client signs in with the changed password, so the new password was stored and not
        // only the session updated.
        Assert.Equal(HttpStatusCode.Redirect, (await WebApp.SignInAsync(web.Client(), "changer1", "Changed123")).StatusCode);
    }

    [Fact]
    public async Task A_page_without_the_permission_gives_access_denied()
    {
        await web.CreateLoginAsync("teacher1", "Teacher123", UserType.Employee, "Teacher");
        var c = web.Client();
        await WebApp.SignInAsync(c, "teacher1", "Teacher123");
        // The Teacher role lacks the permission this statement page needs, so the request is
        // redirected to the access-denied page, not answered with 403.
        var r = await c.GetAsync("/Admin/Accounts/Statement");
        Assert.StartsWith("/Account/AccessDenied", r.Headers.Location!.PathAndQuery());
        Assert.Contains("Access denied", await (await c.GetAsync("/Account/AccessDenied")).Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Health_and_download_pages_answer_without_sign_in()
    {
        var c = web.Client();
        // The body of the health endpoint is exactly "Healthy".
        Assert.Equal("Healthy", await c.GetStringAsync("/health"));
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync("/download")).StatusCode);
        // An installer put in the downloads folder with its manifest entry is listed and served;
        // an entry whose file is missing is left out.
        var downloads = Path.Combine(web.Dir, "downloads");
        File.WriteAllText(Path.Combine(downloads, "lms-setup.exe"), "installer");
        // The manifest lists two files, but only the first is on disk. Its size of 9 is the length
        // of the text "installer".
        File.WriteAllText(Path.Combine(downloads, "manifest.json"), """
            {"product":"LMS","version":"1.0","released":"2026-12-01","files":[
              {"os":"Windows","arch":"x64","kind":"exe","label":"Setup for Windows","file":"lms-setup.exe","size":9,"sha256":"-","version":"1.0"},
              {"os":"Linux","arch":"x64","kind":"deb","label":"Package for Linux","file":"missing.deb","size":1,"sha256":"-","version":"1.0"}]}
            """);
        var page = await c.GetStringAsync("/download");
        Assert.Contains("Setup for Windows", page);
        Assert.DoesNotContain("Package for Linux", page);
        Assert.Equal("installer", await c.GetStringAsync("/downloads/lms-setup.exe"));
        // The error page also answers without sign-in.
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync("/Home/Error")).StatusCode);
    }
}

/// <summary>
/// HttpClient can give a redirect's Location as a relative Uri, whose OriginalString is the path,
/// or as an absolute one. This helper returns the same path and query in both cases, so StartsWith
/// checks work on either.
/// </summary>
internal static class UriExtensions
{
    /// <summary>The path and query of a redirect target, whether it came absolute or relative.</summary>
    public static string PathAndQuery(this Uri u) => u.IsAbsoluteUri ? u.PathAndQuery : u.OriginalString;
}
