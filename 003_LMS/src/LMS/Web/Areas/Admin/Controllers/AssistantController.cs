using System.ComponentModel.DataAnnotations;
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using LMS.Web.Authorization;
using LMS.Web.Services;
using LMS.Web.Services.Assistant;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

/// <summary>
/// Office AI Assistant — a chat the staff use to query students / approvals / attendance discipline
/// (read) and draft actions (returned as a confirmation card, executed only after the user taps
/// Confirm). The provider and key are the School's own settings (Build a Bot, not BYO).
/// Office-only (non-teacher staff).
/// </summary>
[Area("Admin")]
[HasPermission(PermissionCatalog.AiAssistantView)]
public class AssistantController : Controller
{
    private readonly IAppDbContext _db;
    private readonly AssistantService _assistant;
    private readonly AiChatClientFactory _ai;
    private readonly TeacherScope _teacherScope;

    public AssistantController(IAppDbContext db, AssistantService assistant, AiChatClientFactory factory, TeacherScope teacherScope)
    {
        _db = db; _assistant = assistant; _ai = factory; _teacherScope = teacherScope;
    }

    /// <summary>
    /// Only users whose teacher scope covers everything (office staff) get through. Teachers scoped
    /// to their own classes are refused even if they hold the permission attribute.
    /// </summary>
    private async Task<bool> OfficeOnly(CancellationToken ct) => (await _teacherScope.GetAsync(ct)).All;

    public async Task<IActionResult> Index(CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        ViewData["Title"] = "AI Assistant";
        var cfg = await _ai.GetConfigAsync(ct);
        // The label is shown only when an effective key exists, whether the School's own or the
        // server default. Otherwise the view gets null.
        ViewData["AiLabel"] = cfg is { HasKey: true } ? cfg.Label : null;
        ViewData["TokensThisMonth"] = await _assistant.TokensThisMonthAsync(ct);
        return View();
    }

    [HttpGet]
    public async Task<IActionResult> Conversations(CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        // Capped at the 50 most recently active chats. Older ones stay stored but are not listed.
        var list = await _assistant.MyConversations().AsNoTracking().OrderByDescending(c => c.LastMessageOn)
            .Take(50).Select(c => new { c.Id, c.Title, c.LastMessageOn }).ToListAsync(ct);
        return Json(list);
    }

    [HttpGet]
    public async Task<IActionResult> Conversation(int id, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        // Looking the conversation up through MyConversations makes another user's id yield 404
        // rather than revealing that it exists.
        var conv = await _assistant.MyConversations().AsNoTracking().FirstOrDefaultAsync(c => c.Id == id, ct);
        if (conv is null) return NotFound();
        // Messages are ordered by Id, meaning insertion order, not by any timestamp.
        var msgs = await _db.AiMessages.AsNoTracking().Where(m => m.ConversationId == id).OrderBy(m => m.Id).ToListAsync(ct);
        return Json(new { conv.Id, conv.Title, messages = msgs.Select(AssistantService.ToDto) });
    }

    /// <summary>Send a user message; runs the tool-calling loop and returns the persisted reply.</summary>
    [HttpPost]
    public async Task<IActionResult> Send([FromBody] SendInput input, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        if (!ModelState.IsValid) return BadRequest(new { error = "Type a message (up to 4000 characters)." });
        try
        {
            // A null ConversationId starts a new chat. AssistantException carries a message meant
            // for the user, so it is returned as a 400 instead of failing the request.
            var reply = await _assistant.SendAsync(input.ConversationId, input.Message, User, ct);
            return Json(reply);
        }
        catch (AssistantException ex) { return BadRequest(new { error = ex.Message }); }
    }

    /// <summary>Confirm or cancel a pending agent action.</summary>
    [HttpPost]
    public async Task<IActionResult> Resolve(int id, bool confirm, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        try
        {
            var resolved = await _assistant.ResolveActionAsync(id, confirm, User, ct);
            return Json(resolved);
        }
        catch (AssistantException ex) { return BadRequest(new { error = ex.Message }); }
    }

    [HttpPost]
    public async Task<IActionResult> Delete(int id, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        // This lookup is tracked, unlike the read paths, because Remove needs the attached entity.
        var conv = await _assistant.MyConversations().FirstOrDefaultAsync(c => c.Id == id, ct);
        if (conv is null) return NotFound();
        _db.AiConversations.Remove(conv);
        await _db.SaveChangesAsync(ct);
        return Json(new { ok = true });
    }

