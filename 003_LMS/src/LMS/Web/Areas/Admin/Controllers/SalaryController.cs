/*
 * Records monthly salary payments for the current school's staff and pairs each slip with an entry
 * in the book. Index lists one month's slips. The GET Pay finds a staff member by id, number or
 * name and fills in the form. The POST Pay checks the month and any earlier payment, works out the
 * net amount, takes the next "SAL-" slip number, posts the book entry and then saves a slip that
 * points to it. Delete removes a slip together with its linked entry in one save. Months arrive as
 * "yyyy-MM" strings and TryMonth turns them into the first day of that month.
 */
using LMS.Application.Abstractions;
using LMS.Application.Accounts;
using LMS.Application.Common;
using LMS.Application.Fees;
using LMS.Domain.Authorization;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Authorization;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace LMS.Web.Areas.Admin.Controllers;

/// <summary>
/// Salary payments: one slip per staff member per month, each posted to the book.
/// </summary>
[Area("Admin")]
[HasPermission("Salary.View")]
public class SalaryController : Controller
{
    private readonly IAppDbContext _db;
    private readonly ICurrentUser _currentUser;

    public SalaryController(IAppDbContext db, ICurrentUser currentUser)
    {
        _db = db;
        _currentUser = currentUser;
    }

    /// <summary>
    /// Throws when the signed-in user has no school. It is read only when choosing a slip number.
    /// </summary>
    private int SchoolId => _currentUser.SchoolId ?? throw new InvalidOperationException("No school.");

    /// <summary>One month's register: basic, bonus, deduction, net paid.</summary>
    public async Task<IActionResult> Index(string? month, CancellationToken ct)
    {
        ViewData["Title"] = "Salary Register";
        // With no month given, the current month is used. If the string can't be parsed, no month
        // filter is applied and every slip is listed, while the page still shows the text as
        // entered.
        month ??= DateTime.Today.ToString("yyyy-MM");

        var query = _db.SalaryPayments.AsNoTracking().Include(s => s.Employee).AsQueryable();
        if (TryMonth(month, out var m))
        {
            query = query.Where(s => s.Month == m);
        }

        var vm = new SalaryListViewModel { Month = month };
        vm.Rows = await query.OrderBy(s => s.Employee.Name).ToListAsync(ct);

        return View(vm);
    }

    /// <summary>
    /// Find a staff member by number or name and key in their salary for the month.
    /// </summary>
    [HttpGet]
    public async Task<IActionResult> Pay(string? q, int? employeeId, CancellationToken ct)
    {
        ViewData["Title"] = "Pay Salary";
        var model = new PaySalaryViewModel { Q = q };

        Employee? emp = null;
        // An explicit employeeId takes priority over the search text.
        if (employeeId is { } pid)
        {
            emp = await _db.Employees.AsNoTracking().FirstOrDefaultAsync(x => x.Id == pid, ct);
        }
        else if (!string.IsNullOrWhiteSpace(q))
        {
            // The number is compared after NumberSequence.Normalize, and the name is a
            // contains-match on the trimmed text. At most 10 rows are fetched: one match is
            // selected, none sets an error, and several are shown for the user to pick from.
            var term = NumberSequence.Normalize(q);
            var exact = await _db.Employees.AsNoTracking()
                .Where(x => x.EmployeeNo == term || x.Name.Contains(q!.Trim()))
                .Take(10).ToListAsync(ct);

            if (exact.Count == 1)
            {
                emp = exact[0];
            }
            else if (exact.Count == 0)
            {
                TempData["Error"] = $"No employee matches \"{q}\".";
            }
            else
            {
                ViewBag.Matches = exact;
            }
        }

        if (emp is not null)
        {
            await FillEmployee(model, emp, ct);
        }

        return View(model);
    }

