/*
 * View models for the login accounts screen: one row per person with their account state, the
 * filters with the role choices, and the input posted to set credentials on a single row.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace LMS.Web.Areas.Admin.Models;

/// <summary>One person with their login account (if any).</summary>
public sealed class LoginRow
{
    public int Id { get; set; }
    public string Number { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string Group { get; set; } = string.Empty;
    /// <summary>
    /// Null when the person has no account yet, as the summary above says.
    /// </summary>
    public string? UserName { get; set; }
    public bool Active { get; set; }
    public List<string> Roles { get; set; } = new();
}

public sealed class LoginsViewModel
{
    public int? ClassId { get; set; }
    public string? Q { get; set; }
    public List<LoginRow> Rows { get; set; } = new();
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    public IEnumerable<SelectListItem> Roles { get; set; } = [];
}

/// <summary>Credentials to save on a row.</summary>
public sealed class SetLoginInput
{
    public int Id { get; set; }
    [StringLength(100)] public string? UserName { get; set; }
    /// <summary>
    /// The password must be 8 to 100 characters. UserName has no Required attribute and may be
    /// omitted.
    /// </summary>
    [Required, StringLength(100, MinimumLength = 8)] public string Password { get; set; } = string.Empty;
    public string? Role { get; set; }
    public string? ReturnQuery { get; set; }
}
