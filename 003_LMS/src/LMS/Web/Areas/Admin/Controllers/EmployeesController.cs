/*
 * Admin-area controller for a school's employee records and their staff logins. It lists employees
 * with status, designation and text filters and paging, and shows details and a printable job
 * letter. It creates and edits employees through one Edit view and a shared Save post, and it
 * changes status, deletes and links login accounts. Records are read and written through
 * IAppDbContext; login accounts go through LoginService, keyed by Employee.UserId. Status changes
 * and deletes save the database first and then set the linked login's active flag.
 */
using LMS.Application.Abstractions;
using LMS.Application.Common;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Domain.Identity;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

[Area("Admin")]
[HasPermission("Employees.View")]
public class EmployeesController(IAppDbContext db, ICurrentUser currentUser, IFileStorage files,
   LoginService logins, RoleManager<ApplicationRole> roleManager) : Controller
{
   private readonly IAppDbContext db = db;
   private readonly ICurrentUser currentUser = currentUser;
   private readonly IFileStorage files = files;
   private readonly LoginService logins = logins;
   private readonly RoleManager<ApplicationRole> roleManager = roleManager;

   /// <summary>
   /// Throws when the current user has no school; Create, Save and SetLogin read it when building
   /// numbers, photo folders and new logins.
   /// </summary>
   private int SchoolId => this.currentUser.SchoolId ?? throw new InvalidOperationException("No school.");
   private const int PageSize = 25;
   private const string NumberPrefix = "EMP-";

   public async Task<IActionResult> Index(string? q, Designation? designation,
      string? status = null, int page = 1, CancellationToken ct = default)
   {
      ViewData["Title"] = "All Employees";

      // A missing or empty status defaults to Active. Any other text that fails to parse or is not
      // a defined member becomes null, which drops the status filter so every status is listed.
      // The IsDefined check matters because TryParse also accepts numeric strings such as "99".
      EmployeeStatus? st = status is { Length: > 0 }
         ? (Enum.TryParse(status, ignoreCase: true, out EmployeeStatus parsedStatus)
            && Enum.IsDefined(parsedStatus) ? (EmployeeStatus?)parsedStatus : null)
         : EmployeeStatus.Active;

      IQueryable<Employee> query = this.db.Employees.AsNoTracking();
      if (st is { } est)
      {
         query = query.Where(e => e.Status == est);
      }

      if (designation is { } d)
      {
         query = query.Where(e => e.Designation == d);
      }

      if (!string.IsNullOrWhiteSpace(q))
      {
         string term = q.Trim();
         // The term is trimmed once and matched against name, employee number or mobile; the null
         // check keeps employees without a mobile from failing the match.
         query = query.Where(e => e.Name.Contains(term) || e.EmployeeNo.Contains(term)
            || (e.Mobile != null && e.Mobile.Contains(term)));
      }

      int total = await query.CountAsync(ct);
      // Keeps the page inside the available range: with 60 employees there are 3 pages, so page 7
      // becomes 3. With no results, Math.Max keeps the upper bound at 1.
      page = Math.Clamp(page, 1, Math.Max(1, (int)Math.Ceiling(total / (double)PageSize)));
      // Ordering by name before Skip/Take gives stable pages; HasLogin is derived from whether a
      // UserId is linked.
      List<EmployeeListItem> items = await query.OrderBy(e => e.Name).Skip((page - 1) * PageSize).Take(PageSize)
         .Select(e => new EmployeeListItem
         {
            Id = e.Id, EmployeeNo = e.EmployeeNo, Name = e.Name, PhotoPath = e.PhotoPath,
            Designation = e.Designation, Mobile = e.Mobile, Status = e.Status, HasLogin = e.UserId != null,
         }).ToListAsync(ct);

      return View(new EmployeeIndexViewModel
      {
         Q = q, Designation = designation, Status = st,
         Results = new PagedList<EmployeeListItem> { Items = items, Page = page, PageSize = PageSize, Total = total },
      });
   }

   public async Task<IActionResult> Details(int id, CancellationToken ct)
   {
      Employee? e = await this.db.Employees.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id, ct);
      if (e == null)
      {
         return NotFound();
      }

      ViewData["Title"] = e.Name;
      // Names of the classes that have this employee as class teacher.
      ViewBag.Classes = await this.db.Classes.AsNoTracking().Where(c => c.ClassTeacherId == id)
         .Select(c => c.Name).ToListAsync(ct);

      // DescribeAsync returns a dictionary keyed by user id; if the linked id is not in it, no
      // login details are shown.
      if (e.UserId != null && (await this.logins.DescribeAsync([e.UserId])).TryGetValue(e.UserId,
         out (string UserName, bool Active, List<string> Roles) login))
      {
         ViewBag.LoginUserName = login.UserName;
         ViewBag.LoginRoles = string.Join(", ", login.Roles);
      }
      return View(e);
   }

   [HttpGet]
   [HasPermission("Employees.Manage")]
   public async Task<IActionResult> Create(CancellationToken ct)
   {
      ViewData["Title"] = "Add New Employee";
      // Query filters are bypassed and replaced by an explicit school filter, so the next number
      // is drawn from every employee number this school has used.
      List<string> existing = await this.db.Employees.IgnoreQueryFilters()
         .Where(e => e.SchoolId == this.SchoolId).Select(e => e.EmployeeNo).ToListAsync(ct);
      // Create reuses the Edit view; a model with no Id is what Save treats as a new employee.
      return View("Edit", new EmployeeEditViewModel { EmployeeNo = NumberSequence.Next(NumberPrefix, existing, 4) });
   }

   [HttpGet]
   [HasPermission("Employees.Manage")]
   public async Task<IActionResult> Edit(int id, CancellationToken ct)
   {
      Employee? e = await this.db.Employees.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id, ct);
      if (e == null)
      {
         return NotFound();
      }

      ViewData["Title"] = "Edit Employee";
      return View(new EmployeeEditViewModel
      {
         Id = e.Id, Name = e.Name, EmployeeNo = e.EmployeeNo, Designation = e.Designation,
         JoiningDate = e.JoiningDate, MonthlySalary = e.MonthlySalary, Mobile = e.Mobile,
         CardNo = e.CardNo, Email = e.Email, FatherOrHusbandName = e.FatherOrHusbandName,
         NationalId = e.NationalId, Gender = e.Gender, Religion = e.Religion,
         BloodGroup = e.BloodGroup, Qualification = e.Qualification, Experience = e.Experience,
         DateOfBirth = e.DateOfBirth, Address = e.Address, PhotoUrl = e.PhotoPath,
      });
   }

   [HttpPost]
   [HasPermission("Employees.Manage")]
   public async Task<IActionResult> Save(EmployeeEditViewModel model, CancellationToken ct)
   {
      // The normalized number is written back so a re-rendered form shows it. The duplicate check
      // excludes the record being edited; for a new record Id is null, so every employee is
      // compared. An empty number skips the check.
      string no = NumberSequence.Normalize(model.EmployeeNo ?? string.Empty);
      model.EmployeeNo = no;
      if (no.Length > 0 && await this.db.Employees.AnyAsync(e => e.EmployeeNo == no
         && e.Id != model.Id, ct))
      {
         ModelState.AddModelError(nameof(EmployeeEditViewModel.EmployeeNo), "Employee no. " + no + " is already used.");
      }

      // Model binding can bind integers outside the enum, so undefined designations are rejected
      // here.
      if (!Enum.IsDefined(model.Designation))
      {
         ModelState.AddModelError(nameof(EmployeeEditViewModel.Designation), "Choose a designation.");
      }

      // Gender is optional and is only checked when one is posted.
      if (model.Gender is { } g && !Enum.IsDefined(g))
      {
         ModelState.AddModelError(nameof(EmployeeEditViewModel.Gender), "Choose a gender.");
      }

      string? photoError = ReferenceData.ValidateImage(model.Photo);
      if (photoError != null)
      {
         ModelState.AddModelError(nameof(EmployeeEditViewModel.Photo), photoError);
      }

      // On any error the form is shown again with the title matching create or edit.
      if (!ModelState.IsValid)
      {
         ViewData["Title"] = model.Id == null ? "Add New Employee" : "Edit Employee";
         return View("Edit", model);
      }

      Employee e;
      if (model.Id is { } id)
      {
         // Loaded with tracking so the field changes below are saved; an unknown id throws instead
         // of returning NotFound.
         e = await this.db.Employees.FirstOrDefaultAsync(x => x.Id == id, ct)
            ?? throw new KeyNotFoundException();
      }
      else
      {
         // The new entity is added to the context before its fields are filled; SaveChanges later
         // inserts it.
         this.db.Employees.Add(e = new Employee());
      }

      e.Name = model.Name.Trim();
      e.EmployeeNo = no;
      e.Designation = model.Designation;
      e.JoiningDate = model.JoiningDate;
      e.MonthlySalary = model.MonthlySalary;
      e.Mobile = Blank(model.Mobile);
      // Same trimming rule as Blank: whitespace-only input is stored as null.
      e.CardNo = string.IsNullOrWhiteSpace(model.CardNo) ? null : model.CardNo.Trim();
      e.Email = Blank(model.Email);
      e.FatherOrHusbandName = Blank(model.FatherOrHusbandName);
      e.NationalId = Blank(model.NationalId);
      e.Gender = model.Gender;
      e.Religion = Blank(model.Religion);
      e.BloodGroup = Blank(model.BloodGroup);
      e.Qualification = Blank(model.Qualification);
      e.Experience = Blank(model.Experience);
      e.DateOfBirth = model.DateOfBirth;
      e.Address = Blank(model.Address);

      // The new photo is saved under the school's employees folder before the old path is deleted,
      // so a failed upload leaves the old file in place.
      if (model.Photo is { Length: > 0 } uploaded)
      {
         string? old = e.PhotoPath;
         await using Stream stream = model.Photo.OpenReadStream();
         e.PhotoPath = await this.files.SaveAsync(stream, model.Photo.FileName, $"{this.SchoolId}/employees", ct);
         this.files.Delete(old);
      }

      await this.db.SaveChangesAsync(ct);
      // For a new employee, e.Id is available for the redirect only after SaveChanges has assigned
      // it.
      TempData["Success"] = model.Id == null
          ? string.Concat(e.Name, " added as ", e.EmployeeNo, ".")
          : string.Concat(e.Name, " updated.");
      return RedirectToAction(nameof(Details), new { id = e.Id });
   }

   [HttpPost]
   [HasPermission("Employees.Manage")]
   public async Task<IActionResult> SetStatus(int id, EmployeeStatus status, CancellationToken ct)
   {
      Employee? e = await this.db.Employees.FirstOrDefaultAsync(x => x.Id == id, ct);
      // Undefined status values are treated as not found.
      if (e == null || !Enum.IsDefined(status))
      {
         return NotFound();
      }

      e.Status = status;
      await this.db.SaveChangesAsync(ct);
      // The linked login is active only while the employee is Active.
      await this.logins.SetActiveAsync(e.UserId, status == EmployeeStatus.Active);
      TempData["Success"] = $"{e.Name} is now {status}.";
      return RedirectToAction(nameof(Details), new { id });
   }

   [HttpPost]
   [HasPermission("Employees.Manage")]
   public async Task<IActionResult> Delete(int id, CancellationToken ct)
   {
      Employee? e = await this.db.Employees.FirstOrDefaultAsync(x => x.Id == id, ct);
      if (e == null)
      {
         return NotFound();
      }
      // A user cannot delete the record linked to their own login.
      if (e.UserId == this.currentUser.UserId)
      {
         TempData["Error"] = "You cannot delete your own employee record.";
         return RedirectToAction(nameof(Details), new { id });
      }

      // Classes taught by this employee lose their class teacher; these changes are saved together
      // with the removal in one SaveChanges.
      foreach (SchoolClass c in await this.db.Classes.Where(c => c.ClassTeacherId == id).ToListAsync(ct))
      {
         c.ClassTeacherId = null;
      }

      this.db.Employees.Remove(e);
      await this.db.SaveChangesAsync(ct);
      // The login is deactivated rather than deleted, using the UserId still held on the removed
      // entity.
      await this.logins.SetActiveAsync(e.UserId, false);
      TempData["Success"] = e.Name + " deleted.";
      return RedirectToAction(nameof(Index));
   }

   public async Task<IActionResult> JobLetter(int id, CancellationToken ct)
   {
      Employee? e = await this.db.Employees.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id, ct);
      if (e == null)
      {
         return NotFound();
      }

      ViewData["Title"] = "Job Letter";
      // Takes the first settings row; the view receives null rules when none exist.
      SchoolSetting? settings = await this.db.SchoolSettings.AsNoTracking().FirstOrDefaultAsync(ct);
      ViewBag.Rules = settings?.EmployeeRules;
      return View(e);
   }

   [HttpGet]
   [HasPermission("Employees.Manage")]
   [HasPermission("Roles.Manage")]
   public async Task<IActionResult> Logins(string? q, CancellationToken ct)
   {
      ViewData["Title"] = "Staff Logins";

      // Only active employees are listed, at most 200, ordered by name.
      IQueryable<Employee> q2 = this.db.Employees.AsNoTracking().Where(e => e.Status == EmployeeStatus.Active);
      if (!string.IsNullOrWhiteSpace(q))
      {
         q2 = q2.Where(e => e.Name.Contains(q.Trim()) || e.EmployeeNo.Contains(q.Trim()));
      }
      var staff = await q2.OrderBy(e => e.Name).Take(200)
         .Select(e => new
         {
            e.Id, e.EmployeeNo, e.Name,
            e.Designation, e.UserId,
         }).ToListAsync(ct);
      // Looks up account details only for employees that have a linked UserId.
      Dictionary<string, (string UserName, bool Active, List<string> Roles)> users =
         await this.logins.DescribeAsync(staff.Where(e => e.UserId != null).Select(e => e.UserId!));

      var vm = new LoginsViewModel
      {
         Q = q,
         Roles = (await this.AssignableRoles(ct)).Select(r => new SelectListItem(r, r)),
         Rows = staff.Select(e =>
         {
            // When there is no UserId or the account is not found, the row shows no username,
            // inactive, and the role suggested by DefaultRole.
            bool has = e.UserId != null && users.ContainsKey(e.UserId);
            return new LoginRow
            {
               Id = e.Id, Number = e.EmployeeNo, Name = e.Name, Group = e.Designation.ToString(),
               UserName = has ? users[e.UserId!].UserName : null,
               Active = has && users[e.UserId!].Active,
               Roles = has ? users[e.UserId!].Roles : [DefaultRole(e.Designation)],
            };
         }).ToList(),
      };
      return View(vm);
   }

   [HttpPost]
   [HasPermission("Employees.Manage")]
   [HasPermission("Roles.Manage")]
   public async Task<IActionResult> SetLogin(SetLoginInput input, CancellationToken ct)
   {
      Employee? e = await this.db.Employees.FirstOrDefaultAsync(x => x.Id == input.Id, ct);
      if (e == null)
      {
         return NotFound();
      }

      // The return query is appended only if it starts with '?' and contains no "//"; "?q=ab" is
      // kept, anything else sends the user back to the plain Logins page.
      string back = Url.Action(nameof(Logins))! + (input.ReturnQuery is { Length: > 0 } r
         && r.StartsWith('?') && !r.Contains("//") ? r : "");

      List<string> assignable = await this.AssignableRoles(ct);
      // Roles are checked against the same list that fills the dropdown, so a posted role outside
      // it is refused.
      if (input.Role == null || !assignable.Contains(input.Role))
      {
         TempData["Error"] = "Choose a role you are allowed to assign.";
         return Redirect(back);
      }
      // The user's own login cannot be changed here.
      if (e.UserId == this.currentUser.UserId)
      {
         TempData["Error"] = "Change your own password from the account menu.";
         return Redirect(back);
      }
      // An empty password keeps the current one; a given password must have at least 8 characters.
      bool passwordGiven = !string.IsNullOrEmpty(input.Password);
      if (passwordGiven && input.Password!.Length < 8)
      {
         TempData["Error"] = "Password must be at least 8 characters.";
         return Redirect(back);
      }

      if (e.UserId == null)
      {
         if (!passwordGiven)
         {
            TempData["Error"] = "Enter a password to create the login.";
            return Redirect(back);
         }
         // The username defaults to the employee number when none is entered.
         string userName = string.IsNullOrWhiteSpace(input.UserName) ? e.EmployeeNo : input.UserName.Trim();
         LoginService.Result created = await this.logins.CreateAsync(userName, input.Password!,
            e.Name, e.Email, this.SchoolId, UserType.Employee, input.Role);
         if (!created.Succeeded)
         {
            TempData["Error"] = string.Join(" ", created.Errors);
            return Redirect(back);
         }
         // The employee is linked to the account only after the account has been created.
         e.UserId = created.UserId!;
         await this.db.SaveChangesAsync(ct);
         TempData["Success"] = $"Login created for {e.Name} (username {userName}, role {input.Role}).";
         return Redirect(back);
      }

      var messages = new List<string>();
      // The role is set before the password. If the password reset fails, the role change stays
      // and only the error is shown.
      LoginService.Result r1 = await this.logins.SetRoleAsync(e.UserId, input.Role);
      if (!r1.Succeeded)
      {
         TempData["Error"] = string.Join(" ", r1.Errors);
         return Redirect(back);
      }
      messages.Add("role " + input.Role);
      if (passwordGiven)
      {
         LoginService.Result r2 = await this.logins.ResetPasswordAsync(e.UserId, input.Password!);
         if (!r2.Succeeded)
         {
            TempData["Error"] = string.Join(" ", r2.Errors);
            return Redirect(back);
         }
         messages.Add("new password");
      }
      // For example, "Name: saved role Teacher and new password."
      TempData["Success"] = e.Name + ": saved " + string.Join(" and ", messages) + ".";
      return Redirect(back);
   }

   [HttpPost]
   [HasPermission("Employees.Manage")]
   [HasPermission("Roles.Manage")]
   public async Task<IActionResult> RemoveLogin(int id, string? returnQuery, CancellationToken ct)
   {
      Employee? e = await this.db.Employees.FirstOrDefaultAsync(x => x.Id == id, ct);
      if (e == null)
      {
         return NotFound();
      }
      if (e.UserId == this.currentUser.UserId)
      {
         TempData["Error"] = "You cannot remove your own login.";
      }
      else
      {
         // The account is deleted and the link cleared; the employee record itself stays.
         await this.logins.DeleteAsync(e.UserId);
         e.UserId = null;
         await this.db.SaveChangesAsync(ct);
         TempData["Success"] = "Login removed for " + e.Name + ".";
      }
      // Applies the same return-query rule as SetLogin.
      return Redirect(Url.Action(nameof(Logins))! + (returnQuery is { Length: > 0 } r
         && r.StartsWith('?') && !r.Contains("//") ? r : ""));
   }

   /// <summary>Roles that may be given to staff: never Student or Parent, and Admin only by an admin.</summary>
   private async Task<List<string>> AssignableRoles(CancellationToken ct)
   {
      // All role names are loaded and then filtered in memory; the sorted result fills the Logins
      // dropdown and validates SetLogin.
      List<string> all = await this.roleManager.Roles.Select(r => r.Name!).ToListAsync(ct);
      return all.Where(r => r != "Student" && r != "Parent" && (r != "Admin" || this.User.IsInRole("Admin")))
         .OrderBy(r => r).ToList();
   }

   /// <summary>
   /// Suggested role for employees without a login; any designation not listed maps to "Teacher".
   /// </summary>
   private static string DefaultRole(Designation d) => d switch
   {
      Designation.Principal => "Principal",
      Designation.Accountant => "Accountant",
      Designation.ManagementStaff => "Management Staff",
      _ => "Teacher",
   };

   /// <summary>
   /// Trims text and turns empty or whitespace-only input into null: "  x " becomes "x", "   "
   /// becomes null.
   /// </summary>
   internal static string? Blank(string? v) => !string.IsNullOrWhiteSpace(v) ? v.Trim() : null;
}
