/*
 * Extends ASP.NET Core Identity's claims building so the signed-in principal carries the user's
 * school, full name and user type as extra claims, which land in the login cookie alongside the
 * standard ones.
 */
using LMS.Domain.Identity;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;

namespace LMS.Web.Services;

/// <summary>Adds school_id, full_name and user_type to the login cookie.</summary>
public sealed class AppClaimsPrincipalFactory : UserClaimsPrincipalFactory<ApplicationUser, ApplicationRole>
{
    public AppClaimsPrincipalFactory(
        UserManager<ApplicationUser> userManager,
        RoleManager<ApplicationRole> roleManager,
        IOptions<IdentityOptions> options)
        : base(userManager, roleManager, options)
    {
    }

    protected override async Task<System.Security.Claims.ClaimsIdentity> GenerateClaimsAsync(ApplicationUser user)
    {
        // The base factory supplies the standard identity claims, and the custom claims are
        // appended to that same identity.
        var identity = await base.GenerateClaimsAsync(user);

        // A user with no school gets no school_id claim at all, rather than an empty one.
        if (user.SchoolId is { } schoolId)
        {
            identity.AddClaim(new System.Security.Claims.Claim("school_id", schoolId.ToString()));
        }

        identity.AddClaim(new System.Security.Claims.Claim("full_name", user.FullName));
        identity.AddClaim(new System.Security.Claims.Claim("user_type", user.UserType.ToString()));
        return identity;
    }
}
