/*
 * Flat summary of one class for display, holding its fee, optional teacher name and counts of
 * students, boys, girls and subjects.
 */
namespace LMS.Web.Areas.Admin.Models;

public sealed class ClassCard
{
    public int Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public decimal MonthlyFee { get; set; }
    public string? TeacherName { get; set; }
    public int Students { get; set; }
    public int Boys { get; set; }
    public int Girls { get; set; }
    public int Subjects { get; set; }
}
