/*
 * Admin MVC controller that runs the exam workflow from one place: creating, editing, closing and
 * deleting exams; choosing which of a class's subjects count for an exam and out of what total;
 * entering and clearing marks in a per-class grid; and printing result cards and class result
 * sheets. Every action reads and writes through the injected IAppDbContext, and TeacherScope
 * limits which classes and subjects the current user may touch. The steps depend on order: a new
 * exam redirects to Setup, and saving a setup redirects to Marks, because the marks grid only
 * lists students once a setup row exists for that exam and class. Outcome messages survive each
 * post-then-redirect through TempData, and result figures come from ClassResults and
 * ResultCalculator.
 */
using LMS.Application.Abstractions;
using LMS.Application.Exams;
using LMS.Domain.Entities;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using DSC = System.Globalization;

namespace LMS.Web.Areas.Admin.Controllers;

[Area("Admin")]
[HasPermission(Permissions.Exams.View)]
public class ExamsController(IAppDbContext db, TeacherScope teacherScope) : Controller
{
    /// <summary>
    /// Returns the scope's All flag. Save, Toggle and Delete refuse when it is false, so changing
    /// exams themselves needs an unrestricted scope, while setup and marks use per-class checks
    /// instead.
    /// </summary>
    private async Task<bool> OfficeOnly(CancellationToken ct) =>
        (await teacherScope.GetAsync(ct)).All;
    // ---------- Exam list ----------
    [HttpGet]
    public async Task<IActionResult> Index(int? edit, CancellationToken ct)
    {
        ViewData["Title"] = "Exams";
        var input = new ExamInput();
        // An edit id that matches no exam falls through to a blank form rather than a 404.
        if (edit is { } id)
        {
            var exam = await db.Exams.AsNoTracking().FirstOrDefaultAsync(e => e.Id == id, ct);
            if (exam is not null)
                input = new ExamInput { Id = exam.Id, Name = exam.Name, StartDate = exam.StartDate, EndDate = exam.EndDate };
        }
        return View(await IndexModel(input, ct));
    }

    [HttpPost, HasPermission(Permissions.Exams.Manage)]
    public async Task<IActionResult> Save([Bind(Prefix = "Input")] ExamInput input, CancellationToken ct)
    {
        if (!await OfficeOnly(ct))
            return Forbid();
        // A null name becomes empty. The trimmed value is both checked for duplicates and stored,
        // so " Mid Term " and "Mid Term" collide.
        var name = input.Name?.Trim() ?? "";
        // Equal start and end dates pass; only an end strictly earlier than the start is rejected.
        if (input.EndDate < input.StartDate)
            ModelState.AddModelError("Input.EndDate", "End date cannot be before the start date.");
        // The exam being edited is excluded by its own Id. For a new exam Id is null, so every
        // existing exam counts as a possible duplicate.
        if (await db.Exams.AnyAsync(e => e.Name == name && e.Id != input.Id, ct))
            ModelState.AddModelError("Input.Name", "An exam with this name already exists.");

        // Re-renders the list page with the posted input so the field errors and typed values stay
        // visible; a redirect would lose both.
        if (!ModelState.IsValid)
            return View("Index", await IndexModel(input, ct));

        // An edit loads the tracked entity and throws if it has vanished since the form was shown.
        // A new exam is added and inserted by SaveChangesAsync, and the redirect below reads
        // exam.Id only after that save.
        var exam = input.Id is { } editId
            ? await db.Exams.FirstOrDefaultAsync(e => e.Id == editId, ct) ?? throw new KeyNotFoundException()
            : db.Exams.Add(new Exam()).Entity;
        exam.Name = name;
        exam.StartDate = input.StartDate;
        exam.EndDate = input.EndDate;
        await db.SaveChangesAsync(ct);

        TempData["Success"] = $"Exam \"{exam.Name}\" saved.";
        // A new exam goes straight to setup; an edit returns to the list.
        return input.Id is null
            ? RedirectToAction(nameof(Setup), new { examId = exam.Id })
            : RedirectToAction(nameof(Index));
    }

