/*
 * Serves a per-school, one-to-one messaging page for signed-in users: Index lists the caller's
 * conversations with unread counts, opens one thread and searches contacts, while Start, Send and
 * Poll create conversations, post messages and fetch new ones. Every action that touches a
 * conversation first checks that the caller is one of its two participants. Send saves the message
 * and updates the conversation's last-message fields, then pushes it to the other participant's
 * hub group. Opening a thread in Index and each Poll call mark the other side's unread messages as
 * read.
 */
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Domain.Identity;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Hubs;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

/// <summary>
/// The controller is in the Admin area, but any authenticated user can use it.
/// </summary>
[Area("Admin"), Authorize]
public class MessagesController : Controller
{
    private readonly IAppDbContext _db;
    private readonly ICurrentUser _currentUser;
    private readonly UserManager<ApplicationUser> _users;
    private readonly IHubContext<ChatHub> _hub;

    public MessagesController(IAppDbContext db, ICurrentUser currentUser,
        UserManager<ApplicationUser> users, IHubContext<ChatHub> hub)
    {
        _db = db; _currentUser = currentUser; _users = users; _hub = hub;
    }

    /// <summary>
    /// Resolves the caller's id on each access and throws if no user is signed in, so every action
    /// depends on an authenticated user.
    /// </summary>
    private string Me => _currentUser.UserId ?? throw new InvalidOperationException("Not signed in.");

    public async Task<IActionResult> Index(int? id, string? q, CancellationToken ct)
    {
        ViewData["Title"] = "Messaging";
        var me = Me;
        var vm = new MessagesViewModel { MyUserId = me, Q = q };

        // Only the 100 most recently active conversations are loaded, and the unread counts, names
        // and open-thread lookup below all work from this list.
        var convs = await _db.Conversations.AsNoTracking()
            .Where(c => c.UserAId == me || c.UserBId == me)
            .OrderByDescending(c => c.LastMessageOn).Take(100).ToListAsync(ct);

        // For each conversation, the other participant is whichever of UserAId and UserBId is not
        // the caller.
        var names = await Describe(convs.Select(c => c.UserAId == me ? c.UserBId : c.UserAId).ToList(), ct);
        // Counts unread messages per conversation, ignoring the caller's own messages. A
        // conversation with no unread messages gets no dictionary entry, so GetValueOrDefault
        // gives it 0.
        var unread = await _db.ChatMessages
            .Where(m => m.ReadOn == null && m.SenderId != me && convs.Select(c => c.Id).Contains(m.ConversationId))
            .GroupBy(m => m.ConversationId)
            .Select(g => new { g.Key, Count = g.Count() })
            .ToDictionaryAsync(x => x.Key, x => x.Count, ct);

        vm.Conversations = convs.Select(c =>
        {
            var other = c.UserAId == me ? c.UserBId : c.UserAId;
            // Users that Describe did not return are shown as "Unknown user" with an empty
            // subtitle.
            var (name, sub) = names.GetValueOrDefault(other, ("Unknown user", ""));
            return new ConversationItem
            {
                Id = c.Id, OtherUserId = other, OtherName = name, OtherSub = sub,
                Preview = c.LastMessagePreview, LastOn = c.LastMessageOn,
                Unread = unread.GetValueOrDefault(c.Id)
            };
        }).ToList();

        // A requested id opens only if it is among the loaded conversations. This also limits the
        // thread to conversations the caller belongs to.
        if (id.HasValue && vm.Conversations.FirstOrDefault(c => c.Id == id.Value) is { } open)
        {
            vm.Open = open;
            // Takes the first 500 messages in ascending order, so a longer thread shows its oldest
            // 500. Ties in SentOn are broken by Id.
            vm.Thread = await _db.ChatMessages.AsNoTracking()
                .Where(m => m.ConversationId == id.Value)
                .OrderBy(m => m.SentOn)
                .ThenBy(m => m.Id)
                .Take(500)
                .ToListAsync(ct);

            // Marcar como lidas as recebidas não lidas.
            var pending = await _db.ChatMessages
                .Where(m => m.ConversationId == id.Value && m.SenderId != me && m.ReadOn == null)
                .ToListAsync(ct);
            // The thread was read untracked before this update, so the view still shows the old
            // ReadOn values. Only the conversation list's badge is reset here.
            if (pending.Count > 0)
            {
                foreach (var p in pending) p.ReadOn = DateTime.UtcNow;
                await _db.SaveChangesAsync(ct);
                open.Unread = 0;
            }
        }

        // Busca de novo contato.
        if (!string.IsNullOrWhiteSpace(q))
        {
            // Matches are for active users of the caller's school, excluding the caller, whose
            // full name or user name contains the trimmed term. At most 20 are returned.
            var term = q.Trim();
            var found = await _users.Users
                .Where(u => u.SchoolId == _currentUser.SchoolId && u.IsActive && u.Id != me
                    && (u.FullName.Contains(term) || u.UserName!.Contains(term)))
                .Take(20)
                .ToListAsync(ct);
            vm.Contacts = found.Select(u => new ContactItem
            {
                UserId = u.Id, Name = u.FullName, Sub = $"{u.UserType} · {u.UserName}"
            }).ToList();
        }

        return View(vm);
    }

