/*
 * One editable subject row, where TotalMarks defaults to 100 and must lie between 1 and 10,000.
 */
using System.ComponentModel.DataAnnotations;

namespace LMS.Web.Areas.Admin.Models;

public sealed class SubjectRow
{
    public int? Id { get; set; }

    [Required, StringLength(100)]
    public string Name { get; set; } = string.Empty;

    [Range(1, 10_000)]
    public decimal TotalMarks { get; set; } = 100;
}