    // ---------- Settings (Manage) — the School's AI provider + key (Build a Bot, not BYO) ----------

    [HttpGet]
    [HasPermission(PermissionCatalog.AiAssistantManage)]
    public async Task<IActionResult> Settings(CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        ViewData["Title"] = "AI Assistant Settings";
        var st = await _db.SchoolSettings.AsNoTracking().FirstOrDefaultAsync(ct);
        var cfg = await _ai.GetConfigAsync(ct);
        ViewData["Effective"] = cfg is { HasKey: true } ? cfg.Label : null;
        return View(new AiSettingsInput
        {
            Provider = string.IsNullOrWhiteSpace(st?.AiProvider) ? "" : st!.AiProvider!,
            Model = st?.AiModel,
            HasSavedKey = !string.IsNullOrEmpty(st?.AiApiKey),
        });
    }

    [HttpPost]
    [HasPermission(PermissionCatalog.AiAssistantManage)]
    public async Task<IActionResult> Settings(AiSettingsInput input, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        var provider = AiChatClientFactory.Normalize(input.Provider);
        // Normalize returns null both for a blank input and for an unknown provider. Only a
        // non-blank input that fails to normalize is an error. A blank one is the deliberate
        // "clear" choice.
        if (!string.IsNullOrWhiteSpace(input.Provider) && provider is null) ModelState.AddModelError("Provider", "Choose a provider.");

        var st = await _db.SchoolSettings.FirstOrDefaultAsync(ct);
        // A chosen provider needs a key unless one is already saved.
        if (provider is not null && string.IsNullOrWhiteSpace(input.ApiKey) && string.IsNullOrEmpty(st?.AiApiKey))
            ModelState.AddModelError("ApiKey", "Enter the API key for this provider.");

        // On a failed save the page re-renders with the posted input, so HasSavedKey must be
        // recomputed from the stored row. The posted form never carries the key itself.
        if (!ModelState.IsValid)
        {
            ViewData["Title"] = "AI Assistant Settings";
            input.HasSavedKey = !string.IsNullOrEmpty(st?.AiApiKey);
            return View(input);
        }

        // Switching to a different provider with the key field left blank drops the saved key,
        // because a key from one provider is never valid for another. Only a newly typed key
        // survives a switch. Re-saving the same provider with a blank key keeps the stored one.
        if (st is null) _db.SchoolSettings.Add(st = new SchoolSetting());
        // Switching providers without a new key invalidates the old one (openai vs anthropic keys).
        if (provider is not null && st.AiProvider is not null && !string.Equals(st.AiProvider, provider, StringComparison.OrdinalIgnoreCase) && string.IsNullOrWhiteSpace(input.ApiKey))
            st.AiApiKey = null;
        st.AiProvider = provider;
        st.AiModel = string.IsNullOrWhiteSpace(input.Model) ? null : input.Model.Trim();
        if (!string.IsNullOrWhiteSpace(input.ApiKey)) st.AiApiKey = input.ApiKey.Trim();
        // No provider clears the School's settings, so the server default applies.
        if (provider is null) st.AiApiKey = null;

        await _db.SaveChangesAsync(ct);
        // When no model is saved, the message shows the provider's default model so the
        // confirmation matches what will actually be used.
        TempData["Success"] = provider is not null
            ? $"AI Assistant set to {provider} · {st.AiModel ?? AiOptions.DefaultModel(provider)}."
            : "School AI settings cleared (using the server default, if any).";
        return RedirectToAction(nameof(Settings));
    }

    /// <param name="ConversationId">null ⇒ start a new chat.</param>
    public sealed record SendInput([Required][MaxLength(4000)] string Message, int? ConversationId);

    /// <remarks>The API key is write-only: it's never rendered back (only HasSavedKey does), and a
    /// blank field on save means "keep the existing key".</remarks>
    public sealed class AiSettingsInput
    {
        public string? Provider { get; set; }
        [MaxLength(100)] public string? Model { get; set; }
        [MaxLength(500)] public string? ApiKey { get; set; }
        public bool HasSavedKey { get; set; }
    }
}
