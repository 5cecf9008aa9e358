/*
 * Admin-area MVC controller for editing one school's settings: profile and logo, fee bank
 * accounts, rules text, the marks grading scale and fail criteria, theme, regional options, and
 * cloud sync. GET actions build a view model from the database. POST actions need Settings.Manage.
 * They add their own ReferenceData or calculator checks to ModelState, re-render the same view
 * with the posted values on failure, and otherwise update tracked entities, save, put a message in
 * TempData and redirect back to the GET action. Most setting screens share one SchoolSetting row
 * through the get-or-create Setting helper, and cloud sync results cross the redirect as JSON in
 * TempData.
 */
using System.Security.Cryptography;
using System.Text.Json;
using LMS.Application.Abstractions;
using LMS.Application.Grading;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;

namespace LMS.Web.Areas.Admin.Controllers;

/// <summary>
/// School settings: Profile, Banks Accounts, Rules &amp; Regulations, Marks Grading,
/// Theme, Account Settings and Cloud Sync.
/// </summary>
[Area("Admin")]
[HasPermission("Settings.View")]
public class SettingsController : Controller
{
    /// <summary>
    /// Entities loaded from this context are tracked, so POST actions change properties in place
    /// and persist everything with one SaveChangesAsync call.
    /// </summary>
    private readonly IAppDbContext _db;
    private readonly ICurrentUser _currentUser;
    private readonly ISchoolContext _schoolContext;
    private readonly IFileStorage _files;

    public SettingsController(IAppDbContext db, ICurrentUser currentUser,
        ISchoolContext schoolContext, IFileStorage files)
    {
        _db = db;
        _currentUser = currentUser;
        _schoolContext = schoolContext;
        _files = files;
    }

    /// <summary>
    /// Evaluated on each read, so it only throws when an action actually needs the id, here for
    /// file folders and for Invalidate calls.
    /// </summary>
    private int SchoolId => _currentUser.SchoolId
        ?? throw new InvalidOperationException("No school for current user.");

    // Plain Settings opens straight at the Profile feature.
    public IActionResult Index() => RedirectToAction(nameof(Profile));

    // ---------------- Profile ----------------

    [HttpGet]
    public async Task<IActionResult> Profile(CancellationToken ct)
    {
        // FirstAsync throws when no School row exists; the read is untracked because nothing is
        // saved.
        var school = await _db.Schools.AsNoTracking().FirstAsync(ct);
        ViewData["Title"] = "Institute Profile";
        return View(new ProfileViewModel
        {
            Name = school.Name, Tagline = school.Tagline, Phone = school.Phone,
            Website = school.Website, Address = school.Address, Country = school.Country,
            RegistrationPrefix = school.RegistrationPrefix, LogoUrl = school.LogoPath
        });
    }

    [HttpPost]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> Profile(ProfileViewModel model, CancellationToken ct)
    {
        // Loaded with tracking before validation so the failure path can reuse the stored logo
        // path.
        var school = await _db.Schools.FirstAsync(ct);
        // ValidateImage returns null when the upload is acceptable and an error message otherwise.
        var logoError = ReferenceData.ValidateImage(model.Logo);
        if (logoError != null) ModelState.AddModelError(nameof(ProfileViewModel.Logo), logoError);
        // An empty country is allowed; a non-empty one must match the reference list exactly.
        if (!string.IsNullOrEmpty(model.Country)
            && !ReferenceData.Countries.Contains(model.Country))
            ModelState.AddModelError(nameof(ProfileViewModel.Country), "Choose a country from the list.");

        if (!ModelState.IsValid)
        {
            // The re-rendered form takes LogoUrl from the stored row, so it still shows the logo
            // currently on file.
            model.LogoUrl = school.LogoPath;
            ViewData["Title"] = "Institute Profile";
            return View(model);
        }

        // Name is trimmed directly, while the optional fields use ?. and stay null when left out.
        school.Name = model.Name.Trim();
        school.Tagline = model.Tagline?.Trim();
        school.Phone = model.Phone?.Trim();
        school.Website = model.Website?.Trim();
        school.Address = model.Address?.Trim();
        school.Country = model.Country;
        school.RegistrationPrefix = model.RegistrationPrefix?.Trim();
        // Only a non-empty upload replaces the logo; with no upload, LogoPath keeps its current
        // value.
        if (model.Logo is { Length: > 0 })
        {
            // The old path is captured before being overwritten, and the old file is deleted only
            // after the new one has been stored.
            var old = school.LogoPath;
            await using var stream = model.Logo.OpenReadStream();
            school.LogoPath = await _files.SaveAsync(stream, model.Logo.FileName,
                $"{SchoolId}/logo", ct);
            _files.Delete(old);
        }

        await _db.SaveChangesAsync(ct);
        // Runs after the save so the school context is invalidated only once the new profile
        // values are in the database.
        _schoolContext.Invalidate(SchoolId);
        TempData["Success"] = "Institute profile updated.";
        return RedirectToAction(nameof(Profile));
    }

