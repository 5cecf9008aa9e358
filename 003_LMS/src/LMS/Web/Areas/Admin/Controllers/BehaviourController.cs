/*
 * Manages behaviour and skill traits in two domains (Affective and Psychomotor): their
 * definitions, a per-exam, per-class rating grid, dated observations about single students, and a
 * report that averages the ratings. Every action that names a class or student asks TeacherScope
 * first. The observation list is filtered by the same scope, and class dropdowns come from it, so
 * restricted users only reach their own classes. Reads use AsNoTracking. Writes load tracked
 * entities, change them in memory and commit with one SaveChangesAsync per request.
 */
using LMS.Application.Abstractions;
using LMS.Application.Behaviour;
using LMS.Application.Common;
using LMS.Application.Scoping;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using LMS.Web.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

/// <summary>
/// The Behaviours & Skills modules: define the traits per domain, rate each student per exam,
/// keep day-to-day observations, and print a report. Teachers see only their classes.
/// </summary>
[Area("Admin")]
[HasPermission("Behaviour.View")]
public class BehaviourController : Controller
{
    /// <summary>
    /// Used directly for every query and write. No repository sits in between.
    /// </summary>
    private readonly IAppDbContext _db;
    /// <summary>
    /// Decides whether the current user is restricted to certain classes, and supplies the class
    /// dropdown.
    /// </summary>
    private readonly TeacherScope _teacherScope;

    public BehaviourController(IAppDbContext db, TeacherScope teacherScope)
    {
        _db = db;
        _teacherScope = teacherScope;
    }

    /// <summary>
    /// Lands on the rating grid, which defaults to the Affective domain.
    /// </summary>
    public IActionResult Index() => RedirectToAction(nameof(Rate));

    /// <summary>
    /// The skills page is the same grid as Rate, opened on the Psychomotor domain.
    /// </summary>
    public IActionResult RateSkills(int? examId, int? classId)
        => RedirectToAction(nameof(Rate), new { examId, classId, domain = TraitDomain.Psychomotor });

    // ---- Define the traits ----

    [HttpGet]
    public async Task<IActionResult> Traits(CancellationToken ct)
    {
        ViewData["Title"] = "Behaviours & Skills";
        // All traits are loaded once in SortOrder and split in memory, so each domain list keeps
        // that order.
        var all = await _db.Traits.AsNoTracking().OrderBy(t => t.SortOrder).ToListAsync(ct);
        return View(new TraitsViewModel
        {
            Affective = all.Where(t => t.Domain == TraitDomain.Affective).Select(Row).ToList(),
            Psychomotor = all.Where(t => t.Domain == TraitDomain.Psychomotor).Select(Row).ToList()
        });
    }

    [HttpPost, HasPermission("Behaviour.Manage")]
    public async Task<IActionResult> Traits(TraitsViewModel model, CancellationToken ct)
    {
        // Traits are not tied to a class, so a class-restricted user is refused even with the
        // Manage permission.
        if ((await _teacherScope.GetAsync(ct)).IsRestricted) return Forbid();

        var existing = await _db.Traits.ToListAsync(ct);
        // Traits with a rating in any exam are collected here to choose, below, between hiding and
        // deleting.
        var ratedTraitIds = await _db.TraitRatings.Select(r => r.TraitId).Distinct().ToListAsync(ct);
        var keep = new HashSet<int>();

        // Both posted lists go through the same loop. The domain is set only on newly added
        // traits, so an existing trait keeps its domain whichever list it comes back in.
        foreach (var (rows, domain) in new[] { (model.Affective, TraitDomain.Affective), (model.Psychomotor, TraitDomain.Psychomotor) })
        {
            var order = 0;
            // Blank rows are skipped and never reach keep. An existing trait whose name was
            // cleared therefore falls into the removal loop.
            foreach (var row in rows.Where(r => !string.IsNullOrWhiteSpace(r.Name)))
            {
                // A posted Id that matches no existing trait is treated as a new trait.
                var db = row.Id is { } id ? existing.FirstOrDefault(x => x.Id == id) : null;
                db ??= _db.Traits.Add(new Trait { Domain = domain }).Entity;
                db.Name = row.Name.Trim();
                db.IsActive = row.IsActive;
                // SortOrder restarts at 1 for each domain and follows the posted order of
                // non-blank rows. For example, rows "Neatness", "", "Punctuality" get 1 and 2.
                db.SortOrder = ++order;
                // New traits still have Id 0 here. They are not in existing either, so the removal
                // loop never sees them.
                if (db.Id != 0) keep.Add(db.Id);
            }
        }

        // A trait that already has ratings is hidden rather than deleted; unrated ones are removed.
        foreach (var removed in existing.Where(t => !keep.Contains(t.Id)))
        {
            // Deactivating keeps the rating rows pointing at a real trait. The Rate page then
            // stops offering it.
            if (ratedTraitIds.Contains(removed.Id)) removed.IsActive = false;
            else _db.Traits.Remove(removed);
        }

        // Adds, renames, reorders, hides and deletes are committed together.
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = "Behaviours and skills saved.";
        return RedirectToAction(nameof(Traits));
    }

