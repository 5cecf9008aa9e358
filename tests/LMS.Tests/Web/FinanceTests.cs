/*
 * Exercises fees, accounts and salary through the admin HTTP endpoints, then reads the database
 * through web.QueryAsync to check what was stored. Forms are posted as field dictionaries. Results
 * are checked in the HTML of the followed page and in fee invoice, ledger entry and salary payment
 * rows. Those rows are read with IgnoreQueryFilters, so rows marked IsDeleted are still found.
 * Amounts are compared in the "N0" format the pages print, and each test makes its own class,
 * student or employee with distinct names and numbers so it can find its own rows.
 */
using System.Net;
using System.Text.RegularExpressions;
using LMS.Domain.Enums;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace LMS.Tests.Web;

/// <summary>Fees, accounts and salary through the admin pages.</summary>
[Collection("web")]
public sealed class FinanceTests(WebApp web)
{
    /// <summary>
    /// Formats an amount with group separators and no decimals in the current culture; under an
    /// English culture, 4300 becomes "4,300".
    /// </summary>
    private static string N(decimal amount) => amount.ToString("N0");
    /// <summary>
    /// The April 2030 label in the current culture's full month name and year, matched against the
    /// salary messages.
    /// </summary>
    private static readonly string April = new DateOnly(2030, 4, 1).ToString("MMMM yyyy");

    /// <summary>
    /// Posts a fee run for one whole class in "class" mode, with no late fine, arrears carried
    /// forward, and the due date on the 10th (month "2030-01" gives "2030-01-10"); a null bankId is
    /// sent as an empty BankId.
    /// </summary>
    private static Task<HttpResponseMessage> Generate(HttpClient c, int classId, string month, int? bankId = null) =>
        WebApp.PostAsync(c, "/Admin/Fees/Generate", new()
        {
            ["Month"] = month, ["DueDate"] = month + "-10", ["LateFine"] = "0", ["CarryForward"] = "true",
            ["Mode"] = "class", ["ClassId"] = classId.ToString(), ["BankId"] = bankId?.ToString() ?? "",
        });

    [Fact]
    public async Task Particulars_are_added_for_a_class_and_removed()
    {
        var c = await web.SignedInAsync();
        var cls = await WebApp.CreateClassAsync(c, "I9 Particulars", 1000);
        Assert.Contains("Fees Particulars", await WebApp.PageAsync(c, "/Admin/Fees/Particulars"));

        var html = await WebApp.PostAndFollowAsync(c, "/Admin/Fees/AddParticular", new()
            { ["Input.Name"] = "I9 Lab fee", ["Input.Amount"] = "250", ["Input.Month"] = "2030-06", ["Input.ClassId"] = cls.ToString() });
        Assert.Contains("I9 Lab fee", html);
        Assert.Contains(new DateOnly(2030, 6, 1).ToString("MMM yyyy"), html);

        // Two faults are sent at once, month 13 and an unknown registration number; the form comes
        // back with status 200 instead of a redirect, and both messages appear on it.
        var bad = await WebApp.PostAsync(c, "/Admin/Fees/AddParticular", new()
            { ["Input.Name"] = "I9 Bad", ["Input.Amount"] = "1", ["Input.Month"] = "2030-13", ["Input.StudentRegNo"] = "I9-NONE" });
        var badHtml = await bad.Content.ReadAsStringAsync();
        Assert.Equal(HttpStatusCode.OK, bad.StatusCode);
        Assert.Contains("Month must be like 2026-11.", badHtml);
        Assert.Contains("No student with registration no.", badHtml);

        // The particular is looked up by its name, and SingleAsync throws if that name matches
        // more than one row.
        var id = await web.QueryAsync(db => db.FeeParticulars.IgnoreQueryFilters().Where(p => p.Name == "I9 Lab fee").Select(p => p.Id).SingleAsync());
        html = await WebApp.PostAndFollowAsync(c, $"/Admin/Fees/DeleteParticular/{id}", []);
        Assert.Contains("removed", html);
        // After the delete, no row with this id may still be not deleted; the query ignores
        // filters, so a row kept with IsDeleted set passes the check.
        Assert.False(await web.QueryAsync(db => db.FeeParticulars.IgnoreQueryFilters().AnyAsync(p => p.Id == id && !p.IsDeleted)));
    }

