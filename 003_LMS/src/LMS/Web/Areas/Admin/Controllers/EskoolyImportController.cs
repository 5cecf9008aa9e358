/*
 * Runs a two-step import of an eSkooly export into the LMS database. Preview and Apply both get
 * the text through ReadJson, then BuildPlan parses it and has EskoolyImport.Plan compare it with
 * the current classes, subjects, employees and registration numbers. Preview only summarises that
 * plan and puts the JSON back into the model for the form to post again. Apply rebuilds the plan
 * and saves it in two passes, so classes have database ids before subjects and students point at
 * them.
 */
using LMS.Application.Abstractions;
using LMS.Application.Migration;
using LMS.Domain.Entities;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Text.Json;

namespace LMS.Web.Areas.Admin.Controllers
{
    /// <summary>
    /// The one-click migration from eSkooly. Paste the export JSON or
    /// choose its file, preview what the import will do, then apply it.
    /// </summary>
    [Area("Admin")]
    [HasPermission("Students.Manage")]
    public class EskoolyImportController : Controller
    {
        /// <summary>
        /// Read by BuildPlan and written by Apply.
        /// </summary>
        private readonly IAppDbContext _db;

        // An export of a school this size is well under a couple of MB;
        // 20 MB leaves room even for photographed records.
        private const int MaxJsonChars = 20 * 1024 * 1024;

        public EskoolyImportController(IAppDbContext db) => _db = db;

        public IActionResult Index()
        {
            ViewData["Title"] = "Import from eSkooly";
            return View(new EskoolyImportViewModel());
        }

        /// <summary>
        /// Nothing is saved here. Invalid JSON becomes a model error on the Json field rather than
        /// an error page, and the size limit allows 1024 bytes beyond the JSON for the other form
        /// fields.
        /// </summary>
        [HttpPost]
        [RequestSizeLimit(MaxJsonChars + 1024)]
        [RequestFormLimits(ValueLengthLimit = MaxJsonChars)]
        public async Task<IActionResult> Preview(EskoolyImportViewModel model, CancellationToken ct)
        {
            ViewData["Title"] = "Import from eSkooly";

            var json = await ReadJson(model, ct);
            if (json is null) return View("Index", model);

            try
            {
                var plan = await BuildPlan(json, ct);
                // The trimmed text, which is the file contents when a file was uploaded, so Apply
                // needs no second upload.
                model.Json = json;     // carried to the apply step
                model.Summary = Summarise(plan);
                return View("Index", model);
            }
            catch (JsonException ex)
            {
                ModelState.AddModelError(nameof(model.Json), $"The text is not a valid eSkooly export: {ex.Message}");
                return View("Index", model);
            }
        }

        [HttpPost]
        [RequestSizeLimit(MaxJsonChars + 1024)]
        [RequestFormLimits(ValueLengthLimit = MaxJsonChars)]
        public async Task<IActionResult> Apply(EskoolyImportViewModel model, CancellationToken ct)
        {
            ViewData["Title"] = "Import from eSkooly";

            // The preview step carries the export along in the form for
            // this second step.
            var json = await ReadJson(model, ct);
            if (json is null) return View("Index", model);

            ImportPlan plan;
            Dictionary<string, SchoolClass> byName;

            try
            {
                // The plan is built again from the posted text, so it reflects the database at
                // apply time rather than at preview time.
                plan = await BuildPlan(json, ct);
            }
            catch (JsonException ex)
            {
                ModelState.AddModelError(nameof(model.Json), ex.Message);
                return View("Index", model);
            }

            _db.Employees.AddRange(plan.NewEmployees);     // teachers, so classes can have one
            _db.Classes.AddRange(plan.NewClasses);
            // This first save gives the new employees and classes their ids, which the subjects
            // and students below need.
            await _db.SaveChangesAsync(ct);

            // Keys are trimmed and lowercased, so " Grade 5" and "grade 5" both map to "grade 5".
            // Because ToDictionaryAsync throws on a duplicate key, two classes with such names
            // would fail the import here.
            byName = await _db.Classes.ToDictionaryAsync(c => c.Name.Trim().ToLowerInvariant(), c => c, ct);

            foreach (var (cls, subject) in plan.NewSubjects)
            {
                // A subject whose class name matches no saved class is left out of the save.
                if (!byName.TryGetValue(cls.Trim().ToLowerInvariant(), out var c)) continue;
                subject.ClassId = c.Id;
                _db.Subjects.Add(subject);
            }

            foreach (var student in plan.NewStudents)
            {
                var nav = student.Class;
                // This holds for a class that now has a database id. A null Class compares as
                // false, leaving ClassId as the planner set it.
                if (nav?.Id > 0)
                {
                    student.ClassId = nav.Id;
                    foreach (var h in student.ClassHistory) h.ToClassId = nav.Id;
                }
                // The navigations are cleared so only the foreign-key values link the student to
                // its class, and class objects reached through the student are not added along
                // with it.
                student.Class = null;
                foreach (var h in student.ClassHistory) h.ToClass = null;

                _db.Students.Add(student);
            }

            // The second save writes the subjects and the students together with their class
            // history.
            await _db.SaveChangesAsync(ct);

            // The export is cleared so the finished page no longer carries it.
            model.Json = null;
            model.Summary = Summarise(plan);
            model.Done = true;

            TempData["Success"] =
                $"Imported {plan.NewClasses.Count} class(es), {plan.NewSubjects.Count} subject(s), " +
                $"{plan.NewEmployees.Count} employee(s) and {plan.NewStudents.Count} student(s) from eSkooly.";

            return View("Index", model);
        }

