/*
 * View models for the family list and the family edit page. The edit page also shows the member
 * students and the family's login state.
 */
using System.ComponentModel.DataAnnotations;

namespace LMS.Web.Areas.Admin.Models;

public sealed class FamilyListItem
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Phone { get; set; }
    /// <summary>
    /// The number of students in the family.
    /// </summary>
    public int Students { get; set; }
}

public sealed class FamilyEditViewModel
{
    public int? Id { get; set; }

    [Required, StringLength(150)]
    [Display(Name = "Family name")]
    public string Name { get; set; } = string.Empty;

    [StringLength(30)] public string? Phone { get; set; }
    [StringLength(500)] public string? Address { get; set; }

    /// <summary>
    /// LoginUserName goes with this flag and names the family's account when it has one.
    /// </summary>
    public bool HasLogin { get; set; }
    public string? LoginUserName { get; set; }
    public List<StudentListItem> Members { get; set; } = new();
}
