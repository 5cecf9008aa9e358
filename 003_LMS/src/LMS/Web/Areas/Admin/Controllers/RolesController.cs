/*
 * Lists, edits, saves and deletes Identity roles, and stores each role's permissions as claims of
 * type "permission" on the role itself. Index and Edit read roles, member counts and claims
 * through RoleManager and UserManager. Save checks that the name is unique, creates or updates the
 * role, and then makes the role's claims match the ticked set. Delete refuses built-in roles and
 * roles that still have members. The role named exactly "Admin" is treated as holding all of
 * Permissions.All, so its claims are never read for display and never written on save.
 */
using LMS.Application.Abstractions;
using LMS.Domain.Authorization;
using LMS.Domain.Identity;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

/// <summary>Create and maintain roles and their permissions.</summary>
[Area("Admin")]
[HasPermission("Roles.View")]
public class RolesController : Controller
{
    private readonly RoleManager<ApplicationRole> _roleManager;
    private readonly UserManager<ApplicationUser> _userManager;

    public RolesController(RoleManager<ApplicationRole> roleManager, UserManager<ApplicationUser> userManager)
    {
        _roleManager = roleManager;
        _userManager = userManager;
    }

    [HttpGet]
    public async Task<IActionResult> Index(CancellationToken ct)
    {
        ViewData["Title"] = "Roles & Permissions";

        // Each role costs two more queries below (its members and its claims), so the work grows
        // with the number of roles.
        var roles = await _roleManager.Roles.OrderBy(r => r.Name).ToListAsync(ct);
        var list = new List<RoleListItem>();
        foreach (var r in roles)
        {
            // For Admin the count shown is the size of the catalogue, not the claims stored on it.
            // This matches Save, which never writes Admin's claims. For other roles only claims of
            // type "permission" are counted.
            list.Add(new RoleListItem
            {
                Id = r.Id,
                Name = r.Name!,
                Description = r.Description,
                IsSystem = r.IsSystem,
                UserCount = (await _userManager.GetUsersInRoleAsync(r.Name!)).Count,
                PermissionCount = r.Name == "Admin"
                    ? Permissions.All.Count()
                    : (await _roleManager.GetClaimsAsync(r)).Count(c => c.Type == "permission"),
            });
        }

        return View(list);
    }

    [HttpGet]
    [HasPermission("Roles.Manage")]
    public IActionResult Create()
    {
        ViewData["Title"] = "New Role";
        // Create reuses the Edit view with a model whose Id is null, and Save reads a null Id as
        // "create a new role".
        return View("Edit", new RoleEditViewModel());
    }

    [HttpGet]
    public async Task<IActionResult> Edit(string id)
    {
        var role = await _roleManager.FindByIdAsync(id);
        if (role is null)
        {
            return NotFound();
        }

        // Admin is recognised by an exact, case-sensitive name match. Its Selected list is filled
        // with the whole catalogue, so the form shows every permission ticked.
        var isAdmin = role.Name == "Admin";
        ViewData["Title"] = $"Role: {role.Name}";
        var model = new RoleEditViewModel
        {
            Id = role.Id,
            Name = role.Name!,
            Description = role.Description,
            IsSystem = role.IsSystem,
            IsAdmin = isAdmin,
            Selected = isAdmin
                ? [.. Permissions.All]
                : [.. (await _roleManager.GetClaimsAsync(role))
                    .Where(c => c.Type == "permission")
                    .Select(c => c.Value)],
        };

        return View(model);
    }