    [Fact]
    public async Task Generate_totals_invoices_carries_arrears_and_never_bills_a_month_twice()
    {
        var c = await web.SignedInAsync();
        // The fees root redirects to the invoice list.
        Assert.Equal("/Admin/Fees/Invoices", (await c.GetAsync("/Admin/Fees")).Headers.Location!.OriginalString);
        var cls = await WebApp.CreateClassAsync(c, "I9 Generate", 2000);
        var student = await WebApp.CreateStudentAsync(c, cls, "I9 Ayesha", "I9-GEN1");
        await WebApp.PostAsync(c, "/Admin/Fees/AddParticular", new()
            { ["Input.Name"] = "I9 Exam fee", ["Input.Amount"] = "300", ["Input.Month"] = "2030-01", ["Input.ClassId"] = cls.ToString() });
        Assert.Contains("Generate Fees Invoice", await WebApp.PageAsync(c, "/Admin/Fees/Generate"));

        // January: tuition 2000 + exam fee 300, printed straight after.
        var print = await WebApp.FollowAsync(c, await Generate(c, cls, "2030-01"));
        Assert.Contains("I9 Exam fee", print);
        Assert.Contains(N(2300), print);

        // A second run for the same month bills nobody.
        var again = await WebApp.FollowAsync(c, await Generate(c, cls, "2030-01"));
        Assert.Contains("0 invoice(s) generated", again);
        Assert.Contains("1 student(s) already had one.", again);

        // February carries January's unpaid 2300 forward: 2000 + 2300 = 4300, printed with the school's bank.
        await WebApp.PostAsync(c, "/Admin/Settings/AddBank", new() { ["Input.Name"] = "I9 Bank", ["Input.AccountNumber"] = "I9-ACC-77" });
        // The bank's id is read back by its account number, because adding the bank only returns a
        // redirect.
        var bank = await web.QueryAsync(db => db.Banks.IgnoreQueryFilters().Where(b => b.AccountNumber == "I9-ACC-77").Select(b => b.Id).FirstAsync());
        print = await WebApp.FollowAsync(c, await Generate(c, cls, "2030-02", bank));
        Assert.Contains("I9-ACC-77", print);
        Assert.Contains("Previous balance", print);
        Assert.Contains(N(4300), print);
        // Ordering by Month puts January at index 0 and February at index 1 for the checks below.
        var invoices = await web.QueryAsync(db => db.FeeInvoices.IgnoreQueryFilters().Where(i => i.StudentId == student).OrderBy(i => i.Month).ToListAsync());
        // January's invoice is marked CarriedForward once its 2300 moves into February, and
        // February's invoice is the one left Unpaid.
        Assert.Equal([InvoiceStatus.CarriedForward, InvoiceStatus.Unpaid], invoices.Select(i => i.Status));
        Assert.Equal([2300m, 4300m], invoices.Select(i => i.Total));
        Assert.Equal(2300m, invoices[1].Arrears);

        // With month, class and search filters set, only February's invoice is listed, which shows
        // the month filter leaves out January.
        var list = await WebApp.PageAsync(c, $"/Admin/Fees/Invoices?month=2030-02&classId={cls}&q=I9-GEN1");
        Assert.Contains(invoices[1].InvoiceNo, list);
        Assert.DoesNotContain(invoices[0].InvoiceNo, list);
        // A carried-forward invoice can still be opened for printing.
        Assert.Equal(HttpStatusCode.OK, (await c.GetAsync($"/Admin/Fees/Print/{invoices[0].Id}")).StatusCode);

        // February's invoice has no payments, so cancelling it succeeds; the payment test below
        // shows the opposite case.
        var cancelled = await WebApp.PostAndFollowAsync(c, $"/Admin/Fees/Cancel/{invoices[1].Id}", []);
        Assert.Contains($"Invoice {invoices[1].InvoiceNo} cancelled.", cancelled);
        Assert.Equal(InvoiceStatus.Cancelled, await web.QueryAsync(db => db.FeeInvoices.IgnoreQueryFilters().Where(i => i.Id == invoices[1].Id).Select(i => i.Status).SingleAsync()));
    }

