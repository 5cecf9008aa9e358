using System.Security.Claims;
using LMS.Application.Abstractions;

namespace LMS.Web.Services;

/// <summary>Reads the signed-in user's identity from the HTTP context.</summary>
public sealed class CurrentUser : ICurrentUser
{
    private readonly IHttpContextAccessor _accessor;

    public CurrentUser(IHttpContextAccessor accessor) => _accessor = accessor;

    /// <summary>
    /// Null outside an HTTP request, e.g. in background work, so every member below then reports no
    /// user.
    /// </summary>
    private ClaimsPrincipal? Principal => _accessor.HttpContext?.User;

    public bool IsAuthenticated => Principal?.Identity?.IsAuthenticated ?? false;
    public string? UserId => Principal?.FindFirstValue(ClaimTypes.NameIdentifier);
    public string? UserName => Principal?.Identity?.Name;

    /// <summary>When set, overrides the school from the login claim.</summary>
    public int? SchoolOverride { get; set; }

    /// <summary>
    /// The override wins even for signed-out callers; otherwise the claim is used only when it
    /// parses as an int.
    /// </summary>
    public int? SchoolId =>
        SchoolOverride ?? (IsAuthenticated && int.TryParse(Principal?.FindFirstValue("school_id"), out var school) ? school : null);
}
