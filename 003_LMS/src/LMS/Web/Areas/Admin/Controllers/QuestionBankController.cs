/*
 * Manages, in the admin area, the chapter list of each subject, a bank of questions per subject,
 * and question papers built from that bank. Every action that names a class and subject checks the
 * pair through Allowed against TeacherScope and returns Forbid when the pair is out of scope.
 * Listing actions use no-tracking queries. Write actions load tracked entities, change them, call
 * SaveChangesAsync once, then redirect with a TempData Success or Error message. Picker builds the
 * class and subject selector that the listing pages share, and FillQuestion and FillPaper refill
 * the form dropdowns, including when a form is shown again after failed validation.
 */
using LMS.Application.Abstractions;
using LMS.Application.QuestionBank;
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

/// <summary>Question bank and chapter-wise question papers.</summary>
[Area("Admin")]
[HasPermission("QuestionBank.View")]
public class QuestionBankController : Controller
{
    private readonly IAppDbContext _db;
    /// <summary>
    /// Answers scope questions in two ways: AllowsSubject for a single class and subject pair, and
    /// GetAsync for a loaded scope that filters lists in memory.
    /// </summary>
    private readonly TeacherScope _teacherScope;

    public QuestionBankController(IAppDbContext db, TeacherScope teacherScope)
    {
        _db = db;
        _teacherScope = teacherScope;
    }

    /// <summary>
    /// Has no page of its own; it sends the caller to the question list.
    /// </summary>
    public IActionResult Index() => RedirectToAction(nameof(Questions));

    /// <summary>
    /// Returns false when either id is null, so an action that reaches this check with a missing
    /// class or subject ends in Forbid rather than an error.
    /// </summary>
    private async Task<bool> Allowed(int? classId, int? subjectId, CancellationToken ct)
        => classId.HasValue && subjectId.HasValue
           && await _teacherScope.AllowsSubject(classId.Value, subjectId.Value, ct);

    // ── Chapters ─────────────────────────────────────────────────────────────

    [HttpGet]
    public async Task<IActionResult> Chapters(int? classId, int? subjectId, CancellationToken ct)
    {
        ViewData["Title"] = "Subject Chapters";
        var model = new ChaptersViewModel { Picker = await Picker(classId, subjectId, ct) };
        if (subjectId is { } sid)
        {
            // The class comes from the picker, which fills it from the subject when the query gave
            // no classId. An unknown subject id leaves it null and so ends in Forbid.
            if (!await Allowed(model.Picker.ClassId, subjectId, ct))
                return Forbid();
            model.Rows = await _db.Chapters.AsNoTracking()
                .Where(c => c.SubjectId == sid)
                .OrderBy(c => c.SortOrder)
                .Select(c => new ChapterRow { Id = c.Id, Name = c.Name })
                .ToListAsync(ct);
        }

        // Adds one blank row when the subject has no chapters, or when no subject is chosen, so
        // the form always shows at least one input.
        if (model.Rows.Count == 0)
            model.Rows.Add(new ChapterRow());

        return View(model);
    }