    // ---- Rate ----

    [HttpGet]
    public async Task<IActionResult> Rate(int? examId, int? classId, TraitDomain domain = TraitDomain.Affective, CancellationToken ct = default)
    {
        ViewData["Title"] = domain == TraitDomain.Affective ? "Rate Behaviours" : "Rate Skills";
        var model = new RateViewModel
        {
            ExamId = examId,
            ClassId = classId,
            Domain = domain,
            Exams = await ExamOptions(ct),
            Classes = await ClassOptions(ct),
            CanEdit = Navigation.Can(User, "Behaviour.Manage")
        };

        // Until both an exam and a class are chosen, the page shows just the dropdowns.
        if (examId is { } eid && classId is { } cid)
        {
            if (!await _teacherScope.AllowsClass(cid, ct)) return Forbid();

            // An unknown exam or class id leaves the name null, and the page still renders.
            model.ExamName = (await _db.Exams.AsNoTracking().FirstOrDefaultAsync(e => e.Id == eid, ct))?.Name;
            model.ClassName = (await _db.Classes.AsNoTracking().FirstOrDefaultAsync(c => c.Id == cid, ct))?.Name;

            // Only active traits of the chosen domain become columns.
            model.Traits = await _db.Traits.AsNoTracking()
                .Where(t => t.Domain == domain && t.IsActive)
                .OrderBy(t => t.SortOrder).ToListAsync(ct);

            // Only active students are listed, sorted by name.
            var students = await _db.Students.AsNoTracking()
                .Where(s => s.ClassId == cid && s.Status == StudentStatus.Active)
                .OrderBy(s => s.Name)
                .Select(s => new { s.Id, s.Name, s.RegistrationNo })
                .ToListAsync(ct);
            model.Students = students.Select(s => (s.Id, s.Name, s.RegistrationNo)).ToList();

            // Keyed by the (student, trait) pair. Two stored ratings for the same pair in one exam
            // and class would make ToDictionaryAsync throw.
            model.Scores = await _db.TraitRatings.AsNoTracking()
                .Where(r => r.ExamId == eid && r.ClassId == cid)
                .ToDictionaryAsync(r => (r.StudentId, r.TraitId), r => r.Score, ct);
        }

        return View(model);
    }

    [HttpPost, HasPermission("Behaviour.Manage")]
    public async Task<IActionResult> Rate(int examId, int classId, TraitDomain domain, List<RatingCell> cells, CancellationToken ct)
    {
        if (!await _teacherScope.AllowsClass(classId, ct)) return Forbid();

        // Unlike the GET, this includes inactive traits of the domain, so posted cells for them
        // are still accepted.
        var traits = await _db.Traits.Where(t => t.Domain == domain).Select(t => t.Id).ToListAsync(ct);
        // Every student of the class counts here, whatever their status.
        var students = await _db.Students.Where(s => s.ClassId == classId).Select(s => s.Id).ToListAsync(ct);
        // Limited to this domain's traits, so saving skills never touches behaviour ratings, and
        // the reverse.
        var existing = await _db.TraitRatings
            .Where(r => r.ExamId == examId && r.ClassId == classId && traits.Contains(r.TraitId))
            .ToListAsync(ct);

        // Counts only cells written with a valid score. Removals are not counted.
        var saved = 0;
        // Only the cells for this domain's traits and this class's students are touched; anything
        // outside that is ignored, so a crafted post can't write behaviour marks for other classes.
        foreach (var c in cells.Where(c => traits.Contains(c.TraitId) && students.Contains(c.StudentId)))
        {
            // Matched in memory against the ratings loaded above. No query is made per cell.
            var db = existing.FirstOrDefault(r => r.StudentId == c.StudentId && r.TraitId == c.TraitId);

            // A missing score, or one that Ratings.IsValid rejects, clears the stored rating
            // instead of saving it.
            if (c.Score is null || !Ratings.IsValid(c.Score.Value))
            {
                if (db is not null) _db.TraitRatings.Remove(db);   // blank = unrated
                continue;
            }

            // Creates the row on first rating. Later posts update its Score in place.
            db ??= _db.TraitRatings.Add(new TraitRating { ExamId = examId, ClassId = classId, StudentId = c.StudentId, TraitId = c.TraitId }).Entity;
            db.Score = c.Score.Value;
            saved++;
        }

        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"{saved} rating(s) saved.";
        // Redirects back to the same grid, so a browser refresh does not resubmit the form.
        return RedirectToAction(nameof(Rate), new { examId, classId, domain });
    }

