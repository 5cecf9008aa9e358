/*
 * Wraps the Identity UserManager to create logins, reset passwords, change roles, toggle activity,
 * delete logins and report on them. Most outcomes come back as a Result carrying error
 * descriptions. Creation checks for a duplicate username and email before creating the user. It
 * then assigns the role and deletes the new user again if that step fails. Role and activity
 * changes also refresh the security stamp, which Identity uses to invalidate sign-ins issued
 * before the change.
 */
using LMS.Domain.Enums;
using LMS.Domain.Identity;

using Microsoft.AspNetCore.Identity;

namespace LMS.Web.Services;

public sealed class LoginService(UserManager<ApplicationUser> userManager)
{
    public async Task<Result> CreateAsync(string userName, string password, string fullName,
        string? email, int schoolId, UserType type, string role)
    {
        // The trimmed name is used for both the duplicate check and storage, so " alice " collides
        // with an existing "alice".
        userName = userName.Trim();
        if (await userManager.FindByNameAsync(userName) is not null)
        {
            return Result.Fail($"Username \"{userName}\" is already taken.");
        }

        // Email is optional: null or whitespace skips the uniqueness check and is stored as null.
        if (!string.IsNullOrWhiteSpace(email) && await userManager.FindByEmailAsync(email.Trim()) is not null)
        {
            return Result.Fail($"Email \"{email.Trim()}\" already belongs to another login.");
        }

        var user = new ApplicationUser
        {
            UserName = userName,
            Email = string.IsNullOrWhiteSpace(email) ? null : email.Trim(),
            EmailConfirmed = !string.IsNullOrWhiteSpace(email),
            FullName = fullName,
            SchoolId = schoolId,
            UserType = type,
            IsActive = true
        };
        var created = await userManager.CreateAsync(user, password);
        if (!created.Succeeded)
        {
            // Identity's own failures, such as password-policy violations, are passed through as
            // their descriptions, with no UserId.
            return new Result(false, null, [.. created.Errors.Select(e => e.Description)]);
        }

        var roleResult = await userManager.AddToRoleAsync(user, role);
        if (!roleResult.Succeeded)
        {
            // Removes the just-created user so that a role failure does not leave a login without
            // a role.
            await userManager.DeleteAsync(user);
            return new Result(false, null, [.. roleResult.Errors.Select(e => e.Description)]);
        }

        return new Result(true, user.Id, []);
    }

    /// <summary>Sets a new password and clears any lockout, so an officer recovering an account does
    /// not have to wait out a timeout.</summary>
    public async Task<Result> ResetPasswordAsync(string userId, string newPassword)
    {
        var user = await userManager.FindByIdAsync(userId);
        if (user is null)
        {
            return Result.Fail("Login not found.");
        }

        // The token is generated and consumed at once, so no email round trip is needed, while
        // ResetPasswordAsync still applies password validation.
        var token = await userManager.GeneratePasswordResetTokenAsync(user);
        var reset = await userManager.ResetPasswordAsync(user, token, newPassword);
        if (!reset.Succeeded)
        {
            return new Result(false, userId, [.. reset.Errors.Select(e => e.Description)]);
        }

        // A null lockout end means the account is not locked out.
        await userManager.SetLockoutEndDateAsync(user, null);
        await userManager.ResetAccessFailedCountAsync(user);
        return new Result(true, userId, []);
    }

    public async Task<Result> SetRoleAsync(string userId, string role)
    {
        var user = await userManager.FindByIdAsync(userId);
        if (user is null)
        {
            return Result.Fail("Login not found.");
        }

        var currentRoles = await userManager.GetRolesAsync(user);
        // This returns early only when the single current role is the requested one; a user
        // holding that role plus another goes through full replacement.
        if (currentRoles.Count == 1 && currentRoles[0] == role)
        {
            return new Result(true, userId, []);
        }

        await userManager.RemoveFromRolesAsync(user, currentRoles);
        var added = await userManager.AddToRoleAsync(user, role);
        await userManager.UpdateSecurityStampAsync(user);
        return added.Succeeded
            ? new Result(true, userId, [])
            : new Result(false, userId, [.. added.Errors.Select(e => e.Description)]);
    }

    public async Task SetActiveAsync(string userId, bool active)
    {
        // Both a null id and an unknown id return silently without changes.
        var user = userId is null ? null : await userManager.FindByIdAsync(userId);
        if (user is null)
        {
            return;
        }

        user.IsActive = active;
        await userManager.UpdateAsync(user);
        await userManager.UpdateSecurityStampAsync(user);
    }

    public async Task DeleteAsync(string userId)
    {
        var user = userId is null ? null : await userManager.FindByIdAsync(userId);
        if (user is not null)
        {
            await userManager.DeleteAsync(user);
        }
    }

    public async Task<Dictionary<string, (string UserName, bool Active, List<string> Roles)>> DescribeAsync(
        IEnumerable<string> userIds)
    {
        var ids = userIds.ToHashSet();
        var result = new Dictionary<string, (string, bool, List<string>)>();
        foreach (var u in userManager.Users.Where(u => ids.Contains(u.Id)).ToList())
        {
            // Ids with no matching user are simply absent from the dictionary, and duplicate input
            // ids collapse through the HashSet.
            result[u.Id] = (u.UserName!, u.IsActive, [.. await userManager.GetRolesAsync(u)]);
        }

        return result;
    }

    public sealed record Result(bool Succeeded, string? UserId, IReadOnlyList<string> Errors)
    {
        /// <summary>
        /// Failures built here never carry a UserId.
        /// </summary>
        public static Result Fail(params string[] errors) => new(false, null, errors);
    }
}
