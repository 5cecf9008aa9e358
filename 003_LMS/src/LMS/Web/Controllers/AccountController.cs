/*
 * Handles cookie sign-in, sign-out and self-service password change for Identity users. Login
 * looks up the account by email when the typed name contains '@', and by user name otherwise. It
 * refuses active users whose school is inactive or deleted before any password check, and only
 * then attempts a password sign-in with lockout. Unknown or inactive users get a Failed result, so
 * they see the same generic message as a wrong password. After sign-in, only local return URLs are
 * followed; anything else goes to Home.
 */
using System.Security.Claims;
using System.ComponentModel.DataAnnotations;
using LMS.Application.Abstractions;
using LMS.Domain.Identity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Controllers;

/// <summary>Change the signed-in user's own password.</summary>
public sealed class ChangePasswordViewModel
{
    /// <summary>
    /// Only required here; ChangePasswordAsync in the POST action checks it against the stored
    /// password.
    /// </summary>
    [Required, DataType(DataType.Password), Display(Name = "Current password")]
    public string CurrentPassword { get; set; } = string.Empty;
    /// <summary>
    /// Length 8–100 is checked at model binding. Identity's own password rules run again inside
    /// ChangePasswordAsync, and their errors are copied into ModelState.
    /// </summary>
    [Required, DataType(DataType.Password), StringLength(100, MinimumLength = 8), Display(Name = "New password")]
    public string NewPassword { get; set; } = string.Empty;
    /// <summary>
    /// A mismatch fails model validation, so the POST returns the view before any user lookup.
    /// </summary>
    [Required, DataType(DataType.Password), Compare(nameof(NewPassword), ErrorMessage = "Passwords do not match."), Display(Name = "Confirm new password")]
    public string ConfirmPassword { get; set; } = string.Empty;
}

/// <summary>Sign-in / sign-out endpoints backed by SignInManager.</summary>
public class AccountController : Controller
{
    private readonly SignInManager<ApplicationUser> _signIn;
    private readonly UserManager<ApplicationUser> _users;
    private readonly IAppDbContext _db;

    public AccountController(SignInManager<ApplicationUser> signInManager, UserManager<ApplicationUser> userManager, IAppDbContext db)
    {
        _signIn = signInManager;
        _users = userManager;
        _db = db;
    }

    [AllowAnonymous, HttpGet]
    public IActionResult Login(string? returnUrl = null)
    {
        // Users who are already signed in skip the form, but their returnUrl still goes through
        // the local-URL check.
        if (User.Identity?.IsAuthenticated ?? false) return RedirectToLocal(returnUrl);
        return View(new LoginViewModel { ReturnUrl = returnUrl });
    }

    [AllowAnonymous, HttpPost]
    public async Task<IActionResult> Login(LoginViewModel model)
    {
        if (!ModelState.IsValid) return View(model);

        // Sign in by username, or by email when one is typed.
        var user = model.UserName.Contains('@')
            ? await _users.FindByEmailAsync(model.UserName)
            : await _users.FindByNameAsync(model.UserName);

        // A user bound to a school may not sign in while that school is
        // suspended or deleted.
        if (user is { IsActive: true, SchoolId: { } loginSchool }
            && !await _db.Schools.IgnoreQueryFilters().AnyAsync(s => s.Id == loginSchool && s.IsActive && !s.IsDeleted))
        {
            // This runs before any password is verified, so no failed attempt counts toward
            // lockout. Users with no SchoolId skip the check. IgnoreQueryFilters lets filtered
            // schools be found so IsActive and IsDeleted are tested explicitly.
            ModelState.AddModelError(string.Empty, "This institute's account is suspended. Please contact the platform administrator.");
            return View(model);
        }

        // Null or inactive users never reach PasswordSignInAsync; Failed falls through to the
        // generic message below.
        var result = user is { IsActive: true }
            ? await _signIn.PasswordSignInAsync(user, model.Password, model.RememberMe, lockoutOnFailure: true)
            : Microsoft.AspNetCore.Identity.SignInResult.Failed;

        if (result.Succeeded)
        {
            return RedirectToLocal(model.ReturnUrl);
        }
        // IsLockedOut can only be set because lockoutOnFailure is true. The "15 minutes" wording
        // is fixed text, not read from lockout options.
        if (result.IsLockedOut)
        {
            ModelState.AddModelError(string.Empty, "Too many failed attempts. Try again in 15 minutes.");
            return View(model);
        }

        ModelState.AddModelError(string.Empty, "Invalid username or password.");
        return View(model);
    }

    [HttpPost]
    public async Task<IActionResult> Logout()
    {
        await _signIn.SignOutAsync();
        return RedirectToAction(nameof(Login));
    }

    [AllowAnonymous]
    public IActionResult AccessDenied() => View();

    // -- Change password (self service) ----------------------
    [HttpGet]
    public IActionResult ChangePassword() => View(new ChangePasswordViewModel());

    [HttpPost]
    public async Task<IActionResult> ChangePassword(ChangePasswordViewModel model)
    {
        if (!ModelState.IsValid) return View(model);

        // Returns null when no stored user matches the signed-in principal, and the user is then
        // sent back to Login.
        var user = await _users.GetUserAsync(User);
        if (user is null) return RedirectToAction(nameof(Login));

        var result = await _users.ChangePasswordAsync(user, model.CurrentPassword, model.NewPassword);
        if (!result.Succeeded)
        {
            foreach (var error in result.Errors)
                ModelState.AddModelError(string.Empty, error.Description);
            return View(model);
        }

        // Keep the signed-in cookie valid after the security stamp changes.
        await _signIn.RefreshSignInAsync(user);
        TempData["Success"] = "Your password has been changed.";
        // Post-redirect-get: TempData carries the success message across the redirect to the GET
        // action.
        return RedirectToAction(nameof(ChangePassword));
    }

    /// <summary>
    /// IsLocalUrl is false for null, empty or absolute URLs to another host. So "/Courses/5" is
    /// followed, while those fall back to Home Index. The empty area keeps this working when called
    /// from inside an area.
    /// </summary>
    private IActionResult RedirectToLocal(string? returnUrl) =>
        Url.IsLocalUrl(returnUrl) ? Redirect(returnUrl!) : RedirectToAction("Index", "Home", new { area = "" });
}
