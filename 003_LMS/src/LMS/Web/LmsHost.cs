using LMS.Application.Abstractions;
using LMS.Domain.Authorization;
using LMS.Domain.Entities;
using LMS.Domain.Identity;
using LMS.Infrastructure;
using LMS.Infrastructure.Persistence;
using LMS.Infrastructure.Services;
using LMS.Web.Areas.Super.Models;
using LMS.Web.Authorization;
using LMS.Web.Hubs;
using LMS.Web.Services;
using LMS.Web.Services.Assistant;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.AspNetCore.Identity;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.FileProviders;

namespace LMS.Web;

/// <summary>
/// Builds and initialises the web app; the web program and the desktop shell both start it
/// through here.
/// </summary>
public static class LmsHost
{
    /// <summary>The built-in roles; they can't be deleted.</summary>
    public static readonly string[] Roles = ["Admin", "Principal", "Management Staff", "Accountant", "Teacher", "Student", "Parent"];

    /// <summary>The permissions a built-in staff role starts with when it is created; the admin changes them under Roles.</summary>
    public static readonly Dictionary<string, string[]> DefaultPermissions = new()
    {
        ["Principal"] = [.. Permissions.All],
        ["Management Staff"] = [.. Permissions.Modules.Select(m => Permissions.View(m.Module))],
        ["Accountant"] = [Permissions.Dashboard.View, Permissions.Students.View, Permissions.Accounts.View, Permissions.Accounts.Manage,
            Permissions.Fees.View, Permissions.Fees.Manage, Permissions.Salary.View, Permissions.Salary.Manage, Permissions.Reports.View],
        ["Teacher"] = [Permissions.Dashboard.View, Permissions.Students.View, Permissions.Classes.View, Permissions.Subjects.View,
            Permissions.Attendance.View, Permissions.Attendance.Manage, Permissions.Timetable.View, Permissions.Homework.View,
            Permissions.Homework.Manage, Permissions.Behaviour.View, Permissions.Behaviour.Manage, Permissions.QuestionBank.View,
            Permissions.QuestionBank.Manage, Permissions.Messaging.View, Permissions.LiveClasses.View, Permissions.LiveClasses.Manage,
            Permissions.Exams.View, Permissions.Exams.Manage, Permissions.ClassTests.View, Permissions.ClassTests.Manage],
    };

