/*
 * Serves the admin pages for account heads, manual income and expense entries, and a dated
 * statement of account, all through one injected IAppDbContext. Heads, Income and Expense build
 * their view models with HeadsModel and EntryModel. The matching POST actions reuse those builders
 * to redisplay a form with its errors, and redirect once a save succeeds. The statement sums
 * earlier lines into an opening balance and then carries a running balance through the period.
 * Actions that change data carry HasPermission("Accounts.Manage") on top of the class-level
 * "Accounts.View".
 */
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

/// <summary>
/// Chart of accounts (income / expense heads), the dated income &
/// expense ledger, and the school-wide account statement.
/// </summary>
[Area("Admin")]
[HasPermission("Accounts.View")]
public class AccountsController : Controller
{
    private readonly IAppDbContext _db;

    public AccountsController(IAppDbContext db) => _db = db;

    public IActionResult Index() => RedirectToAction(nameof(Statement));

    // ----------------- Chart of accounts ------------------------

    public async Task<IActionResult> Heads(CancellationToken ct)
    {
        // A fresh HeadInput gives a blank add form under the list.
        var model = await HeadsModel(new HeadInput(), ct);
        return View(model);
    }

    [HttpPost, HasPermission("Accounts.Manage")]
    public async Task<IActionResult> SaveHead([Bind(Prefix = "Input")] HeadInput input, CancellationToken ct)
    {
        // A null name becomes empty, and the duplicate check and the saved name both use the
        // trimmed value.
        var name = input.Name?.Trim() ?? string.Empty;
        if (!Enum.IsDefined(input.Type))
            ModelState.AddModelError("Input.Type", "Choose a type.");
        // Excluding the head's own Id lets an edit keep its current name. For a new head Id is
        // null, so every existing head is compared.
        if (await _db.AccountHeads.AnyAsync(h => h.Name == name && h.Id != input.Id, ct))
            ModelState.AddModelError("Input.Name", "A head with this name already exists.");

        if (!ModelState.IsValid)
        {
            // Rebuilding with the submitted input keeps the user's values and shows the model
            // errors on the same page.
            var bad = await HeadsModel(input, ct);
            return View("Heads", bad);
        }

        AccountHead head;
        // A posted Id means edit, and an Id with no matching row throws instead of creating a
        // head.
        if (input.Id is int id)
        {
            head = await _db.AccountHeads.FirstOrDefaultAsync(h => h.Id == id, ct)
                   ?? throw new KeyNotFoundException();
            // A school can rename a built-in head but not change its type
            if (head.IsSystem) input.Type = head.Type;
        }
        else
        {
            // The assignment inside Add lets both branches share the same head variable for the
            // updates below.
            _db.AccountHeads.Add(head = new AccountHead());
        }
        head.Name = name;
        head.Type = input.Type;

        await _db.SaveChangesAsync(ct);
        TempData["Success"] = $"Head \"{head.Name}\" saved.";
        return RedirectToAction(nameof(Heads));
    }

    [HttpPost, HasPermission("Accounts.Manage")]
    public async Task<IActionResult> DeleteHead(int id, CancellationToken ct)
    {
        var head = await _db.AccountHeads.FirstOrDefaultAsync(h => h.Id == id, ct);
        if (head is null) return NotFound();

        // Refusals are reported through TempData and still redirect, so the user stays on the
        // Heads page.
        if (head.IsSystem)
        {
            TempData["Error"] = "Built-in heads cannot be deleted.";
        }
        else if (await _db.LedgerEntries.AnyAsync(e => e.AccountHeadId == id, ct))
        {
            TempData["Error"] = $"\"{head.Name}\" has entries in the statement and cannot be deleted.";
        }
        else
        {
            _db.AccountHeads.Remove(head);
            await _db.SaveChangesAsync(ct);
            TempData["Success"] = $"Head \"{head.Name}\" deleted.";
        }
        return RedirectToAction(nameof(Heads));
    }

