/*
 * Runs the admin SMS screens: composing and sending broadcasts, the searchable SMS log, template
 * editing, and gateway setup and testing. A send builds a list of SmsRecipient values, from the
 * broadcaster for a class, all students or staff, or from one normalized number. It hands them to
 * SmsBroadcaster.SendAllAsync with a category tag, then redirects with a TempData summary.
 * TeacherScope gates every action: a restricted caller may send only to an allowed class, and the
 * template and gateway actions return Forbid unless the scope is school-wide. Failed posts
 * re-render the form through SendModel or TemplatesModel, which rebuild what the views need.
 */
namespace LMS.Web.Areas.Admin.Controllers;

using System.Text.Json;
using LMS.Application.Abstractions;
using LMS.Application.Communication;
using LMS.Domain.Entities;
using LMS.Infrastructure.Services;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

/// <summary>
/// SMS broadcasts and the SMS log. A class teacher is limited to the parents
/// (and students) of their own classes.
/// </summary>
[Area("Admin")]
[HasPermission("Messaging.View")]
public class SmsController : Controller
{
    private readonly IAppDbContext _db;
    private readonly ISmsSender _sms;
    private readonly TeacherScope _teacherScope;
    private readonly SmsBroadcaster _broadcaster;
    /// <summary>
    /// Rows per page in Log, used both to clamp the requested page and to compute Skip/Take.
    /// </summary>
    private const int PageSize = 50;

    public SmsController(IAppDbContext db, ISmsSender sender, TeacherScope teacherScope, SmsBroadcaster broadcaster)
    {
        _db = db;
        _sms = sender;
        _teacherScope = teacherScope;
        _broadcaster = broadcaster;
    }

    /// <summary>Whether the caller holds the school-wide messaging scope.</summary>
    private async Task<bool> OfficeOnly(CancellationToken ct) =>
        (await _teacherScope.GetAsync(ct)).All;

    /// <summary>The compose + log page.</summary>
    public async Task<IActionResult> Index(CancellationToken ct)
    {
        // A fresh SendSmsInput gives an empty compose form; the same SendModel builds the view
        // after a failed Send.
        var vm = await SendModel(new SendSmsInput(), ct);
        return View(vm);
    }

    /// <summary>Sends an SMS to the chosen audience through the configured gateway.</summary>
    [HttpPost, HasPermission("Messaging.Manage")]
    public async Task<IActionResult> Send([Bind(Prefix = "Input")] SendSmsInput input, CancellationToken ct)
    {
        var recipients = new List<SmsRecipient>();

        // A restricted caller (a class teacher) may only SMS their own classes.
        var scope = await _teacherScope.GetAsync(ct);
        // A restricted caller passes only with the "class" audience and a class its scope allows;
        // a missing ClassId is checked as 0.
        if (scope.IsRestricted && (input.Audience != "class" || !scope.AllowsClass(input.ClassId ?? 0)))
        {
            ModelState.AddModelError(string.Empty, "You can only send SMS to the parents of your own classes.");
            var denied = await SendModel(input, ct);
            // The Index view is rendered directly rather than redirected, so the typed message and
            // choices survive.
            return View("Index", denied);
        }

        // Audience is a plain string from the form; any value other than the four cases lands in
        // the default branch as a field error.
        switch (input.Audience)
        {
            case "class":
                // With no class chosen, recipients stays empty and only the field error is
                // recorded; the later "no recipients" check is skipped because ModelState is
                // already invalid.
                if (input.ClassId == null) ModelState.AddModelError("Input.ClassId", "Choose a class.");
                else recipients.AddRange(await _broadcaster.StudentsAsync(input.ClassId, ct));
                break;
            // Uses the same StudentsAsync call as the class case, but with null in place of a
            // class id.
            case "students": recipients.AddRange(await _broadcaster.StudentsAsync(null, ct)); break;
            case "staff": recipients.AddRange(await _broadcaster.StaffAsync(ct)); break;
            case "number":
                // Normalize returns null for input it cannot turn into a number, and that null
                // becomes the field error below.
                var to = PhoneNumbers.Normalize(input.Number, "92");
                if (to == null) ModelState.AddModelError("Input.Number", "Enter a valid mobile number.");
                else
                {
                    // A single number has no record behind it, so School and Date values are
                    // filled here for templated text; FirstAsync throws if no School row exists.
                    var school = await _db.Schools.AsNoTracking().FirstAsync(ct);
                    recipients.Add(new SmsRecipient(to, input.Number,
                        new Dictionary<string, string> { ["School"] = school.Name, ["Date"] = DateOnly.FromDateTime(DateTime.Today).ToString("dd MMM yyyy") }));
                }
                break;
            default: ModelState.AddModelError("Input.Audience", "Choose who to send to."); break;
        }

        // Checked only when nothing else failed, so an audience error is not joined by a second,
        // misleading message.
        if (ModelState.IsValid && recipients.Count == 0)
            ModelState.AddModelError(string.Empty, "No recipients with a mobile number.");

        if (!ModelState.IsValid)
        {
            var vm = await SendModel(input, ct);
            return View("Index", vm);
        }

        // SendAllAsync returns sent and failed counts; "Manual" tags these messages apart from fee
        // reminders.
        var (sent, failed) = await _broadcaster.SendAllAsync(recipients, input.Message, "Manual", ct);
        // Any failure moves the summary to the Error key; with 8 sent and 2 failed it reads "8 SMS
        // sent via <provider>, 2 failed (see the log)."
        TempData[failed == 0 ? "Success" : "Error"] =
            $"{sent} SMS sent via {_sms.ProviderName}" + (failed > 0 ? $", {failed} failed (see the log)." : ".");
        // Redirects after the post, so a browser refresh does not resend the batch.
        return RedirectToAction(nameof(Log));
    }

