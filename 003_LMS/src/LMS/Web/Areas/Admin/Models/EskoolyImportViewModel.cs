using Microsoft.AspNetCore.Http;

namespace LMS.Web.Areas.Admin.Models;

public sealed class EskoolyImportViewModel
{
    /// <summary>
    /// Import data can come as pasted JSON or as an uploaded file.
    /// </summary>
    public string? Json { get; set; }
    public IFormFile? File { get; set; }
    public ImportSummary? Summary { get; set; }
    public bool Done { get; set; }
}