    // ---- Observations ----

    [HttpGet]
    public async Task<IActionResult> Observations(string? q, int? classId, CancellationToken ct)
    {
        // The list page starts with an empty entry form.
        var model = await ObservationsModel(new ObservationInput(), q, classId, ct);
        return View(model);
    }

    [HttpPost, HasPermission("Behaviour.Manage")]
    public async Task<IActionResult> AddObservation([Bind(Prefix = "Input")] ObservationInput input, CancellationToken ct)
    {
        // A student is identified by their registration number.
        var reg = NumberSequence.Normalize(input.StudentRegNo ?? "");
        var student = reg.Length == 0
            ? null
            : await _db.Students.FirstOrDefaultAsync(s => s.RegistrationNo == reg, ct);

        // The class check runs only when the student exists. Otherwise there is no class to check.
        if (student is null)
            ModelState.AddModelError($"Input.{nameof(ObservationInput.StudentRegNo)}", "Enter an existing registration no.");
        else if (!await _teacherScope.AllowsClass(student.ClassId, ct))
            ModelState.AddModelError($"Input.{nameof(ObservationInput.StudentRegNo)}", "This student is not in one of your classes.");

        if (!Enum.IsDefined(input.Kind))
            ModelState.AddModelError($"Input.{nameof(ObservationInput.Kind)}", "Choose a type.");
        // The teacher is optional. Only a supplied id must match an existing employee.
        if (input.TeacherId is { } tid && !await _db.Employees.AnyAsync(e => e.Id == tid, ct))
            ModelState.AddModelError($"Input.{nameof(ObservationInput.TeacherId)}", "Choose a teacher from the list.");

        // On error, the posted input is shown again with the search and class filters cleared.
        if (!ModelState.IsValid)
            return View("Observations", await ObservationsModel(input, null, null, ct));

        _db.Observations.Add(new Observation
        {
            StudentId = student!.Id,
            Date = input.Date,
            Kind = input.Kind,
            Note = input.Note.Trim(),
            TeacherId = input.TeacherId,
            VisibleToParents = input.VisibleToParents
        });
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"Observation recorded for {student.Name}.";
        // Filters the list to the student just recorded, by registration number.
        return RedirectToAction(nameof(Observations), new { q = student.RegistrationNo });
    }

    [HttpPost, HasPermission("Behaviour.Manage")]
    public async Task<IActionResult> DeleteObservation(int id, CancellationToken ct)
    {
        // The student is loaded with the observation because the scope check needs its class.
        var o = await _db.Observations.Include(x => x.Student).FirstOrDefaultAsync(x => x.Id == id, ct);
        if (o is null) return NotFound();
        if (!await _teacherScope.AllowsClass(o.Student.ClassId, ct)) return Forbid();

        _db.Observations.Remove(o);
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = "Observation deleted.";
        return RedirectToAction(nameof(Observations));
    }