    private async Task<HeadsViewModel> HeadsModel(HeadInput input, CancellationToken ct)
    {
        ViewData["Title"] = "Chart Of Account";

        // How much every head is being used, across formal fees plus any
        // other income/expense lines.
        var usage = await _db.LedgerEntries
            .GroupBy(e => e.AccountHeadId)
            .Select(g => new { g.Key, Count = g.Count(), Total = g.Sum(e => e.Income + e.Expense) })
            .ToListAsync(ct);

        // Heads sort by the Type enum value first, then alphabetically within each type.
        return new HeadsViewModel
        {
            Heads = await _db.AccountHeads.AsNoTracking()
                .OrderBy(h => h.Type).ThenBy(h => h.Name).ToListAsync(ct),
            UsageCount = usage.ToDictionary(x => x.Key, x => x.Count),
            UsageTotal = usage.ToDictionary(x => x.Key, x => x.Total),
            Input = input,
        };
    }

    // ----------------- Income / Expense entry -------------------

    public async Task<IActionResult> Income(CancellationToken ct)
    {
        // Income and Expense share the Entry view, and EntryModel sets the type and title.
        var model = await EntryModel(new LedgerInput(), AccountType.Income, ct);
        return View("Entry", model);
    }

    public async Task<IActionResult> Expense(CancellationToken ct)
    {
        var model = await EntryModel(new LedgerInput(), AccountType.Expense, ct);
        return View("Entry", model);
    }

    [HttpPost, HasPermission("Accounts.Manage")]
    public async Task<IActionResult> AddEntry(LedgerInput input, CancellationToken ct)
    {
        // An undefined type is rejected with 400 before any lookup, because the form cannot be
        // rebuilt without a type.
        if (!Enum.IsDefined(input.Type)) return BadRequest();

        // The head must exist and match the posted type, so an expense head posted as Income is
        // treated as not chosen.
        var head = input.AccountHeadId is int hid
            ? await _db.AccountHeads.FirstOrDefaultAsync(h => h.Id == hid && h.Type == input.Type, ct)
            : null;
        if (head is null)
            ModelState.AddModelError(nameof(input.AccountHeadId),
                $"Choose an {input.Type.ToString().ToLower()} head.");

        if (!ModelState.IsValid)
        {
            var bad = await EntryModel(input, input.Type, ct);
            return View("Entry", bad);
        }

        // Here head is non-null because a null head added a model error above. The amount goes
        // into one column only: an Income of 1200 stores Income 1200 and Expense 0. A blank
        // reference is stored as null, and Source Manual is what later lets DeleteEntry remove the
        // line.
        _db.LedgerEntries.Add(new LedgerEntry
        {
            Date = input.Date,
            AccountHeadId = head!.Id,
            Description = input.Description.Trim(),
            Income = input.Type == AccountType.Income ? input.Amount : 0m,
            Expense = input.Type == AccountType.Expense ? input.Amount : 0m,
            Reference = string.IsNullOrWhiteSpace(input.Reference) ? null : input.Reference.Trim(),
            Source = LedgerSource.Manual,
        });
        await _db.SaveChangesAsync(ct);

        // N0 prints the amount rounded to a whole number with group separators, following the
        // current culture.
        TempData["Success"] = $"{input.Type} of {input.Amount:N0} recorded.";
        return RedirectToAction(input.Type == AccountType.Income ? nameof(Income) : nameof(Expense));
    }

    [HttpPost, HasPermission("Accounts.Manage")]
    public async Task<IActionResult> DeleteEntry(int id, string returnTo, CancellationToken ct)
    {
        var row = await _db.LedgerEntries.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (row is null) return NotFound();
        // Fees and salary lines are managed from their own modules so the
        // books stay in step.
        if (row.Source != LedgerSource.Manual)
        {
            TempData["Error"] = "This line was posted by the Fees/Salary module and cannot be deleted here.";
        }
        else
        {
            _db.LedgerEntries.Remove(row);
            await _db.SaveChangesAsync(ct);
            TempData["Success"] = "Entry deleted.";
        }
        // returnTo is followed only when it names Income or Expense. Any other value, including
        // null, goes to Statement.
        return returnTo is nameof(Income) or nameof(Expense)
            ? RedirectToAction(returnTo)
            : RedirectToAction(nameof(Statement));
    }