    [HttpPost]
    [HasPermission("QuestionBank.Manage")]
    public async Task<IActionResult> Chapters(int classId, int subjectId,
        List<ChapterRow>? rows, CancellationToken ct)
    {
        // Checks that the subject belongs to the posted class before the scope check, so a
        // mismatched pair gets NotFound.
        var subject = await _db.Subjects.AnyAsync(s => s.Id == subjectId && s.ClassId == classId, ct);
        if (!subject)
            return NotFound();
        if (!await Allowed(classId, subjectId, ct))
            return Forbid();

        var existing = await _db.Chapters.Where(c => c.SubjectId == subjectId).ToListAsync(ct);
        // Drops rows with blank names. Clearing the name of an existing chapter therefore removes
        // that chapter, if no question uses it.
        rows = (rows ?? []).Where(r => !string.IsNullOrWhiteSpace(r.Name)).ToList();
        // Ids of posted rows that refer to stored chapters. A row with a null or zero Id is a new
        // chapter.
        var keep = rows.Where(r => r.Id is > 0).Select(r => r.Id!.Value).ToHashSet();

        // Removing chapters is blocked while questions reference them.
        var used = await _db.Questions.Where(q => q.SubjectId == subjectId && q.ChapterId != null)
            .Select(q => q.ChapterId!.Value)
            .Distinct()
            .ToListAsync(ct);
        // Each stored chapter whose id was not posted back is deleted. The first one that
        // questions still use stops the loop and redirects before SaveChangesAsync, so none of the
        // posted changes are saved in this request.
        foreach (var removed in existing.Where(c => !keep.Contains(c.Id)))
        {
            if (used.Contains(removed.Id))
            {
                TempData["Error"] = $"Chapter \"{removed.Name}\" has questions and cannot be removed.";
                return RedirectToAction(nameof(Chapters), new { classId, subjectId });
            }
            _db.Chapters.Remove(removed);
        }

        var order = 0;
        foreach (var row in rows)
        {
            // A posted Id that is not among this subject's chapters finds nothing, so that row
            // becomes a new chapter instead of editing another subject's chapter.
            var ch = row.Id is > 0 ? existing.FirstOrDefault(c => c.Id == row.Id) : null;
            if (ch is null)
                _db.Chapters.Add(ch = new Chapter { SubjectId = subjectId });
            ch.Name = row.Name.Trim();
            // SortOrder follows the posted row order and starts at 1. For example, three rows
            // become 1, 2 and 3, whatever their earlier order was.
            ch.SortOrder = ++order;
        }

        await _db.SaveChangesAsync(ct);
        // The count covers only the rows with a name.
        TempData["Success"] = $"{rows.Count} chapter(s) saved.";
        return RedirectToAction(nameof(Chapters), new { classId, subjectId });
    }

    // ── Question bank ────────────────────────────────────────────────────────

    public async Task<IActionResult> Questions(int? classId, int? subjectId, int? chapterId,
        QuestionType? type, string? q, CancellationToken ct)
    {
        ViewData["Title"] = "Question Bank";
        var model = new QuestionsViewModel
        {
            Picker = await Picker(classId, subjectId, ct),
            ChapterId = chapterId,
            Type = type,
            Q = q,
        };

        // With no subject chosen, no chapters or questions are loaded and the page shows only the
        // picker.
        if (subjectId.HasValue)
        {
            var sid = subjectId.Value;
            if (!await Allowed(model.Picker.ClassId, subjectId, ct))
                return Forbid();
            model.Chapters = await _db.Chapters.AsNoTracking()
                .Where(c => c.SubjectId == sid)
                .OrderBy(c => c.SortOrder)
                .Select(c => new SelectListItem(c.Name, c.Id.ToString()))
                .ToListAsync(ct);

            var query = _db.Questions.AsNoTracking()
                .Include(x => x.Chapter)
                .Where(x => x.SubjectId == sid);
            // Counts by type are taken before any filter is applied, so they show the totals for
            // the whole subject.
            model.Counts = await query.GroupBy(x => x.Type)
                .Select(g => new { g.Key, N = g.Count() })
                .ToDictionaryAsync(x => x.Key, x => x.N, ct);
            // Chapter, type and text filters combine with AND. At most 300 rows are returned,
            // ordered by Type, then chapter SortOrder, then Id.
            if (chapterId is { } ch)
                query = query.Where(x => x.ChapterId == ch);
            if (type is { } t)
                query = query.Where(x => x.Type == t);
            // The search text is trimmed before it is matched against the question text.
            if (!string.IsNullOrWhiteSpace(q))
                query = query.Where(x => x.Text.Contains(q.Trim()));
            // Always rendered grouped by question type, ordered by chapter.
            model.Items = await query
                .OrderBy(x => x.Type).ThenBy(x => x.Chapter.SortOrder).ThenBy(x => x.Id)
                .Take(300)
                .ToListAsync(ct);
        }

        return View(model);
    }

