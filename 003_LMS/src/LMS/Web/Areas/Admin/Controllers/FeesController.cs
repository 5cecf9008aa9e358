/*
 * Admin-area MVC controller for school fees. It keeps standing fee particulars, generates monthly
 * invoices for chosen students, lists, prints and cancels invoices, takes payments at a counter
 * with receipts and ledger postings, and reports students with open balances. Generation and
 * payment pass the money arithmetic to FeeCalculator, and take invoice and receipt numbers from
 * NumberSequence against every number already used in the current school. TryMonth is the shared
 * parser for "yyyy-MM" month strings in the form fields and query strings. ClassOptions fills the
 * class dropdowns.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq.Expressions;
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

[Area("Admin")]
[HasPermission(Permissions.Fees.View)]
public class FeesController(IAppDbContext db, ICurrentUser currentUser) : Controller
{
    /// <summary>
    /// Rows per page in the Invoices list; it drives both the Skip/Take and the page clamp.
    /// </summary>
    private const int PageSize = 50;

    /// <summary>
    /// Throws InvalidOperationException when the current user has no school. It is read only where
    /// numbering queries bypass query filters and must scope by school themselves.
    /// </summary>
    private int SchoolId => currentUser.SchoolId ?? throw new InvalidOperationException("No school.");

    /// <summary>
    /// Issue date of new invoices, taken from the server's local date.
    /// </summary>
    private static DateOnly Today => DateOnly.FromDateTime(DateTime.Today);

    public IActionResult Index() => RedirectToAction(nameof(Invoices));

    // ----- Particulars ---------------------------------------------------

    [HasPermission(Permissions.Settings.View)]
    public async Task<IActionResult> Particulars(CancellationToken ct)
    {
        // A blank input gives the add form empty fields.
        return View(await ParticularsModel(new ParticularInput(), ct));
    }

    [HttpPost, HasPermission(Permissions.Settings.Manage)]
    public async Task<IActionResult> AddParticular([Bind(Prefix = "Input")] ParticularInput input, CancellationToken ct)
    {
        // Month is optional; an invalid date is rejected rather than saved quietly.
        DateOnly? month = null;
        // The month field is optional; TryMonth adds "-01", so "2026-11" is stored as 1 Nov 2026.
        if (!string.IsNullOrWhiteSpace(input.Month))
        {
            if (TryMonth(input.Month, out var parsed)) month = parsed;
            else ModelState.AddModelError($"Input.{nameof(input.Month)}", "Month must be like 2026-11.");
        }

        // A student particular is keyed by registration no., like a student id card.
        int? studentId = null;
        if (!string.IsNullOrWhiteSpace(input.StudentRegNo))
        {
            // The registration no. is normalized before lookup, the same way Generate, Print,
            // Collect and Receipts normalize it, so typed variants match the stored value.
            var reg = LMS.Application.Common.NumberSequence.Normalize(input.StudentRegNo);
            var student = await db.Students.FirstOrDefaultAsync(s => s.RegistrationNo == reg, ct);
            studentId = student?.Id;
            if (studentId is null)
                ModelState.AddModelError($"Input.{nameof(input.StudentRegNo)}", $"No student with registration no. \"{reg}\".");
        }
        // The class is only checked when no student was found. If a registration no. was entered
        // but not found, both the student and class errors can appear together.
        if (input.ClassId is { } cid && studentId is null && !await db.Classes.AnyAsync(c => c.Id == cid, ct))
            ModelState.AddModelError($"Input.{nameof(input.ClassId)}", "Choose a class from the list.");

        // The page is shown again with the posted input, so the user's entries survive the errors.
        if (!ModelState.IsValid)
            return View(nameof(Particulars), await ParticularsModel(input, ct));

        // A student particular clears ClassId, so each row targets one student, one class, or
        // everyone (both ids null).
        db.FeeParticulars.Add(new FeeParticular
        {
            Name = input.Name.Trim(), Amount = input.Amount, Month = month,
            ClassId = studentId is null ? input.ClassId : null, StudentId = studentId,
        });
        await db.SaveChangesAsync(ct);
        TempData["Success"] = $"Particular \"{input.Name.Trim()}\" added.";
        return RedirectToAction(nameof(Particulars));
    }

    [HttpPost, HasPermission(Permissions.Settings.Manage)]
    public async Task<IActionResult> DeleteParticular(int id, CancellationToken ct)
    {
        // Lookup by id only; an unknown id gives 404.
        var p = await db.FeeParticulars.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (p is null) return NotFound();
        // Existing invoices keep their own copy of the line — removing the
        // standing rule never rewrites bills that have already gone out.
        db.FeeParticulars.Remove(p);
        await db.SaveChangesAsync(ct);
        TempData["Success"] = $"Particular \"{p.Name}\" removed. Existing invoices are not changed.";
        return RedirectToAction(nameof(Particulars));
    }

    /// <summary>
    /// Builds the Particulars page for both GET and invalid POST. The class dictionary serves the
    /// dropdown and the scope labels. Students are loaded only for ids that particulars reference.
    /// </summary>
    private async Task<ParticularsViewModel> ParticularsModel(ParticularInput input, CancellationToken ct)
    {
        ViewData["Title"] = "Fees Particulars";
        var classes = await db.Classes.AsNoTracking().ToDictionaryAsync(c => c.Id, c => c.Name, ct);
        var items = await db.FeeParticulars.AsNoTracking().OrderBy(p => p.Name).ThenBy(p => p.Month).ToListAsync(ct);
        var studentIds = items.Where(p => p.StudentId != null).Select(p => p.StudentId!.Value).ToList();
        var students = await db.Students.AsNoTracking().Where(s => studentIds.Contains(s.Id))
            .ToDictionaryAsync(s => s.Id, s => s.Name + " (" + s.RegistrationNo + ")", ct);

        return new ParticularsViewModel
        {
            Input = input,
            Classes = classes.OrderBy(c => c.Value).Select(c => new SelectListItem(c.Value, c.Key.ToString())),
            Items = items.Select(p =>
            {
                // The scope label is the student, else the class, else everyone. If the referenced
                // row is missing from the dictionaries, the generic word "student" or "class" is
                // shown. A particular with neither id and no month reads "All students · Every
                // month".
                var target = p.StudentId is { } sid ? students.GetValueOrDefault(sid, "student")
                           : p.ClassId is { } cid ? classes.GetValueOrDefault(cid, "class")
                           : "All students";
                var month = p.Month is { } mm ? mm.ToString("MMM yyyy") : "Every month";
                return (p, scope: $"{target} · {month}");
            }).ToList(),
        };
    }

    // ----- Generate invoices ---------------------------------------------

    [HttpGet, HasPermission(Permissions.Fees.Manage)]
    public async Task<IActionResult> Generate(CancellationToken ct)
    {
        return View(await GenerateModel(new GenerateInvoicesViewModel(), ct));
    }

    [HttpPost, HasPermission(Permissions.Fees.Manage)]
    public async Task<IActionResult> Generate(GenerateInvoicesViewModel model, CancellationToken ct)
    {
        // On a bad month, `month` stays default. The invalid ModelState returns before it is used.
        if (!TryMonth(model.Month, out var month)) ModelState.AddModelError(nameof(model.Month), "Choose a fee month.");
        // The bank is optional, but a given id must exist.
        if (model.BankId is { } bid && !await db.Banks.AnyAsync(b => b.Id == bid, ct))
            ModelState.AddModelError(nameof(model.BankId), "Choose a bank from the list.");

        // Whom to bill.
        IQueryable<Student> targets = db.Students
            .Include(s => s.Class)
            .Where(s => s.Status == StudentStatus.Active);

        // Each branch validates its own field and narrows the deferred query. A null filter is
        // never run, because an invalid ModelState returns before the query executes.
        switch (model.Mode)
        {
            case "class":
                if (model.ClassId is null) ModelState.AddModelError(nameof(model.ClassId), "Choose a class.");
                targets = targets.Where(s => s.ClassId == model.ClassId);
                break;
            case "student":
                // The id card: the registration no. names the pupil.
                var reg = LMS.Application.Common.NumberSequence.Normalize(model.StudentRegNo ?? "");
                // Existence is checked against all students, but targets still require Active
                // status. A non-active student passes here and gets no invoice, which ends in a
                // redirect back to Generate.
                if (reg.Length == 0 || !await db.Students.AnyAsync(s => s.RegistrationNo == reg, ct))
                    ModelState.AddModelError(nameof(model.StudentRegNo), "Enter an existing registration no.");
                targets = targets.Where(s => s.RegistrationNo == reg);
                break;
            case "family":
                if (model.FamilyId is null) ModelState.AddModelError(nameof(model.FamilyId), "Choose a family.");
                targets = targets.Where(s => s.FamilyId == model.FamilyId);
                break;
            default:
                ModelState.AddModelError(nameof(model.Mode), "Choose student, class or family.");
                break;
        }

        if (!ModelState.IsValid)
            return View(await GenerateModel(model, ct));

        // Only active students in the chosen scope, in name order.
        var students = await targets.OrderBy(s => s.Name).ToListAsync(ct);
        // Students who already have a non-cancelled invoice for this month. A cancelled invoice
        // does not block billing the month again.
        var alreadyBilled = await db.FeeInvoices
            .Where(i => i.Month == month && i.Status != InvoiceStatus.Cancelled)
            .Select(i => i.StudentId)
            .ToListAsync(ct);
        var particulars = await db.FeeParticulars.AsNoTracking().ToListAsync(ct);
        // Query filters are bypassed and the school is filtered explicitly, so numbers hidden by
        // other filters still count as used.
        var usedNos = await db.FeeInvoices.IgnoreQueryFilters()
            .Where(i => i.SchoolId == SchoolId).Select(i => i.InvoiceNo).ToListAsync(ct);
        var used = usedNos.ToList();

        var created = new List<int>();
        var skipped = 0;
        foreach (var s in students)
        {
            if (alreadyBilled.Contains(s.Id)) { skipped++; continue; }   // never double-bill a month

            // With CarryForward, each student costs one extra query over their invoices for
            // earlier months.
            decimal arrears = 0;
            if (model.CarryForward)
                arrears = LMS.Application.Fees.FeeCalculator.CarryForward(
                    await db.FeeInvoices.Where(i => i.StudentId == s.Id && i.Month < month).ToListAsync(ct));

            // FeeCalculator picks which particulars apply from the student id, class id and month.
            var applicable = LMS.Application.Fees.FeeCalculator.ApplicableParticulars(particulars, s.Id, s.ClassId, month);
            // Totals are built from the class's monthly fee, the student's discount, the
            // applicable particulars and any arrears.
            var b = LMS.Application.Fees.FeeCalculator.Build(s.Class.MonthlyFee, s.FeeDiscount, applicable, arrears);

            // Amounts and lines are copied onto the invoice, with SortOrder counting from 1. In
            // family mode, the chosen family equals the student's own, since targets were filtered
            // by it.
            var invoice = new FeeInvoice
            {
                InvoiceNo = LMS.Application.Common.NumberSequence.Next("INV-", used, 6),
                StudentId = s.Id,
                FamilyId = model.Mode == "family" ? model.FamilyId : s.FamilyId,
                Month = month, IssueDate = Today, DueDate = model.DueDate, BankId = model.BankId,
                Tuition = b.Tuition, Discount = b.Discount, Particulars = b.ParticularsTotal,
                Arrears = b.Arrears, LateFine = model.LateFine, Total = b.Total,
                Status = InvoiceStatus.Unpaid,
                Lines = [.. applicable.Select((l, i) => new FeeInvoiceLine
                { Description = l.Description, Amount = l.Amount, SortOrder = i + 1 })],
            };
            // Adding the new number to `used` makes the next Next call in this batch skip it.
            used.Add(invoice.InvoiceNo);
            db.FeeInvoices.Add(invoice);
            created.Add(s.Id);
        }
        // One save stores the whole batch.
        await db.SaveChangesAsync(ct);

        TempData["Success"] = $"{created.Count} invoice(s) generated for {month:MMMM yyyy}." +
                              (skipped > 0 ? $" {skipped} student(s) already had one." : "");
        // On success, Print shows the batch using only the filter of the active mode. Print lists
        // all non-cancelled invoices for that month and scope, so skipped students' earlier
        // invoices appear too.
        return created.Count > 0
            ? RedirectToAction(nameof(Print), new { month = month.ToString("yyyy-MM"),
                classId = model.Mode == "class" ? model.ClassId : null,
                familyId = model.Mode == "family" ? model.FamilyId : null,
                studentRegNo = model.Mode == "student" ? model.StudentRegNo : null })
            : RedirectToAction(nameof(Generate));
    }

    /// <summary>
    /// Dropdown lists are not posted back, so both GET and a redisplay after errors must refill
    /// them.
    /// </summary>
    private async Task<GenerateInvoicesViewModel> GenerateModel(GenerateInvoicesViewModel model, CancellationToken ct)
    {
        ViewData["Title"] = "Generate Fees Invoice";
        model.Classes = await ClassOptions(ct);
        model.Banks   = await db.Banks.AsNoTracking().OrderBy(b => b.Name).Select(b => new SelectListItem(b.Name, b.Id.ToString())).ToListAsync(ct);
        model.Families = await db.Families.AsNoTracking().OrderBy(f => f.Name).Select(f => new SelectListItem(f.Name, f.Id.ToString())).ToListAsync(ct);
        return model;
    }

    // ----- Invoices list -------------------------------------------------

    public async Task<IActionResult> Invoices(string? month, int? classId, string? status, string? q, int page = 1, CancellationToken ct = default)
    {
        ViewData["Title"] = "Fees Invoices";

        // Filters are composed onto one deferred query. Count, page and totals all run against it.
        IQueryable<FeeInvoice> query = db.FeeInvoices.AsNoTracking()
            .Include(i => i.Student).ThenInclude(s => s.Class);

        // A missing or malformed month means no month filter, not an error.
        if (TryMonth(month, out var m)) query = query.Where(i => i.Month == m);
        if (classId is { } c) query = query.Where(i => i.Student.ClassId == c);
        // Status matches case-insensitively; an unrecognized value is ignored.
        if (Enum.TryParse<InvoiceStatus>(status, true, out var st)) query = query.Where(i => i.Status == st);
        if (!string.IsNullOrWhiteSpace(q))
        {
            var term = q.Trim();
            // Free text matches anywhere in the invoice no., student name or registration no.
            query = query.Where(i => i.InvoiceNo.Contains(term)
                || i.Student.Name.Contains(term) || i.Student.RegistrationNo.Contains(term));
        }

        var total = await query.CountAsync(ct);
        // The page is clamped to the existing pages. For 120 rows: ceil(120/50)=3, so page 7
        // becomes 3. With zero rows the upper bound stays 1.
        page = Math.Clamp(page, 1, Math.Max(1, (int)Math.Ceiling(total / (double)PageSize)));

        // Newest month first, then by student name within a month.
        var items = await query.OrderByDescending(i => i.Month).ThenBy(i => i.Student.Name)
            .Skip((page - 1) * PageSize).Take(PageSize)
            .Select(i => new InvoiceListItem
            {
                Id = i.Id, InvoiceNo = i.InvoiceNo, StudentName = i.Student.Name,
                RegistrationNo = i.Student.RegistrationNo, ClassName = i.Student.Class.Name,
                Month = i.Month, DueDate = i.DueDate, Total = i.Total, Paid = i.Paid, Status = i.Status,
            })
            .ToListAsync(ct);

        // Both totals cover the whole filtered set, not just the page. TotalBilled leaves out
        // cancelled invoices, while TotalPaid sums over all of them.
        return View(new InvoicesViewModel
        {
            Month = month, ClassId = classId, Status = status, Q = q,
            Classes = await ClassOptions(ct),
            TotalBilled = await query.Where(i => i.Status != InvoiceStatus.Cancelled).SumAsync(i => i.Total, ct),
            TotalPaid = await query.SumAsync(i => i.Paid, ct),
            Results = new PagedList<InvoiceListItem> { Items = items, Page = page, PageSize = PageSize, Total = total },
        });
    }

    // ----- Print / preview -----------------------------------------------

    public async Task<IActionResult> Print(int? id, string? month, int? classId, int? familyId, string? studentRegNo, CancellationToken ct)
    {
        ViewData["Title"] = "Fee Invoice";
        IQueryable<FeeInvoice> query = db.FeeInvoices.AsNoTracking()
            .Include(i => i.Student).ThenInclude(s => s.Class)
            .Include(i => i.Bank)
            .Include(i => i.Lines);

        // With an id, the other filters are ignored and even a cancelled invoice can be printed.
        if (id is { } iid) query = query.Where(i => i.Id == iid);
        else
        {
            // Without an id, a valid month is required; otherwise the user goes back to the list.
            if (!TryMonth(month, out var m)) return RedirectToAction(nameof(Invoices));
            query = query.Where(i => i.Month == m && i.Status != InvoiceStatus.Cancelled);
            if (classId is { } c) query = query.Where(i => i.Student.ClassId == c);
            if (familyId is { } fid) query = query.Where(i => i.FamilyId == fid);
            if (!string.IsNullOrWhiteSpace(studentRegNo))
            {
                var reg = LMS.Application.Common.NumberSequence.Normalize(studentRegNo);
                query = query.Where(i => i.Student.RegistrationNo == reg);
            }
        }

        // By class, then name.
        var invoices = await query.OrderBy(i => i.Student.Class.SortOrder).ThenBy(i => i.Student.Name).Take(500).ToListAsync(ct);
        // No more than 500 invoices go to one print view. An empty result gives 404.
        return invoices.Count == 0 ? NotFound() : View(invoices);
    }

    // ----- Cancel ---------------------------------------------------------

    [HttpPost, HasPermission(Permissions.Fees.Manage)]
    public async Task<IActionResult> Cancel(int id, CancellationToken ct)
    {
        // Lookup by id; an unknown id gives 404.
        var inv = await db.FeeInvoices.FirstOrDefaultAsync(i => i.Id == id, ct);
        if (inv is null) return NotFound();
        // Any recorded payment blocks cancelling. The redirect keeps the list on the invoice's
        // month.
        if (inv.Paid > 0)
        {
            TempData["Error"] = "An invoice with payments cannot be cancelled.";
            return RedirectToAction(nameof(Invoices), new { month = inv.Month.ToString("yyyy-MM") });
        }
        // Only the status changes. The row and its number remain, so the number stays used, while
        // Generate may bill the student for that month again.
        inv.Status = InvoiceStatus.Cancelled;
        await db.SaveChangesAsync(ct);
        TempData["Success"] = $"Invoice {inv.InvoiceNo} cancelled.";
        return RedirectToAction(nameof(Invoices), new { month = inv.Month.ToString("yyyy-MM") });
    }

    // ----- Collect --------------------------------------------------------

    /// <summary>The counter: lists the open invoices of a chosen family or of a
    /// found student, so a payment can be taken against one of them.</summary>
    public async Task<IActionResult> Collect(string? q, int? familyId, CancellationToken ct)
    {
        ViewData["Title"] = "Collect Fees";
        var model = new CollectViewModel { Q = q, FamilyId = familyId };
        // The family dropdown is always filled, whichever search is shown.
        model.Families = await db.Families.AsNoTracking().OrderBy(f => f.Name)
            .Select(f => new SelectListItem(f.Name, f.Id.ToString())).ToListAsync(ct);

        // Open means Unpaid or Partial. This deferred query is reused by both search branches.
        var open = db.FeeInvoices.AsNoTracking()
            .Include(i => i.Student).ThenInclude(s => s.Class).Include(i => i.Lines)
            .Where(i => i.Status == InvoiceStatus.Unpaid || i.Status == InvoiceStatus.Partial);

        // A chosen family takes precedence over the text search.
        if (familyId is { } fid)
        {
            model.Family = await db.Families.AsNoTracking().FirstOrDefaultAsync(f => f.Id == fid, ct);
            model.OpenInvoices = await open.Where(i => i.Student.FamilyId == fid)
                .OrderBy(i => i.Student.Name).ThenBy(i => i.Month).ToListAsync(ct);
        }
        else if (!string.IsNullOrWhiteSpace(q))
        {
            // The normalized term is tried first as an open invoice number. If that fails, it is
            // tried as a registration no., or the trimmed raw text as part of a name. The first
            // student found is used.
            var term = LMS.Application.Common.NumberSequence.Normalize(q);
            var invoice = await open.FirstOrDefaultAsync(i => i.InvoiceNo == term, ct);
            model.Student = invoice?.Student
                ?? await db.Students.AsNoTracking().Include(s => s.Class)
                    .FirstOrDefaultAsync(s => s.RegistrationNo == term || s.Name.Contains(q.Trim()), ct);
            if (model.Student is null)
                TempData["Error"] = $"No student or open invoice matches \"{q}\".";
            else
                model.OpenInvoices = await open.Where(i => i.StudentId == model.Student.Id)
                    .OrderBy(i => i.Month).ToListAsync(ct);
        }
        return View(model);
    }

    [HttpPost, HasPermission(Permissions.Fees.Manage)]
    public async Task<IActionResult> Pay(PaymentInput input, CancellationToken ct)
    {
        var inv = await db.FeeInvoices.Include(i => i.Student).FirstOrDefaultAsync(i => i.Id == input.InvoiceId, ct);
        if (inv is null) return NotFound();
        // The return URL is always the Collect path plus a query string. A supplied ReturnQuery is
        // used only if it starts with '?' and has no "//"; otherwise the page searches by the
        // student's registration no.
        var back = Url.Action(nameof(Collect)) + (input.ReturnQuery is { } rq && rq.StartsWith('?') && !rq.Contains("//")
            ? rq : "?q=" + inv.Student.RegistrationNo);

        // Paid or cancelled invoices take no payment, and the message names the current status.
        if (inv.Status is not (InvoiceStatus.Unpaid or InvoiceStatus.Partial))
        { TempData["Error"] = $"Invoice {inv.InvoiceNo} is {inv.Status}."; return Redirect(back); }
        // Both a binding error and a non-positive amount give the same message.
        if (!ModelState.IsValid || input.Amount <= 0) { TempData["Error"] = "Enter a valid amount."; return Redirect(back); }
        // An undefined method value falls back to Cash.
        if (!Enum.IsDefined(input.Method)) input.Method = PaymentMethod.Cash;

        // A fine is added only on request, worked out by FeeCalculator for the payment date.
        var fine = input.IncludeFine ? LMS.Application.Fees.FeeCalculator.FineDue(inv, input.Date) : 0;
        var balance = LMS.Application.Fees.FeeCalculator.Balance(inv);
        // The payment is capped at balance plus fine. With a balance of 3000 and a fine of 200, at
        // most 3200 is accepted.
        if (input.Amount > balance + fine)
        { TempData["Error"] = $"Amount exceeds the outstanding {balance + fine:N0} (including fine {fine:N0})."; return Redirect(back); }

        // The fine is covered first. Paying 150 against a fine of 200 records 150 as fine; paying
        // 3200 records 200.
        var fineIncluded = Math.Min(fine, input.Amount);
        // ApplyPayment changes the tracked invoice in memory. Its error message is shown, and
        // nothing has been saved at that point.
        try { LMS.Application.Fees.FeeCalculator.ApplyPayment(inv, input.Amount, fineIncluded); }
        catch (InvalidOperationException ex) { TempData["Error"] = ex.Message; return Redirect(back); }

        // Receipt numbers, like invoice numbers, are unique across the whole school.
        var usedNos = await db.FeePayments.IgnoreQueryFilters().Where(p => p.SchoolId == SchoolId)
            .Select(p => p.ReceiptNo).ToListAsync(ct);
        var receiptNo = LMS.Application.Common.NumberSequence.Next("RCP-", usedNos, 6);

        // The ledger entry is saved first so that its generated Id can be stored on the payment.
        // That first save also stores the invoice changes made by ApplyPayment.
        var entry = await LMS.Application.Accounts.Ledger.PostAsync(db, LedgerSource.Fee, "Student Fees", input.Date,
            $"Fee {inv.Month:MMM yyyy} – {inv.Student.Name} ({inv.Student.RegistrationNo})",
            income: input.Amount, expense: 0, reference: receiptNo, ct: ct);
        await db.SaveChangesAsync(ct);

        var payment = new FeePayment
        {
            InvoiceId = inv.Id, Date = input.Date, Amount = input.Amount, FineIncluded = fineIncluded,
            Method = input.Method, Reference = string.IsNullOrWhiteSpace(input.Reference) ? null : input.Reference.Trim(),
            ReceiptNo = receiptNo, LedgerEntryId = entry.Id,
        };
        // The second save stores the payment and sets payment.Id, which TempData carries on to the
        // next page.
        db.FeePayments.Add(payment);
        await db.SaveChangesAsync(ct);

        TempData["Success"] = $"Received {input.Amount:N0} for {inv.Student.Name}, receipt {receiptNo}.";
        TempData["ReceiptId"] = payment.Id;

        return Redirect(back);
    }

    public async Task<IActionResult> Receipt(int id, CancellationToken ct)
    {
        ViewData["Title"] = "Fee Receipt";
        // Loads the payment with its invoice, student and class for the printed slip.
        var payment = await db.FeePayments.AsNoTracking()
            .Include(x => x.Invoice).ThenInclude(i => i.Student).ThenInclude(s => s.Class)
            .FirstOrDefaultAsync(x => x.Id == id, ct);
        return payment is null ? NotFound() : View(payment);
    }

    /// <summary>Look up past receipts — by receipt no., registration no. or name.</summary>
    public async Task<IActionResult> Receipts(string? q, CancellationToken ct)
    {
        ViewData["Title"] = "Fees Paid Slip";
        // The search text is echoed back into the view.
        ViewBag.Q = q;
        // An empty search shows an empty list without querying.
        if (string.IsNullOrWhiteSpace(q)) return View(new List<FeePayment>());

        // Receipt no. and registration no. must match the normalized term exactly. Names match the
        // trimmed raw text anywhere. Results are the newest 100.
        var term = LMS.Application.Common.NumberSequence.Normalize(q);
        var hits = await db.FeePayments.AsNoTracking()
            .Include(p => p.Invoice).ThenInclude(i => i.Student)
            .Where(p => p.ReceiptNo == term || p.Invoice.Student.RegistrationNo == term
                     || p.Invoice.Student.Name.Contains(q.Trim()))
            .OrderByDescending(p => p.Date).Take(100)
            .ToListAsync(ct);
        return View(hits);
    }

    // ----- Defaulters -----------------------------------------------------

    public async Task<IActionResult> Defaulters(int? classId, CancellationToken ct)
    {
        ViewData["Title"] = "Fees Defaulters";
        // Only Unpaid and Partial invoices count toward a defaulter's balance.
        var query = db.FeeInvoices.AsNoTracking()
            .Where(i => i.Status == InvoiceStatus.Unpaid || i.Status == InvoiceStatus.Partial);
        if (classId is { } c) query = query.Where(i => i.Student.ClassId == c);

        // One row per student. For example, open invoices of 3000 with 1000 paid and 2500 with
        // nothing paid give Balance 4500 and OpenInvoices 2. OldestDue is the earliest due date
        // among them. The guardian phone is used, falling back to the father's mobile, and rows
        // are sorted by largest balance.
        var rows = await query
            .GroupBy(i => new { i.StudentId, i.Student.Name, i.Student.RegistrationNo, ClassName = i.Student.Class.Name,
                                i.Student.GuardianPhone, FatherMobile = i.Student.Father.Mobile })
            .Select(g => new DefaulterRow
            {
                StudentId = g.Key.StudentId, Name = g.Key.Name, RegistrationNo = g.Key.RegistrationNo,
                ClassName = g.Key.ClassName, Phone = g.Key.GuardianPhone ?? g.Key.FatherMobile,
                OpenInvoices = g.Count(),
                Balance = g.Sum(i => i.Total - i.Paid),
                OldestDue = g.Min(i => i.DueDate),
            })
            .OrderByDescending(r => r.Balance)
            .ToListAsync(ct);

        return View(new DefaultersViewModel { ClassId = classId, Rows = rows, Classes = await ClassOptions(ct) });
    }

    // ----- Helpers --------------------------------------------------------

    private static bool TryMonth(string? value, out DateOnly month)
    {
        month = default;
        // The month string gets "-01" and is parsed with an invariant culture, so "2026-11" gives
        // 1 Nov 2026. A null value becomes "-01", which fails to parse.
        return DateOnly.TryParseExact(value + "-01", "yyyy-MM-dd",
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out month);
    }

    /// <summary>
    /// Classes are listed by SortOrder, then name, with the id as the option value.
    /// </summary>
    private async Task<List<SelectListItem>> ClassOptions(CancellationToken ct) =>
        await db.Classes.AsNoTracking().OrderBy(c => c.SortOrder).ThenBy(c => c.Name)
            .Select(c => new SelectListItem(c.Name, c.Id.ToString())).ToListAsync(ct);
}
