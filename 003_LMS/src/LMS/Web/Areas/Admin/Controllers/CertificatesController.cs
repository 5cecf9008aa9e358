/*
 * Admin-area controller that issues certificates from stored templates and manages those
 * templates. Issue looks up the chosen template, finds the recipient by a normalized number
 * according to the template's recipient type, fills a placeholder dictionary, renders the title
 * and body and saves the result under the next certificate number. IndexModel and TemplatesModel
 * build the page models and set the page title, and failed posts re-render those views with the
 * posted input so validation messages show. Every action needs Certificates.View, and the actions
 * that change data also need Certificates.Manage. Built-in templates (IsSystem) can be edited but
 * not deleted, and their recipient type stays fixed.
 */
using System.Collections.Generic;
using LMS.Application.Abstractions;
using LMS.Application.Communication;
using LMS.Application.Common;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

[Area("Admin")]
[HasPermission("Certificates.View")]
public class CertificatesController : Controller
{
    private readonly IAppDbContext _db;
    private readonly ICurrentUser _currentUser;

    public CertificatesController(IAppDbContext db, ICurrentUser currentUser)
    {
        _db = db;
        _currentUser = currentUser;
    }

    /// <summary>
    /// Throws when the current user has no school; it is read only to limit the existing
    /// certificate numbers to this school.
    /// </summary>
    private int SchoolId =>
        _currentUser.SchoolId ?? throw new System.InvalidOperationException("No school.");

    // ---------------------------------------------------------------------
    // Generate a certificate
    // ---------------------------------------------------------------------
    public async Task<IActionResult> Index(CancellationToken ct)
    {
        var model = await IndexModel(new IssueCertificateInput(), ct);
        return View(model);
    }

    [HttpPost]
    [HasPermission("Certificates.Manage")]
    public async Task<IActionResult> Issue(
        [Bind(Prefix = "Input")] IssueCertificateInput input,
        CancellationToken ct)
    {
        // A missing TemplateId or an unknown id both leave template null, which adds the error and
        // skips both recipient lookups below.
        var template = input.TemplateId is int tid
            ? await _db.CertificateTemplates.AsNoTracking().FirstOrDefaultAsync(t => t.Id == tid, ct)
            : null;
        if (template is null)
            ModelState.AddModelError("Input.TemplateId", "Choose a template.");

        Student? student = null;
        Employee? employee = null;
        if (template?.RecipientType == RecipientType.Student)
        {
            // An empty or blank number skips the query and leaves student null, so it gets the
            // same error as a number that matches no student.
            var reg = NumberSequence.Normalize(input.StudentRegNo ?? "");
            student = reg.Length == 0 ? null : await _db.Students.AsNoTracking()
                .Include(s => s.Class)
                .FirstOrDefaultAsync(s => s.RegistrationNo == reg, ct);
            if (student is null)
                ModelState.AddModelError("Input.StudentRegNo", "Enter an existing registration no.");
        }
        else if (template?.RecipientType == RecipientType.Staff)
        {
            var no = NumberSequence.Normalize(input.EmployeeNo ?? "");
            employee = no.Length == 0 ? null : await _db.Employees.AsNoTracking()
                .FirstOrDefaultAsync(e => e.EmployeeNo == no, ct);
            if (employee is null)
                ModelState.AddModelError("Input.EmployeeNo", "Enter an existing employee no.");
        }

        // Re-renders Index instead of redirecting, so the ModelState errors and the posted input
        // reach the form.
        if (!ModelState.IsValid)
        {
            var back = await IndexModel(input, ct);
            return View("Index", back);
        }

        // Takes the first school row the context returns and throws if there is none; only its
        // name is used, as the School placeholder.
        var school = await _db.Schools.AsNoTracking().FirstAsync(ct);
        // Holds the values for the template placeholders; the fields of the other recipient kind
        // stay null, for example Class for staff and Designation for students. Date is written as
        // a two-digit day, the full month name and a four-digit year.
        var data = new Dictionary<string, string>
        {
            ["Name"] = student?.Name ?? employee?.Name,
            ["FatherName"] = student?.Father.Name ?? employee?.FatherOrHusbandName,
            ["Class"] = student?.Class?.Name,
            ["RegNo"] = student?.RegistrationNo ?? employee?.EmployeeNo,
            ["Designation"] = employee?.Designation.ToString(),
            ["Date"] = input.Date.ToString("dd MMMM yyyy"),
            ["Achievement"] = input.Achievement?.Trim(),
            ["School"] = school.Name,
        };

        // Query filters are turned off so rows those filters would hide still count as used
        // numbers, and the SchoolId condition then limits the list to this school.
        var existing = _db.IssuedCertificates.IgnoreQueryFilters()
            .Where(c => c.SchoolId == SchoolId).Select(c => c.CertificateNo);
        // The null-forgiving operator holds because a valid ModelState means a template was found.
        // Only the rendered body is trimmed after rendering, not the title.
        var certificate = new IssuedCertificate
        {
            CertificateNo = NumberSequence.Next("CERT-", await existing.ToListAsync(ct), 5),
            TemplateId = template!.Id,
            RecipientType = template.RecipientType,
            StudentId = student?.Id,
            EmployeeId = employee?.Id,
            Achievement = input.Achievement?.Trim(),
            Date = input.Date,
            RenderedTitle = TemplateRenderer.Render(template.Title, data),
            RenderedBody = TemplateRenderer.Render(template.Body, data).Trim(),
        };
        _db.IssuedCertificates.Add(certificate);
        await _db.SaveChangesAsync(ct);

        TempData["Success"] = $"Certificate {certificate.CertificateNo} generated for {data["Name"]}.";
        // The Id is read after SaveChangesAsync, when the database has assigned it, so the Index
        // page can refer to the new certificate.
        TempData["CertificateId"] = certificate.Id;
        return RedirectToAction(nameof(Index));
    }

