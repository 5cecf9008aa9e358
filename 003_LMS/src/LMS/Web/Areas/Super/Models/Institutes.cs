/*
 * View models and form input for the super-admin institute pages. A shared login row record feeds
 * both the institute details page and the platform users page. The create-login form is validated
 * through data annotations. Each page model carries its rows together with the current Q and
 * UserType filter values and a separately set total.
 */
using System.ComponentModel.DataAnnotations;
using LMS.Domain.Entities;
using LMS.Domain.Enums;

namespace LMS.Web.Areas.Super.Models;

/// <summary>One login row for the institute details and platform users lists.</summary>
public sealed record LoginRowVm(
    string Id, string FullName, string UserName, string? Email, UserType Type, bool Active,
    string Roles, string School, int? SchoolId, bool LockedOut);

/// <summary>Create-login form.</summary>
public sealed class StaffLoginInput
{
    [Required, StringLength(100), Display(Name = "Full name")]
    public string FullName { get; set; } = string.Empty;
    [Required, StringLength(100), Display(Name = "Username")]
    public string UserName { get; set; } = string.Empty;
    [EmailAddress, StringLength(200)]
    public string? Email { get; set; }
    /// <summary>
    /// Passwords must be 8 to 100 characters; a shorter one fails model validation before any
    /// account code runs.
    /// </summary>
    [Required, StringLength(100, MinimumLength = 8), DataType(DataType.Password)]
    public string Password { get; set; } = string.Empty;
    [Required]
    public string Role { get; set; } = "Admin";
}

public sealed class InstituteDetailsViewModel
{
    public static readonly string[] StaffRoles =
        { "Admin", "Principal", "Management Staff", "Accountant" };

    /// <summary>
    /// Declared with null!, so it must be assigned before the view reads it.
    /// </summary>
    public School School { get; set; } = null!;
    public int Students { get; set; }
    public int Employees { get; set; }
    public int Classes { get; set; }
    public int Families { get; set; }
    public decimal FeesCollectedThisMonth { get; set; }
    public List<LoginRowVm> Logins { get; set; } = new();
    public string? Q { get; set; }
    public UserType? UserType { get; set; }
    /// <summary>
    /// Set separately from Logins rather than computed from the list.
    /// </summary>
    public int LoginTotal { get; set; }
    public StaffLoginInput NewLogin { get; set; } = new();
}

public sealed class PlatformUsersViewModel
{
    public List<LoginRowVm> Rows { get; set; } = new();
    public string? Q { get; set; }
    public UserType? UserType { get; set; }
    public int Total { get; set; }
}
