/*
 * Drives the platform owner's /Super area over HTTP through the shared "web" fixture, signing in
 * as the seeded owner and, for contrast, as the seeded school admin. Every institute, login or
 * e-mail a test creates carries a random six-character tag, so the tests can share one database
 * without clashing. Results are checked in two ways: in the HTML the app renders, and directly in
 * AppDbContext through QueryAsync, with IgnoreQueryFilters so rows are matched by SchoolId or Id
 * alone. CreateInstituteAsync posts the create form and reads the new id from its redirect.
 * UserIdAsync finds the Id that the reset and toggle actions take as "userId".
 */
using System.Net;
using System.Text.RegularExpressions;
using LMS.Application.Accounts;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace LMS.Tests.Web;

/// <summary>The platform owner's area (/Super): institutes, their logins and the platform users.</summary>
[Collection("web")]
public sealed class SuperTests(WebApp web)
{
    /// <summary>
    /// The owner gets 200 on each page, including filtered list URLs. The client does not follow
    /// redirects, so the admin's refusal is read from the Location header; a missing header gives
    /// null and fails Contains.
    /// </summary>
    [Fact]
    public async Task Only_the_platform_owner_opens_the_Super_area()
    {
        var owner = await web.SignedInAsync(WebApp.OwnerEmail, WebApp.OwnerPassword);
        foreach (var page in new[] { "/Super", "/Super/Institutes?status=active&type=School", "/Super/Users?userType=Admin" })
            Assert.Equal(HttpStatusCode.OK, (await owner.GetAsync(page)).StatusCode);
        Assert.Contains("Test School", await WebApp.PageAsync(owner, "/Super"));

        var admin = await web.SignedInAsync();
        foreach (var page in new[] { "/Super", "/Super/Institutes", "/Super/Users" })
            Assert.Contains("AccessDenied", (await admin.GetAsync(page)).Headers.Location?.OriginalString);
    }

    [Fact]
    public async Task A_new_institute_gets_its_defaults_and_its_admin_sees_only_its_own_data()
    {
        var owner = await web.SignedInAsync(WebApp.OwnerEmail, WebApp.OwnerPassword);
        Assert.Contains("AdminUserName", await WebApp.PageAsync(owner, "/Super/Institutes/Create"));
        var (id, name, adminUser) = await CreateInstituteAsync(owner);
        // One account head per entry of SystemHeads.Defaults, exactly one settings row, and at
        // least one grade scale prove the defaults were seeded for the new id.
        Assert.Equal(SystemHeads.Defaults(id).Count(), await web.QueryAsync(db => db.AccountHeads.IgnoreQueryFilters().CountAsync(h => h.SchoolId == id)));
        Assert.Equal(1, await web.QueryAsync(db => db.SchoolSettings.IgnoreQueryFilters().CountAsync(s => s.SchoolId == id)));
        Assert.True(await web.QueryAsync(db => db.GradeScales.IgnoreQueryFilters().AnyAsync(g => g.SchoolId == id)));
        // name[^6..] is the random tag, so the search hits only this run's institute. It relies on
        // the Type "4" posted by CreateInstituteAsync being listed under type=Academy.
        Assert.Contains(name, await WebApp.PageAsync(owner, $"/Super/Institutes?q={name[^6..]}&type=Academy"));
        Assert.Contains(name, await WebApp.PageAsync(owner, "/Super"));

        // The seeded school has a student; the new institute's admin adds its own and sees only that.
        var other = await web.SignedInAsync();
        // The seeded school gets a tagged pupil first, so the report below has a foreign student
        // it must leave out.
        await WebApp.CreateStudentAsync(other, await WebApp.CreateClassAsync(other, "I12 seeded " + name[^6..]), "I12 Seeded pupil " + name[^6..], "I12S-" + name[^6..]);
        var admin = await web.SignedInAsync(adminUser, "Strong123");
        Assert.Contains(name, await WebApp.PageAsync(admin, "/Admin/Dashboard"));
        await WebApp.CreateStudentAsync(admin, await WebApp.CreateClassAsync(admin, "I12 One"), "I12 Own pupil", "I12O-1");
        var students = await WebApp.PageAsync(admin, "/Admin/Reports/Students");
        Assert.Contains("I12 Own pupil", students);
        Assert.DoesNotContain("I12 Seeded pupil", students);
        // The count of 1 shows the report counts only the new institute's student, not the seeded
        // school's.
        Assert.Contains("1 student(s)", students);

        var details = await WebApp.PageAsync(owner, $"/Super/Institutes/Details/{id}");
        Assert.Contains(adminUser, details);
        // These patterns match the exact markup of the details stat cards; changing that markup
        // breaks them even if the counts are right.
        Assert.Matches(@"Students</div><div class=""fs-4 fw-semibold"">1<", details);
        Assert.Matches(@"Classes</div><div class=""fs-4 fw-semibold"">1<", details);

        Assert.Equal(HttpStatusCode.OK, (await owner.GetAsync($"/Super/Institutes/Edit/{id}")).StatusCode);
        // Changes type and phone as well as the name, and the followed page must show the new
        // values.
        var edited = await WebApp.PostAndFollowAsync(owner, $"/Super/Institutes/Edit/{id}", new() { ["Name"] = name + " Renamed", ["Type"] = "2", ["Phone"] = "0421234567" });
        Assert.Contains(name + " Renamed", edited);
        Assert.Contains("0421234567", edited);
    }

