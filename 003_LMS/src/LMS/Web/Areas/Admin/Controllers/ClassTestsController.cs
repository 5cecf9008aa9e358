/*
 * Lets staff create class tests, key every student's marks for one test on a grid, delete tests,
 * and view per-student results across a class's tests. Every action that works on a specific test
 * or class checks TeacherScope first, and the class, subject and recent-test lists are filtered
 * through the same scope. Create finds or inserts a test header and redirects to Marks with its
 * id. Marks loads the class's active students and fills in their existing marks. SaveMarks posts
 * the grid back and redirects to Marks with a summary in TempData, while Results turns the marks
 * into a percentage per student.
 */
using System.Globalization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using LMS.Application.Abstractions;
using LMS.Application.Common;
using LMS.Application.Scoping;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;

namespace LMS.Web.Areas.Admin.Controllers;

/// <summary>
/// Term test marks as a grid: pick a class + subject + test (or create one), then enter / correct every
/// student's marks in a single screen.
/// </summary>
[Area("Admin")]
[HasPermission("ClassTests.View")]
public class ClassTestsController(IAppDbContext db, TeacherScope teacherScope) : Controller
{
    public IActionResult Index() => RedirectToAction(nameof(Marks));

    [HttpGet]
    public async Task<IActionResult> Marks(int? testId, CancellationToken ct)
    {
        ViewData["Title"] = "Manage Test Marks";
        var model = await MarksModel(new TestInput(), ct);
        // Without a test id the page shows only the pickers and the recent-test list.
        if (testId is { } id)
        {
            model.Test = await db.ClassTests.AsNoTracking().Include(t => t.Class).Include(t => t.Subject).Include(t => t.Marks)
                .FirstOrDefaultAsync(t => t.Id == id, ct);
            if (model.Test is not null)
            {
                // The scope check runs before any student data is loaded, so a teacher outside
                // this class and subject sees no names.
                if (!await teacherScope.AllowsSubject(model.Test.ClassId, model.Test.SubjectId, ct)) return Forbid();
                // Only Active students get a row, so a mark stored for a student who has since
                // left is not shown on the grid.
                model.Rows = await db.Students.AsNoTracking().Where(s => s.ClassId == model.Test.ClassId && s.Status == StudentStatus.Active)
                    .OrderBy(s => s.Name).Select(s => new MarksRow { StudentId = s.Id, Name = s.Name, RegistrationNo = s.RegistrationNo })
                    .ToListAsync(ct);
                // Seed the existing marks.
                foreach (var row in model.Rows)
                {
                    var m = model.Test.Marks.FirstOrDefault(x => x.StudentId == row.StudentId);
                    // The test's stored mark goes into the row's first cell; students without a
                    // mark row keep an empty cell.
                    if (m is not null) row.Cells[0] = (m.Marks, m.IsAbsent);
                }
            }
        }
        return View(model);
    }

    [HttpPost, HasPermission("ClassTests.Manage")]
    public async Task<IActionResult> Create([Bind(Prefix = "Input")] TestInput input, CancellationToken ct)
    {
        // Checked only when both ids were posted: the subject must belong to the chosen class.
        if (input.ClassId is { } cid && input.SubjectId is { } sid
            && !await db.Subjects.AnyAsync(s => s.Id == sid && s.ClassId == cid, ct))
        {
            ModelState.AddModelError("Input.SubjectId", "Choose a subject of the selected class.");
        }
        else if (input.ClassId is { } cid2 && input.SubjectId is { } sid2 && !await teacherScope.AllowsSubject(cid2, sid2, ct))
        {
            // Reached only when the subject does belong to the class, so each of the two errors is
            // reported on its own.
            ModelState.AddModelError("Input.SubjectId", "You can only create tests for your own classes and subjects.");
        }
        // Re-rendering instead of redirecting keeps the posted values and the validation messages
        // on the form.
        if (!ModelState.IsValid) return View("Marks", await MarksModel(input, ct));

        // A test is identified by class, subject and date. Creating the same combination again
        // reopens the existing test, and the new title and total marks are ignored.
        var test = await db.ClassTests.FirstOrDefaultAsync(t => t.ClassId == input.ClassId && t.SubjectId == input.SubjectId && t.Date == input.Date, ct);
        if (test is null)
        {
            test = new ClassTest { ClassId = input.ClassId!.Value, SubjectId = input.SubjectId!.Value, Date = input.Date, Title = input.Title?.Trim(), TotalMarks = input.TotalMarks };
            db.ClassTests.Add(test);
            // Flush the header now so the marks page (which loads by id) can see it — the marks themselves are keyed
            // in a second step on the grid below.
            await db.SaveChangesAsync(ct);
            TempData["Success"] = "Test created. Enter the marks below.";
        }
        return RedirectToAction(nameof(Marks), new { testId = test.Id });
    }

