/*
 * Carries the login form's fields; the validation attributes require both the username and the
 * password.
 */
using System.ComponentModel.DataAnnotations;

namespace LMS.Web.Controllers;

public sealed class LoginViewModel
{
    [Required]
    [Display(Name = "Username or email")]
    public string UserName { get; set; } = string.Empty;
    [Required, DataType(DataType.Password)]
    public string Password { get; set; } = string.Empty;
    [Display(Name = "Remember me")]
    public bool RememberMe { get; set; }
    public string? ReturnUrl { get; set; }
}
