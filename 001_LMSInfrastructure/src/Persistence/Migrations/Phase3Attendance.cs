#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace LMS.Infrastructure.Persistence.Migrations;

/// <inheritdoc />
[DbContext(typeof(AppDbContext))]
[Migration("20261105133408_Phase3Attendance")]
public partial class Phase3Attendance : Migration
{
    /// <inheritdoc />
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Column order matters: an equality match on StudentId and Status can then range-scan
        // MarkedAt. A query filtering only on Status or MarkedAt cannot seek this index.
        migrationBuilder.CreateIndex(
            name: "IX_Attendances_StudentId_Status_MarkedAt",
            table: "Attendances",
            columns: new[] { "StudentId", "Status", "MarkedAt" })
            .Annotation("Sqlite:Include", new[] { "SessionId" });

        // Serves lookups by CourseId alone or by CourseId plus Status, since CourseId leads.
        migrationBuilder.CreateIndex(
            name: "IX_AttendanceSessions_CourseId_Status",
            table: "AttendanceSessions",
            columns: new[] { "CourseId", "Status" })
            .Annotation("Sqlite:Include", new[] { "SessionDateUtc" });
    }

    /// <inheritdoc />
    protected override void Down(MigrationBuilder migrationBuilder)
    {
        // Dropping only the indexes leaves the table data untouched, so undoing this change loses
        // no records.
        migrationBuilder.DropIndex(
            name: "IX_Attendances_StudentId_Status_MarkedAt",
            table: "Attendances");

        migrationBuilder.DropIndex(
            name: "IX_AttendanceSessions_CourseId_Status",
            table: "AttendanceSessions");
    }
}