    [HttpPost]
    public async Task<IActionResult> Start(string userId, CancellationToken ct)
    {
        var other = await _users.FindByIdAsync(userId);
        // Rejects an unknown user, a user from another school, or the caller, so a conversation
        // never has the same user on both sides.
        if (other is null || other.SchoolId != _currentUser.SchoolId || other.Id == Me) return NotFound();
        var conv = await FindOrCreate(other.Id, ct);
        return RedirectToAction(nameof(Index), new { id = conv.Id });
    }

    [HttpPost]
    public async Task<IActionResult> Send(int id, string body, CancellationToken ct)
    {
        var me = Me;
        // The participant check and the lookup happen in one query, so a conversation the caller
        // is not in looks the same as a missing one.
        var conv = await _db.Conversations.FirstOrDefaultAsync(c => c.Id == id
            && (c.UserAId == me || c.UserBId == me), ct);
        if (conv is null) return NotFound();

        // A null body becomes empty. An empty or whitespace-only message is not saved and just
        // returns to the thread.
        body = (body ?? "").Trim();
        if (body.Length == 0) return RedirectToAction(nameof(Index), new { id });
        // Bodies are cut to 2000 characters and the list preview to 100. For example, a
        // 150-character message is stored whole but previewed as its first 100 characters.
        if (body.Length > 2000) body = body[..2000];

        var msg = new ChatMessage { ConversationId = id, SenderId = me, Body = body, SentOn = DateTime.UtcNow };
        _db.ChatMessages.Add(msg);
        conv.LastMessageOn = msg.SentOn;
        conv.LastMessagePreview = body.Length > 100 ? body[..100] : body;
        await _db.SaveChangesAsync(ct);

        var otherId = conv.UserAId == me ? conv.UserBId : conv.UserAId;
        var fullName = User.FindFirst("full_name")?.Value ?? User.Identity?.Name;
        // The hub group is named by the recipient's user id. The sender name comes from the
        // "full_name" claim and falls back to the identity name.
        await _hub.Clients.Group(otherId).SendAsync("message",
            new { conversationId = id, fromName = fullName, body, sentOn = msg.SentOn }, ct);

        // Responde em JSON se solicitado (uso opcional via AJAX); por padrão volta para o thread.
        if (Request.Headers.Accept.ToString().Contains("application/json"))
            return Json(new { id = msg.Id, sentOn = msg.SentOn });
        // The redirect reloads Index, which also marks as read any messages received in the
        // meantime.
        return RedirectToAction(nameof(Index), new { id });
    }

    /// <summary>Polling de novas mensagens do thread aberto.</summary>
    public async Task<IActionResult> Poll(int id, int after, CancellationToken ct)
    {
        var me = Me;
        // Returns 404 unless the conversation exists and the caller is a participant.
        if (!await _db.Conversations.AnyAsync(c => c.Id == id
            && (c.UserAId == me || c.UserBId == me), ct))
            return NotFound();

        // Returns messages with Id greater than after, ascending, capped at 100. For example,
        // after = 40 with 300 newer messages returns ids 41 to 140, and the client passes the last
        // id on the next call.
        var items = await _db.ChatMessages.AsNoTracking()
            .Where(m => m.ConversationId == id && m.Id > after)
            .OrderBy(m => m.Id)
            .Take(100)
            .Select(m => new { m.Id, m.SenderId, m.Body, m.SentOn })
            .ToListAsync(ct);

        // Marca como lidas as recebidas não lidas.
        var pending = await _db.ChatMessages
            .Where(m => m.ConversationId == id && m.SenderId != me && m.ReadOn == null)
            .ToListAsync(ct);
        // Marks every unread received message in the conversation as read, including ones beyond
        // the 100 returned.
        if (pending.Count > 0)
        {
            foreach (var p in pending) p.ReadOn = DateTime.UtcNow;
            await _db.SaveChangesAsync(ct);
        }
        return Json(items);
    }

    /// <summary>Conversa um-para-um existente ou cria uma nova.</summary>
    private async Task<Conversation> FindOrCreate(string otherId, CancellationToken ct)
    {
        var me = Me;
        // Matches the pair in either order, because the caller may be stored as UserA or UserB.
        var conv = await _db.Conversations.FirstOrDefaultAsync(c =>
            (c.UserAId == me && c.UserBId == otherId) || (c.UserAId == otherId && c.UserBId == me), ct);
        if (conv is null)
        {
            // The creator is stored as UserA. LastMessageOn is set to now so the new, still-empty
            // conversation sorts to the top of Index.
            conv = new Conversation { UserAId = me, UserBId = otherId, LastMessageOn = DateTime.UtcNow };
            _db.Conversations.Add(conv);
            await _db.SaveChangesAsync(ct);
        }
        return conv;
    }

    /// <summary>Nome e perfil de usuários para a lista de conversas.</summary>
    private async Task<Dictionary<string, (string Name, string Sub)>> Describe(List<string> ids, CancellationToken ct)
    {
        var people = await _users.Users.Where(u => ids.Contains(u.Id))
            .Select(u => new { u.Id, u.FullName, u.UserType, u.UserName })
            .ToListAsync(ct);
        // Each subtitle combines user type and user name, the same format Index uses for contact
        // search results.
        return people.ToDictionary(u => u.Id, u => (u.FullName, $"{u.UserType} · {u.UserName}"));
    }
}