    // ---------- List actions: close / reopen, delete ----------
    [HttpPost, HasPermission(Permissions.Exams.Manage)]
    public async Task<IActionResult> Toggle(int id, CancellationToken ct)
    {
        if (!await OfficeOnly(ct))
            return Forbid();
        var exam = await db.Exams.FirstOrDefaultAsync(e => e.Id == id, ct);
        if (exam is null) return NotFound();
        // Closing is only this flag. ExamOptions appends " (closed)" to inactive exams but still
        // lists them.
        exam.IsActive = !exam.IsActive;
        await db.SaveChangesAsync(ct);
        return RedirectToAction(nameof(Index));
    }

    [HttpPost, HasPermission(Permissions.Exams.Manage)]
    public async Task<IActionResult> Delete(int id, CancellationToken ct)
    {
        if (!await OfficeOnly(ct))
            return Forbid();
        var exam = await db.Exams.FirstOrDefaultAsync(e => e.Id == id, ct);
        if (exam is null) return NotFound();
        // Any entered mark blocks deletion of the whole exam, so marks are never left pointing at
        // a removed exam.
        if (await db.ExamMarks.AnyAsync(m => m.ExamId == id, ct))
        {
            TempData["Error"] = $"\"{exam.Name}\" has marks entered and cannot be deleted.";
            return RedirectToAction(nameof(Index));
        }
        // The exam's setup rows are removed in the same SaveChangesAsync as the exam itself.
        db.ExamSubjects.RemoveRange(await db.ExamSubjects.Where(s => s.ExamId == id).ToListAsync(ct));
        db.Exams.Remove(exam);
        await db.SaveChangesAsync(ct);
        TempData["Success"] = $"Exam \"{exam.Name}\" deleted.";
        return RedirectToAction(nameof(Index));
    }

    private async Task<ExamsIndexViewModel> IndexModel(ExamInput input, CancellationToken ct)
    {
        // Builds the list page with three queries: exams newest start first, then two per-exam
        // counts that are merged in memory.
        var exams = await db.Exams.AsNoTracking().OrderByDescending(e => e.StartDate).ToListAsync(ct);
        // Per exam: how many classes are set up, and how many marks are entered.
        var setup = await db.ExamSubjects.GroupBy(s => s.ExamId)
            .Select(g => new { g.Key, Classes = g.Select(s => s.ClassId).Distinct().Count() })
            .ToDictionaryAsync(x => x.Key, x => x.Classes, ct);
        var marks = await db.ExamMarks.GroupBy(m => m.ExamId)
            .Select(g => new { g.Key, Count = g.Count() })
            .ToDictionaryAsync(x => x.Key, x => x.Count, ct);
        // Exams with no setup or no marks are absent from the dictionaries, and GetValueOrDefault
        // turns that into 0.
        return new ExamsIndexViewModel
        {
            Input = input,
            Exams = exams.Select(e => new ExamListItem
            {
                Exam = e,
                ClassesSetUp = setup.GetValueOrDefault(e.Id),
                MarksEntered = marks.GetValueOrDefault(e.Id)
            }).ToList()
        };
    }

