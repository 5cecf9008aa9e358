/*
 * View models for the super-admin institute screens: a flat row record shared by the institute
 * list and the dashboard, a list filter, dashboard totals, and a validated form input for
 * institute details plus an optional admin login.
 */
using System.ComponentModel.DataAnnotations;
using LMS.Domain.Enums;

namespace LMS.Web.Areas.Super.Models;

/// <summary>
/// Students, Employees and Logins are per-institute counts carried alongside the institute's own
/// fields.
/// </summary>
public sealed record InstituteRow(int Id, string Name, InstituteType Type, string? City,
    string? Phone, string? ContactEmail, bool IsActive, DateTime CreatedOn,
    int Students, int Employees, int Logins);

public sealed class InstitutesViewModel
{
    public string? Q { get; set; }
    public InstituteType? Type { get; set; }
    /// <summary>
    /// Status is a free string defaulting to "all", not an enum, so any value binds.
    /// </summary>
    public string Status { get; set; } = "all";
    public List<InstituteRow> Rows { get; set; } = new();
}

public sealed class SuperDashboardViewModel
{
    public int Institutes { get; set; }
    public int ActiveInstitutes { get; set; }
    public int Students { get; set; }
    public int Employees { get; set; }
    public int Logins { get; set; }

    public Dictionary<InstituteType, int> ByType { get; set; } = new();
    /// <summary>
    /// Recent and Largest reuse InstituteRow, so one row partial can render both lists.
    /// </summary>
    public List<InstituteRow> Recent { get; set; } = new();
    public List<InstituteRow> Largest { get; set; } = new();
}

public sealed class InstituteInput
{
    public int? Id { get; set; }

    [Required, StringLength(200), Display(Name = "Institute name")]
    public string Name { get; set; } = string.Empty;

    [Display(Name = "Institute type")]
    public InstituteType Type { get; set; } = InstituteType.School;

    [StringLength(250)] public string? Tagline { get; set; }

    [StringLength(20), Display(Name = "Registration no. prefix")] public string? RegistrationPrefix { get; set; }

    [StringLength(30)] public string? Phone { get; set; }

    [EmailAddress, StringLength(200), Display(Name = "Contact e-mail")] public string? ContactEmail { get; set; }

    [StringLength(250)] public string? Website { get; set; }

    [StringLength(500)] public string? Address { get; set; }

    /// <summary>
    /// The country default applies only when the form binder supplies no value.
    /// </summary>
    [StringLength(100)] public string? Country { get; set; } = "Pakistan";

    // Admin login
    [StringLength(100), Display(Name = "Admin full name")] public string? AdminFullName { get; set; }
    [StringLength(100), Display(Name = "Admin username")] public string? AdminUserName { get; set; }
    [EmailAddress, StringLength(200), Display(Name = "Admin e-mail")] public string? AdminEmail { get; set; }
    /// <summary>
    /// StringLength accepts null, so the eight-character minimum applies only when a password is
    /// entered.
    /// </summary>
    [StringLength(100, MinimumLength = 8), DataType(DataType.Password), Display(Name = "Admin password")]
    public string? AdminPassword { get; set; }
}