    /// <summary>
    /// Fills and returns the same input object, forcing its Type to the requested type whatever was
    /// posted.
    /// </summary>
    private async Task<LedgerInput> EntryModel(LedgerInput input, AccountType type, CancellationToken ct)
    {
        ViewData["Title"] = type == AccountType.Income ? "Add Income" : "Add Expense";
        input.Type = type;

        input.Heads = await _db.AccountHeads.AsNoTracking()
            .Where(h => h.Type == type)
            .OrderBy(h => h.Name)
            .Select(h => new SelectListItem(h.Name, h.Id.ToString()))
            .ToListAsync(ct);

        // Lines are chosen by which column is positive, not by head type, so zero-amount lines
        // appear in neither list. The 15 newest are taken, ordered by date and then Id.
        input.Recent = await _db.LedgerEntries.AsNoTracking()
            .Include(e => e.AccountHead)
            .Where(e => type == AccountType.Income ? e.Income > 0 : e.Expense > 0)
            .OrderByDescending(e => e.Date).ThenByDescending(e => e.Id)
            .Take(15)
            .ToListAsync(ct);

        // DateTime.Today is the server's local date.
        var today = DateOnly.FromDateTime(DateTime.Today);
        var monthStart = new DateOnly(today.Year, today.Month, 1);

        // "Income & expense month wise" — this month's totals for the side.
        var month = _db.LedgerEntries.AsNoTracking()
            .Where(e => e.Date >= monthStart && (type == AccountType.Income ? e.Income > 0 : e.Expense > 0));
        input.MonthCount = await month.CountAsync(ct);
        input.MonthTotal = await month.SumAsync(
            e => type == AccountType.Income ? e.Income : e.Expense, ct);
        // Today's total narrows the month query to lines dated exactly today.
        input.TodayTotal = await month
            .Where(e => e.Date == today)
            .SumAsync(e => type == AccountType.Income ? e.Income : e.Expense, ct);
        return input;
    }

    // ----------------- Statement of account ---------------------

    public async Task<IActionResult> Statement(
        DateOnly? from, DateOnly? to, int? headId, CancellationToken ct)
    {
        ViewData["Title"] = "Account Statement";

        var today = DateOnly.FromDateTime(DateTime.Today);
        // With no dates given, the period runs from the first of this month to today. A from after
        // to is swapped rather than rejected.
        var f = from ?? new DateOnly(today.Year, today.Month, 1);
        var t = to ?? today;
        if (t < f) (f, t) = (t, f);

        var baseQ = _db.LedgerEntries.AsNoTracking();
        // The head filter applies to both the opening balance and the period lines.
        if (headId is int hid) baseQ = baseQ.Where(e => e.AccountHeadId == hid);

        // Opening balance = everything before the period, using the common
        // Balance = Income − Expense convention.
        var opening = await baseQ.Where(e => e.Date < f)
            .SumAsync(e => e.Income - e.Expense, ct);

        var lines = await baseQ.Include(e => e.AccountHead)
            .Where(e => e.Date >= f && e.Date <= t)
            .OrderBy(e => e.Date).ThenBy(e => e.Id)
            .ToListAsync(ct);

        // ToList runs the Select in date order, so each Balance includes every earlier line. With
        // an opening of 1000, an income of 500 and then an expense of 300, the balances read 1500
        // and 1200.
        var running = opening;
        var rows = lines.Select(e => new StatementRow
        {
            Id = e.Id,
            Date = e.Date,
            Head = e.AccountHead.Name,
            Description = e.Description,
            Income = e.Income,
            Expense = e.Expense,
            Reference = e.Reference,
            Source = e.Source,
            Balance = running += e.Income - e.Expense,
        }).ToList();

        // The totals cover only the period lines, so the closing balance equals OpeningBalance
        // plus TotalIncome minus TotalExpense. The head filter list labels each head with its
        // type.
        var model = new StatementViewModel
        {
            From = f,
            To = t,
            HeadId = headId,
            OpeningBalance = opening,
            Rows = rows,
            TotalIncome = lines.Sum(e => e.Income),
            TotalExpense = lines.Sum(e => e.Expense),
            Heads = await _db.AccountHeads.AsNoTracking()
                .OrderBy(x => x.Type).ThenBy(x => x.Name)
                .Select(x => new SelectListItem($"{x.Name} ({x.Type})", x.Id.ToString()))
                .ToListAsync(ct),
        };
        return View(model);
    }
}