    /// <summary>
    /// Shared by the list page and a failed AddObservation, so both render the same view model.
    /// </summary>
    private async Task<ObservationsViewModel> ObservationsModel(ObservationInput input, string? q, int? classId, CancellationToken ct)
    {
        ViewData["Title"] = "Observations";
        var scope = await _teacherScope.GetAsync(ct);

        var query = _db.Observations.AsNoTracking()
            .Include(o => o.Student).ThenInclude(s => s.Class)
            .Include(o => o.Teacher).AsQueryable();
        // Restricted users see only observations about students in their classes.
        if (scope.IsRestricted)
        {
            var mine = scope.ClassIds.ToList();
            query = query.Where(o => mine.Contains(o.Student.ClassId));
        }
        // Combines with the scope filter, so asking for a class outside the scope returns nothing.
        if (classId is { } cId) query = query.Where(o => o.Student.ClassId == cId);
        if (!string.IsNullOrWhiteSpace(q))
        {
            var t = q.Trim();
            // Matches the search text anywhere in the student's name or registration number.
            query = query.Where(o => o.Student.Name.Contains(t) || o.Student.RegistrationNo.Contains(t));
        }

        return new ObservationsViewModel
        {
            Input = input,
            Q = q,
            ClassId = classId,
            Classes = await ClassOptions(ct),
            Teachers = await _db.Employees.AsNoTracking().Where(e => e.Status == EmployeeStatus.Active)
                .OrderBy(e => e.Name).Select(e => new SelectListItem(e.Name, e.Id.ToString())).ToListAsync(ct),
            Items = await query.OrderByDescending(o => o.Date).ThenByDescending(o => o.Id).Take(100).ToListAsync(ct)
        };
    }

    // ---- Report ----

    public async Task<IActionResult> Report(int? examId, int? classId, TraitDomain domain = TraitDomain.Affective, CancellationToken ct = default)
    {
        ViewData["Title"] = domain == TraitDomain.Affective ? "Affective Domain Rating Report" : "Psychomotor Domain Rating Report";
        var model = new DomainReportViewModel
        {
            ExamId = examId,
            ClassId = classId,
            Domain = domain,
            Exams = await ExamOptions(ct),
            Classes = await ClassOptions(ct)
        };

        if (examId is { } eid && classId is { } cid)
        {
            if (!await _teacherScope.AllowsClass(cid, ct)) return Forbid();

            model.ExamName = (await _db.Exams.AsNoTracking().FirstOrDefaultAsync(e => e.Id == eid, ct))?.Name;
            model.ClassName = (await _db.Classes.AsNoTracking().FirstOrDefaultAsync(c => c.Id == cid, ct))?.Name;

            // Loaded with each rating's Trait. Unlike Rate, inactive traits are not filtered out.
            var ratings = await _db.TraitRatings.AsNoTracking().Include(r => r.Trait)
                .Where(r => r.ExamId == eid && r.ClassId == cid && r.Trait.Domain == domain)
                .ToListAsync(ct);
            // Columns come from the ratings themselves. A trait appears only if it has at least
            // one rating in this exam and class, even when it is inactive.
            model.Traits = ratings.Select(r => r.Trait).DistinctBy(t => t.Id).OrderBy(t => t.SortOrder).ToList();

            // Rows are the class's active students. A student with no ratings still gets a row
            // with an empty score map.
            var on = await _db.Students.AsNoTracking().Where(s => s.ClassId == cid && s.Status == StudentStatus.Active)
                .OrderBy(s => s.Name).ToListAsync(ct);

            model.Rows = on.Select(s =>
            {
                var of = ratings.Where(r => r.StudentId == s.Id).ToDictionary(r => r.TraitId, r => r.Score);
                // The average covers only the traits the student was rated on. A student rated on
                // two of five traits is averaged over those two.
                return (s, of, Ratings.Average(of.Values));
            }).ToList();

            // Trait averages use every rating loaded above, including those of students who are no
            // longer active and have no row.
            model.TraitAverages = model.Traits.ToDictionary(
                t => t.Id,
                t => Ratings.Average(ratings.Where(r => r.TraitId == t.Id).Select(r => r.Score)));
        }

        return View(model);
    }

    /// <summary>
    /// Exams are listed newest first by StartDate and are not narrowed by the teacher scope.
    /// </summary>
    private async Task<List<SelectListItem>> ExamOptions(CancellationToken ct)
        => await _db.Exams.AsNoTracking()
            .OrderByDescending(e => e.StartDate)
            .Select(e => new SelectListItem(e.Name, e.Id.ToString()))
            .ToListAsync(ct);

    private Task<List<SelectListItem>> ClassOptions(CancellationToken ct) => _teacherScope.ClassOptions(ct);

    /// <summary>
    /// Copies a trait into the editable row the Traits form posts back.
    /// </summary>
    private static TraitRow Row(Trait t) => new()
    {
        Id = t.Id,
        Name = t.Name,
        Domain = t.Domain,
        IsActive = t.IsActive
    };
}
