using System.Diagnostics;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using LMS.Web.Models;

namespace LMS.Web.Controllers;

/// <summary>
/// Index is not anonymous, so it relies on the app's default authorization to ensure a signed-in
/// user.
/// </summary>
public class HomeController : Controller
{
    /// <summary>
    /// Authenticated landing route: route each signed-in user to their role's
    /// dashboard. Everyone else lands on the admin dashboard.
    /// </summary>
    public IActionResult Index() => (User.FindFirst("user_type")?.Value) switch
    {
        "Student" => RedirectToAction("Index", "Portal", new { area = "Student" }),
        "Parent" => Redirect("/Parent"),
        "SuperAdmin" => Redirect("/Super"),
        _ => RedirectToAction("Index", "Dashboard", new { area = "Admin" }),
    };

    /// <summary>
    /// The error page must stay reachable by anonymous users, and NoStore stops a cached copy from
    /// hiding a fresh RequestId.
    /// </summary>
    [AllowAnonymous]
    [ResponseCache(Duration = 0, Location = ResponseCacheLocation.None, NoStore = true)]
    public IActionResult Error()
    {
        return View(new ErrorViewModel { RequestId = Activity.Current?.Id ?? HttpContext.TraceIdentifier });
    }
}
