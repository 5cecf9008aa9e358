/*
 * Pairs a class's id and name with its editable subject rows.
 */
namespace LMS.Web.Areas.Admin.Models;

public sealed class SubjectsEditViewModel
{
    public int ClassId { get; set; }
    public string ClassName { get; set; } = string.Empty;
    public List<SubjectRow> Subjects { get; set; } = new();
}
