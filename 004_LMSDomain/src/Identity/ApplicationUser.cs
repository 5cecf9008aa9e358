/*
 * Adds an optional SchoolId, name, user type and active flag to the Identity user, with CreatedOn
 * set to UTC when constructed.
 */
using Microsoft.AspNetCore.Identity;
using LMS.Domain.Enums;

namespace LMS.Domain.Identity;

/// <summary>
/// A platform or school user.
/// </summary>
public class ApplicationUser : IdentityUser
{
    public int? SchoolId { get; set; }
    public string FullName { get; set; } = string.Empty;
    public UserType UserType { get; set; } = UserType.Admin;
    public bool IsActive { get; set; } = true;
    public DateTime CreatedOn { get; set; } = DateTime.UtcNow;
}