    // ---------- Exam setup: which subjects count, with what total ----------
    [HttpGet]
    public async Task<IActionResult> Setup(int? examId, int? classId, CancellationToken ct)
    {
        ViewData["Title"] = "Exam Setup";
        // Both dropdowns are always filled so the picker renders even before an exam or class is
        // chosen.
        var model = new ExamSetupViewModel
        {
            ExamId = examId,
            ClassId = classId,
            Exams = await ExamOptions(ct),
            Classes = await ClassOptions(ct)
        };

        if (examId is { } eid)
        {
            // ExamName stays null for an unknown id. SetUpClasses lists each class name already
            // configured for this exam once.
            model.ExamName = (await db.Exams.AsNoTracking().FirstOrDefaultAsync(e => e.Id == eid, ct))?.Name;
            model.SetUpClasses = await db.ExamSubjects
                .Where(s => s.ExamId == eid).Select(s => s.Class.Name).Distinct().ToListAsync(ct);
        }

        // The subject table and the class permission check apply only once both an exam and a
        // class are chosen.
        if (examId is { } ex && classId is { } cid)
        {
            // A teacher sets up only their own classes.
            if (!await teacherScope.AllowsClass(cid, ct))
                return Forbid();

            model.ClassName = (await db.Classes.AsNoTracking().FirstOrDefaultAsync(c => c.Id == cid, ct))?.Name;
            // Keyed by SubjectId, so each subject may have at most one setup row per exam and
            // class; ToDictionaryAsync throws on a duplicate key. The POST action keeps this by
            // updating matches instead of adding.
            var existing = await db.ExamSubjects.AsNoTracking()
                .Where(s => s.ExamId == ex && s.ClassId == cid)
                .ToDictionaryAsync(s => s.SubjectId, ct);

            model.Rows = await db.Subjects.AsNoTracking()
                .Where(s => s.ClassId == cid).OrderBy(s => s.SortOrder)
                .Select(s => new SetupRow { SubjectId = s.Id, SubjectName = s.Name, SubjectMarks = s.TotalMarks })
                .ToListAsync(ct);
            // Example: with no setup rows, every subject is ticked at its own TotalMarks. If only
            // Maths was set up, at 40, then only Maths is ticked and shows 40, and the other
            // subjects show unticked at their defaults.
            foreach (var row in model.Rows)
            {
                // A class with no setup yet defaults to all its subjects at their usual marks.
                row.Included = existing.Count == 0 || existing.ContainsKey(row.SubjectId);
                row.TotalMarks = existing.TryGetValue(row.SubjectId, out var es) ? es.TotalMarks : row.SubjectMarks;
            }
        }

        return View(model);
    }

    [HttpPost, HasPermission(Permissions.Exams.Manage)]
    public async Task<IActionResult> Setup(int examId, int classId, List<SetupRow> rows,
        CancellationToken ct)
    {
        // A teacher sets up only their own classes.
        if (!await teacherScope.AllowsClass(classId, ct))
            return Forbid();
        // Only subject ids that belong to this class are accepted, so a tampered row for another
        // class's subject is silently dropped.
        var valid = await db.Subjects.Where(s => s.ClassId == classId).Select(s => s.Id).ToListAsync(ct);
        var existing = await db.ExamSubjects.Where(s => s.ExamId == examId && s.ClassId == classId).ToListAsync(ct);
        // Only real subjects of this class, with a sensible total.
        var wanted = rows.Where(r => r.Included && valid.Contains(r.SubjectId) && r.TotalMarks > 0).ToList();

        // A subject that already has marks entered can't be switched off — its marks would be orphaned.
        var hasMarks = await db.ExamMarks.Where(m => m.ExamId == examId && m.ClassId == classId)
            .Select(m => m.SubjectId).Distinct().ToListAsync(ct);
        // Rejects the whole post, saving nothing, if any currently set-up subject that would be
        // dropped already has marks for this exam and class.
        if (existing.Where(e => wanted.All(w => w.SubjectId != e.SubjectId) && hasMarks.Contains(e.SubjectId)).ToList() is { Count: > 0 })
        {
            TempData["Error"] = "Some subjects already have marks entered and cannot be removed from the exam.";
            return RedirectToAction(nameof(Setup), new { examId, classId });
        }

        // Dropped subjects are removed. Wanted ones are updated in place or added, so unchanged
        // subjects keep their setup rows.
        db.ExamSubjects.RemoveRange(existing.Where(e => wanted.All(w => w.SubjectId != e.SubjectId)));
        var order = 0;
        foreach (var w in wanted)
        {
            // existing was loaded with tracking, so changes to a matched row are saved without an
            // explicit Update.
            var es = existing.FirstOrDefault(e => e.SubjectId == w.SubjectId) ?? db.ExamSubjects.Add(
                new ExamSubject { ExamId = examId, ClassId = classId, SubjectId = w.SubjectId }).Entity;
            es.TotalMarks = w.TotalMarks;
            // Renumbers from 1 in the posted row order. The marks grid sorts its columns by this
            // value.
            es.SortOrder = ++order;
        }
        await db.SaveChangesAsync(ct);
        TempData["Success"] = $"{wanted.Count} subject(s) set for this exam.";
        return RedirectToAction(nameof(Marks), new { examId, classId });
    }

