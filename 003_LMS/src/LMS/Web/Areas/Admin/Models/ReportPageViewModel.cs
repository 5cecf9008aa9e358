using LMS.Application.Reports;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace LMS.Web.Areas.Admin.Models;

/// <summary>One filter control rendered in a report's toolbar.</summary>
public sealed record FilterField(
    string Name,
    string Label,
    string Type,
    string Value,
    IEnumerable<SelectListItem>? Options = null,
    string? Placeholder = null);

/// <summary>
/// The data the shared report view renders: the action, the filter toolbar
/// and the current table.
/// </summary>
public sealed class ReportPageViewModel
{
    /// <summary>
    /// Action names the report action that the toolbar's filters submit to.
    /// </summary>
    public string Action { get; init; } = string.Empty;
    /// <summary>
    /// Filter values are kept as strings whatever the control Type, so each report parses its own
    /// values.
    /// </summary>
    public List<FilterField> Filters { get; init; } = new();
    public ReportTable? Table { get; init; }

    /// <summary>Optional helper text shown in the toolbar.</summary>
    public string? Hint { get; init; }
}

/// <summary>A tile on the reports landing page.</summary>
public sealed record ReportLink(string Title, string Action, string Description, string Icon);
