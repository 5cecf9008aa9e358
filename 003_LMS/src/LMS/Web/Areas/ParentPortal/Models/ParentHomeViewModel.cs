using LMS.Domain.Entities;

namespace LMS.Web.Areas.ParentPortal.Models;

/// <summary>
/// Data for the parent home page, holding the family, a card per child and a count of unread
/// messages.
/// </summary>
public sealed class ParentHomeViewModel
{
    public Family Family { get; set; } = null!;
    /// <summary>
    /// Starts empty, so a family with no children still gives the view an empty list and never
    /// null.
    /// </summary>
    public List<ChildCard> Children { get; set; } = new();
    public decimal TotalBalance { get; set; }
    public int UnreadMessages { get; set; }
}