    /// <summary>Saves the whole grid: an empty cell means "remove mark", "A" marks the student absent.
    /// Reports skips (bad values).</summary>
    [HttpPost, HasPermission("ClassTests.Manage")]
    public async Task<IActionResult> SaveMarks(int testId, List<MarkCell> cells, CancellationToken ct)
    {
        // Loaded with tracking, because the marks are edited and removed below.
        var test = await db.ClassTests.Include(t => t.Marks).FirstOrDefaultAsync(t => t.Id == testId, ct);
        if (test is null) return NotFound();
        if (!await teacherScope.AllowsSubject(test.ClassId, test.SubjectId, ct)) return Forbid();
        // Students of any status count here, unlike the grid's Active-only rows. Cells naming a
        // student outside the test's class are dropped without any message.
        var students = await db.Students.Where(s => s.ClassId == test.ClassId).Select(s => s.Id).ToListAsync(ct);
        var skipped = new List<string>();
        var saved = 0;
        foreach (var c in cells.Where(c => students.Contains(c.StudentId)))
        {
            // A missing value is treated the same as an empty cell.
            var raw = (c.Value ?? "").Trim();
            var m = test.Marks.FirstOrDefault(x => x.StudentId == c.StudentId);
            // Clearing a cell deletes the stored mark and does not count toward the saved total.
            if (raw.Length == 0) { if (m is not null) db.ClassTestMarks.Remove(m); continue; }
            // With TotalMarks 25, "A" or "a" saves an absence, "12.5" saves 12.5, and "26", "-1"
            // or "abc" are skipped. Parsing uses the invariant culture, so the decimal separator
            // is a dot.
            decimal? marks = null;
            var absent = false;
            if (raw.Equals("A", StringComparison.OrdinalIgnoreCase)) absent = true;
            else if (!decimal.TryParse(raw, NumberStyles.Number, CultureInfo.InvariantCulture, out var v) || v < 0 || v > test.TotalMarks)
            { skipped.Add($"\"{raw}\" is not valid (0–{test.TotalMarks:0.##} or A)."); continue; }
            else marks = v;
            // A new mark row is created only for a valid value or an absence, never for an empty
            // or rejected cell.
            if (m is null) { m = new ClassTestMark { ClassTestId = test.Id, StudentId = c.StudentId }; db.ClassTestMarks.Add(m); }
            m.Marks = marks;
            // Marks and absence replace each other: an absence stores null marks, and a number
            // clears the absent flag.
            m.IsAbsent = absent;
            saved++;
        }
        // Removals, inserts and updates from the whole grid are committed in one save.
        await db.SaveChangesAsync(ct);
        // Any skipped cell turns the message into an error. It repeats identical rejection texts
        // once and lists at most three.
        TempData[skipped.Count > 0 ? "Error" : "Success"] = skipped.Count > 0
            ? $"{saved} saved; skipped: {string.Join(" ", skipped.Distinct().Take(3))}"
            : $"{saved} mark(s) saved.";
        return RedirectToAction(nameof(Marks), new { testId });
    }

    [HttpPost, HasPermission("ClassTests.Manage")]
    public async Task<IActionResult> Delete(int id, CancellationToken ct)
    {
        var test = await db.ClassTests.Include(t => t.Marks).FirstOrDefaultAsync(t => t.Id == id, ct);
        if (test is null) return NotFound();
        if (!await teacherScope.AllowsSubject(test.ClassId, test.SubjectId, ct)) return Forbid();
        // The marks are removed explicitly together with the header, and both go in the same save.
        db.ClassTestMarks.RemoveRange(test.Marks);
        db.ClassTests.Remove(test);
        await db.SaveChangesAsync(ct);
        TempData["Success"] = "Test and its marks deleted.";
        return RedirectToAction(nameof(Marks));
    }