    [HttpGet, HasPermission("QuestionBank.Manage")]
    public async Task<IActionResult> Create(int? classId, int? subjectId, int? chapterId,
        CancellationToken ct)
    {
        // FillQuestion fills the dropdowns. The ids from the query string only preselect values in
        // them.
        var model = await FillQuestion(
            new QuestionEditViewModel { ClassId = classId, SubjectId = subjectId, ChapterId = chapterId }, ct);
        // Create and Edit share the EditQuestion view. A null Id in the model marks a new
        // question.
        return View("EditQuestion", model);
    }

    [HttpGet, HasPermission("QuestionBank.Manage")]
    public async Task<IActionResult> Edit(int id, CancellationToken ct)
    {
        // Subject is included because a question stores only SubjectId, and the scope check and
        // the form also need the subject's ClassId.
        var x = await _db.Questions.AsNoTracking().Include(q => q.Subject)
            .FirstOrDefaultAsync(q => q.Id == id, ct);
        if (x is null)
            return NotFound();
        if (!await Allowed(x.Subject.ClassId, x.SubjectId, ct))
            return Forbid();

        var model = await FillQuestion(new QuestionEditViewModel
        {
            Id = x.Id,
            ClassId = x.Subject.ClassId,
            SubjectId = x.SubjectId,
            ChapterId = x.ChapterId,
            Type = x.Type,
            Difficulty = x.Difficulty,
            Text = x.Text,
            Marks = x.Marks,
            OptionA = x.OptionA,
            OptionB = x.OptionB,
            OptionC = x.OptionC,
            OptionD = x.OptionD,
            Answer = x.Answer,
        }, ct);
        return View("EditQuestion", model);
    }

    [HttpPost]
    [HasPermission("QuestionBank.Manage")]
    public async Task<IActionResult> Save(QuestionEditViewModel m, CancellationToken ct)
    {
        // Checks run only when both ids are present. A class and subject that don't match become a
        // model error, and Forbid applies only to a matching pair that is out of scope.
        if (m.ClassId is { } cid && m.SubjectId is { } sid)
        {
            if (!await _db.Subjects.AnyAsync(s => s.Id == sid && s.ClassId == cid, ct))
                ModelState.AddModelError(nameof(m.SubjectId), "Choose a subject of the selected class.");
            else if (!await Allowed(cid, sid, ct))
                return Forbid();
        }
        // The chapter must belong to the posted subject. When no subject is posted, no chapter can
        // match.
        if (m.ChapterId is { } chapterId && !await _db.Chapters.AnyAsync(c => c.Id == chapterId && c.SubjectId == m.SubjectId, ct))
            ModelState.AddModelError(nameof(m.ChapterId), "Choose a chapter of the selected subject.");

        // An edit loads the tracked question with its Subject, and a new question starts empty. An
        // unknown Id returns NotFound.
        var x = m.Id is { } id ? await _db.Questions.Include(q => q.Subject).FirstOrDefaultAsync(q => q.Id == id, ct) : new Question();
        if (x is null)
            return NotFound();
        // An edit also checks the question's current subject. Moving a question therefore needs
        // scope on both the old subject and the new one.
        if (m.Id is not null && !await Allowed(x.Subject.ClassId, x.SubjectId, ct))
            return Forbid();
        x.SubjectId = m.SubjectId ?? 0;
        x.ChapterId = m.ChapterId;
        x.Type = m.Type;
        x.Difficulty = m.Difficulty;
        x.Text = m.Text?.Trim() ?? "";
        x.Marks = m.Marks;
        // Blank options and a blank answer are stored as null rather than as empty text.
        x.OptionA = Clean(m.OptionA);
        x.OptionB = Clean(m.OptionB);
        x.OptionC = Clean(m.OptionC);
        x.OptionD = Clean(m.OptionD);
        x.Answer = Clean(m.Answer);
        // PaperBuilder.Validate returns messages about the filled-in question, and each becomes a
        // model-wide error under the empty key.
        foreach (var problem in PaperBuilder.Validate(x))
            ModelState.AddModelError("", problem);
        // When invalid, the form is rebuilt from the posted model rather than from the entity, and
        // SaveChangesAsync is not reached.
        if (!ModelState.IsValid)
            return View("EditQuestion", await FillQuestion(m, ct));

        // Only a new question is added. An edited question is tracked, so SaveChangesAsync writes
        // its changes.
        if (m.Id is null)
            _db.Questions.Add(x);
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = "Question saved.";
        return RedirectToAction(nameof(Questions), new { classId = m.ClassId, subjectId = m.SubjectId });
    }