        /// <summary>
        /// Returns the trimmed text, or null after adding a model error; both callers then
        /// redisplay Index. The file length is checked in bytes against the limit before anything
        /// is read.
        /// </summary>
        private async Task<string?> ReadJson(EskoolyImportViewModel model, CancellationToken ct)
        {
            var json = model.Json;
            // A file, when one was chosen, takes precedence.
            if (model.File is { Length: > 0 } file)
            {
                if (file.Length > MaxJsonChars) { ModelState.AddModelError(nameof(model.File), "File is too large."); return null; }
                using var reader = new StreamReader(file.OpenReadStream());
                json = await reader.ReadToEndAsync(ct);
            }

            if (string.IsNullOrWhiteSpace(json))
            {
                ModelState.AddModelError(nameof(model.Json), "Paste the export JSON or choose the file.");
                return null;
            }
            return json.Trim();
        }

        /// <summary>
        /// Parsing comes first, so malformed JSON throws before any query. FirstAsync throws if
        /// there is no school row, and the existing rows are read without tracking.
        /// </summary>
        private async Task<ImportPlan> BuildPlan(string json, CancellationToken ct)
        {
            var data = EskoolyExport.Parse(json);

            var school = await _db.Schools.AsNoTracking().FirstAsync(ct);
            var existingClasses = await _db.Classes.AsNoTracking().ToListAsync(ct);
            var existingSubjects = await _db.Subjects.AsNoTracking().ToListAsync(ct);
            var existingEmployees = await _db.Employees.AsNoTracking().ToListAsync(ct);
            var existingNumbers = await _db.Students.Select(s => s.RegistrationNo).ToListAsync(ct);

            return EskoolyImport.Plan(
                data,
                existingClasses, existingSubjects, existingEmployees, existingNumbers,
                school.RegistrationPrefix,
                DateOnly.FromDateTime(DateTime.Today));
        }

        /// <summary>
        /// Builds the lines the view shows. A class counts as having a teacher through either the
        /// navigation or the id, and students without a class are grouped under "?", giving lines
        /// such as "Grade 1: 12".
        /// </summary>
        private static ImportSummary Summarise(ImportPlan p) => new()
        {
            NewClasses = p.NewClasses
                .Select(c => $"{c.Name} (fee {c.MonthlyFee:N0}{(c.ClassTeacher is not null || c.ClassTeacherId is not null ? ", with class teacher" : "")})")
                .ToList(),
            NewSubjects = p.NewSubjects.Count,
            NewEmployees = p.NewEmployees.Select(e => $"{e.Name} ({e.Designation})").ToList(),
            NewStudents = p.NewStudents.Count,
            StudentsByClass = p.NewStudents
                .GroupBy(s => s.Class?.Name ?? "?")
                .OrderBy(g => g.Key)
                .Select(g => $"{g.Key}: {g.Count()}")
                .ToList(),
            Skipped = p.Skipped,
            Warnings = p.Warnings
        };
    }
}
