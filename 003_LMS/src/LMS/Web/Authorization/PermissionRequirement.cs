using Microsoft.AspNetCore.Authorization;

namespace LMS.Web.Authorization;

/// <summary>
/// An authorization requirement identifying one permission by its dotted name,
/// e.g. <c>Finance.Fees.Collect</c>. Evaluated by <see cref="PermissionHandler"/>.
/// </summary>
public sealed class PermissionRequirement : IAuthorizationRequirement
{
    /// <summary>
    /// The name is stored exactly as given and compared against the permission claim value.
    /// </summary>
    public PermissionRequirement(string permission) => Permission = permission;

    public string Permission { get; }
}