    // ---------------------------------------------------------------------
    // Print view
    // ---------------------------------------------------------------------
    public async Task<IActionResult> Print(int id, CancellationToken ct)
    {
        ViewData["Title"] = "Certificate";
        // Loads both the student and the employee so the view can show either kind of recipient;
        // an unknown id returns 404.
        var c = await _db.IssuedCertificates.AsNoTracking()
            .Include(x => x.Student).Include(x => x.Employee)
            .FirstOrDefaultAsync(x => x.Id == id, ct);
        return c is null ? NotFound() : View(c);
    }

    [HttpPost]
    [HasPermission("Certificates.Manage")]
    public async Task<IActionResult> Delete(int id, CancellationToken ct)
    {
        // The entity is tracked here, unlike the read-only queries, because Remove needs a tracked
        // entity. CertificateNo is still readable after the save for the message.
        var c = await _db.IssuedCertificates.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (c is null) return NotFound();
        _db.IssuedCertificates.Remove(c);
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"Certificate {c.CertificateNo} deleted.";
        return RedirectToAction(nameof(Index));
    }

    /// <summary>
    /// Templates are grouped by recipient type and then sorted by name. History shows the 50
    /// highest ids, newest first, with template and recipient loaded for display.
    /// </summary>
    private async Task<CertificatesViewModel> IndexModel(IssueCertificateInput input, CancellationToken ct)
    {
        ViewData["Title"] = "Generate Certificate";
        return new CertificatesViewModel
        {
            Input = input,
            Templates = await _db.CertificateTemplates.AsNoTracking()
                .OrderBy(t => t.RecipientType).ThenBy(t => t.Name).ToListAsync(ct),
            History = await _db.IssuedCertificates.AsNoTracking()
                .Include(c => c.Template).Include(c => c.Student).Include(c => c.Employee)
                .OrderByDescending(c => c.Id).Take(50).ToListAsync(ct),
        };
    }

