/*
 * Tests for the database context on SQLite files. They cover per-school query filters, stamping
 * the caller's school on new rows, soft delete of a row and its tracked children with audit
 * fields, and decimal aggregates run in the database. Each test opens contexts over one SqliteDb
 * with a chosen TestUser, whose school and name the context reads.
 */
using LMS.Application.Abstractions;
using LMS.Domain.Entities;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace LMS.Tests.Infrastructure;

/// <summary>The caller as the context sees it: a school (or none) and a name for the audit fields.</summary>
internal sealed class TestUser(int? schoolId, string? userName = "tester") : ICurrentUser
{
    /// <summary>
    /// Authenticated whenever a name exists; the name also serves as the user id.
    /// </summary>
    public bool IsAuthenticated => UserName is not null;
    public string? UserId => UserName;
    public string? UserName { get; } = userName;
    public int? SchoolId { get; set; } = schoolId;
}

public class AppDbContextTests
{
    [Fact]
    public void Each_school_sees_only_its_rows_and_new_rows_take_the_callers_school()
    {
        using var file = new SqliteDb();
        using (var db = file.Open(new TestUser(1)))
        {
            db.Schools.AddRange(new School { Name = "One" }, new School { Name = "Two" });
            db.SaveChanges();
            // Mine takes school 1 from the caller, while Theirs keeps its explicit school 2.
            db.Banks.AddRange(new Bank { Name = "Mine" }, new Bank { Name = "Theirs", SchoolId = 2 });
            db.SaveChanges();
        }

        // Opens a fresh context as the given school and lists what its filters let through.
        string[] Seen(int? school)
        {
            using var db = file.Open(new TestUser(school));
            return db.Banks.Select(b => b.Name).Concat(db.Schools.Select(s => s.Name)).ToArray();
        }
        // School rows are filtered too, so school 1 sees only One.
        Assert.Equal(["Mine", "One"], Seen(1));
        Assert.Equal(["Theirs", "Two"], Seen(2));
        // A caller with no school sees no rows at all.
        Assert.Empty(Seen(null));
    }

    [Fact]
    public void Removing_a_row_soft_deletes_it_with_its_tracked_children_and_saves_stamp_the_audit_fields()
    {
        using var file = new SqliteDb();
        // One second of slack so that timestamps taken during the save compare as not earlier.
        var before = DateTime.UtcNow.AddSeconds(-1);
        using (var db = file.Open(new TestUser(1, "admin")))
        {
            db.Schools.Add(new School { Name = "One" });
            var student = new Student { Name = "Ali", Class = new SchoolClass { Name = "5" } };
            student.Father.Name = "Karim";
            db.Students.Add(student);
            db.SaveChanges();
            // Only the class is removed; the tracked student is soft-deleted along with it.
            db.Classes.Remove(student.Class);
            db.SaveChanges();
        }

        using var read = file.Open(new TestUser(1));
        Assert.Empty(read.Classes);
        Assert.Empty(read.Students);
        // IgnoreQueryFilters is needed to reach soft-deleted rows, which are still stored.
        var row = read.Students.IgnoreQueryFilters().Include(s => s.Class).Single();
        Assert.True(row.IsDeleted && row.Class.IsDeleted);
        Assert.Equal("admin", row.DeletedBy);
        Assert.True(row.DeletedOn >= before);
        Assert.Equal("admin", row.CreatedBy);
        Assert.True(row.CreatedOn >= before);
        // The father details are still readable on the deleted row.
        Assert.Equal("Karim", row.Father.Name); // the owned parent details stay with the row
    }

    [Fact]
    public async Task Decimal_sums_averages_and_ordering_run_in_the_database_on_sqlite()
    {
        using var file = new SqliteDb();
        using var db = file.Open(new TestUser(1));
        db.Schools.Add(new School { Name = "One" });
        // Class C is saved as school 2, so school 1's filter hides it: 1500.50 + 999.25 = 2499.75,
        // and the average is 1249.875.
        db.Classes.AddRange(new SchoolClass { Name = "A", MonthlyFee = 1500.50m }, new SchoolClass { Name = "B", MonthlyFee = 999.25m },
            new SchoolClass { Name = "C", MonthlyFee = 10m, SchoolId = 2 });
        await db.SaveChangesAsync();

        Assert.Equal(2499.75m, await db.Classes.SumAsync(c => c.MonthlyFee));
        Assert.Equal(1249.875m, await db.Classes.AverageAsync(c => c.MonthlyFee));
        Assert.Equal(["B", "A"], await db.Classes.OrderBy(c => c.MonthlyFee).Select(c => c.Name).ToListAsync());
        // Grouping by school yields one group, because the filter has already removed school 2.
        Assert.Equal([2499.75m], await db.Classes.GroupBy(c => c.SchoolId).Select(g => g.Sum(c => c.MonthlyFee)).ToListAsync());
    }
}
