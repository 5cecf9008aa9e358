/*
 * Form model for the institute profile, with length limits on most text fields, phone and URL
 * format checks, an optional logo upload and the current logo's URL.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace LMS.Web.Areas.Admin.Models;

public sealed class ProfileViewModel
{
    [Required, StringLength(200), Display(Name = "Institute name")]
    public string Name { get; set; } = string.Empty;

    [StringLength(250), Display(Name = "Tagline")]
    public string? Tagline { get; set; }

    [StringLength(30), Phone, Display(Name = "Phone number")]
    public string? Phone { get; set; }

    [StringLength(250), Url, Display(Name = "Website")]
    public string? Website { get; set; }

    [StringLength(500)]
    public string? Address { get; set; }

    [StringLength(100)]
    public string? Country { get; set; }

    /// <summary>
    /// The pattern matches an empty string and RegularExpression treats null as valid, so the
    /// prefix stays optional; for example "ABC-2" passes while "AB_1" fails.
    /// </summary>
    [StringLength(20)]
    [RegularExpression(@"^[A-Za-z0-9-]*$", ErrorMessage = "Use letters, digits and '-' only.")]
    [Display(Name = "Registration no. prefix")]
    public string? RegistrationPrefix { get; set; }

    /// <summary>
    /// Has no validation attributes.
    /// </summary>
    public string? LogoUrl { get; set; }

    [Display(Name = "Institute logo")]
    public IFormFile? Logo { get; set; }
}