    [Fact]
    public async Task Partial_payment_posts_to_the_ledger_prints_a_receipt_and_more_than_due_is_refused()
    {
        var c = await web.SignedInAsync();
        var cls = await WebApp.CreateClassAsync(c, "I9 Collect", 3000);
        await WebApp.CreateStudentAsync(c, cls, "I9 Bilal", "I9-COL1");
        await Generate(c, cls, "2030-03");
        // The class has one student and one run, so SingleAsync finds exactly one invoice for this
        // registration number.
        var invoice = await web.QueryAsync(db => db.FeeInvoices.IgnoreQueryFilters().SingleAsync(i => i.Student.RegistrationNo == "I9-COL1"));

        var counter = await WebApp.PageAsync(c, "/Admin/Fees/Collect?q=I9-COL1");
        Assert.Contains(invoice.InvoiceNo, counter);
        Assert.Contains(N(3000), counter);

        // Builds the payment form so the two attempts differ only in amount, with the counter's
        // search string passed along as ReturnQuery.
        Dictionary<string, string> Payment(string amount) => new()
            { ["InvoiceId"] = invoice.Id.ToString(), ["Amount"] = amount, ["Date"] = "2030-03-05", ["Method"] = "Cash", ["ReturnQuery"] = "?q=I9-COL1" };
        var html = await WebApp.PostAndFollowAsync(c, "/Admin/Fees/Pay", Payment("1200"));
        Assert.Contains($"Received {N(1200)} for I9 Bilal", html);
        // The receipt id is taken from the first receipt link on the confirmation page.
        var receiptId = Regex.Match(html, @"/Admin/Fees/Receipt/(\d+)").Groups[1].Value;
        var receipt = await WebApp.PageAsync(c, $"/Admin/Fees/Receipt/{receiptId}");
        Assert.Contains(N(1200), receipt);
        Assert.Contains(N(1800), receipt);   // remaining balance

        // After 1200 of 3000 is paid, 1800 is outstanding, so 1801 is one more than due and is
        // refused.
        html = await WebApp.PostAndFollowAsync(c, "/Admin/Fees/Pay", Payment("1801"));
        Assert.Contains($"Amount exceeds the outstanding {N(1800)}", html);

        var saved = await web.QueryAsync(db => db.FeeInvoices.IgnoreQueryFilters().Include(i => i.Payments).SingleAsync(i => i.Id == invoice.Id));
        // The refused payment stores nothing: paid stays 1200 and the status is Partial.
        Assert.Equal((1200m, InvoiceStatus.Partial), (saved.Paid, saved.Status));
        var payment = Assert.Single(saved.Payments);
        // The payment points to its ledger entry, which must be income of 1200 under "Student
        // Fees", with Fee as its source and the receipt number as its reference.
        var entry = await web.QueryAsync(db => db.LedgerEntries.IgnoreQueryFilters().Include(e => e.AccountHead).SingleAsync(e => e.Id == payment.LedgerEntryId));
        Assert.Equal(("Student Fees", 1200m, LedgerSource.Fee, payment.ReceiptNo), (entry.AccountHead.Name, entry.Income, entry.Source, entry.Reference));
        // A ledger entry posted by a fee payment is refused by the accounts delete.
        html = await WebApp.PostAndFollowAsync(c, $"/Admin/Accounts/DeleteEntry/{entry.Id}", new() { ["returnTo"] = "Statement" });
        Assert.Contains("cannot be deleted here", html);

        Assert.Contains(payment.ReceiptNo, await WebApp.PageAsync(c, "/Admin/Fees/Receipts?q=I9-COL1"));
        // An invoice that has received a payment cannot be cancelled, unlike the unpaid one in the
        // previous test.
        var cancel = await WebApp.PostAndFollowAsync(c, $"/Admin/Fees/Cancel/{invoice.Id}", []);
        Assert.Contains("An invoice with payments cannot be cancelled.", cancel);
    }

    [Fact]
    public async Task Defaulters_show_each_students_open_balance()
    {
        var c = await web.SignedInAsync();
        var cls = await WebApp.CreateClassAsync(c, "I9 Defaulters", 1500);
        await WebApp.CreateStudentAsync(c, cls, "I9 Danish", "I9-DEF1");
        // One student with one unpaid 1500 invoice gives one defaulter owing 1500.
        await Generate(c, cls, "2030-05");

        var html = await WebApp.PageAsync(c, $"/Admin/Fees/Defaulters?classId={cls}");
        Assert.Contains("I9 Danish", html);
        Assert.Contains("1 defaulter(s)", html);
        Assert.Contains(N(1500), html);
    }

