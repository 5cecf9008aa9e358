/*
 * Tests a round trip of one school's data: export from a source database, pack to bytes, unpack
 * and import into an empty target, then read it back through the school filter.
 */
using LMS.Domain.Entities;
using LMS.Infrastructure.Services;
using Microsoft.EntityFrameworkCore;
using Xunit;

namespace LMS.Tests.Infrastructure;

public class DataSnapshotServiceTests
{
    [Fact]
    public async Task A_packed_school_export_imports_into_an_empty_database()
    {
        using var source = new SqliteDb();
        using var target = new SqliteDb();
        // The student and class added as school 2 belong to Alpha; Elsewhere is placed in school 1
        // and must not be copied.
        using (var db = source.Open(new TestUser(2)))
        {
            db.Schools.AddRange(new School { Name = "Other" }, new School { Name = "Alpha" });
            db.SaveChanges();
            db.Students.Add(new Student
            {
                Name = "Ali", AdmissionDate = new DateOnly(2026, 4, 1), FeeDiscount = 12.5m,
                Class = new SchoolClass { Name = "Five", MonthlyFee = 1500m },
            });
            db.Students.Add(new Student { Name = "Elsewhere", SchoolId = 1, Class = new SchoolClass { Name = "One", SchoolId = 1 } });
            db.SaveChanges();
        }

        byte[] packed;
        // Export and import use contexts opened without a TestUser, and the school is named
        // explicitly as 2.
        using (var db = source.Open())
            packed = DataSnapshotService.Pack(await new DataSnapshotService(db).ExportAsync(2, "test"));
        using (var db = target.Open())
            await new DataSnapshotService(db).ImportAsync(DataSnapshotService.Unpack(new MemoryStream(packed)), 2);

        using var read = target.Open(new TestUser(2));
        var student = await read.Students.Include(s => s.Class).SingleAsync();
        // Decimals, the date and the class link survive, and SingleAsync also shows school 1's
        // student was left behind.
        Assert.Equal(("Ali", "Five", 1500m, 12.5m, new DateOnly(2026, 4, 1)),
            (student.Name, student.Class.Name, student.Class.MonthlyFee, student.FeeDiscount, student.AdmissionDate));
        // Only Alpha arrives in the target.
        Assert.Equal("Alpha", (await read.Schools.SingleAsync()).Name);
    }
}