    /// <summary>
    /// Returns the configured app. <paramref name="configure"/> runs before any configuration is
    /// read, so the desktop can set paths and settings.
    /// </summary>
    public static WebApplication Build(string[] args, Action<WebApplicationBuilder>? configure = null)
    {
        var b = WebApplication.CreateBuilder(args);
        configure?.Invoke(b);
        // A web root set by configure is not picked up by the file provider on its own.
        if (Directory.Exists(b.Environment.WebRootPath))
            b.Environment.WebRootFileProvider = new PhysicalFileProvider(b.Environment.WebRootPath);
        var config = b.Configuration;
        var s = b.Services;

        var storageRoot = config["Storage:Root"] ?? config["FileStorage:RootPath"]
                          ?? b.Environment.WebRootPath ?? Path.Combine(b.Environment.ContentRootPath, "wwwroot");
        s.AddInfrastructure(config, new FileStorageOptions
        {
            RootPath = storageRoot,
            UploadsFolder = config["FileStorage:UploadsFolder"] ?? "uploads",
        });
        s.AddHttpContextAccessor();
        // One CurrentUser per request, the same one the context filters by, so a device call's
        // school override applies to its queries and writes.
        s.AddScoped<CurrentUser>();
        s.AddScoped<ICurrentUser>(sp => sp.GetRequiredService<CurrentUser>());

        s.AddIdentity<ApplicationUser, ApplicationRole>(o =>
            {
                o.Password.RequiredLength = 8;
                o.Password.RequireUppercase = true;
                o.Password.RequireLowercase = true;
                o.Password.RequireDigit = true;
                o.Password.RequireNonAlphanumeric = false;
                o.Lockout.DefaultLockoutTimeSpan = TimeSpan.FromMinutes(15);
            })
            .AddEntityFrameworkStores<AppDbContext>()
            .AddDefaultTokenProviders()
            .AddClaimsPrincipalFactory<AppClaimsPrincipalFactory>();
        // A changed security stamp (new role, disabled login) takes effect on the next request.
        s.Configure<SecurityStampValidatorOptions>(o => o.ValidationInterval = TimeSpan.Zero);
        s.ConfigureApplicationCookie(o =>
        {
            o.LoginPath = "/Account/Login";
            o.LogoutPath = "/Account/Logout";
            o.AccessDeniedPath = "/Account/AccessDenied";
        });
        s.AddAuthorization(o => o.FallbackPolicy = new AuthorizationPolicyBuilder().RequireAuthenticatedUser().Build());
        s.AddSingleton<IAuthorizationPolicyProvider, PermissionPolicyProvider>();
        s.AddSingleton<IAuthorizationHandler, PermissionHandler>();
        if (config["DataProtection:KeysPath"] is { Length: > 0 } keys)
            s.AddDataProtection().PersistKeysToFileSystem(new DirectoryInfo(keys));

        s.AddControllersWithViews(o => o.Filters.Add(new AutoValidateAntiforgeryTokenAttribute()))
            .AddApplicationPart(typeof(LmsHost).Assembly);
        s.AddSignalR();
        s.AddHealthChecks().AddCheck<DatabaseHealthCheck>("database");

        s.AddSingleton(config.GetSection("Ai").Get<AiOptions>() ?? new AiOptions());
        s.AddScoped<TeacherScope>();
        s.AddScoped<SmsBroadcaster>();
        s.AddScoped<StudentPortalData>();
        s.AddScoped<AttendancePunchService>();
        s.AddScoped<LoginService>();
        s.AddScoped<SuperData>();
        s.AddScoped<CloudSyncClient>();
        s.AddScoped<AiChatClientFactory>();
        s.AddScoped<AssistantService>();
        // The desktop uploads its database to the cloud school on a schedule.
        if (config.GetValue<bool>("Desktop:Enabled")) s.AddHostedService<CloudSyncWorker>();

        var app = b.Build();
        if (!app.Environment.IsDevelopment()) app.UseExceptionHandler("/Home/Error");
        app.UseStaticFiles();
        if (config["Storage:Root"] is { Length: > 0 })
        {
            // Uploads stored outside the web root (the desktop's data folder) are served too.
            Directory.CreateDirectory(storageRoot);
            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(storageRoot) });
        }
        // Installers listed on the download page.
        var downloads = LMS.Web.Controllers.DownloadController.DownloadsPath(config, app.Environment.ContentRootPath);
        if (Directory.Exists(downloads))
            app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(downloads), RequestPath = "/downloads", ServeUnknownFileTypes = true });
        app.UseRouting();
        app.UseAuthentication();
        app.UseAuthorization();
        app.MapControllerRoute("areas", "{area:exists}/{controller=Dashboard}/{action=Index}/{id?}");
        app.MapControllerRoute("default", "{controller=Home}/{action=Index}/{id?}");
        app.MapHub<ChatHub>("/hubs/chat");
        app.MapHealthChecks("/health").AllowAnonymous();
        return app;
    }

    /// <summary>
    /// Migrates the database, adds the built-in roles, and seeds the first school with its admin
    /// (Seed:SchoolName, Seed:AdminEmail, Seed:AdminPassword) and the platform owner
    /// (Seed:SuperAdminEmail, Seed:SuperAdminPassword) when they are set and missing.
    /// </summary>
    public static async Task InitializeAsync(WebApplication app)
    {
        using var scope = app.Services.CreateScope();
        var sp = scope.ServiceProvider;
        var config = sp.GetRequiredService<IConfiguration>();
        var db = sp.GetRequiredService<AppDbContext>();
        await db.Database.MigrateAsync();

        var roles = sp.GetRequiredService<RoleManager<ApplicationRole>>();
        foreach (var role in Roles)
            if (!await roles.RoleExistsAsync(role))
            {
                var created = new ApplicationRole(role, isSystem: true);
                await roles.CreateAsync(created);
                foreach (var permission in DefaultPermissions.GetValueOrDefault(role, []))
                    await roles.AddClaimAsync(created, new System.Security.Claims.Claim(Permissions.ClaimType, permission));
            }

        var users = sp.GetRequiredService<UserManager<ApplicationUser>>();
        if (config["Seed:SchoolName"] is { Length: > 0 } schoolName
            && !await db.Schools.IgnoreQueryFilters().AnyAsync(x => !x.IsDeleted))
        {
            var school = new School { Name = schoolName };
            db.Schools.Add(school);
            await db.SaveChangesAsync();
            await SchoolProvisioner.EnsureDefaultsAsync(db, school.Id, CancellationToken.None);
            if (config["Seed:AdminEmail"] is { Length: > 0 } email && config["Seed:AdminPassword"] is { Length: > 0 } password)
            {
                var created = await sp.GetRequiredService<LoginService>()
                    .CreateAsync(email, password, "Administrator", email, school.Id, UserType.Admin, "Admin");
                if (!created.Succeeded) throw new InvalidOperationException("Seeding the admin failed: " + string.Join(" ", created.Errors));
            }
        }

        if (config["Seed:SuperAdminEmail"] is { Length: > 0 } superEmail && config["Seed:SuperAdminPassword"] is { Length: > 0 } superPassword
            && !await users.Users.AnyAsync(u => u.UserType == UserType.SuperAdmin))
        {
            var owner = new ApplicationUser
            {
                UserName = superEmail, Email = superEmail, EmailConfirmed = true,
                FullName = "Platform Owner", UserType = UserType.SuperAdmin, IsActive = true,
            };
            var created = await users.CreateAsync(owner, superPassword);
            if (!created.Succeeded)
                throw new InvalidOperationException("Seeding the platform owner failed: " + string.Join(" ", created.Errors.Select(e => e.Description)));
        }
    }
}