    /// <summary>
    /// Sends a fee reminder by SMS to defaulters that have a mobile number.
    /// <paramref name="classId"/> restricts it to one class.
    /// </summary>
    [HttpPost, HasPermission("Messaging.Manage"), HasPermission("Fees.View")]
    public async Task<IActionResult> FeeReminders(int? classId, CancellationToken ct)
    {
        // A restricted caller (a class teacher) may only remind the defaulters of their own classes.
        var scope = await _teacherScope.GetAsync(ct);
        // A null classId means every defaulter; for a restricted caller it is checked as class 0.
        if (scope.IsRestricted && !scope.AllowsClass(classId ?? 0))
        {
            TempData["Error"] = "You can only send SMS to the parents of your own classes.";
            return RedirectToAction(nameof(FeesController.Defaulters), "Fees", new { classId });
        }

        // The reminder text comes from a stored template, so a missing one stops before any
        // recipient is loaded.
        var template = await _broadcaster.FeeReminderTemplateAsync(ct);
        if (template == null)
        {
            TempData["Error"] = "The Fee Reminder SMS template is missing.";
            return RedirectToAction(nameof(FeesController.Defaulters), "Fees");
        }

        // Only defaulters the broadcaster returns with a mobile number are included, so zero here
        // also covers classes with no numbers on file.
        var recipients = await _broadcaster.FeeDefaultersAsync(classId, ct);
        if (recipients.Count == 0)
        {
            TempData["Error"] = "No defaulters with a mobile number.";
            return RedirectToAction(nameof(FeesController.Defaulters), "Fees", new { classId });
        }

        // The template is the message passed to SendAllAsync; "FeeReminder" is the log category.
        var (sent, failed) = await _broadcaster.SendAllAsync(recipients, template, "FeeReminder", ct);
        TempData[failed == 0 ? "Success" : "Error"] =
            $"{sent} reminder(s) sent via {_sms.ProviderName}" + (failed > 0 ? $", {failed} failed (see the SMS log)." : ".");
        return RedirectToAction(nameof(FeesController.Defaulters), "Fees", new { classId });
    }

    /// <summary>The recipient options and counts, shared by Index and a failed Send.</summary>
    private async Task<SendSmsViewModel> SendModel(SendSmsInput input, CancellationToken ct)
    {
        ViewData["Title"] = "Send SMS";
        // Start of the current UTC day; SentToday counts only Sent messages whose CreatedOn is at
        // or after it.
        var since = DateTime.UtcNow.Date;
        // For a ConfiguredSmsSender the provider name comes from ResolveAsync rather than the
        // ProviderName property; other senders report their own ProviderName.
        return new SendSmsViewModel
        {
            Input = input,
            Provider = _sms is ConfiguredSmsSender configured ? (await configured.ResolveAsync(ct)).ProviderName : _sms.ProviderName,
            IsOffice = await OfficeOnly(ct),
            Classes = await _teacherScope.ClassOptions(ct),
            Templates = await _db.SmsTemplates.AsNoTracking().OrderBy(t => t.Name).ToListAsync(ct),
            SentToday = await _db.SmsMessages.CountAsync(m => m.CreatedOn >= since && m.Status == SmsStatus.Sent, ct)
        };
    }

    // ---------- SMS log ----------

