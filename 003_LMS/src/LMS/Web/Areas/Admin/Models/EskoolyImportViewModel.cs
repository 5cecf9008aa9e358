/*
 * Models for an import page whose input can come as pasted JSON text or as an uploaded file, with
 * a summary of the records involved.
 */
using Microsoft.AspNetCore.Http;

namespace LMS.Web.Areas.Admin.Models;

public sealed class EskoolyImportViewModel
{
    /// <summary>
    /// Both input routes are nullable, so either one, or both, may be absent when the form posts.
    /// </summary>
    public string? Json { get; set; }
    public IFormFile? File { get; set; }
    public ImportSummary? Summary { get; set; }
    /// <summary>
    /// Done is false by default on a new instance.
    /// </summary>
    public bool Done { get; set; }
}

/// <summary>What an import will add (or added), for the preview and the result page.</summary>
public sealed class ImportSummary
{
    public List<string> NewClasses { get; set; } = new();
    public int NewSubjects { get; set; }
    public List<string> NewEmployees { get; set; } = new();
    public int NewStudents { get; set; }
    public List<string> StudentsByClass { get; set; } = new();
    public List<string> Skipped { get; set; } = new();
    public List<string> Warnings { get; set; } = new();
}
