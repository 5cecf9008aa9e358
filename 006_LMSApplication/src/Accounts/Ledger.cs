namespace LMS.Application.Accounts;

using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using LMS.Domain.Enums;

using Microsoft.EntityFrameworkCore;

/// <summary>
/// Which ledger heads the built-in transactions post into. They are looked up
/// by name when posting.
/// </summary>
public static class SystemHeads
{
    /// <summary>
    /// These strings are the lookup keys PostAsync matches against, so changing one here also
    /// changes which seeded head gets posted into.
    /// </summary>
    public const string Fees = "Student Fees";
    public const string Salaries = "Staff Salaries";

    /// <summary>
    /// The seeded chart. Only the two heads the built-in transactions post into
    /// are marked as system heads; the rest are ordinary starting heads.
    /// </summary>
    public static IEnumerable<AccountHead> Defaults(int schoolId) =>
    [
        new() { SchoolId = schoolId, Name = Fees, Type = AccountType.Income, IsSystem = true },
        new() { SchoolId = schoolId, Name = Salaries, Type = AccountType.Expense, IsSystem = true },
        new() { SchoolId = schoolId, Name = "Admission Fees", Type = AccountType.Income },
        new() { SchoolId = schoolId, Name = "Other Income", Type = AccountType.Income },
        new() { SchoolId = schoolId, Name = "Utilities", Type = AccountType.Expense },
        new() { SchoolId = schoolId, Name = "Rent", Type = AccountType.Expense },
        new() { SchoolId = schoolId, Name = "Stationery & Supplies", Type = AccountType.Expense },
        new() { SchoolId = schoolId, Name = "Maintenance", Type = AccountType.Expense },
        new() { SchoolId = schoolId, Name = "Other Expense", Type = AccountType.Expense },
    ];
}

/// <summary>
/// Posting from inside a transaction: adds the matching ledger line to the
/// context so it is saved together with the change that caused it.
/// </summary>
public static class Ledger
{
    /// <remarks>
    /// Throws rather than creating the head. A missing head should be seen and
    /// fixed in the chart of accounts — quietly inventing it here would hide that.
    /// </remarks>
    public static async Task<LedgerEntry> PostAsync(
        IAppDbContext db,
        LedgerSource source,
        string systemHead,
        DateOnly date,
        string description,
        decimal income,
        decimal expense,
        string? reference,
        CancellationToken ct)
    {
        // The head is matched by exact name, so renaming "Student Fees" or "Staff Salaries" in the
        // chart breaks posting until the name matches again.
        var head = await db.AccountHeads.FirstOrDefaultAsync(h => h.Name == systemHead, ct)
            ?? throw new InvalidOperationException(
                $"Account head \"{systemHead}\" is missing. Open Accounts → Chart of Account.");

        // Income and expense are stored exactly as passed, and nothing here checks their sign or
        // that only one of them is set.
        var entry = new LedgerEntry
        {
            Date = date,
            AccountHeadId = head.Id,
            Description = description,
            Income = income,
            Expense = expense,
            Reference = reference,
            Source = source,
        };
        // The entry is only added to the context and nothing is saved here; it persists when the
        // caller saves, together with the change that caused it.
        db.LedgerEntries.Add(entry);
        return entry;
    }
}