    /// <summary>Lists recent SMS with status, searchable and paged.</summary>
    public async Task<IActionResult> Log(string? q, int page = 1, CancellationToken ct = default)
    {
        ViewData["Title"] = "SMS Log";
        IQueryable<SmsMessage> query = _db.SmsMessages.AsNoTracking();
        // A blank or whitespace q skips filtering; otherwise the trimmed term matches number, name
        // (null names skipped) or body.
        if (!string.IsNullOrWhiteSpace(q))
        {
            var term = q.Trim();
            query = query.Where(m => m.ToNumber.Contains(term) || (m.ToName != null && m.ToName.Contains(term))
                || m.Body.Contains(term));
        }

        var total = await query.CountAsync(ct);
        // Clamps to the last page: 120 rows give 3 pages, so page 7 becomes 3; 0 rows still allow
        // page 1, and page 0 or below becomes 1.
        page = Math.Clamp(page, 1, Math.Max(1, (int)Math.Ceiling(total / (double)PageSize)));
        // Newest first by Id, so paging stays stable while new rows are added.
        var items = await query.OrderByDescending(m => m.Id).Skip((page - 1) * PageSize).Take(PageSize).ToListAsync(ct);
        return View(new SmsLogViewModel
        {
            Q = q,
            Results = new PagedList<SmsMessage> { Items = items, Page = page, PageSize = PageSize, Total = total }
        });
    }

    // ---------- SMS templates ----------