    // ---------- Marks entry grid ----------
    [HttpGet]
    public async Task<IActionResult> Marks(int? examId, int? classId, CancellationToken ct)
    {
        ViewData["Title"] = "Exam Marks";
        var model = new ExamMarksViewModel
        {
            ExamId = examId,
            ClassId = classId,
            Exams = await ExamOptions(ct),
            Classes = await ClassOptions(ct)
        };

        // With either id missing, only the pickers render.
        if (examId is { } eid && classId is { } cid)
        {
            // A teacher enters marks only for their own classes and assigned subjects.
            if (!await teacherScope.AllowsClass(cid, ct))
                return Forbid();
            // The scope is fetched again here because subject filtering needs it, beyond the class
            // check above.
            var scope = await teacherScope.GetAsync(ct);
            model.ExamName = (await db.Exams.AsNoTracking().FirstOrDefaultAsync(e => e.Id == eid, ct))?.Name;
            model.ClassName = (await db.Classes.AsNoTracking().FirstOrDefaultAsync(c => c.Id == cid, ct))?.Name;
            // NotSetUp looks at all subjects, not just the user's. A teacher with no assigned
            // subject in a set-up class still gets student rows but no columns.
            model.NotSetUp = !await db.ExamSubjects.AnyAsync(s => s.ExamId == eid && s.ClassId == cid, ct);
            var all = await db.ExamSubjects.AsNoTracking()
                .Where(s => s.ExamId == eid && s.ClassId == cid)
                .OrderBy(s => s.SortOrder)
                .Select(s => new MarksColumn { SubjectId = s.SubjectId, Name = s.Subject.Name, TotalMarks = s.TotalMarks })
                .ToListAsync(ct);
            // AllowsSubject is applied in memory after loading, over the setup rows already
            // ordered by SortOrder.
            model.Columns = all.Where(c => scope.AllowsSubject(cid, c.SubjectId)).ToList();

            if (!model.NotSetUp)
            {
                // All enrolled students of the class.
                var marks = await db.ExamMarks.AsNoTracking()
                    .Where(m => m.ExamId == eid && m.ClassId == cid).ToListAsync(ct);
                // Only Active students get rows, so marks held by students who have since left the
                // class or become inactive are not shown.
                model.Rows = await db.Students.AsNoTracking()
                    .Where(s => s.ClassId == cid && s.Status == Domain.Enums.StudentStatus.Active)
                    .OrderBy(s => s.Name)
                    .Select(s => new MarksRow { StudentId = s.Id, Name = s.Name, RegistrationNo = s.RegistrationNo })
                    .ToListAsync(ct);
                // Every loaded mark is copied into its student's Cells keyed by subject, whether
                // or not that subject has a column in this view.
                foreach (var row in model.Rows)
                    foreach (var m in marks.Where(m => m.StudentId == row.StudentId))
                        row.Cells[m.SubjectId] = (m.Marks, m.IsAbsent);
            }
        }

        return View(model);
    }

