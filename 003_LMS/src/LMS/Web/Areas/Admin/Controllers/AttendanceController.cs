/*
 * Admin-area MVC controller that records and reports attendance for students and employees. It
 * covers daily marking sheets, barcode and card punches, punch devices and card assignment, CSV
 * punch import, and day and date-range reports. The class-level attribute applies Attendance.View
 * to every action, and actions that write data also require Attendance.Manage. TeacherScope limits
 * access: its All flag, read through OfficeOnly, decides who may use the staff, device and import
 * pages, while AllowsClass, Classes, Students and ClassOptions narrow student data to the caller's
 * classes. Scan-page punches and CSV import both go through AttendancePunchService.ApplyAsync, and
 * both range reports use Range and Dates to build a day matrix whose length is capped.
 */
using System.Globalization;
using LMS.Application.Abstractions;
using LMS.Application.Attendance;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

[Area("Admin")]
[HasPermission("Attendance.View")]
public class AttendanceController : Controller
{
    /// <summary>
    /// Longest span a range report may cover. Range moves From back to To minus 92 days, so Dates
    /// returns at most 93 inclusive columns.
    /// </summary>
    private const int MaxDays = 92;
    /// <summary>
    /// Most students StudentReport loads. EmployeeReport has no such cap.
    /// </summary>
    private const int MaxRows = 300;

    private readonly IAppDbContext _db;
    /// <summary>
    /// Every action uses this scope for its access check. Its GetAsync result's All flag is what
    /// OfficeOnly reads as unrestricted access.
    /// </summary>
    private readonly TeacherScope _teacherScope;
    private readonly AttendancePunchService _punches;
    public AttendanceController(IAppDbContext db, TeacherScope teacherScope,
        AttendancePunchService punches) { _db = db; _teacherScope = teacherScope; _punches = punches; }

    /// <summary>
    /// Server-local calendar date. It is the default day for the sheets and reports, and the limit
    /// for the future-date checks.
    /// </summary>
    private static DateOnly Today => DateOnly.FromDateTime(DateTime.Today);

    /// <summary>
    /// True only when the scope's All flag is set. Actions that return Forbid on false are closed
    /// to class-scoped users.
    /// </summary>
    private async Task<bool> OfficeOnly(CancellationToken ct) => (await _teacherScope.GetAsync(ct)).All;

    // GET Attendance
    public IActionResult Index() => RedirectToAction(nameof(Students));

    // GET Attendance/Students — the sheet for taking / editing a day's attendance
    [HttpGet]
    public async Task<IActionResult> Students(DateOnly? date, int? classId, CancellationToken ct)
    {
        ViewData["Title"] = "Students Attendance";
        // With no classId the page shows only the class picker and no rows.
        var model = new StudentSheetViewModel { Date = date ?? Today, ClassId = classId };
        model.Classes = await ClassOptions(ct);
        if (classId is int cid)
        {
            // Runs before any query, so a teacher cannot open another class's sheet by changing
            // classId in the URL.
            if (!await _teacherScope.AllowsClass(cid, ct)) return Forbid();    // scoped to own classes
            model.ClassName = (await _db.Classes.AsNoTracking().FirstOrDefaultAsync(c => c.Id == cid, ct))?.Name;
            // Keyed by StudentId, which assumes at most one record per student, class and day;
            // ToDictionaryAsync throws if a key repeats.
            var existing = await _db.StudentAttendance.AsNoTracking()
                .Where(a => a.ClassId == cid && a.Date == model.Date)
                .ToDictionaryAsync(a => a.StudentId, ct);
            // True as soon as any record exists for this class and day, even if only some students
            // were marked.
            model.AlreadyMarked = existing.Count > 0;
            // Lists only active students, so saved records for students who are no longer active
            // are not shown here.
            model.Rows = await _db.Students.AsNoTracking()
                .Where(s => s.ClassId == cid && s.Status == StudentStatus.Active)
                .OrderBy(s => s.Name)
                .Select(s => new SheetRow { Id = s.Id, Number = s.RegistrationNo, Name = s.Name,
                    PhotoPath = s.PhotoPath, Sub = s.Father.Name })
                .ToListAsync(ct);
            // Pre-fill previously saved values so the page reflects the day.
            foreach (var row in model.Rows)
                if (existing.TryGetValue(row.Id, out var a)) { row.Status = a.Status; row.Note = a.Note; }
        }
        return View(model);
    }

