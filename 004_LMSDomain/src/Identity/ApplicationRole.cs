using Microsoft.AspNetCore.Identity;

namespace LMS.Domain.Identity;

/// <summary>
/// A named role with an optional description; IsSystem marks built-in roles.
/// </summary>
public class ApplicationRole : IdentityRole
{
    /// <summary>
    /// Parameterless constructor kept for Identity and the ORM, which create roles without
    /// arguments.
    /// </summary>
    public ApplicationRole() { }

    /// <summary>
    /// The name goes to the IdentityRole base; description and system flag are optional and default
    /// to none and false.
    /// </summary>
    public ApplicationRole(string name, string? description = null, bool isSystem = false) : base(name)
    {
        Description = description;
        IsSystem = isSystem;
    }

    public string? Description { get; set; }
    public bool IsSystem { get; set; }
}