    // Saving is a bulk operation, so a mistyped cell shouldn't halt the whole batch: save the
    // rest and say what was skipped.
    [HttpPost, HasPermission(Permissions.Exams.Manage)]
    public async Task<IActionResult> Marks(int examId, int classId, List<MarkCell> cells, CancellationToken ct)
    {
        // A teacher enters marks only for their own classes and assigned subjects.
        if (!await teacherScope.AllowsClass(classId, ct))
            return Forbid();
        var scope = await teacherScope.GetAsync(ct);
        // Maps subject to its total for the set-up subjects this user may score. The filter runs
        // in memory because AllowsSubject is a method on the scope object.
        var setup = (await db.ExamSubjects.Where(s => s.ExamId == examId && s.ClassId == classId).ToListAsync(ct))
            .Where(s => scope.AllowsSubject(classId, s.SubjectId))
            .ToDictionary(s => s.SubjectId, s => s.TotalMarks);
        var students = await db.Students.Where(s => s.ClassId == classId
                && s.Status == Domain.Enums.StudentStatus.Active)
            .Select(s => s.Id).ToListAsync(ct);
        // Only marks for those allowed subjects are loaded, so cells for other subjects can
        // neither match nor overwrite them.
        var marks = await db.ExamMarks.Where(m => m.ExamId == examId && m.ClassId == classId
                && setup.Keys.Contains(m.SubjectId))
            .ToListAsync(ct);
        var skipped = new List<string>();
        var saved = 0;

        // Cells for subjects outside the allowed setup, or for students who are not active in the
        // class, are ignored without being counted as skipped.
        foreach (var c in cells.Where(c => setup.ContainsKey(c.SubjectId) && students.Contains(c.StudentId)))
        {
            var text = (c.Value ?? "").Trim();
            var existing = marks.FirstOrDefault(m => m.StudentId == c.StudentId && m.SubjectId == c.SubjectId);

            // A blank cell deletes an existing mark. A blank cell with no mark does nothing.
            // Neither counts as saved.
            if (text.Length == 0)
            {
                if (existing is not null) db.ExamMarks.Remove(existing);
                continue;
            }

            decimal? value = null;
            bool absent = false;
            // "A" in either case records an absence with Marks set to null.
            if (text.Equals("A", StringComparison.OrdinalIgnoreCase))
                absent = true;
            else if (!decimal.TryParse(text, DSC.NumberStyles.Number, DSC.CultureInfo.InvariantCulture,
                         out var m) || m < 0 || m > setup[c.SubjectId])
            {
                // The :0.## format prints a total of 50 as "0–50" and a total of 37.5 as "0–37.5".
                skipped.Add($"\"{text}\" is not valid (0–{setup[c.SubjectId]:0.##} or A).");
                continue;
            }
            else value = m;

            // A new mark row is created only after the value validated. Marking an existing cell
            // absent clears its number.
            existing ??= db.ExamMarks.Add(new ExamMark
                { ExamId = examId, ClassId = classId, StudentId = c.StudentId, SubjectId = c.SubjectId }).Entity;
            existing.Marks = value;
            existing.IsAbsent = absent;
            saved++;
        }

        // One SaveChangesAsync commits every valid cell and deletion, so skipped cells never block
        // the rest.
        await db.SaveChangesAsync(ct);
        // Any skip switches the message to the Error key. Distinct() collapses repeats and at most
        // three messages are listed, while the count still includes every skipped cell.
        TempData[skipped.Count > 0 ? "Error" : "Success"] = skipped.Count > 0
            ? $"{saved} mark(s) saved; {skipped.Count} skipped: {string.Join(" ", skipped.Distinct().Take(3))}"
            : $"{saved} mark(s) saved.";
        return RedirectToAction(nameof(Marks), new { examId, classId });
    }