    [HttpPost]
    [HasPermission("QuestionBank.Manage")]
    public async Task<IActionResult> Delete(int id, CancellationToken ct)
    {
        var x = await _db.Questions.Include(q => q.Subject).FirstOrDefaultAsync(q => q.Id == id, ct);
        if (x is null)
            return NotFound();
        if (!await Allowed(x.Subject.ClassId, x.SubjectId, ct))
            return Forbid();
        // A question that any paper item refers to cannot be deleted, so existing papers keep all
        // their questions.
        if (await _db.QuestionPaperItems.AnyAsync(i => i.QuestionId == id, ct))
        {
            TempData["Error"] = "This question is used in a paper and cannot be deleted.";
            return RedirectToAction(nameof(Questions), new { classId = x.Subject.ClassId, subjectId = x.SubjectId });
        }
        _db.Questions.Remove(x);
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = "Question deleted.";
        return RedirectToAction(nameof(Questions), new { classId = x.Subject.ClassId, subjectId = x.SubjectId });
    }

    // ── Question papers ──────────────────────────────────────────────────────

    public async Task<IActionResult> Papers(CancellationToken ct)
    {
        ViewData["Title"] = "Question Papers";
        var scope = await _teacherScope.GetAsync(ct);
        // Takes the newest 300 papers by Date, then Id, filters them by scope in memory and keeps
        // 100. For example, if 250 of those 300 are out of scope, only 50 are listed, and older
        // papers are never shown.
        var papers = (await _db.QuestionPapers.AsNoTracking()
                .Include(p => p.Class).Include(p => p.Subject).Include(p => p.Exam)
                .OrderByDescending(p => p.Date).ThenByDescending(p => p.Id)
                .Take(300).ToListAsync(ct))
            .Where(p => scope.AllowsSubject(p.ClassId, p.SubjectId)).Take(100).ToList();
        // Counts the items of every paper in one grouped query. A paper with no items gets 0 from
        // GetValueOrDefault.
        var counts = await _db.QuestionPaperItems
            .GroupBy(i => i.PaperId)
            .Select(g => new { g.Key, N = g.Count() })
            .ToDictionaryAsync(x => x.Key, x => x.N, ct);
        return View(new PapersViewModel
        {
            Items = papers.Select(p => new PaperListItem
            {
                Paper = p,
                Questions = counts.GetValueOrDefault(p.Id),
            }).ToList(),
        });
    }

    [HttpGet, HasPermission("QuestionBank.Manage")]
    public async Task<IActionResult> CreatePaper(int? classId, int? subjectId, CancellationToken ct)
    {
        var model = await FillPaper(new CreatePaperViewModel { ClassId = classId, SubjectId = subjectId }, ct);
        return View(model);
    }