    [Fact]
    public async Task Chart_of_accounts_adds_renames_and_deletes_heads_but_keeps_system_heads()
    {
        var c = await web.SignedInAsync();
        // "Staff Salaries" is listed before this test adds any head.
        Assert.Contains("Staff Salaries", await WebApp.PageAsync(c, "/Admin/Accounts/Heads"));

        await WebApp.PostAndFollowAsync(c, "/Admin/Accounts/SaveHead", new() { ["Input.Name"] = "I9 Transport", ["Input.Type"] = "Income" });
        var id = await web.QueryAsync(db => db.AccountHeads.IgnoreQueryFilters().Where(h => h.Name == "I9 Transport").Select(h => h.Id).SingleAsync());
        // The same name with spaces around it and a different type is still refused as a
        // duplicate.
        var dup = await WebApp.PostAsync(c, "/Admin/Accounts/SaveHead", new() { ["Input.Name"] = " I9 Transport ", ["Input.Type"] = "Expense" });
        Assert.Contains("A head with this name already exists.", await dup.Content.ReadAsStringAsync());
        // Saving with Input.Id renames the existing head to "I9 Van" instead of adding another.
        var html = await WebApp.PostAndFollowAsync(c, "/Admin/Accounts/SaveHead", new() { ["Input.Id"] = id.ToString(), ["Input.Name"] = "I9 Van", ["Input.Type"] = "Income" });
        // The quotation marks in the message are HTML-encoded in the page.
        Assert.Contains("Head &quot;I9 Van&quot; saved.", html);

        // Built-in heads exist for each school, so the lookup is limited to the test app's school.
        var system = await web.QueryAsync(db => db.AccountHeads.IgnoreQueryFilters().Where(h => h.SchoolId == web.SchoolId && h.Name == "Student Fees").Select(h => h.Id).FirstAsync());
        html = await WebApp.PostAndFollowAsync(c, $"/Admin/Accounts/DeleteHead/{system}", []);
        Assert.Contains("Built-in heads cannot be deleted.", html);

        html = await WebApp.PostAndFollowAsync(c, $"/Admin/Accounts/DeleteHead/{id}", []);
        Assert.Contains("Head &quot;I9 Van&quot; deleted.", html);
    }

    [Fact]
    public async Task Income_and_expense_entries_give_the_statement_its_running_balance()
    {
        var c = await web.SignedInAsync();
        Assert.Equal("/Admin/Accounts/Statement", (await c.GetAsync("/Admin/Accounts")).Headers.Location!.OriginalString);
        Assert.Contains("Add Income", await WebApp.PageAsync(c, "/Admin/Accounts/Income"));
        Assert.Contains("Add Expense", await WebApp.PageAsync(c, "/Admin/Accounts/Expense"));
        // Maps each of the two built-in heads used below from its name to its id.
        var heads = await web.QueryAsync(db => db.AccountHeads.IgnoreQueryFilters().Where(h => h.SchoolId == web.SchoolId && (h.Name == "Other Income" || h.Name == "Rent")).ToDictionaryAsync(h => h.Name, h => h.Id));

        Task<HttpResponseMessage> Add(string type, string head, string date, string amount) =>
            WebApp.PostAsync(c, "/Admin/Accounts/AddEntry", new()
            { ["Type"] = type, ["AccountHeadId"] = heads[head].ToString(), ["Date"] = date, ["Amount"] = amount, ["Description"] = "I9 entry" });
        // All entries are dated March 1991, the range the statement below is read for.
        Assert.Contains($"Income of {N(5000)} recorded.", await WebApp.FollowAsync(c, await Add("Income", "Other Income", "1991-03-05", "5000")));
        await Add("Expense", "Rent", "1991-03-06", "1200");
        await Add("Income", "Other Income", "1991-03-07", "300");
        // An expense posted under an income head is refused, so its 10 never reaches the
        // statement.
        var wrong = await Add("Expense", "Other Income", "1991-03-08", "10");
        Assert.Contains("Choose an expense head.", await wrong.Content.ReadAsStringAsync());

        var html = await WebApp.PageAsync(c, "/Admin/Accounts/Statement?from=1991-03-01&to=1991-03-31");
        // Takes the text of the last right-aligned cell before each row end, which holds the
        // running balance.
        var balances = Regex.Matches(html, @"<td class=""text-end"">([^<]+)</td>\s*</tr>").Select(m => m.Groups[1].Value);
        // 5000 income, then 5000 − 1200 = 3800, then 3800 + 300 = 4100.
        Assert.Equal([N(5000), N(3800), N(4100)], balances);
        // The closing balance must equal the last running balance, 4100.
        Assert.Matches($@"id=""closing-balance"">[^<]* {Regex.Escape(N(4100))}<", html);

        // The three entries share their description, so this finds them all; unlike the fee entry,
        // each of them can be deleted through the page.
        var ids = await web.QueryAsync(db => db.LedgerEntries.IgnoreQueryFilters().Where(e => e.Description == "I9 entry").Select(e => e.Id).ToListAsync());
        foreach (var id in ids)
            Assert.Contains("Entry deleted.", await WebApp.PostAndFollowAsync(c, $"/Admin/Accounts/DeleteEntry/{id}", new() { ["returnTo"] = "Income" }));
    }