    /// <summary>
    /// Saves the posted sheet. Access is checked first, then the date, and only after both are the
    /// student and attendance rows loaded.
    /// </summary>
    [HttpPost]
    [HasPermission("Attendance.Manage")]
    public async Task<IActionResult> Students(DateOnly date, int classId, List<MarkInput> marks, CancellationToken ct)
    {
        if (!await _teacherScope.AllowsClass(classId, ct)) return Forbid();
        // Today itself is allowed and tomorrow is rejected. The redirect keeps the date and class
        // so the user returns to the same sheet.
        if (date > Today)
        { TempData["Error"] = "Attendance cannot be marked for a future date."; return RedirectToAction(nameof(Students), new { date, classId }); }
        // Posted ids outside this class or not active are silently dropped by the filter below, so
        // a tampered form cannot write marks for other classes.
        var ids = await _db.Students.Where(s => s.ClassId == classId && s.Status == StudentStatus.Active)
            .Select(s => s.Id).ToListAsync(ct);                       // only this class's active students
        // Loaded with tracking, so changing Status and Note on these entities is written by
        // SaveChangesAsync without an explicit Update.
        var existing = await _db.StudentAttendance.Where(a => a.ClassId == classId && a.Date == date).ToListAsync(ct);
        // Re-marking the same student/day updates in place.
        int n = 0;
        // Enum.IsDefined drops status numbers outside the enum. Such a mark is neither saved nor
        // counted in n.
        foreach (var m in marks.Where(m => ids.Contains(m.Id) && Enum.IsDefined(m.Status)))
        {
            var a = existing.FirstOrDefault(a => a.StudentId == m.Id);
            // A student with no record for the day gets a new one, and ClassId and Date are set
            // only on creation.
            if (a is null) _db.StudentAttendance.Add(a = new StudentAttendance { StudentId = m.Id, ClassId = classId, Date = date });
            a.Status = m.Status;
            // Blank notes are stored as null; any other note is trimmed.
            a.Note = string.IsNullOrWhiteSpace(m.Note) ? null : m.Note.Trim();
            n++;
        }
        // Inserts and updates for the whole sheet are committed in one SaveChangesAsync call.
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"Attendance saved for {n} student(s) on {date:dd MMM yyyy}.";
        // Redirecting to the GET sheet reloads the saved values through its pre-fill loop.
        return RedirectToAction(nameof(Students), new { date, classId });
    }

    // GET Attendance/Scan — camera barcode scanning (identify students & employees)
    public IActionResult Scan()
    {
        ViewData["Title"] = "Scan Attendance";
        return View();
    }

    // POST Attendance/Punch — one scan: look up the person and record the punch.
    // AJAX call from the scan page.
    [HttpPost]
    [HasPermission("Attendance.Manage")]
    public async Task<IActionResult> Punch(string code, string direction, CancellationToken ct)
    {
        // Direction is matched case-insensitively. Any other text, including null, becomes a null
        // direction for ApplyAsync.
        var dir = direction?.ToLowerInvariant() switch { "in" => PunchDirection.In, "out" => PunchDirection.Out, _ => (PunchDirection?)null };
        // Teachers may scan in/out only for their own class's students.
        if (!(await _teacherScope.GetAsync(ct)).All)
        {
            // A null code becomes empty. It is matched against both CardNo and RegistrationNo.
            var who = (code ?? "").Trim();
            // Only students are searched here. For a class-scoped user an employee card finds
            // nothing and gets the "Not one of your students" reply.
            var cid = await _db.Students.AsNoTracking().Where(x => x.CardNo == who || x.RegistrationNo == who)
                .Select(x => (int?)x.ClassId).FirstOrDefaultAsync(ct);
            if (cid is null || !await _teacherScope.AllowsClass(cid, ct))
                return Json(new { found = false, message = "Not one of your students." });
        }
        // Stamped with server-local DateTime.Now and the Kiosk source. Users with All skip the
        // class check above and pass the code untrimmed.
        var r = await _punches.ApplyAsync(code, DateTime.Now, dir, PunchSource.Kiosk, ct: ct);
        // JSON read by the scan page. Enums are sent as names, and times as HH:mm, or null when
        // absent.
        return Json(new { found = r.Found, kind = r.Kind.ToString(), name = r.Name, sub = r.Sub, photo = r.PhotoPath,
            status = r.Status.ToString(), direction = r.Direction.ToString(),
            timeIn = r.TimeIn?.ToString("HH:mm"), timeOut = r.TimeOut?.ToString("HH:mm"), message = r.Message });
    }