    [HttpPost, HasPermission(Permissions.Exams.Manage)]
    public async Task<IActionResult> ClearMarks(int examId, int classId, CancellationToken ct)
    {
        // A teacher clears only their own classes and assigned subjects.
        if (!await teacherScope.AllowsClass(classId, ct))
            return Forbid();
        // Marks for subjects outside the user's assignment are left untouched. The filter runs in
        // memory after loading the class's marks.
        var scope = await teacherScope.GetAsync(ct);
        // Only the subjects this user may score are cleared.
        var marks = (await db.ExamMarks.Where(m => m.ExamId == examId && m.ClassId == classId).ToListAsync(ct))
            .Where(m => scope.AllowsSubject(classId, m.SubjectId)).ToList();
        db.ExamMarks.RemoveRange(marks);
        await db.SaveChangesAsync(ct);
        TempData["Success"] = $"{marks.Count} mark(s) deleted.";
        return RedirectToAction(nameof(Marks), new { examId, classId });
    }

    // ---------- Result card (batch, printable; combines exams) ----------
    [HttpGet]
    public async Task<IActionResult> Results(CancellationToken ct)
    {
        ViewData["Title"] = "Result Card";
        return View(new ResultSearchViewModel { Exams = await ExamOptions(ct), Classes = await ClassOptions(ct) });
    }

    public async Task<IActionResult> ResultCards(int examId, int combine, string? studentRegNo, int? classId,
        CancellationToken ct)
    {
        ViewData["Title"] = "Result Cards";
        // Optionally combine this exam with earlier exams.
        var examIds = await ExamsToCombine(examId, combine, ct);
        if (examIds.Count == 0) return NotFound();

        IQueryable<Student> query = db.Students.AsNoTracking().Include(s => s.Class);
        // A registration number takes priority over classId. It matches a student of any status in
        // any class, while a class lookup keeps only Active students. Giving neither returns to
        // the search form.
        if (!string.IsNullOrWhiteSpace(studentRegNo))
        {
            var reg = LMS.Application.Common.NumberSequence.Normalize(studentRegNo);
            query = query.Where(s => s.RegistrationNo == reg);
        }
        else if (classId is { } cid)
        {
            query = query.Where(s => s.ClassId == cid && s.Status == Domain.Enums.StudentStatus.Active);
        }
        else
            return RedirectToAction(nameof(Results));

        var students = await query.OrderBy(s => s.Name).ToListAsync(ct);
        if (students.Count == 0)
        {
            TempData["Error"] = "No student found.";
            return RedirectToAction(nameof(Results));
        }

        // A teacher sees result cards only for classes they're allowed to manage
        // (covers the single-student lookup too).
        var scope = await teacherScope.GetAsync(ct);
        // If any matched student is outside the user's classes, the whole request is forbidden
        // rather than filtered.
        if (students.Any(s => !scope.AllowsClass(s.ClassId)))
            return Forbid();

        var cards = new List<ResultCardViewModel>();
        var studentIds = students.Select(s => s.Id).ToList();
        // Trait ratings come only from the selected exam, even when other exams are combined into
        // the card.
        var ratings = await db.TraitRatings.AsNoTracking().Include(r => r.Trait)
            .Where(r => r.ExamId == examId && studentIds.Contains(r.StudentId)).ToListAsync(ct);

        // Class position (out of N in the class) comes from the same computation as the
        // class result sheet, so it's the same number.
        foreach (var byClass in students.GroupBy(s => s.ClassId))
        {
            // Each class is computed once, and positions are ranked by Percent across everyone in
            // that computation. Students with no computed result get no card.
            var computed = await ComputeClass(examIds, byClass.Key, ct);
            var positions = ResultCalculator.Positions(computed.Select(c => (c.StudentId, c.Result.Percent)));
            // The attendance window runs from three months before the earliest combined start date
            // through the latest combined end date.
            var from = examIds.Min(e => e.StartDate);
            var to = examIds.Max(e => e.EndDate);

            foreach (var s in byClass)
            {
                var r = computed.FirstOrDefault(c => c.StudentId == s.Id);
                if (r is null) continue;
                // Attendance is queried once per student inside this loop.
                var marks = await db.StudentAttendance.AsNoTracking()
                    .Where(a => a.StudentId == s.Id && a.Date >= from.AddMonths(-3) && a.Date <= to)
                    .Select(a => a.Status).ToListAsync(ct);

                cards.Add(new ResultCardViewModel
                {
                    Student = s,
                    ClassName = s.Class?.Name ?? "",
                    ExamTitle = string.Join(" + ", examIds.OrderBy(e => e.StartDate).Select(e => e.Name)),
                    Result = r.Result,
                    Position = positions.GetValueOrDefault(s.Id),
                    ClassSize = computed.Count,
                    Attendance = marks.Count > 0 ? LMS.Application.Attendance.AttendanceSummary.Of(marks) : null,
                    Ratings = ratings.Where(x => x.StudentId == s.Id)
                        .OrderBy(x => x.Trait.Domain).ThenBy(x => x.Trait.SortOrder)
                        .Select(x => new TraitScore(x.Trait.Name, x.Trait.Domain, x.Score)).ToList(),
                });
            }
        }

        // Students were found but none had a computed result, so there is nothing to print.
        if (cards.Count == 0)
        {
            TempData["Error"] = "No marks entered for this exam and class yet.";
            return RedirectToAction(nameof(Results));
        }

        return View(cards);
    }