    /// <summary>Record the payment and post it to the book under "Staff Salaries".</summary>
    [HttpPost]
    [HasPermission("Salary.Manage")]
    public async Task<IActionResult> Pay(PaySalaryViewModel model, CancellationToken ct)
    {
        var emp = await _db.Employees.FirstOrDefaultAsync(x => x.Id == model.EmployeeId, ct);
        if (emp is null)
        {
            return NotFound();
        }

        // An unreadable month and a month already paid to this employee both fail validation,
        // which keeps each employee to one slip per month.
        if (!TryMonth(model.Month, out var month))
        {
            ModelState.AddModelError(nameof(model.Month), "Choose a salary month.");
        }
        else if (await _db.SalaryPayments.AnyAsync(s => s.EmployeeId == emp.Id && s.Month == month, ct))
        {
            ModelState.AddModelError(nameof(model.Month), $"{emp.Name} has already been paid for {month:MMMM yyyy}.");
        }

        // A payment method that isn't a defined enum value quietly falls back to Cash.
        if (!Enum.IsDefined(model.Method))
        {
            model.Method = PaymentMethod.Cash;
        }

        if (!ModelState.IsValid)
        {
            ViewData["Title"] = "Pay Salary";
            // keepInput stops the posted Basic from being replaced by the agreed salary when the
            // form is shown again.
            await FillEmployee(model, emp, ct, keepInput: true);
            return View(model);
        }

        var net = SalaryCalculator.Net(model.Basic, model.Bonus, model.Deduction);

        // Global query filters are bypassed so that rows they would hide still count as used
        // numbers, while the SchoolId condition keeps the numbering separate for each school.
        var existing = await _db.SalaryPayments.IgnoreQueryFilters()
            .Where(s => s.SchoolId == SchoolId).Select(s => s.SlipNo).ToListAsync(ct);
        var slipNo = NumberSequence.Next("SAL-", existing, 6);

        var entry = await Ledger.PostAsync(_db, LedgerSource.Salary, "Staff Salaries", model.Date,
            $"Salary {month:MMM yyyy} – {emp.Name} ({emp.EmployeeNo})",
            0m, net, slipNo, ct);

        // The book entry is saved on its own first, so its generated Id exists before the slip
        // refers to it.
        await _db.SaveChangesAsync(ct);

        var slip = new SalaryPayment
        {
            EmployeeId = emp.Id,
            Month = month,
            Date = model.Date,
            Basic = model.Basic,
            Bonus = model.Bonus,
            Deduction = model.Deduction,
            Net = net,
            Method = model.Method,
            Note = string.IsNullOrWhiteSpace(model.Note) ? null : model.Note.Trim(),
            SlipNo = slipNo,
            LedgerEntryId = entry.Id,
        };

        _db.SalaryPayments.Add(slip);
        await _db.SaveChangesAsync(ct);

        TempData["Success"] = $"Paid {net:N0} to {emp.Name} for {month:MMMM yyyy}, slip {slipNo}.";
        // The new slip's Id is passed across the redirect. The page then opens again for the same
        // employee with the default basic and an updated history.
        TempData["SlipId"] = slip.Id;
        return RedirectToAction(nameof(Pay), new { employeeId = emp.Id });
    }

    /// <summary>A single salary slip.</summary>
    public async Task<IActionResult> Slip(int id, CancellationToken ct)
    {
        ViewData["Title"] = "Salary Slip";

        var slip = await _db.SalaryPayments.AsNoTracking()
            .Include(s => s.Employee)
            .FirstOrDefaultAsync(x => x.Id == id, ct);

        return slip is null ? NotFound() : View(slip);
    }

    /// <summary>Remove a slip and its book entry.</summary>
    [HttpPost]
    [HasPermission("Salary.Manage")]
    public async Task<IActionResult> Delete(int id, CancellationToken ct)
    {
        var s = await _db.SalaryPayments.FirstOrDefaultAsync(x => x.Id == id, ct);
        if (s is null)
        {
            return NotFound();
        }

        // The book entry is removed only when the slip links to one and that entry still exists.
        // Both removals go out in the single save below.
        if (s.LedgerEntryId is { } lid)
        {
            var entry = await _db.LedgerEntries.FirstOrDefaultAsync(l => l.Id == lid, ct);
            if (entry is not null)
            {
                _db.LedgerEntries.Remove(entry);
            }
        }

        _db.SalaryPayments.Remove(s);
        await _db.SaveChangesAsync(ct);

        TempData["Success"] = $"Slip {s.SlipNo} reversed.";
        // Returns to the register for the month of the reversed slip.
        return RedirectToAction(nameof(Index), new { month = s.Month.ToString("yyyy-MM") });
    }

    private async Task FillEmployee(PaySalaryViewModel model, Employee e, CancellationToken ct, bool keepInput = false)
    {
        model.Employee = e;
        model.EmployeeId = e.Id;

        // A fresh month defaults to the employee's agreed salary.
        if (!keepInput)
        {
            model.Basic = e.MonthlySalary;
        }

        // The history shows this employee's last 12 slips, newest month first.
        model.History = await _db.SalaryPayments.AsNoTracking()
            .Where(s => s.EmployeeId == e.Id)
            .OrderByDescending(s => s.Month)
            .Take(12)
            .ToListAsync(ct);
    }

    private static bool TryMonth(string? value, out DateOnly month)
    {
        // "-01" is added and the format must match exactly, so a value such as "yyyy-MM" becomes
        // the first of that month. A null value or any other shape, including a full date, returns
        // false.
        return DateOnly.TryParseExact(value + "-01", "yyyy-MM-dd",
            System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out month);
    }
}
