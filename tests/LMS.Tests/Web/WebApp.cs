using System.Net;
using Xunit;
using System.Text.RegularExpressions;
using LMS.Domain.Enums;
using LMS.Web;
using LMS.Web.Services;
using LMS.Infrastructure.Persistence;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace LMS.Tests.Web;

/// <summary>
/// The web app built through LmsHost the way Program.cs does, on a temp SQLite file, served on a
/// free loopback port. Seeds a school with its admin and a platform owner.
/// </summary>
public sealed class WebApp : IAsyncLifetime
{
    public const string AdminEmail = "admin@test.local", AdminPassword = "Admin12345";
    public const string OwnerEmail = "owner@test.local", OwnerPassword = "Owner12345";
    public string Dir { get; } = Directory.CreateTempSubdirectory("lms-web-").FullName;
    public WebApplication App { get; private set; } = null!;
    public Uri BaseAddress { get; private set; } = null!;
    public int SchoolId { get; private set; }

    public async Task InitializeAsync()
    {
        Directory.CreateDirectory(Path.Combine(Dir, "downloads"));
        App = LmsHost.Build([], b =>
        {
            b.Environment.EnvironmentName = "Production";
            b.WebHost.UseUrls("http://127.0.0.1:0");
            b.Configuration.AddInMemoryCollection(new Dictionary<string, string?>
            {
                ["Database:Provider"] = "Sqlite",
                ["ConnectionStrings:DefaultConnection"] = $"Data Source={Path.Combine(Dir, "lms.db")}",
                ["Storage:Root"] = Path.Combine(Dir, "data"),
                ["DataProtection:KeysPath"] = Path.Combine(Dir, "keys"),
                ["Downloads:Path"] = Path.Combine(Dir, "downloads"),
                ["Seed:SchoolName"] = "Test School",
                ["Seed:AdminEmail"] = AdminEmail,
                ["Seed:AdminPassword"] = AdminPassword,
                ["Seed:SuperAdminEmail"] = OwnerEmail,
                ["Seed:SuperAdminPassword"] = OwnerPassword,
                ["Sms:Provider"] = "Log",
                ["Logging:LogLevel:Default"] = "Warning",
            });
        });
        await LmsHost.InitializeAsync(App);
        await App.StartAsync();
        BaseAddress = new Uri(App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First());
        using var scope = App.Services.CreateScope();
        SchoolId = scope.ServiceProvider.GetRequiredService<AppDbContext>().Schools.IgnoreQueryFilters().First().Id;
    }

    public async Task DisposeAsync()
    {
        await App.StopAsync();
        await App.DisposeAsync();
        Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }

    /// <summary>A browser-like client: keeps cookies, doesn't follow redirects.</summary>
    public HttpClient Client() =>
        new(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = BaseAddress };

    /// <summary>Creates a login in the seeded school through the app's own LoginService.</summary>
    public async Task CreateLoginAsync(string userName, string password, UserType type, string role)
    {
        using var scope = App.Services.CreateScope();
        var r = await scope.ServiceProvider.GetRequiredService<LoginService>()
            .CreateAsync(userName, password, userName, null, SchoolId, type, role);
        Assert.True(r.Succeeded, string.Join(" ", r.Errors));
    }

    /// <summary>Runs a query on the app's AppDbContext in a scope of its own.</summary>
    public T Query<T>(Func<AppDbContext, T> read)
    {
        using var scope = App.Services.CreateScope();
        return read(scope.ServiceProvider.GetRequiredService<AppDbContext>());
    }

    /// <summary>Runs an async query (or change) on the app's AppDbContext in a scope of its own.</summary>
    public async Task<T> QueryAsync<T>(Func<AppDbContext, Task<T>> read)
    {
        using var scope = App.Services.CreateScope();
        return await read(scope.ServiceProvider.GetRequiredService<AppDbContext>());
    }

    /// <summary>The antiforgery token of a form page (the password page by default).</summary>
    public static async Task<string> TokenAsync(HttpClient c, string page = "/Account/ChangePassword")
    {
        var html = await (await c.GetAsync(page)).Content.ReadAsStringAsync();
        var token = Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
        Assert.NotEmpty(token);
        return token;
    }

    /// <summary>GETs the form page for its antiforgery token, then POSTs the fields to the action.</summary>
    public static async Task<HttpResponseMessage> PostFormAsync(HttpClient c, string page, string action, Dictionary<string, string> fields)
    {
        fields["__RequestVerificationToken"] = await TokenAsync(c, page);
        return await c.PostAsync(action, new FormUrlEncodedContent(fields));
    }

    public static Task<HttpResponseMessage> SignInAsync(HttpClient c, string user, string password) =>
        PostFormAsync(c, "/Account/Login", "/Account/Login", new() { ["UserName"] = user, ["Password"] = password });

