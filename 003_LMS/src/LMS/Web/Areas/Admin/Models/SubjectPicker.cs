using Microsoft.AspNetCore.Mvc.Rendering;
namespace LMS.Web.Areas.Admin.Models;
/// <summary>
/// Subjects carry ClassId so the view hides subjects outside the chosen class.
/// </summary>
public class SubjectPicker { public List<SelectListItem> Classes { get; set; } = new(); public List<(int Id, int ClassId, string Name)> Subjects { get; set; } = new(); public int? SubjectId { get; set; } }