    // ---------------- Banks Account ----------------

    [HttpGet]
    public async Task<IActionResult> Banks(CancellationToken ct)
        => View(await BanksModel(new BankInputModel(), ct));

    /// <summary>
    /// The form posts fields prefixed with "Input." because the page model is BanksViewModel, so
    /// the Bind prefix maps them onto BankInputModel.
    /// </summary>
    [HttpPost]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> AddBank([Bind(Prefix = nameof(BanksViewModel.Input))]
        BankInputModel input, CancellationToken ct)
    {
        var logoError = ReferenceData.ValidateImage(input.Logo);
        // The error key carries the same prefix as the form field so the message appears beside
        // the logo input.
        if (logoError != null) ModelState.AddModelError($"{nameof(BanksViewModel.Input)}.{nameof(BankInputModel.Logo)}", logoError);

        // Re-rendering with the posted input keeps the user's entries while the bank list is
        // reloaded.
        if (!ModelState.IsValid)
            return View(nameof(Banks), await BanksModel(input, ct));

        var bank = new Bank
        {
            Name = input.Name.Trim(),
            Address = input.Address?.Trim(),
            AccountNumber = input.AccountNumber.Trim(),
            Instructions = input.Instructions?.Trim()
        };
        if (input.Logo is { Length: > 0 })
        {
            await using var stream = input.Logo.OpenReadStream();
            // Bank logos go under a per-school folder; for school 7 the folder argument is
            // "7/banks".
            bank.LogoPath = await _files.SaveAsync(stream, input.Logo.FileName,
                $"{SchoolId}/banks", ct);
        }
        // The upload happens first so the new bank is inserted with its LogoPath already set.
        _db.Banks.Add(bank);
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"Bank \"{bank.Name}\" added.";
        return RedirectToAction(nameof(Banks));
    }

    [HttpPost]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> DeleteBank(int id, CancellationToken ct)
    {
        var bank = await _db.Banks.FirstOrDefaultAsync(b => b.Id == id, ct);
        // An id that matches no bank returns 404 instead of redirecting.
        if (bank is null) return NotFound();
        _db.Banks.Remove(bank);
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"Bank \"{bank.Name}\" deleted.";
        return RedirectToAction(nameof(Banks));
    }

    /// <summary>
    /// Shared by the GET page and a failed AddBank, so both show the same title and the
    /// name-ordered bank list.
    /// </summary>
    private async Task<BanksViewModel> BanksModel(BankInputModel input, CancellationToken ct)
    {
        ViewData["Title"] = "Accounts for Fees Invoice";
        return new BanksViewModel
        {
            Banks = await _db.Banks.AsNoTracking().OrderBy(b => b.Name).ToListAsync(ct),
            Input = input
        };
    }

    // ---------------- Rules & Regulations ----------------