    /// <summary>A new client signed in as the given user (the seeded school admin by default).</summary>
    public async Task<HttpClient> SignedInAsync(string user = AdminEmail, string password = AdminPassword)
    {
        var c = Client();
        Assert.Equal(HttpStatusCode.Redirect, (await SignInAsync(c, user, password)).StatusCode);
        return c;
    }

    /// <summary>POSTs the fields with the signed-in user's antiforgery token (taken from the password page).</summary>
    public static Task<HttpResponseMessage> PostAsync(HttpClient c, string action, Dictionary<string, string> fields) =>
        PostFormAsync(c, "/Account/ChangePassword", action, fields);

    /// <summary>POSTs a multipart form with the signed-in user's antiforgery token and one file.</summary>
    public static async Task<HttpResponseMessage> PostFileAsync(HttpClient c, string action, Dictionary<string, string> fields,
        string fileField, string fileName, byte[] bytes)
    {
        var form = new MultipartFormDataContent
        {
            { new StringContent(await TokenAsync(c)), "__RequestVerificationToken" },
            { new ByteArrayContent(bytes), fileField, fileName },
        };
        foreach (var (k, v) in fields) form.Add(new StringContent(v), k);
        return await c.PostAsync(action, form);
    }

    /// <summary>GETs a page, asserts it answered 200 OK and returns its HTML.</summary>
    public static async Task<string> PageAsync(HttpClient c, string url)
    {
        var r = await c.GetAsync(url);
        var html = await r.Content.ReadAsStringAsync();
        Assert.True(r.StatusCode == HttpStatusCode.OK, $"{url}: {(int)r.StatusCode} {r.Headers.Location} {html[..Math.Min(html.Length, 2000)]}");
        return html;
    }

    /// <summary>The page as <see cref="PageAsync"/> gives it, with its HTML entities decoded.</summary>
    public static async Task<string> DecodedPageAsync(HttpClient c, string url) => WebUtility.HtmlDecode(await PageAsync(c, url));

    /// <summary>Asserts a redirect and returns the page it leads to (with its TempData message).</summary>
    public static async Task<string> FollowAsync(HttpClient c, HttpResponseMessage r)
    {
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
        return await PageAsync(c, r.Headers.Location!.OriginalString);
    }

    /// <summary>Posts, then opens the page the action redirects to, where its message shows.</summary>
    public static async Task<string> PostAndFollowAsync(HttpClient c, string action, Dictionary<string, string> fields) =>
        await FollowAsync(c, await PostAsync(c, action, fields));

    /// <summary>Adds a class through Classes/Save and returns its id.</summary>
    public static async Task<int> CreateClassAsync(HttpClient c, string name, decimal monthlyFee = 0)
    {
        var r = await PostAsync(c, "/Admin/Classes/Save", new() { ["Name"] = name, ["MonthlyFee"] = monthlyFee.ToString(System.Globalization.CultureInfo.InvariantCulture) });
        return int.Parse(Regex.Match(r.Headers.Location!.OriginalString, @"Edit/(\d+)").Groups[1].Value);
    }

    /// <summary>Adds a student through Students/Save and returns its id.</summary>
    public static async Task<int> CreateStudentAsync(HttpClient c, int classId, string name, string registrationNo, Dictionary<string, string>? more = null)
    {
        var fields = new Dictionary<string, string> { ["Name"] = name, ["RegistrationNo"] = registrationNo, ["ClassId"] = classId.ToString(), ["AdmissionDate"] = DateTime.Today.ToString("yyyy-MM-dd") };
        foreach (var (k, v) in more ?? []) fields[k] = v;
        var r = await PostAsync(c, "/Admin/Students/Save", fields);
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
        return int.Parse(r.Headers.Location!.OriginalString.Split('/', '?', '=').Last());
    }

    /// <summary>Adds an employee through Employees/Save and returns its id.</summary>
    public static async Task<int> CreateEmployeeAsync(HttpClient c, string name, string employeeNo, Dictionary<string, string>? more = null)
    {
        var fields = new Dictionary<string, string>
            { ["Name"] = name, ["EmployeeNo"] = employeeNo, ["Designation"] = "Teacher", ["JoiningDate"] = "2026-01-01", ["MonthlySalary"] = "0" };
        foreach (var (k, v) in more ?? []) fields[k] = v;
        var r = await PostAsync(c, "/Admin/Employees/Save", fields);
        Assert.Equal(HttpStatusCode.Redirect, r.StatusCode);
        return int.Parse(r.Headers.Location!.OriginalString.Split('/').Last());
    }
}

[CollectionDefinition("web")]
public sealed class WebCollection : ICollectionFixture<WebApp>;
