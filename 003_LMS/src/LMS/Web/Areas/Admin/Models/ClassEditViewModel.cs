/*
 * Form model for creating or editing a class; the annotations limit the name length and keep the
 * fee within 0 to 10,000,000, while Teachers supplies dropdown options.
 */
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace LMS.Web.Areas.Admin.Models;

public sealed class ClassEditViewModel
{
    public int? Id { get; set; }

    [Required, StringLength(100), Display(Name = "Class name")]
    public string Name { get; set; } = string.Empty;

    [Range(0, 10_000_000), Display(Name = "Monthly tuition fee")]
    public decimal MonthlyFee { get; set; }

    /// <summary>
    /// Nullable, so a class can be saved with no class teacher.
    /// </summary>
    [Display(Name = "Class teacher")]
    public int? ClassTeacherId { get; set; }

    public IEnumerable<SelectListItem> Teachers { get; set; } = [];
}