    [HttpGet]
    public async Task<IActionResult> Rules(CancellationToken ct)
    {
        var setting = await Setting(ct);
        ViewData["Title"] = "Rules & Regulations";
        return View(new RulesViewModel
        {
            StudentRules = setting.StudentRules,
            EmployeeRules = setting.EmployeeRules
        });
    }

    [HttpPost]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> Rules(RulesViewModel model, CancellationToken ct)
    {
        if (!ModelState.IsValid)
        {
            ViewData["Title"] = "Rules & Regulations";
            return View(model);
        }
        // Loaded only after validation passes; if no settings row exists, Setting adds one and
        // this save inserts it.
        var setting = await Setting(ct);
        setting.StudentRules = model.StudentRules?.Trim();
        setting.EmployeeRules = model.EmployeeRules?.Trim();
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = "Rules saved.";
        return RedirectToAction(nameof(Rules));
    }

    // ---------------- Marks Grading ----------------

    [HttpGet]
    public async Task<IActionResult> Grading(CancellationToken ct)
        => View(await GradingModel(null, null, ct));

    /// <summary>
    /// The list is first filtered, then revalidated, then checked as a whole by GradeCalculator
    /// before it replaces the stored scale.
    /// </summary>
    [HttpPost]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> SaveGrades(List<GradeRow> grades, CancellationToken ct)
    {
        // Drop rows the user left blank.
        grades = grades.Where(g => !string.IsNullOrWhiteSpace(g.Grade)).ToList();
        // Binding errors from blank rows that were just dropped would otherwise keep ModelState
        // invalid, so the state is cleared and only the kept rows are validated again under the
        // Grades prefix.
        ModelState.Clear();
        TryValidateModel(grades, nameof(GradingViewModel.Grades));
        // SortOrder here is only the submitted position; it is reassigned by percent once the rows
        // pass validation.
        var candidate = grades.Select((g, i) => new GradeScale
        {
            Grade = g.Grade.Trim(),
            PercentFrom = g.PercentFrom,
            PercentTo = g.PercentTo,
            IsPass = g.IsPass,
            SortOrder = i + 1
        }).ToList();

        // Validate returns a list of messages; each one becomes a model error under Grades, and an
        // empty list means the scale is accepted.
        var errors = GradeCalculator.Validate(candidate);
        foreach (var error in errors)
            ModelState.AddModelError(nameof(GradingViewModel.Grades), error);

        if (!ModelState.IsValid)
            return View(nameof(Grading), await GradingModel(grades, null, ct));

        // Replace the scale with the submitted rows, highest band first.
        _db.GradeScales.RemoveRange(await _db.GradeScales.ToListAsync(ct));
        // Rows are renumbered by descending PercentFrom: rows A 80, C 40 and B 60 become A=1, B=2,
        // C=3.
        _db.GradeScales.AddRange(candidate.OrderByDescending(g => g.PercentFrom)
            .Select((g, i) => { g.SortOrder = i + 1; return g; }));
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = "Grading scale saved.";
        return RedirectToAction(nameof(Grading));
    }

    [HttpPost]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> SaveFailCriteria(
        [Bind(Prefix = nameof(GradingViewModel.Fail))] FailCriteriaInput fail, CancellationToken ct)
    {
        if (!ModelState.IsValid)
            return View(nameof(Grading), await GradingModel(null, fail, ct));

        // Fail criteria live in a single row, which is created here on the first save.
        var criteria = await _db.FailCriteria.FirstOrDefaultAsync(ct);
        if (criteria is null)
            _db.FailCriteria.Add(criteria = new FailCriteria());
        criteria.OverallPassPercent = fail.OverallPassPercent;
        criteria.SubjectPassPercent = fail.SubjectPassPercent;
        criteria.MaxFailedSubjects = fail.MaxFailedSubjects;
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = "Fail criteria saved.";
        return RedirectToAction(nameof(Grading));
    }