    // GET Attendance/Devices — punch devices (API keys), card assignment, recent punches
    [HttpGet]
    [HasPermission("Attendance.Manage")]
    public async Task<IActionResult> Devices(string? q, CancellationToken ct)
    {
        // Device keys and card assignment span the whole school, so class-scoped users are
        // refused.
        if (!await OfficeOnly(ct)) return Forbid();
        ViewData["Title"] = "Attendance Devices & Cards";
        var model = new AttendanceDevicesViewModel
        {
            Devices = await _db.AttendanceDevices.AsNoTracking().OrderBy(d => d.Name).ToListAsync(ct),
            Q = q,
            RecentPunches = await _db.AttendancePunches.AsNoTracking().Include(p => p.Device)
                .OrderByDescending(p => p.Time).Take(30).ToListAsync(ct),
            ApiBase = $"{Request.Scheme}://{Request.Host}",
        };
        // Students and Employees are filled only when a search term is given; otherwise they keep
        // the model's defaults.
        if (!string.IsNullOrWhiteSpace(q))                         // card search
        {
            var term = q.Trim();
            // && binds tighter than ||, so the filter reads Name or RegistrationNo or (CardNo not
            // null and containing the term).
            model.Students = await _db.Students.AsNoTracking().Include(s => s.Class)
                .Where(s => s.Status == StudentStatus.Active &&
                    (s.Name.Contains(term) || s.RegistrationNo.Contains(term) || s.CardNo != null && s.CardNo.Contains(term)))
                .OrderBy(s => s.Name).Take(30).ToListAsync(ct);
            model.Employees = await _db.Employees.AsNoTracking()
                .Where(e => e.Status == EmployeeStatus.Active &&
                    (e.Name.Contains(term) || e.EmployeeNo.Contains(term) || e.CardNo != null && e.CardNo.Contains(term)))
                .OrderBy(e => e.Name).Take(30).ToListAsync(ct);
        }
        // resolve names for the recent punches
        var names = new Dictionary<(PunchPersonKind, int), string>();
        // Cached by (kind, id), so each distinct person costs one query, at most 30 in all. Any
        // kind other than Student is looked up among employees, and a missing person shows "?".
        foreach (var p in model.RecentPunches)
            if (!names.ContainsKey((p.PersonKind, p.PersonId)))
                names[(p.PersonKind, p.PersonId)] = p.PersonKind == PunchPersonKind.Student
                    ? await _db.Students.AsNoTracking().Where(s => s.Id == p.PersonId).Select(s => s.Name).FirstOrDefaultAsync(ct) ?? "?"
                    : await _db.Employees.AsNoTracking().Where(e => e.Id == p.PersonId).Select(e => e.Name).FirstOrDefaultAsync(ct) ?? "?";
        model.PunchNames = names;
        return View(model);
    }

