/*
 * Models for the admin messaging page: a conversation list, the open thread, the current user's id
 * and contact search results.
 */
using System.ComponentModel.DataAnnotations;
using LMS.Domain.Entities;

namespace LMS.Web.Areas.Admin.Models;

public sealed class ConversationItem
{
    public int Id { get; set; }
    /// <summary>
    /// OtherName and OtherSub hold display text; OtherUserId starts empty.
    /// </summary>
    public string OtherUserId { get; set; } = string.Empty;
    public string OtherName { get; set; } = string.Empty;
    public string OtherSub { get; set; } = string.Empty;
    public string? Preview { get; set; }
    /// <summary>
    /// DateTime carries no fixed Kind here, so local or UTC comes from whatever fills it.
    /// </summary>
    public DateTime LastOn { get; set; }
    public int Unread { get; set; }
}

public sealed class MessagesViewModel
{
    public List<ConversationItem> Conversations { get; set; } = [];
    public ConversationItem? Open { get; set; }
    public List<ChatMessage> Thread { get; set; } = [];
    /// <summary>
    /// Starts empty; the view can compare it with message senders.
    /// </summary>
    public string MyUserId { get; set; } = string.Empty;
    public List<ContactItem> Contacts { get; set; } = [];
    public string? Q { get; set; }
}

/// <summary>A person found by the contact search.</summary>
public sealed class ContactItem
{
    public string UserId { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Sub { get; set; } = string.Empty;
}