    [HttpPost]
    [HasPermission("QuestionBank.Manage")]
    public async Task<IActionResult> CreatePaper(CreatePaperViewModel m, CancellationToken ct)
    {
        // Uses the same class and subject checks as Save.
        if (m.ClassId is { } cid && m.SubjectId is { } sid)
        {
            if (!await _db.Subjects.AnyAsync(s => s.Id == sid && s.ClassId == cid, ct))
                ModelState.AddModelError(nameof(m.SubjectId), "Choose a subject of the selected class.");
            else if (!await Allowed(cid, sid, ct))
                return Forbid();
        }
        if (!ModelState.IsValid)
            return View(await FillPaper(m, ct));

        // Loads the subject's whole bank. A manual paper keeps only ticked ids found in it, so ids
        // from other subjects are dropped. The stable OrderBy keeps bank order within each
        // section.
        var bank = await _db.Questions.AsNoTracking().Where(q => q.SubjectId == m.SubjectId).ToListAsync(ct);
        // A manual paper takes the ticked questions of this subject; an automatic one draws the
        // counts per type from the bank.
        var (picked, shortfalls) = m.Mode == "manual"
            ? (bank.Where(q => m.QuestionIds.Contains(q.Id)).OrderBy(q => PaperBuilder.SectionOrder(q.Type)).ToList(), new List<string>())
            : PaperBuilder.Pick(bank,
            [
                new(QuestionType.MultipleChoice, m.McqCount), new(QuestionType.TrueFalse, m.TrueFalseCount),
                new(QuestionType.FillInTheBlank, m.FillCount), new(QuestionType.ShortAnswer, m.ShortCount),
                new(QuestionType.LongAnswer, m.LongCount),
            ]);
        // This happens when nothing was ticked, when every count is zero, or when the bank has
        // nothing to draw.
        if (picked.Count == 0)
        {
            ModelState.AddModelError("", "No questions were picked for the paper.");
            return View(await FillPaper(m, ct));
        }

        // Each item copies the question's Marks as they are now and gets SortOrder 1 to n in
        // picked order. For example, three picked questions get 1, 2 and 3.
        var paper = new QuestionPaper
        {
            ClassId = m.ClassId!.Value,
            SubjectId = m.SubjectId!.Value,
            ExamId = m.ExamId,
            Title = m.Title.Trim(),
            Date = m.Date,
            DurationMinutes = m.DurationMinutes,
            Instructions = Clean(m.Instructions),
            Items = picked.Select((q, i) => new QuestionPaperItem { QuestionId = q.Id, Marks = q.Marks, SortOrder = i + 1 }).ToList(),
        };
        // The total is computed from the item marks that were just copied, not from the questions.
        paper.TotalMarks = PaperBuilder.TotalMarks(paper.Items);
        _db.QuestionPapers.Add(paper);
        await _db.SaveChangesAsync(ct);
        // A paper with shortfalls is still saved, but the message goes under the Error key with
        // the shortfalls appended. Marks use the format 0.##, so 42.5 shows as "42.5" and 40 as
        // "40".
        TempData[shortfalls.Count > 0 ? "Error" : "Success"] =
            $"Paper \"{paper.Title}\" created: {picked.Count} question(s), {paper.TotalMarks:0.##} marks.{(shortfalls.Count > 0 ? " Short: " + string.Join(" ", shortfalls) : "")}";
        return RedirectToAction(nameof(Papers));
    }

    [HttpPost]
    [HasPermission("QuestionBank.Manage")]
    public async Task<IActionResult> DeletePaper(int id, CancellationToken ct)
    {
        var p = await _db.QuestionPapers.Include(x => x.Items)
            .FirstOrDefaultAsync(x => x.Id == id, ct);
        if (p is null)
            return NotFound();
        if (!await Allowed(p.ClassId, p.SubjectId, ct))
            return Forbid();
        // The items are loaded and removed together with the paper in the same save.
        _db.QuestionPaperItems.RemoveRange(p.Items);
        _db.QuestionPapers.Remove(p);
        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"Paper \"{p.Title}\" deleted.";
        return RedirectToAction(nameof(Papers));
    }

    public async Task<IActionResult> Print(int id, CancellationToken ct) => await PaperView(id, "Print", ct);

    public async Task<IActionResult> AnswerKey(int id, CancellationToken ct) => await PaperView(id, "AnswerKey", ct);

    /// <summary>
    /// Print and AnswerKey share this loader and differ only in the view name.
    /// </summary>
    private async Task<IActionResult> PaperView(int id, string view, CancellationToken ct)
    {
        var p = await _db.QuestionPapers.AsNoTracking()
            .Include(x => x.Class).Include(x => x.Subject).Include(x => x.Exam)
            .Include(x => x.Items).ThenInclude(i => i.Question)
            .FirstOrDefaultAsync(x => x.Id == id, ct);
        if (p is null)
            return NotFound();
        if (!await Allowed(p.ClassId, p.SubjectId, ct))
            return Forbid();
        // Sorts the items by SortOrder because Include gives no order. The entity is untracked, so
        // reassigning Items saves nothing.
        p.Items = [.. p.Items.OrderBy(i => i.SortOrder)];
        // Any view name other than Print gets the answer key title.
        ViewData["Title"] = view == nameof(Print) ? "Question Paper" : "Answer Key";
        return View(view, p);
    }

