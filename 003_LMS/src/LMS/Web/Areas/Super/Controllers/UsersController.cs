/*
 * Lets super-admins list platform logins and change them. Index loads rows and a total from
 * SuperData and renders them with the search text and user-type filter. Each POST action changes
 * one account through ASP.NET Core Identity or LoginService. It then reports the outcome in
 * TempData under "Success" or "Error" and redirects back to Index, so a refresh does not repeat
 * the post.
 */
using LMS.Domain.Enums;
using LMS.Domain.Identity;
using LMS.Web.Areas.Super.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;

namespace LMS.Web.Areas.Super.Controllers;

/// <summary>Manages the platform's login accounts.</summary>
[Area("Super")]
[UserType(UserType.SuperAdmin)]
public sealed class UsersController(
    SuperData data,
    LoginService logins,
    UserManager<ApplicationUser> users) : Controller
{
    private readonly SuperData _data = data;
    private readonly LoginService _logins = logins;
    private readonly UserManager<ApplicationUser> _users = users;
    public async Task<IActionResult> Index(string? q, UserType? userType, CancellationToken ct)
    {
        ViewData["Title"] = "Platform Users";
        // The call returns the rows and a separate total for the view, and 300 is passed along
        // with the search and type filter.
        var (rows, total) = await this._data.LoginsAsync(null, q, userType, 300, ct);
        return View(new PlatformUsersViewModel { Q = q, UserType = userType, Rows = rows, Total = total });
    }

    // ---------------------------------------------------------------------
    // Reset a password.
    // ---------------------------------------------------------------------

    [HttpPost]
    public async Task<IActionResult> ResetPassword(string userId, string password, string? q)
    {
        // A null password becomes an empty string, so LoginService receives a value and reports
        // any rejection through r.Errors.
        var r = await this._logins.ResetPasswordAsync(userId, password ?? "");
        TempData[r.Succeeded ? "Success" : "Error"] = r.Succeeded ? "Password reset and account unlocked." : string.Join(" ", r.Errors);
        // Only the search text is carried back, so the page reopens on the same query.
        return RedirectToAction(nameof(Index), new { q });
    }

    // ---------------------------------------------------------------------
    // Enable / disable a login.
    // ---------------------------------------------------------------------

    [HttpPost]
    public async Task<IActionResult> Toggle(string userId, string? q)
    {
        var user = await this._users.FindByIdAsync(userId);
        if (user is null) return NotFound();

        // Compares against the signed-in user's id, so a super-admin cannot lock themselves out.
        if (user.Id == this._users.GetUserId(User))
        {
            TempData["Error"] = "You cannot disable your own login.";
            return RedirectToAction(nameof(Index), new { q });
        }

        user.IsActive = !user.IsActive;
        await this._users.UpdateAsync(user);
        // Refreshing the security stamp makes Identity reject cookies issued under the old stamp
        // at their next validation. A disabled user's existing sessions therefore stop working.
        await this._users.UpdateSecurityStampAsync(user);

        TempData["Success"] = $"Login \"{user.UserName}\" {(user.IsActive ? "enabled" : "disabled")}.";
        return RedirectToAction(nameof(Index), new { q });
    }

    // ---------------------------------------------------------------------
    // Create a super-admin.
    // ---------------------------------------------------------------------

    /// <summary>Adds another person who can manage every school on the platform.</summary>
    [HttpPost]
    public async Task<IActionResult> AddSuperAdmin(string fullName, string email, string password)
    {
        if (string.IsNullOrWhiteSpace(fullName) || string.IsNullOrWhiteSpace(email))
        {
            TempData["Error"] = "Enter a name and an e-mail.";
            return RedirectToAction(nameof(Index));
        }

        // Both lookups are needed because the new account uses the e-mail as its user name too. A
        // clash with either would break creation.
        var exists = await this._users.FindByEmailAsync(email.Trim()) is not null || await this._users.FindByNameAsync(email.Trim()) is not null;
        if (exists)
        {
            TempData["Error"] = "That e-mail already has a login.";
            return RedirectToAction(nameof(Index));
        }

        // A null SchoolId ties the account to no school. The e-mail is marked confirmed, so no
        // confirmation step is required.
        var user = new ApplicationUser { UserName = email.Trim(), Email = email.Trim(), EmailConfirmed = true, FullName = fullName.Trim(), SchoolId = null, UserType = UserType.SuperAdmin, IsActive = true };
        var result = await this._users.CreateAsync(user, password ?? "");
        // Identity's error descriptions, such as password rules, are joined into one message.
        TempData[result.Succeeded ? "Success" : "Error"] = result.Succeeded ? "Super admin \"" + user.UserName + "\" created." : string.Join(" ", result.Errors.Select(e => e.Description));

        // Filters the list to super-admins so the new account is visible straight away.
        return RedirectToAction(nameof(Index), new { userType = UserType.SuperAdmin });
    }
}