    // POST Attendance/AddDevice — registers a device with a newly generated API key.
    [HttpPost]
    [HasPermission("Attendance.Manage")]
    public async Task<IActionResult> AddDevice(string name, string? location, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        if (string.IsNullOrWhiteSpace(name)) { TempData["Error"] = "Enter a device name."; return RedirectToAction(nameof(Devices)); }
        // 20 bytes from the cryptographic generator give a 40-character lowercase hex key.
        var key = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(20)).ToLowerInvariant();
        // Location is optional: it is trimmed, or stays null.
        _db.AttendanceDevices.Add(new AttendanceDevice { Name = name.Trim(), Location = location?.Trim(), ApiKey = key });
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"Device \"{name.Trim()}\" added. Copy its key into the device / bridge software.";
        return RedirectToAction(nameof(Devices));
    }

    /// <summary>
    /// Flips IsActive on the device. An unknown id returns NotFound.
    /// </summary>
    [HttpPost]
    [HasPermission("Attendance.Manage")]
    public async Task<IActionResult> ToggleDevice(int id, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        // Tracked query, so the toggled flag is saved by SaveChangesAsync.
        var d = await _db.AttendanceDevices.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (d is null) return NotFound();
        d.IsActive = !d.IsActive;
        await _db.SaveChangesAsync(ct);
        return RedirectToAction(nameof(Devices));
    }

    /// <summary>
    /// Removes the device row outright instead of deactivating it.
    /// </summary>
    [HttpPost]
    [HasPermission("Attendance.Manage")]
    public async Task<IActionResult> DeleteDevice(int id, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        var d = await _db.AttendanceDevices.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (d is null) return NotFound();
        _db.AttendanceDevices.Remove(d);
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = "Device removed.";
        return RedirectToAction(nameof(Devices));
    }

    /// <summary>
    /// Assigns or clears the card of one student or employee, then returns to the device page with
    /// the same search.
    /// </summary>
    [HttpPost]
    [HasPermission("Attendance.Manage")]
    public async Task<IActionResult> SetCard(string kind, int id, string? cardNo, string? q, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        // A blank card number means clear the card.
        cardNo = string.IsNullOrWhiteSpace(cardNo) ? null : cardNo.Trim();
        // Checks both tables and excludes only the record being edited. Re-saving student 5's own
        // card on student 5 passes, but giving that card to employee 5 fails, because the student
        // row is excluded only when kind is "student".
        if (cardNo is not null &&                                   // a card may belong to one person only
            (await _db.Students.AnyAsync(s => s.CardNo == cardNo && !(kind == "student" && s.Id == id), ct)
             || await _db.Employees.AnyAsync(e => e.CardNo == cardNo && !(kind == "employee" && e.Id == id), ct)))
        { TempData["Error"] = $"Card {cardNo} is already assigned to someone else."; return RedirectToAction(nameof(Devices), new { q }); }
        // Any kind other than "student" falls through to the employee branch.
        if (kind == "student")
        {
            var s = await _db.Students.FirstOrDefaultAsync(x => x.Id == id, ct);
            if (s is null) return NotFound();
            s.CardNo = cardNo;
        }
        else
        {
            var e = await _db.Employees.FirstOrDefaultAsync(x => x.Id == id, ct);
            if (e is null) return NotFound();
            e.CardNo = cardNo;
        }
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = cardNo is null ? "Card cleared." : $"Card {cardNo} assigned.";
        // Passing q keeps the same search results on screen.
        return RedirectToAction(nameof(Devices), new { q });
    }

    // POST Attendance/ImportPunches — the manual path for a punch-machine export: a CSV of
    // `cardNo or regNo or employeeNo, dateTime, in|out`, with an optional header line.
    [HttpPost]
    [HasPermission("Attendance.Manage")]
    public async Task<IActionResult> ImportPunches(IFormFile? file, CancellationToken ct)
    {
        // The import applies punches for everyone, so it is limited to office users.
        if (!await OfficeOnly(ct)) return Forbid();                 // whole-school import — office only
        if (file is null || file.Length == 0)
        { TempData["Error"] = "Choose a CSV file."; return RedirectToAction(nameof(Devices)); }
        // The reader and the uploaded stream are disposed when the action ends.
        using var reader = new StreamReader(file.OpenReadStream());
        int applied = 0, skipped = 0;
        bool first = true;
        for (string? line = await reader.ReadLineAsync(ct); line is not null; line = await reader.ReadLineAsync(ct))
        {
            // A plain comma split with each column trimmed. Only the id column later has
            // surrounding double quotes removed.
            var cols = line.Split(',', StringSplitOptions.TrimEntries);
            // Only the first line can be a header, and only if it contains "time" in any letter
            // case.
            var isHeader = first && line.ToLowerInvariant().Contains("time");
            first = false;
            if (isHeader) continue;
            // Lines with fewer than two columns, or whose second column fails DateTime.TryParse
            // under the current culture, are counted as skipped.
            if (cols.Length < 2 || !DateTime.TryParse(cols[1], out var when)) { skipped++; continue; }
            // The third column is optional. A missing or unrecognised direction becomes null.
            var dir = cols.Length > 2 ? cols[2].ToLowerInvariant() switch { "in" => (PunchDirection?)PunchDirection.In, "out" => PunchDirection.Out, _ => null } : (PunchDirection?)null;
            // Recorded with the Import source so these punches can be told apart from kiosk scans.
            var r = await _punches.ApplyAsync(cols[0].Trim('"'), when, dir, PunchSource.Import, ct: ct);
            // Ids that ApplyAsync cannot resolve are counted as skipped as well.
            if (r.Found) applied++; else skipped++;
        }
        // Any skipped line turns the message into an Error. For example, 10 applied and 2 skipped
        // gives "10 punch(es) applied, 2 line(s) skipped (unknown id or bad time)."
        TempData[skipped > 0 ? "Error" : "Success"] = $"{applied} punch(es) applied{(skipped > 0 ? $", {skipped} line(s) skipped (unknown id or bad time)" : "")}.";
        return RedirectToAction(nameof(Devices));
    }

    // GET Attendance/Employees — the staff sheet (status, time-in and note per employee)
    [HttpGet]
    public async Task<IActionResult> Employees(DateOnly? date, CancellationToken ct)
    {
        // Staff attendance is restricted to office users.
        if (!await OfficeOnly(ct)) return Forbid();
        ViewData["Title"] = "Employees Attendance";
        var model = new EmployeeSheetViewModel { Date = date ?? Today };
        // Keyed by EmployeeId, so it assumes one record per employee per day.
        var existing = await _db.EmployeeAttendance.AsNoTracking().Where(a => a.Date == model.Date)
            .ToDictionaryAsync(a => a.EmployeeId, ct);
        model.AlreadyMarked = existing.Count > 0;
        // Sub shows the Designation enum name in place of the parent name the student sheet uses.
        model.Rows = await _db.Employees.AsNoTracking().Where(e => e.Status == EmployeeStatus.Active).OrderBy(e => e.Name)
            .Select(e => new SheetRow { Id = e.Id, Number = e.EmployeeNo, Name = e.Name, PhotoPath = e.PhotoPath, Sub = e.Designation.ToString() })
            .ToListAsync(ct);
        foreach (var row in model.Rows)
            if (existing.TryGetValue(row.Id, out var a)) { row.Status = a.Status; row.TimeIn = a.TimeIn; row.Note = a.Note; }
        return View(model);
    }

    [HttpPost]
    [HasPermission("Attendance.Manage")]
    public async Task<IActionResult> Employees(DateOnly date, List<MarkInput> marks, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        if (date > Today)
        { TempData["Error"] = "Attendance cannot be marked for a future date."; return RedirectToAction(nameof(Employees), new { date }); }
        // Only active employees can be marked. Other posted ids are ignored.
        var ids = await _db.Employees.Where(e => e.Status == EmployeeStatus.Active).Select(e => e.Id).ToListAsync(ct);
        // Tracked, so edits to loaded records are saved without an explicit Update.
        var existing = await _db.EmployeeAttendance.Where(a => a.Date == date).ToListAsync(ct);
        int n = 0;
        foreach (var m in marks.Where(m => ids.Contains(m.Id) && Enum.IsDefined(m.Status)))
        {
            var a = existing.FirstOrDefault(a => a.EmployeeId == m.Id);
            if (a is null) _db.EmployeeAttendance.Add(a = new EmployeeAttendance { EmployeeId = m.Id, Date = date });
            a.Status = m.Status;
            // The conditional binds last, so this reads (Present or HalfDay) and a valid invariant
            // time, then tin, else null. Present with "09:15" stores 09:15, while Absent with
            // "09:15" stores null and clears an earlier time.
            a.TimeIn = m.Status is AttendanceStatus.Present or AttendanceStatus.HalfDay
                       && TimeOnly.TryParse(m.TimeIn, CultureInfo.InvariantCulture, out var tin) ? tin : null;
            a.Note = string.IsNullOrWhiteSpace(m.Note) ? null : m.Note.Trim();
            n++;
        }
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"Attendance saved for {n} employee(s) on {date:dd MMM yyyy}.";
        return RedirectToAction(nameof(Employees), new { date });
    }

    // GET Attendance/ClassReport — how each class did on one day.
    public async Task<IActionResult> ClassReport(DateOnly? date, CancellationToken ct)
    {
        ViewData["Title"] = "Class wise Report";
        var day = date ?? Today;
        // Loads every class's marks for the day. The class comes from the attendance record, not
        // the student's current class.
        var marks = await _db.StudentAttendance.AsNoTracking().Where(a => a.Date == day).Include(a => a.Student)
            .Select(a => new { a.ClassId, a.Status, a.Student.Name, a.Student.RegistrationNo })
            .ToListAsync(ct);
        // A lookup returns an empty sequence for a class with no marks, so unmarked classes need
        // no special case.
        var byClass = marks.ToLookup(m => m.ClassId);

        // Only classes in the caller's scope become rows, ordered by SortOrder then name. The
        // Students count includes active students only.
        var classes = await (await _teacherScope.Classes(ct)).OrderBy(c => c.SortOrder).ThenBy(c => c.Name)
            .Select(c => new ClassReportRow { ClassId = c.Id, ClassName = c.Name, Students = c.Students.Count(s => s.Status == StudentStatus.Active) })
            .ToListAsync(ct);
        foreach (var c in classes)
        {
            var list = byClass[c.ClassId].ToList();
            // A class with no marks gets a summary of an empty list.
            c.Summary = AttendanceSummary.Of(list.Select(x => x.Status));
            // who was not present that day
            c.NotPresent = list.Where(x => x.Status != AttendanceStatus.Present)
                .OrderBy(x => x.Status).ThenBy(x => x.Name)
                .Select(x => (x.RegistrationNo, x.Name, x.Status)).ToList();
        }

        // staff attendance is office-only — teachers see student stats only
        var office = await OfficeOnly(ct);
        // Class-scoped users get an empty staff list and a StaffTotal of 0, so no employee data is
        // queried for them.
        List<AttendanceStatus> staff = office
            ? await _db.EmployeeAttendance.AsNoTracking().Where(a => a.Date == day).Select(a => a.Status).ToListAsync(ct)
            : new();
        var model = new ClassReportViewModel { Date = day, Rows = classes, Staff = AttendanceSummary.Of(staff),
            StaffTotal = office ? await _db.Employees.CountAsync(e => e.Status == EmployeeStatus.Active, ct) : 0 };
        return View(model);
    }

    // GET Attendance/StudentReport — student attendance over a date RANGE
    // (a week / month / any from-to; defaults to the current month), with a class filter
    // and a name/reg-no search.  One row per student, one cell per day.
    public async Task<IActionResult> StudentReport(DateOnly? from, DateOnly? to, int? classId, string? q, CancellationToken ct)
    {
        ViewData["Title"] = "Students Attendance Report";
        // Normalises the requested dates; see Range.
        var (f, t) = Range(from, to);
        var model = new RangeReportViewModel { From = f, To = t, ClassId = classId, Q = q };
        model.Classes = await ClassOptions(ct);
        model.Dates = Dates(f, t);

        // The scope's student query, with filters added before anything runs against the database.
        var students = (await _teacherScope.Students(ct)).Where(s => s.Status == StudentStatus.Active);
        if (classId is int cid) students = students.Where(s => s.ClassId == cid);
        if (!string.IsNullOrWhiteSpace(q)) { var term = q.Trim(); students = students.Where(s => s.Name.Contains(term) || s.RegistrationNo.Contains(term)); }

        // Without a class or search this would be every student × every day, so nothing
        // is loaded until the user narrows down.
        if (classId is null && string.IsNullOrWhiteSpace(q)) return View("RangeReport", model);

        // Sorted by class order, then name, and cut at MaxRows; students past 300 are left out of
        // the report.
        var rows = await students.OrderBy(s => s.Class.SortOrder).ThenBy(s => s.Name)
            .Select(s => new PersonAttendanceRow { Id = s.Id, Number = s.RegistrationNo, Name = s.Name, Group = s.Class.Name })
            .Take(MaxRows)
            .ToListAsync(ct);
        model.Rows = rows;

        // Marks are fetched only for the loaded rows and only within f and t inclusive.
        var ids = rows.Select(r => r.Id).ToList();
        var marks = await _db.StudentAttendance.AsNoTracking()
            .Where(a => ids.Contains(a.StudentId) && a.Date >= f && a.Date <= t)
            .Select(a => new { a.StudentId, a.Date, a.Status })
            .ToListAsync(ct);
        foreach (var p in rows)
        {
            // Days with no mark are simply absent from the dictionary. A repeated date for one
            // student would make ToDictionary throw.
            p.Days = marks.Where(m => m.StudentId == p.Id).ToDictionary(m => m.Date, m => m.Status);
            p.Summary = AttendanceSummary.Of(p.Days.Values);
        }
        return View("RangeReport", model);
    }

    // GET Attendance/EmployeeReport — staff attendance over a date range, optional name search.
    public async Task<IActionResult> EmployeeReport(DateOnly? from, DateOnly? to, string? q, CancellationToken ct)
    {
        if (!await OfficeOnly(ct)) return Forbid();
        ViewData["Title"] = "Employees Attendance Report";
        var (f, t) = Range(from, to);
        // The employee report shares the RangeReport view, and IsEmployees tells the view which
        // layout to use.
        var model = new RangeReportViewModel { From = f, To = t, Q = q, IsEmployees = true, Dates = Dates(f, t) };

        // Unlike the student report, this one loads immediately without a search term and has no
        // row cap.
        var people = _db.Employees.AsNoTracking().Where(e => e.Status == EmployeeStatus.Active);
        if (!string.IsNullOrWhiteSpace(q)) { var term = q.Trim(); people = people.Where(e => e.Name.Contains(term) || e.EmployeeNo.Contains(term)); }
        var rows = await people.OrderBy(e => e.Name)
            .Select(e => new PersonAttendanceRow { Id = e.Id, Number = e.EmployeeNo, Name = e.Name, Group = e.Designation.ToString() })
            .ToListAsync(ct);
        model.Rows = rows;

        var ids = rows.Select(r => r.Id).ToList();
        var marks = await _db.EmployeeAttendance.AsNoTracking()
            .Where(a => ids.Contains(a.EmployeeId) && a.Date >= f && a.Date <= t)
            .Select(a => new { a.EmployeeId, a.Date, a.Status })
            .ToListAsync(ct);
        foreach (var p in rows)
        {
            p.Days = marks.Where(m => m.EmployeeId == p.Id).ToDictionary(m => m.Date, m => m.Status);
            p.Summary = AttendanceSummary.Of(p.Days.Values);
        }
        return View("RangeReport", model);
    }

    /// <summary>
    /// To defaults to today, and From defaults to the first day of To's month. Reversed bounds are
    /// swapped. A From 200 days before To becomes To minus 92.
    /// </summary>
    private static (DateOnly From, DateOnly To) Range(DateOnly? from, DateOnly? to)
    {
        var t = to ?? Today; var f = from ?? new DateOnly(t.Year, t.Month, 1);
        if (f > t) (f, t) = (t, f);
        if (t.DayNumber - f.DayNumber > MaxDays) f = t.AddDays(-MaxDays);   // cap the matrix
        return (f, t);
    }
    /// <summary>
    /// Inclusive list of days: f equal to t gives one day, and a 92-day gap gives 93.
    /// </summary>
    private static List<DateOnly> Dates(DateOnly f, DateOnly t) => Enumerable.Range(0, t.DayNumber - f.DayNumber + 1).Select(f.AddDays).ToList();

    /// <summary>
    /// Class dropdown options come from the teacher scope, so class-scoped users see only their own
    /// classes.
    /// </summary>
    private Task<List<SelectListItem>> ClassOptions(CancellationToken ct) => _teacherScope.ClassOptions(ct);
}