    /// <summary>
    /// Returns null for null or whitespace input and otherwise trims, so "  A  " becomes "A".
    /// </summary>
    private static string? Clean(string? s) => string.IsNullOrWhiteSpace(s) ? null : s.Trim();

    /// <summary>
    /// Class options come from TeacherScope. All subjects are loaded and then filtered in memory by
    /// the scope.
    /// </summary>
    private async Task<SubjectPicker> Picker(int? classId, int? subjectId, CancellationToken ct)
    {
        var scope = await _teacherScope.GetAsync(ct);
        var picker = new SubjectPicker
        {
            ClassId = classId,
            SubjectId = subjectId,
            Classes = await _teacherScope.ClassOptions(ct),
            Subjects = (await _db.Subjects.AsNoTracking().OrderBy(s => s.SortOrder)
                    .Select(s => new { s.Id, s.ClassId, s.Name }).ToListAsync(ct))
                .Where(s => scope.AllowsSubject(s.ClassId, s.Id))
                .Select(s => (s.Id, s.ClassId, s.Name)).ToList()
        };
        // Looks up names for the chosen subject without a scope check. Forbid is left to the
        // calling action.
        if (subjectId is { } sid)
        {
            var s = await _db.Subjects.AsNoTracking().Include(x => x.Class)
                .FirstOrDefaultAsync(x => x.Id == sid, ct);
            picker.SubjectName = s?.Name;
            picker.ClassName = s?.Class?.Name;
            // The ??= operator keeps an explicit classId and fills it from the subject only when
            // the caller gave none.
            picker.ClassId ??= s?.ClassId;
        }

        return picker;
    }

    /// <summary>Fills the class, subject and chapter pickers for a question.</summary>
    private async Task<QuestionEditViewModel> FillQuestion(QuestionEditViewModel m, CancellationToken ct)
    {
        ViewData["Title"] = m.Id is null ? "Add Question" : "Edit Question";
        var picker = await Picker(m.ClassId, m.SubjectId, ct);
        m.Classes = picker.Classes;
        m.Subjects = picker.Subjects;
        // Loads the chapters of every subject, each tagged with its SubjectId, not just the
        // chapters of the chosen subject.
        m.Chapters = (await _db.Chapters.AsNoTracking().OrderBy(c => c.SortOrder)
                .Select(c => new { c.Id, c.SubjectId, c.Name }).ToListAsync(ct))
            .Select(c => (c.Id, c.SubjectId, c.Name)).ToList();
        return m;
    }

    private async Task<CreatePaperViewModel> FillPaper(CreatePaperViewModel m, CancellationToken ct)
    {
        ViewData["Title"] = "Create Question Paper";
        var picker = await Picker(m.ClassId, m.SubjectId, ct);
        m.Classes = picker.Classes;
        m.Subjects = picker.Subjects;
        // Only active exams are offered, newest StartDate first.
        m.Exams = await _db.Exams.AsNoTracking().Where(e => e.IsActive)
            .OrderByDescending(e => e.StartDate).Select(e => new SelectListItem(e.Name, e.Id.ToString()))
            .ToListAsync(ct);
        // The bank for manual picking is loaded only when the picker's class and the subject are
        // in scope. Otherwise Bank stays as the model had it.
        if (m.SubjectId is { } sid && await Allowed(picker.ClassId, sid, ct))
            m.Bank = await _db.Questions.AsNoTracking().Include(q => q.Chapter)
                .Where(q => q.SubjectId == sid)
                .OrderBy(q => q.Type).ThenBy(q => q.Id).ToListAsync(ct);
        return m;
    }
}