    /// <summary>
    /// A null argument means load that part from the database; a non-null one is posted input being
    /// re-shown after a validation failure.
    /// </summary>
    private async Task<GradingViewModel> GradingModel(List<GradeRow>? grades,
        FailCriteriaInput? fail, CancellationToken ct)
    {
        ViewData["Title"] = "Marks Grading";
        // Rows come back in SortOrder, which is the highest-band-first order written by
        // SaveGrades.
        grades ??= await _db.GradeScales.AsNoTracking().OrderBy(g => g.SortOrder)
            .Select(g => new GradeRow
            {
                Grade = g.Grade, PercentFrom = g.PercentFrom,
                PercentTo = g.PercentTo, IsPass = g.IsPass
            }).ToListAsync(ct);

        if (fail is null)
        {
            var f = await _db.FailCriteria.AsNoTracking().FirstOrDefaultAsync(ct)
                ?? new FailCriteria();
            fail = new FailCriteriaInput
            {
                OverallPassPercent = f.OverallPassPercent,
                SubjectPassPercent = f.SubjectPassPercent,
                MaxFailedSubjects = f.MaxFailedSubjects
            };
        }

        return new GradingViewModel { Grades = grades, Fail = fail };
    }

    // ---------------- Theme ----------------

    [HttpGet]
    public async Task<IActionResult> Theme(CancellationToken ct)
    {
        var setting = await Setting(ct);
        ViewData["Title"] = "Theme & Language";
        return View(new ThemeViewModel
        {
            LanguageCode = setting.LanguageCode,
            IsRtl = setting.IsRtl,
            NavbarTheme = setting.NavbarTheme,
            HeaderColor = setting.HeaderColor,
            AccentColor = setting.AccentColor
        });
    }

    [HttpPost]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> Theme(ThemeViewModel model, CancellationToken ct)
    {
        if (!ReferenceData.Languages.Any(l => l.Code == model.LanguageCode))
            ModelState.AddModelError(nameof(ThemeViewModel.LanguageCode), "Choose a language from the list.");
        // IsDefined rejects numeric values that bind to the enum type but match none of its
        // members.
        if (!Enum.IsDefined(model.NavbarTheme))
            ModelState.AddModelError(nameof(ThemeViewModel.NavbarTheme), "Choose a sidebar style.");
        if (!ModelState.IsValid)
        {
            ViewData["Title"] = "Theme & Language";
            return View(model);
        }

        var setting = await Setting(ct);
        setting.LanguageCode = model.LanguageCode;
        setting.IsRtl = model.IsRtl;
        setting.NavbarTheme = model.NavbarTheme;
        // Colours are stored lowercase, so "#1A2B3C" is saved as "#1a2b3c".
        setting.HeaderColor = model.HeaderColor.ToLowerInvariant();
        setting.AccentColor = model.AccentColor.ToLowerInvariant();
        await _db.SaveChangesAsync(ct);
        _schoolContext.Invalidate(SchoolId);
        TempData["Success"] = "Theme saved.";
        return RedirectToAction(nameof(Theme));
    }

    [HttpPost]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> ResetTheme(CancellationToken ct)
    {
        var setting = await Setting(ct);
        // Defaults come from a new SchoolSetting, so a reset matches a freshly created row; only
        // the theme and language fields are touched.
        var defaults = new SchoolSetting();
        setting.LanguageCode = defaults.LanguageCode;
        setting.IsRtl = defaults.IsRtl;
        setting.NavbarTheme = defaults.NavbarTheme;
        setting.HeaderColor = defaults.HeaderColor;
        setting.AccentColor = defaults.AccentColor;
        await _db.SaveChangesAsync(ct);
        _schoolContext.Invalidate(SchoolId);
        TempData["Success"] = "Theme reset to default.";
        return RedirectToAction(nameof(Theme));
    }

    // ---------------- Account Settings ----------------

