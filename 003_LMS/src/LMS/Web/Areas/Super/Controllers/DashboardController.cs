/*
 * Builds the super-admin platform dashboard. It loads every institute summary row from the
 * injected SuperData in one call, then computes all counts, totals, groupings and top-six lists in
 * memory into a view model for the default view.
 */
using LMS.Web.Areas.Super.Models;
using LMS.Web.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace LMS.Web.Areas.Super.Controllers;

[Area("Super")]
[UserType(Domain.Enums.UserType.SuperAdmin)]
public sealed class DashboardController : Controller
{
    private readonly SuperData _data;
    public DashboardController(SuperData data) => _data = data;

    [Route("Super")]
    [Route("Super/Dashboard")]
    public async Task<IActionResult> Index(CancellationToken ct)
    {
        ViewData["Title"] = "Platform Dashboard";
        // With no institutes every count and sum is zero, ByType is empty and both lists are
        // empty, so the view must handle an empty platform.
        var rows = await _data.InstitutesAsync(ct);
        var vm = new SuperDashboardViewModel
        {
            Institutes       = rows.Count,
            ActiveInstitutes = rows.Count(r => r.IsActive),
            Students         = rows.Sum(r => r.Students),
            Employees        = rows.Sum(r => r.Employees),
            Logins           = rows.Sum(r => r.Logins),
            ByType           = rows.GroupBy(r => r.Type).ToDictionary(g => g.Key, g => g.Count()),
            Recent           = rows.OrderByDescending(r => r.CreatedOn).Take(6).ToList(),
            Largest          = rows.OrderByDescending(r => r.Students).Take(6).ToList()
        };
        return View(vm);
    }
}
