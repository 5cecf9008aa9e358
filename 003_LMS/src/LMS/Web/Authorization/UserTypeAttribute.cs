using LMS.Domain.Enums;
using Microsoft.AspNetCore.Authorization;

namespace LMS.Web.Authorization;

/// <summary>
/// Declarative user-type gate. Apply at controller or action level:
///
///     [UserType(UserType.Teacher)]
///
/// Requires an authenticated principal whose <c>user_type</c> claim equals the
/// given type's name.
/// </summary>
public sealed class UserTypeAttribute : AuthorizeAttribute
{
    /// <summary>
    /// The enum name is taken from ToString, so renaming a UserType member changes the claim value
    /// it requires.
    /// </summary>
    public UserTypeAttribute(UserType type)
        : base(UserTypePolicy.Prefix + type.ToString())
    {
    }
}

/// <summary>
/// Builds the authorize policy for the "usertype:" scheme consumed by
/// <see cref="UserTypeAttribute"/>: an authenticated user whose "user_type" claim
/// equals the selected type.
/// </summary>
public static class UserTypePolicy
{
    public const string Prefix = "usertype:";

    /// <summary>
    /// The claim has to equal the type name exactly, as RequireClaim matches values with an ordinal
    /// comparison.
    /// </summary>
    public static AuthorizationPolicy Build(string type) =>
        new AuthorizationPolicyBuilder()
            .RequireAuthenticatedUser()
            .RequireClaim("user_type", new[] { type })
            .Build();
}