    [HttpPost]
    [HasPermission("Roles.Manage")]
    public async Task<IActionResult> Save(RoleEditViewModel model)
    {
        ApplicationRole? role = null;
        if (model.Id is not null)
        {
            role = await _roleManager.FindByIdAsync(model.Id);
            if (role is null)
            {
                return NotFound();
            }

            // The form can't change what a system role is, whatever it posts.
            model.IsSystem = role.IsSystem;
            // These flags are taken again from the stored role, so posted values can't change
            // them. For a system role the posted name is replaced by the stored one, so a rename
            // is ignored and the uniqueness check below sees the stored name.
            model.IsAdmin = role.Name == "Admin";
            if (role.IsSystem)
            {
                model.Name = role.Name!;
            }
        }

        // A match is allowed only when it is this same role, so saving without a rename passes. On
        // create model.Id is null, so any match is an error.
        var taken = await _roleManager.FindByNameAsync(model.Name.Trim());
        if (taken is not null && taken.Id != model.Id)
        {
            ModelState.AddModelError(nameof(model.Name), "A role with this name already exists.");
        }

        if (!ModelState.IsValid)
        {
            ViewData["Title"] = role is null ? "New Role" : $"Role: {role.Name}";
            return View("Edit", model);
        }

        if (role is null)
        {
            role = new ApplicationRole(model.Name.Trim(), model.Description?.Trim(), false);
            var create = await _roleManager.CreateAsync(role);
            if (!create.Succeeded)
            {
                return RoleError(model, create);
            }
        }
        else
        {
            if (!role.IsSystem)
            {
                // Only non-system roles can be renamed, and the description is always taken from
                // the form.
                role.Name = model.Name.Trim();
            }

            role.Description = model.Description?.Trim();
            var update = await _roleManager.UpdateAsync(role);
            if (!update.Succeeded)
            {
                return RoleError(model, update);
            }
        }

        // Admin keeps the whole catalogue no matter what is ticked.
        if (role.Name != "Admin")
        {
            // Names that Permissions.IsValid rejects are dropped, and the set removes duplicates.
            // The loop below works on a copy of the list because it adds to the set while going
            // through it.
            var wanted = model.Selected.Where(Permissions.IsValid).ToHashSet();

            // Seeing a page is part of managing it, so keep the implied *.View claims.
            foreach (var manage in wanted.Where(p => p.EndsWith(".Manage", StringComparison.Ordinal)).ToList())
            {
                // This strips the ".Manage" suffix and adds ".View", so ticking "Fees.Manage" also
                // grants "Fees.View".
                wanted.Add(manage[..^".Manage".Length] + ".View");
            }

            // Removing the claims that are no longer wanted and adding the missing ones makes the
            // role's claims equal the wanted set. Claims that stay the same are left in place.
            var existing = (await _roleManager.GetClaimsAsync(role))
                .Where(c => c.Type == "permission").ToList();

            foreach (var claim in existing.Where(c => !wanted.Contains(c.Value)))
            {
                await _roleManager.RemoveClaimAsync(role, claim);
            }

            foreach (var value in wanted.Except(existing.Select(c => c.Value)))
            {
                await _roleManager.AddClaimAsync(role, new System.Security.Claims.Claim("permission", value));
            }

            // The cookie is rebuilt from the role claims on every request (the stamp check runs
            // each time), so members pick up the new permissions on the next request. A fresh
            // security stamp would sign them out instead.
        }

        TempData["Success"] = $"Role \"{role.Name}\" saved.";
        return RedirectToAction(nameof(Index));
    }

    [HttpPost]
    [HasPermission("Roles.Manage")]
    public async Task<IActionResult> Delete(string id)
    {
        var role = await _roleManager.FindByIdAsync(id);
        if (role is null)
        {
            return NotFound();
        }

        // Built-in roles are checked first, so they can't be deleted even when they have no
        // members.
        if (role.IsSystem)
        {
            TempData["Error"] = "Built-in roles cannot be deleted.";
        }
        else if ((await _userManager.GetUsersInRoleAsync(role.Name!)).Count > 0)
        {
            TempData["Error"] = $"\"{role.Name}\" still has users. Move them to another role first.";
        }
        else
        {
            await _roleManager.DeleteAsync(role);
            TempData["Success"] = $"Role \"{role.Name}\" deleted.";
        }

        return RedirectToAction(nameof(Index));
    }

    /// <summary>
    /// Identity errors are added under the empty key, so they appear in the form's summary rather
    /// than next to one field. The Edit view is then shown again with a generic title.
    /// </summary>
    private ViewResult RoleError(RoleEditViewModel model, IdentityResult result)
    {
        foreach (var error in result.Errors)
        {
            ModelState.AddModelError(string.Empty, error.Description);
        }

        ViewData["Title"] = "Role";
        return View("Edit", model);
    }
}