    [HttpGet]
    public async Task<IActionResult> Account(CancellationToken ct)
    {
        var setting = await Setting(ct);
        ViewData["Title"] = "Account Settings";
        return View(new RegionalViewModel
        {
            // The list holds the host's ids (IANA off Windows), so the default Windows id is shown as its IANA match.
            TimeZoneId = OperatingSystem.IsWindows() || !TimeZoneInfo.TryConvertWindowsIdToIanaId(setting.TimeZoneId, out var listedId) ? setting.TimeZoneId : listedId,
            CurrencyCode = setting.CurrencyCode,
            CurrencySymbol = setting.CurrencySymbol
        });
    }

    [HttpPost]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> Account(RegionalViewModel model, CancellationToken ct)
    {
        // The time zone is checked with ReferenceData.IsValidTimeZone, while the currency must
        // match a code in the reference list.
        if (!ReferenceData.IsValidTimeZone(model.TimeZoneId))
            ModelState.AddModelError(nameof(RegionalViewModel.TimeZoneId), "Choose a time zone from the list.");
        if (!ReferenceData.Currencies.Any(c => c.Code == model.CurrencyCode))
            ModelState.AddModelError(nameof(RegionalViewModel.CurrencyCode), "Choose a currency from the list.");
        if (!ModelState.IsValid)
        {
            ViewData["Title"] = "Account Settings";
            return View(model);
        }

        var setting = await Setting(ct);
        setting.TimeZoneId = model.TimeZoneId;
        setting.CurrencyCode = model.CurrencyCode;
        // The symbol is trimmed but not checked against the chosen currency code.
        setting.CurrencySymbol = model.CurrencySymbol.Trim();
        await _db.SaveChangesAsync(ct);
        _schoolContext.Invalidate(SchoolId);
        TempData["Success"] = "Account settings updated.";
        return RedirectToAction(nameof(Account));
    }

    /// <summary>Get-or-create the school's settings row.</summary>
    private async Task<SchoolSetting> Setting(CancellationToken ct)
    {
        // The GET pages also call this, but they never save, so a row created there is not stored
        // and the form just shows the SchoolSetting defaults.
        var setting = await _db.SchoolSettings.FirstOrDefaultAsync(ct);
        if (setting is null)
        {
            setting = new SchoolSetting();
            _db.SchoolSettings.Add(setting);
        }
        return setting;
    }

    // ---------------- Cloud sync ----------------

    [HttpGet]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> CloudSync(
        [FromServices] Microsoft.Extensions.Configuration.IConfiguration config, CancellationToken ct)
    {
        // Reading TempData consumes the entry, so a test, push or pull result is shown once, on
        // the page right after the redirect.
        var saved = TempData["CloudResult"] as string;
        var model = await CloudModel(config,
            saved != null ? JsonSerializer.Deserialize<CloudSyncClient.SyncOutcome>(saved) : null, ct);
        return View(model);
    }

    [HttpPost]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> CloudSync(CloudSyncViewModel model, CancellationToken ct)
    {
        var setting = await Setting(ct);
        // Surrounding spaces and trailing slashes are removed, so a URL ending in "//" is stored
        // without them; a missing value stays null.
        setting.CloudServerUrl = model.ServerUrl?.Trim().TrimEnd('/');
        setting.CloudSyncKey = model.SyncKey?.Trim();
        // Negative hours are clamped, so -3 is stored as 0.
        setting.CloudSyncHours = Math.Max(0, model.Hours);
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = "Cloud sync settings saved.";
        return RedirectToAction(nameof(CloudSync));
    }

    [HttpPost]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> CloudSyncTest(CloudSyncViewModel model,
        [FromServices] CloudSyncClient client, CancellationToken ct)
    {
        // The test uses the URL and key just posted, not the saved ones; missing values are sent
        // as empty strings.
        var outcome = await client.TestAsync(model.ServerUrl?.Trim() ?? "",
            model.SyncKey?.Trim() ?? "", ct);
        // The outcome is stored as a JSON string so it survives the redirect and is deserialized
        // by the CloudSync GET action.
        TempData["CloudResult"] = JsonSerializer.Serialize(outcome);
        return RedirectToAction(nameof(CloudSync));
    }

