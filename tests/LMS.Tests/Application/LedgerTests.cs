/*
 * Runs the ledger against a SQLite file. It saves a school, provisions the default heads twice to
 * show the second run adds nothing, then posts a fee receipt to the Fees system head. PostAsync
 * only stages the entry, and the following SaveChangesAsync writes it.
 */
using LMS.Application.Accounts;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Infrastructure.Persistence;
using LMS.Tests.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace LMS.Tests.Application;

public class LedgerTests
{
    [Fact]
    public async Task Postings_go_to_the_provisioned_system_head_and_a_missing_head_is_refused()
    {
        using var file = new SqliteDb();
        using var db = file.Open(new TestUser(1));
        db.Schools.Add(new School { Name = "One" });
        await db.SaveChangesAsync();
        await SchoolProvisioner.EnsureDefaultsAsync(db, 1, CancellationToken.None);
        await SchoolProvisioner.EnsureDefaultsAsync(db, 1, CancellationToken.None); // a second run adds nothing
        Assert.Equal(SystemHeads.Defaults(1).Count(), await db.AccountHeads.CountAsync());

        // Income 1200 and expense 0 should land on the Fees head with reference R-1.
        var entry = await Ledger.PostAsync(db, LedgerSource.Fee, SystemHeads.Fees, new DateOnly(2026, 3, 5),
            "Fee March", 1200m, 0m, "R-1", CancellationToken.None);
        await db.SaveChangesAsync();
        var saved = await db.LedgerEntries.Include(e => e.AccountHead).SingleAsync();
        Assert.Equal((SystemHeads.Fees, AccountType.Income, 1200m, 0m, "R-1"),
            (saved.AccountHead.Name, saved.AccountHead.Type, saved.Income, saved.Expense, saved.Reference));
        // The reloaded row is the very object PostAsync returned, because the context is still
        // tracking it.
        Assert.Same(entry, saved);

        // The head is matched by exact name and never invented.
        await Assert.ThrowsAsync<InvalidOperationException>(() => Ledger.PostAsync(db, LedgerSource.Salary, "No Such Head",
            new DateOnly(2026, 3, 5), "x", 0m, 10m, null, CancellationToken.None));
    }
}