    [Fact]
    public async Task Creating_an_institute_rolls_back_on_a_weak_password_or_a_taken_login_name()
    {
        var owner = await web.SignedInAsync(WebApp.OwnerEmail, WebApp.OwnerPassword);
        var tag = Guid.NewGuid().ToString("N")[..6];
        // Each case fails in a different place: a password without a digit, then a login name
        // already used by the seeded admin.
        foreach (var (user, password, error) in new[] { ("i12weak" + tag, "weakpass", "digit"), (WebApp.AdminEmail, "Strong123", "already taken") })
        {
            var r = await WebApp.PostAsync(owner, "/Super/Institutes/Create", new()
                { ["Name"] = "I12 Failed " + tag, ["Type"] = "1", ["AdminFullName"] = "I12 Nobody", ["AdminUserName"] = user, ["AdminPassword"] = password });
            // 200 rather than a redirect means the form was shown again with the error.
            Assert.Equal(HttpStatusCode.OK, r.StatusCode);
            Assert.Contains(error, await r.Content.ReadAsStringAsync());
        }
        // Neither failed attempt may leave a school row behind, so creating the institute is
        // undone when creating its admin login fails.
        Assert.False(await web.QueryAsync(db => db.Schools.IgnoreQueryFilters().AnyAsync(s => s.Name == "I12 Failed " + tag)));

        var (_, name, _) = await CreateInstituteAsync(owner);
        var again = await WebApp.PostAsync(owner, "/Super/Institutes/Create", new()
            { ["Name"] = name, ["Type"] = "1", ["AdminFullName"] = "I12 Nobody", ["AdminUserName"] = "i12dup" + tag, ["AdminPassword"] = "Strong123" });
        // A clean admin login is used so that only the duplicate institute name can cause the
        // refusal.
        Assert.Contains("An institute with this name already exists.", await again.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Institute_logins_are_added_reset_and_disabled_and_a_suspended_institute_cannot_sign_in()
    {
        var owner = await web.SignedInAsync(WebApp.OwnerEmail, WebApp.OwnerPassword);
        var (id, _, adminUser) = await CreateInstituteAsync(owner);
        var user = adminUser.Replace("i12adm", "i12acc");
        var login = new Dictionary<string, string> { ["NewLogin.FullName"] = "I12 Accountant", ["NewLogin.UserName"] = user, ["NewLogin.Password"] = "Account123", ["NewLogin.Role"] = "Accountant" };
        // The message is HTML-encoded, hence &quot; around the user name.
        Assert.Contains($"Login &quot;{user}&quot; (Accountant) created.", await WebApp.PostAndFollowAsync(owner, $"/Super/Institutes/AddLogin/{id}", new(login)));
        Assert.Contains("already taken", await WebApp.PostAndFollowAsync(owner, $"/Super/Institutes/AddLogin/{id}", new(login)));
        // SignedInAsync asserts a redirect, so this proves the new login works.
        await web.SignedInAsync(user, "Account123");

        var userId = await UserIdAsync(user);
        Assert.Contains("Passwords must have at least one digit", await WebApp.PostAndFollowAsync(owner, $"/Super/Institutes/ResetPassword/{id}", new() { ["userId"] = userId, ["password"] = "Nodigitshere" }));
        Assert.Contains("reset and account unlocked", await WebApp.PostAndFollowAsync(owner, $"/Super/Institutes/ResetPassword/{id}", new() { ["userId"] = userId, ["password"] = "Changed123" }));
        await web.SignedInAsync(user, "Changed123");
        // The institute id in the route must own the login; using the seeded school's id gives
        // 404.
        Assert.Equal(HttpStatusCode.NotFound, (await WebApp.PostAsync(owner, $"/Super/Institutes/ToggleLogin/{web.SchoolId}", new() { ["userId"] = userId })).StatusCode);

        Assert.Contains("disabled", await WebApp.PostAndFollowAsync(owner, $"/Super/Institutes/ToggleLogin/{id}", new() { ["userId"] = userId }));
        // A disabled login gets 200, the login page shown again, instead of the redirect a
        // successful sign-in gives.
        Assert.Equal(HttpStatusCode.OK, (await WebApp.SignInAsync(web.Client(), user, "Changed123")).StatusCode);

        // Nothing in the area suspends an institute; the flag is set directly to check sign-in honours it.
        await web.QueryAsync(async db =>
        {
            (await db.Schools.IgnoreQueryFilters().SingleAsync(s => s.Id == id)).IsActive = false;
            // QueryAsync needs a result, so the count of saved rows is returned.
            return await db.SaveChangesAsync();
        });
        var refused = await WebApp.SignInAsync(web.Client(), adminUser, "Strong123");
        Assert.Contains("suspended", await refused.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Platform_users_are_filtered_added_reset_and_disabled()
    {
        var owner = await web.SignedInAsync(WebApp.OwnerEmail, WebApp.OwnerPassword);
        // "i12owner" plus the first eight characters of a dashless Guid make 16 characters, unique
        // per run.
        var email = $"i12owner{Guid.NewGuid():N}"[..16] + "@test.local";
        var add = new Dictionary<string, string> { ["fullName"] = "I12 Second Owner", ["email"] = email, ["password"] = "weak" };
        Assert.Contains("Passwords must be at least 8 characters", await WebApp.PostAndFollowAsync(owner, "/Super/Users/AddSuperAdmin", new(add)));
        add["password"] = "Owner9876";
        Assert.Contains($"Super admin &quot;{email}&quot; created.", await WebApp.PostAndFollowAsync(owner, "/Super/Users/AddSuperAdmin", new(add)));
        // Posting the same e-mail a third time hits the duplicate check.
        Assert.Contains("That e-mail already has a login.", await WebApp.PostAndFollowAsync(owner, "/Super/Users/AddSuperAdmin", new(add)));

        var list = await WebApp.PageAsync(owner, $"/Super/Users?q={email}&userType=SuperAdmin");
        Assert.Contains("I12 Second Owner", list);
        // The userType=SuperAdmin filter must leave out the seeded school admin.
        Assert.DoesNotContain(WebApp.AdminEmail, list);
        Assert.Equal(HttpStatusCode.OK, (await (await web.SignedInAsync(email, "Owner9876")).GetAsync("/Super")).StatusCode);

        var userId = await UserIdAsync(email);
        Assert.Contains("Password reset", await WebApp.PostAndFollowAsync(owner, "/Super/Users/ResetPassword", new() { ["userId"] = userId, ["password"] = "Owner5432" }));
        Assert.Contains($"Login &quot;{email}&quot; disabled.", await WebApp.PostAndFollowAsync(owner, "/Super/Users/Toggle", new() { ["userId"] = userId }));
        Assert.Equal(HttpStatusCode.OK, (await WebApp.SignInAsync(web.Client(), email, "Owner5432")).StatusCode);
        // The signed-in owner targeting its own Id is refused.
        Assert.Contains("You cannot disable your own login.", await WebApp.PostAndFollowAsync(owner, "/Super/Users/Toggle", new() { ["userId"] = await UserIdAsync(WebApp.OwnerEmail) }));
    }

    // ------------------------------------------------------------------ helpers

    private static async Task<(int Id, string Name, string AdminUser)> CreateInstituteAsync(HttpClient owner)
    {
        // Six hex characters of a Guid tag both the name and the admin login.
        var tag = Guid.NewGuid().ToString("N")[..6];
        var (name, adminUser) = ("I12 Academy " + tag, "i12adm" + tag);
        var r = await WebApp.PostAsync(owner, "/Super/Institutes/Create", new()
            { ["Name"] = name, ["Type"] = "4", ["AdminFullName"] = "I12 Principal", ["AdminUserName"] = adminUser, ["AdminPassword"] = "Strong123" });
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
        // The Location looks like …/Details/{id}; the captured digits are the new institute's id.
        return (int.Parse(Regex.Match(r.Headers.Location!.OriginalString, @"Details/(\d+)").Groups[1].Value), name, adminUser);
    }

    /// <summary>
    /// SingleAsync throws if the user name matches no user or more than one.
    /// </summary>
    private Task<string> UserIdAsync(string userName) =>
        web.QueryAsync(db => db.Users.Where(u => u.UserName == userName).Select(u => u.Id).SingleAsync());
}