    // =====================================================================
    // Templates
    // =====================================================================
    public async Task<IActionResult> Templates(int? edit, CancellationToken ct)
    {
        var input = new CertificateTemplateInput();
        // A missing or unknown edit id leaves the blank input, so the page opens as a new-template
        // form.
        if (edit is int id
            && await _db.CertificateTemplates.AsNoTracking().FirstOrDefaultAsync(t => t.Id == id, ct)
                is { } t)
        {
            input = new CertificateTemplateInput
            {
                Id = t.Id, Name = t.Name, Title = t.Title, Body = t.Body,
                RecipientType = t.RecipientType, IsSystem = t.IsSystem,
            };
        }
        var model = await TemplatesModel(input, ct);
        return View(model);
    }

    [HttpPost]
    [HasPermission("Certificates.Manage")]
    public async Task<IActionResult> SaveTemplate(
        [Bind(Prefix = "Input")] CertificateTemplateInput input, CancellationToken ct)
    {
        // A null name becomes empty and is checked for uniqueness like any other name. When Id is
        // null, t.Id != input.Id is true for every row, so any template with that name counts as
        // taken.
        var name = input.Name?.Trim() ?? "";
        // Rejects posted numeric values that are not members of RecipientType.
        if (!System.Enum.IsDefined(input.RecipientType))
            ModelState.AddModelError("Input.RecipientType", "Choose who it is for.");
        var nameTaken = await _db.CertificateTemplates
            .AnyAsync(t => t.Name == name && t.Id != input.Id, ct);
        if (nameTaken)
            ModelState.AddModelError("Input.Name", "A template with this name already exists.");

        if (!ModelState.IsValid)
        {
            var back = await TemplatesModel(input, ct);
            return View("Templates", back);
        }

        CertificateTemplate t;
        // An Id that is set but has no row throws instead of returning 404.
        if (input.Id is int id)
            t = await _db.CertificateTemplates.FirstOrDefaultAsync(x => x.Id == id, ct)
                ?? throw new KeyNotFoundException();
        else
        {
            // The new entity is added before its fields are set; because it is tracked, the values
            // assigned below are saved with it.
            t = new CertificateTemplate();
            _db.CertificateTemplates.Add(t);
        }
        t.Name = name;
        t.Title = input.Title.Trim();
        t.Body = input.Body.Trim();
        // The recipient type of a built-in template is fixed.
        if (!t.IsSystem) t.RecipientType = input.RecipientType;
        await _db.SaveChangesAsync(ct);

        TempData["Success"] = $"Template \"{t.Name}\" saved.";
        return RedirectToAction(nameof(Templates));
    }

    [HttpPost]
    [HasPermission("Certificates.Manage")]
    public async Task<IActionResult> DeleteTemplate(int id, CancellationToken ct)
    {
        var t = await _db.CertificateTemplates.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (t is null) return NotFound();
        // A built-in template is left in place, and the redirect carries an error message instead
        // of a success message.
        if (t.IsSystem)
            TempData["Error"] = "Built-in templates cannot be deleted; edit them instead.";
        else
        {
            _db.CertificateTemplates.Remove(t);
            await _db.SaveChangesAsync(ct);
            TempData["Success"] = $"Template \"{t.Name}\" deleted.";
        }
        return RedirectToAction(nameof(Templates));
    }

    /// <summary>
    /// Uses the same ordering as IndexModel so both pages list templates the same way.
    /// </summary>
    private async Task<CertificateTemplatesViewModel> TemplatesModel(
        CertificateTemplateInput input, CancellationToken ct)
    {
        ViewData["Title"] = "Certificate Templates";
        return new CertificateTemplatesViewModel
        {
            Input = input,
            Templates = await _db.CertificateTemplates.AsNoTracking()
                .OrderBy(t => t.RecipientType).ThenBy(t => t.Name).ToListAsync(ct),
        };
    }
}