    private async Task<TestMarksViewModel> MarksModel(TestInput input, CancellationToken ct)
    {
        var scope = await teacherScope.GetAsync(ct);
        var model = new TestMarksViewModel
        {
            Input = input,
            Classes = await ClassOptions(ct),
            Subjects = await SubjectOptions(ct)
        };
        // Only the newest 60 tests are fetched and then filtered by scope in memory, keeping up to
        // 15. A teacher whose tests fall outside those 60 can see fewer or none.
        var allTests = await db.ClassTests.AsNoTracking().Include(t => t.Class).Include(t => t.Subject)
            .OrderByDescending(t => t.Date).ThenByDescending(t => t.Id).Take(60).ToListAsync(ct);
        model.Recent = allTests.Where(t => scope.AllowsSubject(t.ClassId, t.SubjectId)).Take(15).ToList();
        return model;
    }

    // GET /Admin/ClassTests/Results
    public async Task<IActionResult> Results(int? classId, int? subjectId, string? studentRegNo, DateOnly? from, DateOnly? to, CancellationToken ct)
    {
        ViewData["Title"] = "Test Result";
        var model = new TestResultsViewModel { ClassId = classId, SubjectId = subjectId, StudentRegNo = studentRegNo, From = from, To = to, Classes = await ClassOptions(ct), Subjects = await SubjectOptions(ct) };
        Student? one = null;
        if (!string.IsNullOrWhiteSpace(studentRegNo))
        {
            // The registration number is normalized before lookup, and the found student's class
            // replaces any class id that was passed in. That student is shown whatever their
            // status.
            var reg = NumberSequence.Normalize(studentRegNo);
            one = await db.Students.AsNoTracking().FirstOrDefaultAsync(s => s.RegistrationNo == reg, ct);
            if (one is null) { TempData["Error"] = $"No student with registration no. \"{reg}\"."; return View(model); }
            classId = model.ClassId = one.ClassId;
        }
        // With no class chosen, the page shows only the filters.
        if (classId is null) return View(model);                                                // pick a class to get results
        if (!await teacherScope.AllowsClass(classId, ct)) return Forbid();
        var q = db.ClassTests.AsNoTracking().Include(t => t.Subject).Include(t => t.Marks).Where(t => t.ClassId == classId);
        if (subjectId is { } sid) q = q.Where(t => t.SubjectId == sid);
        if (from is { } f) q = q.Where(t => t.Date >= f);
        if (to is { } tt) q = q.Where(t => t.Date <= tt);
        // At most 40 tests are shown, ordered by date and then by subject name.
        model.Tests = await q.OrderBy(t => t.Date).ThenBy(t => t.Subject.Name).Take(40).ToListAsync(ct);
        var students = one is not null
            ? new List<Student> { one }
            : await db.Students.AsNoTracking().Where(s => s.ClassId == classId && s.Status == StudentStatus.Active).OrderBy(s => s.Name).ToListAsync(ct);
        foreach (var s in students)
        {
            var cur = new Dictionary<int, (decimal? Marks, bool IsAbsent)>();
            // The denominator is the total marks of only those tests where the student has a mark
            // row, so an absence counts as zero and a test with no row is left out. For tests of
            // 20 and 30 with 15 scored and one absence, that gives 15/50, which is 30.0%.
            decimal day = 0, got = 0;
            foreach (var t in model.Tests)
            {
                var m = t.Marks.FirstOrDefault(x => x.StudentId == s.Id);
                if (m is null) continue;
                cur[t.Id] = (m.Marks, m.IsAbsent); day += t.TotalMarks; got += m.Marks ?? 0;
            }
            // Rounded to one decimal; a student with no marks at all gets 0.
            model.Rows.Add((s, cur, day == 0 ? 0 : Math.Round(got * 100 / day, 1)));
        }
        // Rows are ranked by percentage, highest first, so name order applies only to rows that
        // tie.
        model.Rows = [.. model.Rows.OrderByDescending(r => r.Percent)];
        return View(model);
    }

    private Task<List<SelectListItem>> ClassOptions(CancellationToken ct) => teacherScope.ClassOptions(ct);
    private async Task<List<(int Id, int ClassId, string Name)>> SubjectOptions(CancellationToken ct)
    {
        var scope = await teacherScope.GetAsync(ct);
        // Subjects keep their SortOrder and are filtered by scope in memory. The class id is kept
        // so each subject can be matched to its class.
        var all = await db.Subjects.AsNoTracking().OrderBy(s => s.SortOrder).Select(s => new { s.Id, s.ClassId, s.Name }).ToListAsync(ct);
        return [.. all.Where(s => scope.AllowsSubject(s.ClassId, s.Id)).Select(s => (s.Id, s.ClassId, s.Name))];
    }
}