    /// <summary>Lists the SMS templates and shows an edit form (blank for a new one).</summary>
    public async Task<IActionResult> Templates(int? edit, CancellationToken ct)
    {
        // Templates are school-wide, so a scoped teacher is refused outright.
        if (!await OfficeOnly(ct)) return Forbid();

        SmsTemplateInput? input = null;
        // An unknown edit id leaves input null, and the form falls back to a blank new template.
        if (edit is { } id)
        {
            var t = await _db.SmsTemplates.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id, ct);
            if (t != null) input = new SmsTemplateInput { Id = t.Id, Name = t.Name, Body = t.Body };
        }
        return View(await TemplatesModel(input ?? new SmsTemplateInput(), ct));
    }

    /// <summary>Gateway settings and connection health, office staff only.</summary>
    [HttpGet, HasPermission("Messaging.Manage")]
    public async Task<IActionResult> Gateway(CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        ViewData["Title"] = "SMS Gateway Setup";
        var st = await _db.SchoolSettings.AsNoTracking().FirstOrDefaultAsync(ct);

        // Reading TempData consumes it, so a test result from GatewayTest shows once, deserialized
        // from the JSON stored there.
        var result = TempData["SmsTestResult"] as string;
        return View(new SmsGatewayViewModel
        {
            Input = ToInput(st),
            TestResult = result != null ? JsonSerializer.Deserialize<SmsSendResult>(result) : null,
            TestNumber = TempData["SmsTestNumber"] as string
        });
    }

    /// <summary>Saves the gateway settings.</summary>
    [HttpPost, HasPermission("Messaging.Manage")]
    public async Task<IActionResult> Gateway([Bind(Prefix = "Input")] SmsGatewayInput input, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();

        // The provider must match an entry of SmsOptions.Providers, ignoring case; a null provider
        // is checked as "" and is rejected by that check.
        var valid = SmsOptions.Providers.Contains(input.Provider ?? "", StringComparer.OrdinalIgnoreCase);
        if (!valid) ModelState.AddModelError("Input.Provider", "Choose a gateway.");
        if (!ModelState.IsValid)
        {
            ViewData["Title"] = "SMS Gateway Setup";
            return View(new SmsGatewayViewModel { Input = input });
        }

        // Loaded with tracking so the assignments below are saved; if no settings row exists yet,
        // one is created.
        var st = await _db.SchoolSettings.FirstOrDefaultAsync(ct);
        if (st == null)
        {
            st = new SchoolSetting();
            _db.SchoolSettings.Add(st);
        }

        st.SmsProvider = input.Provider;
        st.SmsApiKey = input.ApiKey?.Trim();
        st.SmsDeviceId = input.DeviceId?.Trim();
        st.SmsUsername = input.Username?.Trim();
        // An empty password field leaves the stored password unchanged rather than clearing it.
        if (!string.IsNullOrEmpty(input.Password)) st.SmsPassword = input.Password.Trim();
        st.SmsUrl = input.Url?.Trim();
        st.SmsFrom = input.From?.Trim();

        await _db.SaveChangesAsync(ct);
        // The "Log" provider only logs messages, so the message says sending is off.
        TempData["Success"] = input.Provider == "Log"
            ? "SMS sending switched off (log only)."
            : $"SMS gateway saved: {input.Provider}. Send a test message to confirm.";
        return RedirectToAction(nameof(Gateway));
    }

    /// <summary>Sends one test message through the configured gateway.</summary>
    [HttpPost, HasPermission("Messaging.Manage")]
    public async Task<IActionResult> GatewayTest(string number, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();

        var school = await _db.Schools.AsNoTracking().FirstAsync(ct);
        // The number is only trimmed, not normalized, and goes straight through the injected
        // sender.
        var result = await _sms.SendAsync(
            number.Trim(),
            $"Test message from {school.Name} LMS. Your SMS gateway is working.",
            ct);

        // TempData holds simple values, so the result is stored as JSON and read back by the
        // Gateway GET action.
        TempData["SmsTestResult"] = JsonSerializer.Serialize(result);
        TempData["SmsTestNumber"] = number;
        return RedirectToAction(nameof(Gateway));
    }

    /// <summary>
    /// With no settings row the form starts empty; a blank stored provider is shown as "Log".
    /// </summary>
    private static SmsGatewayInput ToInput(SchoolSetting? st) =>
        st == null
            ? new SmsGatewayInput()
            : new SmsGatewayInput
            {
                Provider = string.IsNullOrWhiteSpace(st.SmsProvider) ? "Log" : st.SmsProvider,
                ApiKey = st.SmsApiKey,
                DeviceId = st.SmsDeviceId,
                Username = st.SmsUsername,
                Password = st.SmsPassword,
                Url = st.SmsUrl,
                From = st.SmsFrom
            };

    /// <summary>Creates or updates a template.</summary>
    [HttpPost, HasPermission("Messaging.Manage")]
    public async Task<IActionResult> SaveTemplate([Bind(Prefix = "Input")] SmsTemplateInput input, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();

        // A missing name becomes an empty string before the uniqueness check.
        var name = input.Name?.Trim() ?? "";
        // The template's own id is excluded, so saving under an unchanged name is not a clash; a
        // new template has no id, so any same-named template clashes.
        var clash = await _db.SmsTemplates.AnyAsync(t => t.Name == name && t.Id != input.Id, ct);
        if (clash) ModelState.AddModelError("Input.Name", "A template with this name already exists.");
        if (!ModelState.IsValid)
        {
            var vm = await TemplatesModel(input, ct);
            return View("Templates", vm);
        }

        SmsTemplate t;
        if (input.Id != null)
        {
            // An id that no longer exists throws instead of silently creating a new template.
            t = await _db.SmsTemplates.FirstOrDefaultAsync(x => x.Id == input.Id, ct)
                ?? throw new KeyNotFoundException();
        }
        else
        {
            t = new SmsTemplate();
            _db.SmsTemplates.Add(t);
        }

        // A built-in template keeps its name (the system looks it up by it).
        if (!t.IsSystem) t.Name = name;
        // For a built-in template only the body changes; a new name is ignored, and the success
        // message shows the kept name.
        t.Body = input.Body.Trim();
        await _db.SaveChangesAsync(ct);

        TempData["Success"] = $"Template \"{t.Name}\" saved.";
        return RedirectToAction(nameof(Templates));
    }

    /// <summary>Deletes a template (a built-in one cannot be deleted).</summary>
    [HttpPost, HasPermission("Messaging.Manage")]
    public async Task<IActionResult> DeleteTemplate(int id, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();

        var t = await _db.SmsTemplates.FirstOrDefaultAsync(x => x.Id == id, ct);
        // An unknown id yields 404 rather than a redirect.
        if (t == null) return NotFound();
        // Built-in templates are never removed; the user is sent back with an error.
        if (t.IsSystem)
        {
            TempData["Error"] = "Built-in templates cannot be deleted; edit them instead.";
        }
        else
        {
            _db.SmsTemplates.Remove(t);
            await _db.SaveChangesAsync(ct);
            TempData["Success"] = $"Template \"{t.Name}\" deleted.";
        }
        return RedirectToAction(nameof(Templates));
    }

    /// <summary>The template list and (re)shown create/edit form.</summary>
    private async Task<SmsTemplatesViewModel> TemplatesModel(SmsTemplateInput input, CancellationToken ct)
    {
        // Shared by the Templates page and a failed SaveTemplate, so both show the same sorted
        // list beside the form.
        ViewData["Title"] = "SMS Templates";
        return new SmsTemplatesViewModel
        {
            Input = input,
            Templates = await _db.SmsTemplates.AsNoTracking().OrderBy(t => t.Name).ToListAsync(ct)
        };
    }
}
