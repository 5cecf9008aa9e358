using LMS.Domain.Enums;

namespace LMS.Web.Services;

/// <param name="Phase">Populated when a phase retires a capability; the entry then stays in the rail
/// but is not available.</param>
public sealed record NavLink(string Title, string? Controller, string Action = "Index",
    int? Phase = null, bool OfficeOnly = false, bool Manage = false)
{
    /// <summary>
    /// A link needs a controller to route to and no retiring phase.
    /// </summary>
    public bool IsAvailable => Controller is not null && Phase is null;
}

public sealed record NavGroup(string Title, string Icon, string Module, IReadOnlyList<NavLink> Links,
    int? Phase = null, string Area = "Admin");
