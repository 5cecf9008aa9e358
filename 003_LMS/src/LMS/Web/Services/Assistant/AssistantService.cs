/*
 * Handles one turn of an admin chat assistant. It validates the text, loads or creates the
 * signed-in user's conversation and saves the user message. It then sends a system prompt, recent
 * history and a tool set to a chat client, and saves the reply together with any charts or drafted
 * SMS that the tools recorded in a per-call AssistantTurn. A drafted SMS is stored as Pending and
 * goes out only when ResolveActionAsync is later called with confirm true, which checks
 * permissions again and fetches fresh recipients. Conversation and message lookups are scoped to
 * the current user, while the monthly token total covers every assistant message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.AI;
using Microsoft.Extensions.Logging;
using ChatMessage = Microsoft.Extensions.AI.ChatMessage;

namespace LMS.Web.Services.Assistant;

/// <summary>Drives the admin AI assistant chat: builds the prompt, runs the tool loop and persists the conversation.</summary>
public sealed class AssistantService
{
    private readonly IAppDbContext db;
    private readonly ICurrentUser user;
    private readonly ISchoolContext school;
    private readonly AiChatClientFactory factory;
    private readonly SmsBroadcaster broadcaster;
    private readonly AiOptions options;
    private readonly Microsoft.Extensions.Logging.ILogger<AssistantService> logger;
    /// <summary>
    /// Caps how many earlier messages are replayed to the model; the newest ones are taken, then
    /// put back in oldest-first order.
    /// </summary>
    private const int HistoryMessages = 20;

    public AssistantService(IAppDbContext db, ICurrentUser currentUser, ISchoolContext schoolContext,
        AiChatClientFactory factory, SmsBroadcaster broadcaster, AiOptions options,
        Microsoft.Extensions.Logging.ILogger<AssistantService> logger)
    {
        this.db = db;
        this.user = currentUser;
        this.school = schoolContext;
        this.factory = factory;
        this.broadcaster = broadcaster;
        this.options = options;
        this.logger = logger;
    }

    /// <summary>
    /// Throws instead of returning null, so any query built on it fails when nobody is signed in;
    /// it is read again on each access.
    /// </summary>
    private string UserId => this.user.UserId ?? throw new InvalidOperationException("Not signed in.");

    // ----- Conversations -------------------------------------------------

    public IQueryable<AiConversation> MyConversations() => this.db.AiConversations.Where(c => c.UserId == this.UserId);

   /// <summary>Sends one user message in <paramref name="conversationId"/> (null = new chat) and returns the assistant reply.</summary>
   public async Task<AssistantReply> SendAsync(int? conversationId, string text,
        ClaimsPrincipal user, CancellationToken ct)
    {
        // Trimming first means whitespace-only input counts as empty, and the 4000-character limit
        // applies to the trimmed text.
        text = text.Trim();
        if (text.Length == 0)
            throw new AssistantException("Type a message first.");
        if (text.Length > 4000)
            throw new AssistantException("That message is too long (4000 characters max).");

        // A missing config or key stops the call before anything is written to the database.
        var config = await this.factory.GetConfigAsync(ct);
        if (config == null || !config.HasKey)
            throw new AssistantException("Adam isn't set up yet. An administrator needs to choose an AI provider and enter an API key under AI Assistant → Settings.");

        // Conversation + user message.
        AiConversation conv;
        if (conversationId.HasValue)
        {
            var id = conversationId.Value;
            // Looking up through MyConversations means an id owned by another user reads as not
            // found.
            conv = await this.MyConversations().FirstOrDefaultAsync(c => c.Id == id, ct)
                ?? throw new AssistantException("Conversation not found.");
        }
        else
        {
            // The new conversation keeps Id 0 until saved, which the history query below relies on
            // to skip loading.
            conv = new AiConversation { UserId = UserId, Title = TitleFrom(text), LastMessageOn = DateTime.UtcNow };
            this.db.AiConversations.Add(conv);
        }

        // History is read before the new message is saved, so it never contains the current text,
        // which is appended separately. Descending take then ascending order keeps the latest
        // messages: with Ids 1 to 30, messages 11 to 30 are replayed.
        var history = conv.Id == 0 ? new List<AiMessage>() : await this.db.AiMessages
            .AsNoTracking().Where(m => m.ConversationId == conv.Id)
            .OrderByDescending(m => m.Id).Take(HistoryMessages).OrderBy(m => m.Id).ToListAsync(ct);

        var now = DateTime.UtcNow;
        this.db.AiMessages.Add(new AiMessage { Conversation = conv, Role = AiMessageRole.User, Content = text, SentOn = now });
        conv.LastMessageOn = now;
        // Saving here assigns the conversation Id and keeps the user message even if the model
        // call below fails.
        await this.db.SaveChangesAsync(ct);

        // Build the chat for the model.
        var cur = new List<ChatMessage> { new(ChatRole.System, await this.SystemPromptAsync(user, ct)) };
        // HistoryText adds short notes about earlier charts and drafts, since their JSON is not
        // replayed.
        foreach (var m in history)
            cur.Add(new ChatMessage(m.Role == AiMessageRole.User ? ChatRole.User : ChatRole.Assistant, HistoryText(m)));
        cur.Add(new ChatMessage(ChatRole.User, text));

        // Tools write their charts and drafted action into this object during the single
        // GetResponseAsync call; a fresh one per call keeps earlier turns out.
        var turn = new AssistantTurn();
        // Tool permissions are checked against the ClaimsPrincipal passed in, not against
        // ICurrentUser.
        var chatTools = new AssistantTools(this.db, this.broadcaster, turn, p => Can(user, p)).Build();
        var chatOptions = new ChatOptions
        {
            Tools = chatTools,
            MaxOutputTokens = this.options.MaxOutputTokens,
            ToolMode = ChatToolMode.Auto,
        };

        ChatResponse response;
        try
        {
            // The client is created from the stored config for each call and disposed when the
            // block ends.
            using var client = this.factory.Create(config);
            response = await client.GetResponseAsync(cur, chatOptions, ct);
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown as is, so it is neither logged nor turned into a friendly
            // message.
            throw;
        }
        catch (Exception ex)
        {
            this.logger.LogError(ex, "AI assistant call failed ({Provider} {Model})", config.Provider, config.Model);
            // The provider and model are logged, and the user sees only the friendly text; the
            // user message saved earlier stays in the conversation.
            throw new AssistantException(FriendlyError(ex));
        }

        var reply = response.Text?.Trim();
        // For an empty reply, a drafted action wins over charts: an action gives the confirm
        // prompt, charts alone give "Here you go.", and nothing at all gives the apology.
        if (string.IsNullOrEmpty(reply))
            reply = turn.Action is null
                ? (turn.Charts.Count > 0 ? "Here you go." : "Sorry, I couldn't produce an answer. Please try rephrasing.")
                : "I've prepared the message below. Review it and press **Confirm & send**.";

        // Token counts fall back to 0 when the response has no usage. Only a message with a draft
        // gets Pending, the one status ResolveActionAsync accepts.
        var assistantMsg = new AiMessage
        {
            Conversation = conv,
            Role = AiMessageRole.Assistant,
            Content = reply,
            SentOn = DateTime.UtcNow,
            Model = config.Label,
            InputTokens = response.Usage?.InputTokenCount ?? 0,
            OutputTokens = response.Usage?.OutputTokenCount ?? 0,
            ChartsJson = turn.Charts.Count > 0 ? AssistantTools.Serialize(turn.Charts) : null,
            ActionJson = turn.Action is null ? null : AssistantTools.Serialize(turn.Action),
            ActionStatus = turn.Action is null ? AiActionStatus.None : AiActionStatus.Pending,
        };
        this.db.AiMessages.Add(assistantMsg);
        conv.LastMessageOn = assistantMsg.SentOn;
        await this.db.SaveChangesAsync(ct);

        // conv.Id is set by now because the first save ran before the model call.
        return new AssistantReply(conv.Id, conv.Title, ToDto(assistantMsg));
    }

    // ----- Sending an approved SMS action ----------------------------------

   /// <summary>Confirms (or cancels) the pending SMS action attached to a message.</summary>
   public async Task<AssistantMessageDto> ResolveActionAsync(int messageId, bool confirm, ClaimsPrincipal user, CancellationToken ct)
    {
        // Filtering on the conversation owner makes another user's message read as not found.
        var msg = await this.db.AiMessages.Include(m => m.Conversation)
            .FirstOrDefaultAsync(m => m.Id == messageId && m.Conversation.UserId == this.UserId, ct)
            ?? throw new AssistantException("Message not found.");
        // Both confirming and cancelling need Pending, so a second call for a handled action is
        // refused.
        if (msg.ActionStatus != AiActionStatus.Pending)
            throw new AssistantException("This action has already been handled.");
        var action = AssistantTools.Deserialize<AssistantSmsAction>(msg.ActionJson) ?? throw new AssistantException("Nothing to confirm.");

        // Cancelling needs no SMS permission; it only records the outcome.
        if (!confirm)
        {
            msg.ActionStatus = AiActionStatus.Cancelled;
            msg.ActionResult = "Cancelled. Nothing was sent.";
            await this.db.SaveChangesAsync(ct);
            return ToDto(msg);
        }

        // Messaging.Manage is always required, and fee reminders also need Fees.View; the Admin
        // role passes both through Can.
        if (!Can(user, "Messaging.Manage") ||
            (action.Kind == "fee_reminders" && !Can(user, "Fees.View")))
            throw new AssistantException("You don't have permission to send SMS.");

        // Recipients are fetched now, not when drafted, so the list can differ from the draft. Fee
        // reminders use class defaulters; otherwise "staff" gives staff, "class" gives that
        // class's students, and any other audience gives students with a null class.
        var recipients = action.Kind == "fee_reminders"
            ? await this.broadcaster.FeeDefaultersAsync(action.ClassId, ct)
            : action.Audience == "staff" ? await this.broadcaster.StaffAsync(ct)
                : await this.broadcaster.StudentsAsync(action.Audience == "class" ? action.ClassId : null, ct);
        // Throwing here leaves the status Pending, so the user can retry or cancel.
        if (recipients.Count == 0)
            throw new AssistantException("No recipients with a mobile number any more; nothing was sent.");

        var (sent, failed) = await this.broadcaster.SendAllAsync(recipients, action.Message,
            action.Kind == "fee_reminders" ? "FeeReminder" : "AiAssistant", ct);
        // Partial success counts as Done; Failed is used only when nothing went out, e.g. 3 sent
        // and 2 failed gives Done.
        msg.ActionStatus = failed == 0 ? AiActionStatus.Done : sent == 0 ? AiActionStatus.Failed : AiActionStatus.Done;
        // With 3 sent and 2 failed this reads "3 SMS sent via <provider>, 2 failed (see the SMS
        // log)."; with none failed it ends after the provider name.
        msg.ActionResult = $"{sent} SMS sent via {this.broadcaster.ProviderName}" + (failed > 0 ? $", {failed} failed (see the SMS log)." : ".");
        await this.db.SaveChangesAsync(ct);
        return ToDto(msg);
    }

    // ----- Usage ---------------------------------------------------------

    public async Task<long> TokensThisMonthAsync(CancellationToken ct)
    {
        var now = DateTime.UtcNow;
        // Midnight UTC on the 1st of the current UTC month, e.g. a call on the 17th at 09:00 UTC
        // counts from the 1st at 00:00 UTC.
        var start = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc);
        // Only assistant messages carry token counts. The query is not filtered by user, and the
        // two columns are summed in memory after loading.
        var rows = await this.db.AiMessages.AsNoTracking()
            .Where(m => m.SentOn >= start && m.Role == AiMessageRole.Assistant)
            .Select(m => new { m.InputTokens, m.OutputTokens }).ToListAsync(ct);
        return rows.Sum(r => r.InputTokens + r.OutputTokens);
    }

    // ----- Helpers -------------------------------------------------------

    public static AssistantMessageDto ToDto(AiMessage m) => new(
        m.Id,
        m.Role == AiMessageRole.User ? "user" : "assistant",
        m.Content,
        m.SentOn,
        AssistantTools.Deserialize<List<AssistantChart>>(m.ChartsJson) ?? new List<AssistantChart>(),
        AssistantTools.Deserialize<AssistantSmsAction>(m.ActionJson),
        m.ActionStatus.ToString(),
        m.ActionResult);

    /// <summary>
    /// The Admin role passes every check; anyone else needs a "permission" claim with exactly this
    /// value.
    /// </summary>
    public static bool Can(ClaimsPrincipal user, string permission)
        => user.IsInRole("Admin") || user.HasClaim("permission", permission);

    private async Task<string> SystemPromptAsync(ClaimsPrincipal user, CancellationToken ct)
    {
        // The prompt is rebuilt for every message, so changes to branding take effect on the next
        // turn.
        var branding = await this.school.GetBrandingAsync(ct);
        // The name falls back from the full_name claim to the identity name and then to "the
        // user".
        var name = user.FindFirst("full_name")?.Value ?? user.Identity?.Name ?? "the user";
        return $@"You are Adam, the AI assistant inside the school management system (LMS) of ""{branding.SchoolName}"".
You are talking to {name}, a staff member using the admin panel. Today is {DateTime.Today:dddd, dd MMMM yyyy}. Money is in {branding.CurrencySymbol}.

How to work:
- Answer questions about the school with the tools. Never guess or invent numbers, names or dates; if a tool doesn't give you the data, say so.
- When the user asks for a report, trend or comparison, fetch the data and call show_chart (one to three charts), then give a short written summary of what stands out.
- To message students' guardians or staff, use draft_sms; for pending-fee reminders use draft_fee_reminders. These only prepare a draft. The user must press ""Confirm & send"" under your reply, so never claim a message was sent.
- If a tool isn't available, the user doesn't have permission for that module. Say so politely.
- Keep replies concise and friendly. Use Markdown: short paragraphs, bullet lists, and small tables only when helpful. Format money like {branding.CurrencySymbol} 12,500.
- Refer to people by name and registration number; don't reveal phone numbers.
- Your replies may be read aloud, so lead with the answer.";
    }

    private static string HistoryText(AiMessage m)
    {
        var text = m.Content;
        // The bracketed notes tell the model how an earlier draft ended, e.g. "[Draft SMS action:
        // Cancelled - Cancelled. Nothing was sent.]".
        if (m.ActionJson is not null)
            text += $"\n\n[Draft SMS action: {m.ActionStatus}{(m.ActionResult is null ? "" : " - " + m.ActionResult)}]";
        if (m.ChartsJson is not null)
            text += "\n\n[Charts were shown with this reply.]";
        return text;
    }

    private static string TitleFrom(string text)
    {
        // Only the first line is used. Anything over 60 characters becomes its first 57
        // characters, trailing spaces removed, plus an ellipsis, so an 80-character line gives at
        // most 58 characters.
        var first = text.Split('\n')[0].Trim();
        return first.Length <= 60 ? first : first[..57].TrimEnd() + "…";
    }

    private static string FriendlyError(Exception ex)
    {
        var msg = ex.Message;
        // Errors are matched on message text in order, so a message that hits both the key checks
        // and the rate checks gets the API key text.
        if (msg.Contains("401") || msg.Contains("authentication", StringComparison.OrdinalIgnoreCase) ||
            msg.Contains("api key", StringComparison.OrdinalIgnoreCase) || msg.Contains("x-api-key", StringComparison.OrdinalIgnoreCase))
            return "The AI provider rejected the API key. Check it under AI Assistant → Settings.";
        if (msg.Contains("429") || msg.Contains("rate", StringComparison.OrdinalIgnoreCase))
            return "The AI provider is busy or the usage limit was reached. Please try again in a minute.";
        if (msg.Contains("model", StringComparison.OrdinalIgnoreCase) &&
            (msg.Contains("404") || msg.Contains("not found", StringComparison.OrdinalIgnoreCase)))
            return "The configured AI model wasn't found. Check the model name under AI Assistant → Settings.";
        // The exception type is checked only when no text pattern matched.
        if (ex is HttpRequestException or TaskCanceledException)
            return "Couldn't reach the AI provider. Check the internet connection and try again.";
        return "Adam ran into a problem answering that. Please try again.";
    }
}

/// <summary>
/// Each series gives one value per entry in Labels, in the same order.
/// </summary>
public sealed record AssistantChart(string Title, string Type,
    System.Collections.Generic.IReadOnlyList<string> Labels,
    System.Collections.Generic.IReadOnlyList<ChartSeries> Series);

public sealed record ChartSeries(
    [property: System.ComponentModel.Description("Legend name of the series, e.g. \"Collected\"")] string Name,
    [property: System.ComponentModel.Description("One number per label, same order as labels")] double[] Values);