    [HttpPost]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> CloudSyncKey(CancellationToken ct)
    {
        var setting = await Setting(ct);
        // 24 random bytes give a 48-character lowercase hex key, replacing any existing key.
        setting.CloudSyncKey = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = "Sync key generated. Enter it on the desktop.";
        return RedirectToAction(nameof(CloudSync));
    }

    [HttpPost]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> CloudSyncPush([FromServices] CloudSyncClient client, CancellationToken ct)
    {
        // Like the test action, the push result reaches the page only through TempData.
        TempData["CloudResult"] = JsonSerializer.Serialize(await client.PushAsync(ct));
        return RedirectToAction(nameof(CloudSync));
    }

    [HttpPost]
    [HasPermission("Settings.Manage")]
    public async Task<IActionResult> CloudSyncPull([FromServices] CloudSyncClient client,
        [FromServices] Microsoft.Extensions.Configuration.IConfiguration config, CancellationToken ct)
    {
        // Keep a copy of the local database file before it is overwritten.
        const string prefix = "Data Source=";
        var connection = config["ConnectionStrings:DefaultConnection"];
        if (connection != null && connection.Contains(prefix, StringComparison.OrdinalIgnoreCase))
        {
            // The connection string is split on semicolons and the first "Data Source=" part
            // supplies the path; "Data Source=app/lms.db;Cache=Shared" yields "app/lms.db".
            var dbPath = connection.Split(';').Select(x => x.Trim())
                .FirstOrDefault(x => x.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))?[prefix.Length..];
            // A backup is made only when the path resolves to an existing file; otherwise the pull
            // goes ahead without one.
            if (dbPath != null && System.IO.File.Exists(dbPath))
            {
                // The backups folder sits beside the database file; for a bare file name the
                // directory is empty, so the folder is "backups" relative to the working
                // directory.
                var backups = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(dbPath)!, "backups");
                System.IO.Directory.CreateDirectory(backups);
                // The name uses local time to the second, and overwrite is on, so two pulls in the
                // same second keep only the later copy.
                System.IO.File.Copy(dbPath, System.IO.Path.Combine(backups,
                    $"lms-before-download-{DateTime.Now:yyyyMMdd-HHmmss}.db"), true);
            }
        }

        // The pull runs only after the backup step has finished.
        TempData["CloudResult"] = JsonSerializer.Serialize(await client.PullAsync(ct));
        return RedirectToAction(nameof(CloudSync));
    }

    /// <summary>
    /// Reads settings untracked and never creates a row, so with no row the page shows empty values
    /// and zero hours.
    /// </summary>
    private async Task<CloudSyncViewModel> CloudModel(
        Microsoft.Extensions.Configuration.IConfiguration config,
        CloudSyncClient.SyncOutcome? result, CancellationToken ct)
    {
        ViewData["Title"] = "Cloud Sync";
        var setting = await _db.SchoolSettings.AsNoTracking().FirstOrDefaultAsync(ct);
        // On a desktop install the stored remote URL is shown; on the server, the page shows this
        // site's own scheme and host.
        var isDesktop = config.GetValue<bool>("Desktop:Enabled");
        return new CloudSyncViewModel
        {
            IsDesktop = isDesktop,
            ServerUrl = isDesktop ? setting?.CloudServerUrl : $"{Request.Scheme}://{Request.Host}",
            SyncKey = setting?.CloudSyncKey,
            Hours = setting?.CloudSyncHours ?? 0,
            Configured = isDesktop
                ? !string.IsNullOrWhiteSpace(setting?.CloudServerUrl) && !string.IsNullOrWhiteSpace(setting?.CloudSyncKey)
                : !string.IsNullOrWhiteSpace(setting?.CloudSyncKey),
            LastOn = setting?.CloudSyncLastOn,
            LastNote = setting?.CloudSyncLastNote,
            Result = result
        };
    }
}
