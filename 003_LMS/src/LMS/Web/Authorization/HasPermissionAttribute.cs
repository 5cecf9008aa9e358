using Microsoft.AspNetCore.Authorization;

namespace LMS.Web.Authorization;

/// <summary>
/// Declarative feature guard. Apply to controllers or actions:
///
///     [HasPermission("Finance.Fees.Collect")]
///
/// it composes with the class-level [Authorize] — both must pass. Its name must
/// match what <see cref="PermissionPolicyProvider"/> expects: "perm:"+name.
/// It's an AuthorizeAttribute subclass rather than carrying the Policy property
/// so the dynamic-policy string can't be mistyped by a caller.
/// </summary>
public sealed class HasPermissionAttribute : AuthorizeAttribute
{
    /// <summary>
    /// The permission is appended verbatim, so an empty string yields the policy "perm:" with an
    /// empty requirement that only Admin satisfies.
    /// </summary>
    public HasPermissionAttribute(string permission)
        : base(PermissionPolicyProvider.Prefix + permission)
    {
    }
}