    [Fact]
    public async Task Salary_is_paid_once_a_month_posted_to_the_ledger_and_reversed()
    {
        var c = await web.SignedInAsync();
        await WebApp.CreateEmployeeAsync(c, "I9 Imran", "I9-EMP1", new() { ["JoiningDate"] = "2029-01-01", ["MonthlySalary"] = "40000" });
        var pay = await WebApp.PageAsync(c, "/Admin/Salary/Pay?q=I9-EMP1");
        Assert.Contains("I9 Imran", pay);
        Assert.Contains("value=\"40000", pay);
        // The employee id is read from the pay form's EmployeeId field.
        var employeeId = Regex.Match(pay, @"name=""EmployeeId"" value=""(\d+)""").Groups[1].Value;

        // Net pay is 40000 basic + 5000 bonus − 2000 deduction = 43000.
        Dictionary<string, string> Slip() => new()
        {
            ["EmployeeId"] = employeeId, ["Month"] = "2030-04", ["Date"] = "2030-04-30", ["Basic"] = "40000",
            ["Bonus"] = "5000", ["Deduction"] = "2000", ["Method"] = "Bank",
        };
        var html = await WebApp.PostAndFollowAsync(c, "/Admin/Salary/Pay", Slip());
        Assert.Contains($"Paid {N(43000)} to I9 Imran for {April}", html);
        var slipId = Regex.Match(html, @"/Admin/Salary/Slip/(\d+)").Groups[1].Value;
        Assert.Contains(N(43000), await WebApp.PageAsync(c, $"/Admin/Salary/Slip/{slipId}"));
        Assert.Contains("I9 Imran", await WebApp.PageAsync(c, "/Admin/Salary?month=2030-04"));

        // The same employee and month a second time is refused, and the form is shown again with
        // the message.
        var again = await WebApp.PostAsync(c, "/Admin/Salary/Pay", Slip());
        Assert.Contains($"I9 Imran has already been paid for {April}.", await again.Content.ReadAsStringAsync());

        var slip = await web.QueryAsync(db => db.SalaryPayments.IgnoreQueryFilters().SingleAsync(s => s.Id == int.Parse(slipId)));
        var entry = await web.QueryAsync(db => db.LedgerEntries.IgnoreQueryFilters().Include(e => e.AccountHead).SingleAsync(e => e.Id == slip.LedgerEntryId));
        // The slip is posted as an expense of 43000 under "Staff Salaries", with Salary as its
        // source.
        Assert.Equal(("Staff Salaries", 43000m, LedgerSource.Salary), (entry.AccountHead.Name, entry.Expense, entry.Source));

        // Reversing the slip also leaves its ledger entry deleted, as the next line checks.
        Assert.Contains($"Slip {slip.SlipNo} reversed.", await WebApp.PostAndFollowAsync(c, $"/Admin/Salary/Delete/{slipId}", []));
        Assert.False(await web.QueryAsync(db => db.LedgerEntries.IgnoreQueryFilters().AnyAsync(e => e.Id == slip.LedgerEntryId && !e.IsDeleted)));
    }
}
