/*
 * Serves the admin area's student pages: listing, export, admission and editing, status changes,
 * deletion, promotion, spreadsheet import, printouts and student login accounts. Read actions
 * build on FilterAsync, which starts from the teacher-scoped student query and adds class, status
 * and search filters, then order, page or project the rows through ToListItem. Write actions first
 * collect every problem in ModelState and re-render the form through Fill or FillPromote when any
 * are found. Otherwise they change tracked entities, call SaveChangesAsync once and redirect with
 * a TempData message. Login accounts are reached through LoginService, and the student row holds
 * the UserId that links to them.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using LMS.Application.Abstractions;
using LMS.Application.Common;
using LMS.Application.Students;
using LMS.Domain.Common;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

/// <summary>Student admission and profiles.</summary>
[Area("Admin")]
[HasPermission("Students.View")]
public class StudentsController(
    IAppDbContext db,
    ICurrentUser currentUser,
    IFileStorage files,
    ISpreadsheetService spreadsheets,
    LoginService logins,
    TeacherScope teacherScope) : Controller
{
    /// <summary>
    /// Rows per page on Index; it also sets the last page number used when clamping the requested
    /// page.
    /// </summary>
    private const int PageSize = 25;

    /// <summary>
    /// Throws InvalidOperationException when the signed-in user has no school, so Create, photo
    /// uploads in Save and login creation in SetLogin fail for such a user.
    /// </summary>
    private int SchoolId => currentUser.SchoolId ?? throw new InvalidOperationException("No school.");

    // GET /Admin/Students?q=&classId=&status=&page=
    public async Task<IActionResult> Index(
        string? q, int? classId, string? status = null, int page = 1, CancellationToken ct = default)
    {
        ViewData["Title"] = "All Students";
        // An empty status means Active, so the default list leaves out other states; an
        // unrecognised status gives null, which FilterAsync treats as no status filter, so every
        // state shows.
        var st = ParseStatus(status);

        var query = await FilterAsync(q, classId, st, ct);
        var total = await query.CountAsync(ct);
        // Example: 60 matches make ceil(60 / 25) = 3 pages, so page 9 becomes 3 and page 0 becomes
        // 1; with 0 matches, Math.Max keeps the upper bound at 1 so Clamp never gets a maximum
        // below its minimum.
        page = Math.Clamp(page, 1, Math.Max(1, (int)Math.Ceiling(total / (double)PageSize)));

        // Ordering by class sort order and then name before Skip and Take keeps page boundaries
        // the same from one request to the next.
        var items = await query
            .OrderBy(s => s.Class.SortOrder).ThenBy(s => s.Name)
            .Skip((page - 1) * PageSize).Take(PageSize)
            .Select(ToListItem())
            .ToListAsync(ct);

        return View(new StudentIndexViewModel
        {
            Q = q,
            ClassId = classId,
            Status = st,
            Classes = await ClassOptions(ct),
            Results = new PagedList<StudentListItem> { Items = items, Page = page, PageSize = PageSize, Total = total },
        });
    }

    /// <summary>
    /// Enum.IsDefined is needed because TryParse also accepts numeric text such as "99" that names
    /// no StudentStatus member; that case returns null.
    /// </summary>
    static StudentStatus? ParseStatus(string? status) =>
        string.IsNullOrEmpty(status)
            ? StudentStatus.Active
            : Enum.TryParse<StudentStatus>(status, ignoreCase: true, out var s) && Enum.IsDefined(s)
                ? s
                : null;

    // GET /Admin/Students/Export — the list, in class order.
    public async Task<IActionResult> Export(
        string? q, int? classId, string? status = null, CancellationToken ct = default)
    {
        // Same filters as Index but without paging, so the sheet holds every matching student.
        var query = await FilterAsync(q, classId, ParseStatus(status), ct);
        // Columns are the import headers plus Status, and each row below supplies one value per
        // column in that order, with Status last.
        var headers = StudentImport.Headers.Append("Status").ToList();

        var rows = await query
            .OrderBy(s => s.Class.SortOrder).ThenBy(s => s.Name)
            .Select(s => new
            {
                s.RegistrationNo, s.Name, Class = s.Class.Name, s.AdmissionDate, s.Gender, s.DateOfBirth,
                s.GuardianPhone, FatherName = s.Father.Name, FatherMobile = s.Father.Mobile,
                FatherNationalId = s.Father.NationalId, MotherName = s.Mother.Name, s.Address,
                s.FeeDiscount, s.Religion, s.BirthFormNo, Status = s.Status,
            })
            .ToListAsync(ct);

        // Dates are written as yyyy-MM-dd and FeeDiscount with at most two decimals, e.g. 12.50
        // becomes "12.5" and 0 becomes "0"; a missing Gender or DateOfBirth gives a null cell.
        var data = spreadsheets.Build(
            "Students",
            headers,
            rows.Select(r => (IReadOnlyList<string>)
            [
                r.RegistrationNo, r.Name, r.Class, r.AdmissionDate.ToString("yyyy-MM-dd"),
                r.Gender?.ToString(), r.DateOfBirth?.ToString("yyyy-MM-dd"),
                r.GuardianPhone, r.FatherName, r.FatherMobile, r.FatherNationalId,
                r.MotherName, r.Address, r.FeeDiscount.ToString("0.##"),
                r.Religion, r.BirthFormNo, r.Status.ToString(),
            ]));

        // The download name carries today's date in yyyyMMdd form.
        return File(data, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", $"students-{DateTime.Today:yyyyMMdd}.xlsx");
    }

    // GET /Admin/Students/Details/5 — the full admission form.
    public async Task<IActionResult> Details(int id, CancellationToken ct)
    {
        // Loaded untracked with Class and Family because the page only displays them.
        var student = await db.Students.AsNoTracking()
            .Include(x => x.Class)
            .Include(x => x.Family)
            .FirstOrDefaultAsync(x => x.Id == id, ct);
        if (student is null)
            return NotFound();
        // A student outside the teacher's allowed classes gets Forbid, checked after NotFound so a
        // missing id is reported as missing.
        if (!await teacherScope.AllowsClass(student.ClassId, ct))
            return Forbid();

        // Newest moves come first, and Id breaks ties between moves on the same date. From is null
        // for a history row without an origin class, such as the admission row Save writes.
        var history = await db.StudentClassHistory.AsNoTracking()
            .Where(h => h.StudentId == id)
            .OrderByDescending(h => h.Date).ThenByDescending(h => h.Id)
            .Select(h => new { h.Date, h.Reason, From = h.FromClass != null ? h.FromClass.Name : null, To = h.ToClass!.Name })
            .ToListAsync(ct);

        // Names the linked login only when a UserId is set; DescribeAsync works on a batch, so the
        // single id is passed as a one-element collection.
        var userName = student.UserId is null
            ? null
            : (await logins.DescribeAsync([student.UserId])).GetValueOrDefault(student.UserId).UserName;

        ViewData["Title"] = student.Name;
        return View(new StudentDetailsViewModel
        {
            Student = student,
            LoginUserName = userName,
            History = history.Select(h => (h.Date, h.Reason.ToString(), h.From, h.To)).ToList(),
        });
    }

    /// <summary>
    /// Create shares the Edit view; leaving Id null is what marks the form as a new admission.
    /// </summary>
    [HttpGet, HasPermission("Students.Manage")]
    public async Task<IActionResult> Create(int? classId, CancellationToken ct)
    {
        // FirstAsync throws when no school row is visible; the school's prefix seeds the suggested
        // registration number.
        var prefix = (await db.Schools.AsNoTracking().FirstAsync(ct)).RegistrationPrefix;
        // IgnoreQueryFilters together with an explicit SchoolId condition also counts this
        // school's rows that other query filters would hide, so their numbers are not suggested
        // again.
        var used = await db.Students.IgnoreQueryFilters().Where(s => s.SchoolId == SchoolId).Select(s => s.RegistrationNo).ToListAsync(ct);
        // The suggested number is only a starting value; Save still normalises it and checks it
        // for duplicates.
        var model = new StudentEditViewModel
        {
            ClassId = classId,
            RegistrationNo = NumberSequence.Next(prefix, used, 4),
        };
        return View("Edit", await Fill(model, ct));
    }

    [HttpGet, HasPermission("Students.Manage")]
    public async Task<IActionResult> Edit(int id, CancellationToken ct)
    {
        // Read untracked to fill the form; Save loads the entity again, tracked, before changing
        // it.
        var s = await db.Students.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id, ct);
        if (s is null)
            return NotFound();

        var model = new StudentEditViewModel
        {
            Id = s.Id,
            Name = s.Name,
            RegistrationNo = s.RegistrationNo,
            AdmissionDate = s.AdmissionDate,
            ClassId = s.ClassId,
            FeeDiscount = s.FeeDiscount,
            GuardianPhone = s.GuardianPhone,
            CardNo = s.CardNo,
            DateOfBirth = s.DateOfBirth,
            Gender = s.Gender,
            BloodGroup = s.BloodGroup,
            IdentificationMark = s.IdentificationMark,
            MedicalCondition = s.MedicalCondition,
            BirthFormNo = s.BirthFormNo,
            Caste = s.Caste,
            Religion = s.Religion,
            IsOrphan = s.IsOrphan,
            PreviousSchool = s.PreviousSchool,
            PreviousId = s.PreviousId,
            AdditionalInfo = s.AdditionalInfo,
            Address = s.Address,
            FamilyId = s.FamilyId,
            Father = ParentInput.From(s.Father),
            Mother = ParentInput.From(s.Mother),
            PhotoUrl = s.PhotoPath,
        };
        return View(await Fill(model, ct));
    }

    // POST /Admin/Students/Save   (keyed: create when Id is absent)
    [HttpPost, HasPermission("Students.Manage")]
    public async Task<IActionResult> Save(StudentEditViewModel model, CancellationToken ct)
    {
        // The normalised number is what gets checked and stored, and it is written back so a
        // re-rendered form shows it; an empty number skips the duplicate check.
        var reg = NumberSequence.Normalize(model.RegistrationNo ?? string.Empty);
        model.RegistrationNo = reg;
        // s.Id != model.Id leaves out the student being edited; for a new student model.Id is
        // null, so every existing row counts.
        if (reg.Length > 0 && await db.Students.AnyAsync(s => s.RegistrationNo == reg && s.Id != model.Id, ct))
            ModelState.AddModelError(nameof(model.RegistrationNo), $"Registration no. {reg} is already used.");

        // Class and family ids are checked against rows the context can see, so an id that names
        // no such row is rejected.
        if (model.ClassId is { } cid && !await db.Classes.AnyAsync(c => c.Id == cid, ct))
            ModelState.AddModelError(nameof(model.ClassId), "Choose a class from the list.");
        if (model.FamilyId is { } fid && !await db.Families.AnyAsync(f => f.Id == fid, ct))
            ModelState.AddModelError(nameof(model.FamilyId), "Choose a family from the list.");

        // A posted number outside the enum still binds, so IsDefined rejects it here.
        if (model.Gender is { } g && !Enum.IsDefined(g))
            ModelState.AddModelError(nameof(model.Gender), "Choose a gender.");
        // Today is the latest allowed birth date; a date equal to today passes.
        if (model.DateOfBirth is { } dob && dob > DateOnly.FromDateTime(DateTime.Today))
            ModelState.AddModelError(nameof(model.DateOfBirth), "Date of birth cannot be in the future.");

        // A non-null result is the message to show against the Photo field.
        var photoError = ReferenceData.ValidateImage(model.Photo);
        if (photoError is not null)
            ModelState.AddModelError(nameof(model.Photo), photoError);

        // Every check above runs before this return, so the form shows all errors at once.
        if (!ModelState.IsValid)
            return View("Edit", await Fill(model, ct));

        Student student;
        // Edit path: the tracked load lets the assignments below be saved; an id with no row
        // throws rather than returning NotFound.
        if (model.Id is { } existingId)
        {
            student = await db.Students
                .FirstOrDefaultAsync(s => s.Id == existingId, ct) ?? throw new KeyNotFoundException();

            // Compares the stored ClassId with the posted one before ClassId is overwritten below,
            // so this check must stay ahead of that assignment; a change adds a Transfer row dated
            // today.
            if (student.ClassId != model.ClassId)
                student.ClassHistory.Add(new StudentClassHistory
                {
                    StudentId = student.Id,
                    FromClassId = student.ClassId,
                    ToClassId = model.ClassId!.Value,
                    Date = DateOnly.FromDateTime(DateTime.Today),
                    Reason = ClassChangeReason.Transfer,
                });
        }
        else
        {
            // New student: the Admission history row is dated with the admission date and has no
            // FromClassId; it reaches the database through the ClassHistory collection.
            student = new Student();
            student.ClassHistory.Add(new StudentClassHistory
            {
                ToClassId = model.ClassId!.Value,
                Date = model.AdmissionDate,
                Reason = ClassChangeReason.Admission,
            });
            db.Students.Add(student);
        }

        // From here on the same assignments serve both the new and the edited student.
        student.Name = model.Name.Trim();
        student.RegistrationNo = reg;
        student.AdmissionDate = model.AdmissionDate;
        student.ClassId = model.ClassId!.Value;
        student.FeeDiscount = model.FeeDiscount;
        // Optional text fields go through ParentInput.Clean before being stored, as do the others
        // below.
        student.GuardianPhone = ParentInput.Clean(model.GuardianPhone);

        // A blank card number is stored as null, otherwise it is trimmed.
        student.CardNo = string.IsNullOrWhiteSpace(model.CardNo) ? null : model.CardNo.Trim();
        student.DateOfBirth = model.DateOfBirth;
        student.Gender = model.Gender;
        student.BloodGroup = ParentInput.Clean(model.BloodGroup);
        student.IdentificationMark = ParentInput.Clean(model.IdentificationMark);
        student.MedicalCondition = ParentInput.Clean(model.MedicalCondition);
        student.BirthFormNo = ParentInput.Clean(model.BirthFormNo);
        student.Caste = ParentInput.Clean(model.Caste);
        student.Religion = ParentInput.Clean(model.Religion);
        student.IsOrphan = model.IsOrphan;
        student.PreviousSchool = ParentInput.Clean(model.PreviousSchool);
        student.PreviousId = ParentInput.Clean(model.PreviousId);
        student.AdditionalInfo = ParentInput.Clean(model.AdditionalInfo);
        student.Address = ParentInput.Clean(model.Address);

        // ApplyTo copies the posted parent fields onto the student's Father and Mother, which the
        // new family's name and phone read below.
        model.Father.ApplyTo(student.Father);
        model.Mother.ApplyTo(student.Mother);

        // A chosen FamilyId takes precedence over CreateFamily; with neither, FamilyId becomes
        // null and the student is left without a family.
        if (model.FamilyId is null && model.CreateFamily)
        {
            // Named after the father when his name is set, else the student, e.g. a father named
            // "X" gives "X family"; the phone falls back to the guardian phone.
            var family = new Family
            {
                Name = student.Father.Name is { } who ? who + " family" : student.Name + " family",
                Phone = student.Father.Mobile ?? student.GuardianPhone,
                Address = student.Address,
            };
            db.Families.Add(family);
            // Linked by navigation, so the new family's generated key reaches the student in the
            // same SaveChanges.
            student.Family = family;
        }
        else
        {
            student.FamilyId = model.FamilyId;
        }

        // A non-empty upload replaces the photo: the new file is stored under the school's
        // students folder before the old path is deleted; without an upload PhotoPath keeps its
        // value.
        if (model.Photo is { Length: > 0 })
        {
            var oldPhoto = student.PhotoPath;
            await using var stream = model.Photo.OpenReadStream();
            student.PhotoPath = await files.SaveAsync(stream, model.Photo.FileName, $"{SchoolId}/students", ct);
            files.Delete(oldPhoto);
        }

        // One SaveChanges writes the student, its history row and any new family together.
        await db.SaveChangesAsync(ct);
        // model.Id, not student.Id, picks the message, since after saving a new student also has
        // an Id.
        TempData["Success"] = model.Id is null
            ? $"{student.Name} admitted with registration no. {student.RegistrationNo}."
            : $"{student.Name} updated.";
        return RedirectToAction(nameof(Details), new { id = student.Id });
    }

    [HttpPost, HasPermission("Students.Manage")]
    public async Task<IActionResult> SetStatus(int id, StudentStatus status, CancellationToken ct)
    {
        // An undefined status value gets NotFound, the same answer as a missing student.
        var s = await db.Students.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (s is null || !Enum.IsDefined(status))
            return NotFound();

        // The new status is saved before the login is switched on or off.
        s.Status = status;
        await db.SaveChangesAsync(ct);
        // A student who is not active must not be able to sign in.
        await logins.SetActiveAsync(s.UserId, status == StudentStatus.Active);

        TempData["Success"] = $"{s.Name} is now {status}.";
        return RedirectToAction(nameof(Details), new { id });
    }

    [HttpPost, HasPermission("Students.Manage")]
    public async Task<IActionResult> Delete(int id, CancellationToken ct)
    {
        var s = await db.Students.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (s is null)
            return NotFound();

        // Removing the row deactivates the login afterwards; the account itself is kept.
        db.Students.Remove(s);
        await db.SaveChangesAsync(ct);
        await logins.SetActiveAsync(s.UserId, false);
        TempData["Success"] = $"{s.Name} deleted.";
        return RedirectToAction(nameof(Index));
    }

    [HttpGet, HasPermission("Students.Manage")]
    public async Task<IActionResult> Promote(int? fromClassId, CancellationToken ct)
    {
        // FromClassId picks whose active students are offered for selection.
        var model = new PromoteViewModel { FromClassId = fromClassId };
        return View(await FillPromote(model, ct));
    }

    [HttpPost, HasPermission("Students.Manage")]
    public async Task<IActionResult> Promote(PromoteViewModel model, CancellationToken ct)
    {
        // The target class must exist; an unknown id is reported the same way as no choice.
        var target = model.TargetClassId is { } t
            ? await db.Classes.FirstOrDefaultAsync(c => c.Id == t, ct)
            : null;
        if (target is null)
            ModelState.AddModelError(nameof(model.TargetClassId), "Choose the class to promote to.");
        if (model.StudentIds.Count == 0)
            ModelState.AddModelError(nameof(model.StudentIds), "Select at least one student.");

        if (!ModelState.IsValid)
            return View(await FillPromote(model, ct));

        // Loaded tracked so the changes StudentPromotion makes are written by the SaveChanges
        // below; posted ids that match no visible student are not loaded.
        var students = await db.Students.Where(s => model.StudentIds.Contains(s.Id)).ToListAsync(ct);
        // The message uses the count StudentPromotion returns rather than the number of ids
        // posted.
        var moved = StudentPromotion.Promote(students, target!, model.Date, ClassChangeReason.Promotion);

        await db.SaveChangesAsync(ct);
        TempData["Success"] = $"{moved} student(s) promoted to {target!.Name}.";
        // Returns to the same source class so the refreshed list shows who is still in it.
        return RedirectToAction(nameof(Promote), new { fromClassId = model.FromClassId });
    }

    async Task<PromoteViewModel> FillPromote(PromoteViewModel model, CancellationToken ct)
    {
        ViewData["Title"] = "Promote Students";
        model.Classes = await ClassOptions(ct);

        // Without a source class, Students keeps whatever the model already held.
        if (model.FromClassId is { } from)
            model.Students = await db.Students.AsNoTracking()
                .Where(s => s.ClassId == from && s.Status == StudentStatus.Active)
                .OrderBy(s => s.Name)
                .Select(ToListItem())
                .ToListAsync(ct);

        return model;
    }

    // GET /Admin/Students/Import — the upload form.
    [HttpGet, HasPermission("Students.Manage")]
    public IActionResult Import()
    {
        ViewData["Title"] = "Import Students";
        return View(new ImportViewModel());
    }

    // GET /Admin/Students/ImportTemplate — a sample row plus the school's own class names.
    [HttpGet, HasPermission("Students.Manage")]
    public async Task<IActionResult> ImportTemplate(CancellationToken ct)
    {
        // The sample row names the first class by sort order, or "Grade 1" when there are no
        // classes, so the row can match a class on import.
        var sampleClass = await db.Classes.AsNoTracking().OrderBy(c => c.SortOrder).Select(c => c.Name)
            .FirstOrDefaultAsync(ct) ?? "Grade 1";

        // One sample row under the import headers; the first and last cells are left blank.
        var data = spreadsheets.Build(
            "Students",
            StudentImport.Headers,
            [
                [
                    "", "Ali Khan", sampleClass, DateTime.Today.ToString("yyyy-MM-dd"), "Male", "2015-03-21",
                    "03001234567", "Imran Khan", "03001234567", "35202-1234567-1", "Sana Imran",
                    "House 1, Street 2, Lahore", "0", "Islam", "",
                ],
            ]);

        return File(data, "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "student-import-template.xlsx");
    }

    // POST /Admin/Students/Import — reads the uploaded workbook, shows the result, then imports.
    [HttpPost, HasPermission("Students.Manage"), RequestSizeLimit(10 * 1024 * 1024)]
    public async Task<IActionResult> Import(ImportViewModel model, CancellationToken ct)
    {
        ViewData["Title"] = "Import Students";

        // Only presence and the .xlsx extension are checked here; the content is tested when the
        // workbook is read.
        if (model.File is null || model.File.Length == 0)
            ModelState.AddModelError(nameof(model.File), "Choose an Excel file.");
        else if (!Path.GetExtension(model.File.FileName).Equals(".xlsx", StringComparison.OrdinalIgnoreCase))
            ModelState.AddModelError(nameof(model.File), "Only .xlsx files are supported. In Excel use File → Save As → Excel Workbook.");

        if (!ModelState.IsValid)
            return View(model);

        // Any exception while reading is shown as an unreadable workbook instead of an error page.
        IReadOnlyList<IReadOnlyDictionary<string, string>> rows;
        try
        {
            await using var stream = model.File!.OpenReadStream();
            rows = spreadsheets.Read(stream);
        }
        catch (Exception)
        {
            ModelState.AddModelError(nameof(model.File), "The file could not be read as an Excel workbook.");
            return View(model);
        }

        var classes = await db.Classes.AsNoTracking().ToListAsync(ct);
        // Class names are matched trimmed and case-insensitively; when two classes share a name,
        // the first one in the loaded list is used.
        var byName = classes.GroupBy(c => c.Name.Trim(), StringComparer.OrdinalIgnoreCase)
            .ToDictionary(g => g.Key, g => g.First(), StringComparer.OrdinalIgnoreCase);

        // Registration numbers already stored are passed to Validate along with the class map,
        // prefix and today's date.
        var existing = await db.Students.Select(s => s.RegistrationNo).ToListAsync(ct);
        var prefix = (await db.Schools.AsNoTracking().FirstAsync(ct)).RegistrationPrefix;
        model.Results = StudentImport.Validate(rows, byName, existing, prefix, DateOnly.FromDateTime(DateTime.Today));

        var valid = model.Results.Where(r => r.IsValid).ToList();
        // True when at least one result did not pass validation.
        var hasInvalid = valid.Count != model.Results.Count;

        // Checked before the SkipInvalid rule so an empty file gets an error message rather than a
        // blank preview.
        if (model.Results.Count == 0)
        {
            ModelState.AddModelError(nameof(model.File), "The file has no data rows.");
            return View(model);
        }

        // Without "skip invalid rows", an unclean file imports nothing — only the preview is shown.
        if (hasInvalid && !model.SkipInvalid)
            return View(model);

        // Only valid rows are added, all in one SaveChanges; setting Imported tells the view the
        // import ran.
        db.Students.AddRange(valid.Select(r => r.Student!));
        await db.SaveChangesAsync(ct);
        model.Imported = valid.Count;
        return View(model);
    }

    // GET /Admin/Students/PrintList?classId= — a printable roll list.
    public async Task<IActionResult> PrintList(int? classId, CancellationToken ct)
    {
        ViewData["Title"] = "Students List";
        // An unknown classId gives a null class name.
        ViewBag.ClassName = classId is { } c
            ? (await db.Classes.AsNoTracking().FirstOrDefaultAsync(x => x.Id == c, ct))?.Name
            : "All classes";

        // Roll lists hold active students within scope only.
        var list = await (await FilterAsync(null, classId, StudentStatus.Active, ct))
            .OrderBy(s => s.Class.SortOrder).ThenBy(s => s.Name)
            .Select(ToListItem())
            .ToListAsync(ct);
        return View(list);
    }

    // GET /Admin/Students/IdCards?classId=&id= — printable ID cards.
    public async Task<IActionResult> IdCards(int? classId, int? id, CancellationToken ct)
    {
        ViewData["Title"] = "Student ID Cards";
        ViewBag.Classes = await ClassOptions(ct);
        ViewBag.ClassId = classId;
        // Only active students within the teacher's scope appear. With neither id nor classId
        // given, the view gets an empty list and the class choices.
        var query = (await teacherScope.Students(ct))
            .Include(s => s.Class)
            .Where(s => s.Status == StudentStatus.Active);
        // A single id takes priority over classId when both are given.
        if (id is { } sid)
            query = query.Where(s => s.Id == sid);
        else if (classId is { } cid)
            query = query.Where(s => s.ClassId == cid);
        else
            return View(new List<Student>());

        return View(await query.OrderBy(s => s.Name).ToListAsync(ct));
    }

    // GET /Admin/Students/AdmissionLetter/5 — one student's admission letter.
    public async Task<IActionResult> AdmissionLetter(int id, CancellationToken ct)
    {
        var student = await db.Students.AsNoTracking().Include(x => x.Class).FirstOrDefaultAsync(x => x.Id == id, ct);
        if (student is null)
            return NotFound();
        if (!await teacherScope.AllowsClass(student.ClassId, ct))
            return Forbid();

        ViewData["Title"] = "Admission Letter";
        // Rules come from the first settings row and are null when none exists.
        ViewBag.Rules = (await db.SchoolSettings.AsNoTracking().FirstOrDefaultAsync(ct))?.StudentRules;
        // The login link is built from the scheme and host of the current request.
        ViewBag.PortalUrl = $"{Request.Scheme}://{Request.Host}/Account/Login";
        ViewBag.Username = student.UserId is null
            ? null
            : (await logins.DescribeAsync([student.UserId])).GetValueOrDefault(student.UserId).UserName;
        return View(student);
    }

    // GET /Admin/Students/Logins — every student's login account.
    [HttpGet, HasPermission("Students.Manage")]
    public async Task<IActionResult> Logins(int? classId, string? q, CancellationToken ct)
    {
        ViewData["Title"] = "Student Logins";
        var model = new LoginsViewModel { ClassId = classId, Q = q, Classes = await ClassOptions(ct) };
        // No students are looked up until a class or a search term is given.
        if (classId is null && string.IsNullOrWhiteSpace(q))
            return View(model);

        // At most 200 active students, taken after ordering by name.
        var students = await (await FilterAsync(q, classId, StudentStatus.Active, ct))
            .OrderBy(s => s.Name).Select(s => new { s.Id, s.RegistrationNo, s.Name, Class = s.Class.Name, s.UserId })
            .Take(200).ToListAsync(ct);

        // One DescribeAsync call covers every linked account; a student whose UserId is missing
        // from the result shows no username and counts as inactive.
        var users = await logins.DescribeAsync(students.Where(s => s.UserId is not null).Select(s => s.UserId!));
        model.Rows = students.Select(s =>
        {
            var has = s.UserId is not null && users.ContainsKey(s.UserId!);
            return new LoginRow
            {
                Id = s.Id, Number = s.RegistrationNo, Name = s.Name, Group = s.Class,
                UserName = has ? users[s.UserId!].UserName : null,
                Active = has && users[s.UserId!].Active,
            };
        }).ToList();
        return View(model);
    }

    [HttpPost, HasPermission("Students.Manage")]
    public async Task<IActionResult> SetLogin(SetLoginInput input, CancellationToken ct)
    {
        var s = await db.Students.FirstOrDefaultAsync(x => x.Id == input.Id, ct);
        if (s is null)
            return NotFound();

        // Any invalid input is reported with the password-length message.
        if (!ModelState.IsValid)
        {
            TempData["Error"] = "Password must be at least 8 characters.";
            // Returns to the list with the admin's filters, passed through SafeQuery.
            return Redirect(Url.Action(nameof(Logins)) + SafeQuery(input.ReturnQuery));
        }

        if (s.UserId is null)
        {
            // The username defaults to the registration number when none is entered.
            var userName = string.IsNullOrWhiteSpace(input.UserName) ? s.RegistrationNo : input.UserName.Trim();
            var created = await logins.CreateAsync(userName, input.Password, s.Name, null, SchoolId, UserType.Student, "Student");
            if (created.Succeeded)
            {
                // The link is stored only when the account was created; on failure the errors are
                // joined into one message.
                s.UserId = created.UserId;
                await db.SaveChangesAsync(ct);
                TempData["Success"] = $"Login created for {s.Name} (username {userName}).";
            }
            else TempData["Error"] = string.Join(" ", created.Errors);
        }
        else
        {
            // With a login already linked, the same form resets the password and ignores
            // input.UserName.
            var reset = await logins.ResetPasswordAsync(s.UserId, input.Password);
            TempData[reset.Succeeded ? "Success" : "Error"] = reset.Succeeded
                ? $"Password reset for {s.Name}." : string.Join(" ", reset.Errors);
        }
        return Redirect(Url.Action(nameof(Logins)) + SafeQuery(input.ReturnQuery));
    }

    [HttpPost, HasPermission("Students.Manage")]
    public async Task<IActionResult> RemoveLogin(int id, string? returnQuery, CancellationToken ct)
    {
        var s = await db.Students.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (s is null)
            return NotFound();
        // The account is deleted before the link is cleared and saved.
        await logins.DeleteAsync(s.UserId);
        s.UserId = null;
        await db.SaveChangesAsync(ct);
        TempData["Success"] = $"Login removed for {s.Name}.";
        return Redirect(Url.Action(nameof(Logins)) + SafeQuery(returnQuery));
    }

    /// <summary>Filters students by scope, class, status, and a name/reg-no/father/guardian search.</summary>
    private async Task<IQueryable<Student>> FilterAsync(string? q, int? classId, StudentStatus? status, CancellationToken ct)
    {
        // Every list, export and print starts from this teacher-scoped query, so all of them keep
        // its limits.
        var query = await teacherScope.Students(ct);
        if (classId is { } c)
            query = query.Where(s => s.ClassId == c);
        if (status is { } st)
            query = query.Where(s => s.Status == st);
        if (!string.IsNullOrWhiteSpace(q))
        {
            var term = q.Trim();
            // A search term matches the name, registration number, father's name or guardian
            // phone; the null checks keep nullable columns out of the comparison.
            query = query.Where(s =>
                s.Name.Contains(term) ||
                s.RegistrationNo.Contains(term) ||
                (s.Father.Name != null && s.Father.Name.Contains(term)) ||
                (s.GuardianPhone != null && s.GuardianPhone.Contains(term)));
        }

        return query;
    }

    /// <summary>
    /// Returned as an expression so EF can translate it into a projection query; Phone prefers the
    /// guardian phone and falls back to the father's mobile.
    /// </summary>
    static Expression<Func<Student, StudentListItem>> ToListItem() => s => new StudentListItem
    {
        Id = s.Id,
        RegistrationNo = s.RegistrationNo,
        Name = s.Name,
        PhotoPath = s.PhotoPath,
        ClassName = s.Class.Name,
        FatherName = s.Father.Name,
        Phone = s.GuardianPhone ?? s.Father.Mobile,
        Status = s.Status,
        HasLogin = s.UserId != null,
    };

    /// <summary>
    /// Every class dropdown here uses the same TeacherScope list.
    /// </summary>
    Task<List<SelectListItem>> ClassOptions(CancellationToken ct) => teacherScope.ClassOptions(ct);

    /// <summary>
    /// Refills the Edit view's title and dropdowns, which a posted model does not carry.
    /// </summary>
    private async Task<StudentEditViewModel> Fill(StudentEditViewModel model, CancellationToken ct)
    {
        ViewData["Title"] = model.Id is null ? "Add New Student" : "Edit Student";
        model.Classes = await ClassOptions(ct);
        // A family's label shows its phone in brackets when one is set.
        model.Families = await db.Families.AsNoTracking().OrderBy(f => f.Name)
            .Select(f => new SelectListItem(f.Phone == null ? f.Name : $"{f.Name} ({f.Phone})", f.Id.ToString()))
            .ToListAsync(ct);
        return model;
    }

    // Only a plain query string is carried back — anything else returns to the unfiltered list.
    private static string SafeQuery(string? query) =>
        string.IsNullOrEmpty(query) || !query.StartsWith('?') || query.Contains("//") || query.Contains('\\')
            ? string.Empty
            : query;
}