    // ---------- Class result sheet (batch view, prints all) ----------
    public async Task<IActionResult> ResultSheet(int examId, int classId, int combine = 1,
        CancellationToken ct = default)
    {
        ViewData["Title"] = "Result Sheet";
        var exams = await ExamsToCombine(examId, combine, ct);
        var cls = await db.Classes.AsNoTracking().FirstOrDefaultAsync(c => c.Id == classId, ct);
        // An unknown class, or an exam id that yields no exams, gives 404 before the permission
        // check runs.
        if (exams.Count == 0 || cls is null)
            return NotFound();

        // A teacher's result sheet shows only their own classes.
        if (!await teacherScope.AllowsClass(classId, ct))
            return Forbid();

        var computed = await ComputeClass(exams, classId, ct);
        var positions = ResultCalculator.Positions(computed.Select(c => (c.StudentId, c.Result.Percent)));
        // Includes students of every status in the class, so any student present in the computed
        // results can be looked up.
        var students = await db.Students.AsNoTracking().Where(s => s.ClassId == classId)
            .ToDictionaryAsync(s => s.Id, ct);

        var model = new ResultSheetViewModel
        {
            ExamTitle = string.Join(" + ", exams.OrderBy(e => e.StartDate).Select(e => e.Name)),
            ClassName = cls.Name,
            Subjects = computed.FirstOrDefault()?.Result.Subjects.Select(s => s.Subject).ToList() ?? [],
            Rows = computed.Where(c => students.ContainsKey(c.StudentId))
                .OrderBy(c => positions[c.StudentId])
                .Select(c => (students[c.StudentId], c.Result, positions[c.StudentId])).ToList()
        };
        return View(model);
    }

    private Task<List<Exam>> ExamsToCombine(int examId, int combine, CancellationToken ct) =>
        LMS.Application.Exams.ClassResults.ExamsToCombineAsync(db, examId, combine, ct);

    private Task<List<LMS.Application.Exams.ClassResult>> ComputeClass(List<Exam> exams, int classId, CancellationToken ct) =>
        LMS.Application.Exams.ClassResults.ComputeAsync(db, exams, classId, ct);

    /// <summary>
    /// Newest exams come first. Closed exams are still selectable, labelled " (closed)".
    /// </summary>
    private async Task<List<SelectListItem>> ExamOptions(CancellationToken ct) =>
        await db.Exams.AsNoTracking().OrderByDescending(e => e.StartDate)
            .Select(e => new SelectListItem(e.Name + (e.IsActive ? "" : " (closed)"), e.Id.ToString()))
            .ToListAsync(ct);

    /// <summary>
    /// Class choices come from the teacher scope, not directly from the Classes table.
    /// </summary>
    private Task<List<SelectListItem>> ClassOptions(CancellationToken ct) => teacherScope.ClassOptions(ct);
}
