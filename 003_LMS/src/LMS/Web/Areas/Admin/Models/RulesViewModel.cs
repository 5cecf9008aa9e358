/*
 * Form model holding free-text rules for students and for employees, each optional and capped at
 * 8000 characters.
 */
using System.ComponentModel.DataAnnotations;

namespace LMS.Web.Areas.Admin.Models;

public sealed class RulesViewModel
{
    [StringLength(8000), Display(Name = "Rules for students")]
    public string? StudentRules { get; set; }

    [StringLength(8000), Display(Name = "Rules for employees")]
    public string? EmployeeRules { get; set; }
}
