using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Options;

namespace LMS.Web.Authorization;

/// <summary>
/// Fine-grained feature authorization via standard ASP.NET Core policies.
///
/// A controller/action declares exactly what it requires:
///     [HasPermission("Finance.Fees.Collect")]
///
/// Mechanics:
/// - The cookie principal carries one <c>permission</c> claim per feature the user has.
/// - <see cref="Prefix"/> + permission name forms the policy name; this provider builds
///   and returns that policy on demand — the standard way to express dynamic
///   policies without registering each one.
/// - Policy names starting with "usertype:" are built by <see cref="UserTypePolicy"/>.
/// - <see cref="PermissionHandler"/> succeeds the requirement when the claim is present
///   OR the user holds the Admin role. Admin is therefore granted every
///   permission even when individual claims are absent.
/// </summary>
public sealed class PermissionPolicyProvider : DefaultAuthorizationPolicyProvider
{
    /// <summary>Policy-name prefix, e.g. "perm:Finance.Fees.Collect".</summary>
    public const string Prefix = "perm:";

    public PermissionPolicyProvider(IOptions<AuthorizationOptions> options) : base(options)
    {
    }

    public override async Task<AuthorizationPolicy?> GetPolicyAsync(string policyName)
    {
        // User-type policies are checked first, so a "usertype:" name never reaches the base
        // provider or the permission branch.
        if (policyName.StartsWith(UserTypePolicy.Prefix, StringComparison.Ordinal))
            return UserTypePolicy.Build(policyName[UserTypePolicy.Prefix.Length..]);

        // Names without either prefix fall back to the base provider, which covers the default and
        // registered policies.
        if (!policyName.StartsWith(Prefix, StringComparison.Ordinal))
            return await base.GetPolicyAsync(policyName);

        // A fresh policy is built on every call, so the permission name needs no registration
        // beforehand.
        return new AuthorizationPolicyBuilder()
            .RequireAuthenticatedUser()
            .AddRequirements(new PermissionRequirement(policyName[Prefix.Length..]))
            .Build();
    }
}

/// <summary>Satisfied when the actor holds the named permission, or is an Admin.</summary>
public sealed class PermissionHandler : AuthorizationHandler<PermissionRequirement>
{
    protected override Task HandleRequirementAsync(
        AuthorizationHandlerContext context, PermissionRequirement requirement)
    {
        // Permission matching uses the exact claim value, so "Finance.Fees.Collect" and
        // "finance.fees.collect" are different permissions.
        if (context.User.IsInRole("Admin")
            || context.User.HasClaim("permission", requirement.Permission))
        {
            // The handler never calls Fail, so other handlers for the same requirement can still
            // succeed.
            context.Succeed(requirement);
        }

        return Task.CompletedTask;
    }
}
