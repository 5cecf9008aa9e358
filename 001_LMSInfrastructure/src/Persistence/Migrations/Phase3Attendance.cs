/*
 * Adds three school-scoped tables to the SQL Server schema: daily employee attendance, homework
 * assignments and daily student attendance. Each table has an identity key, audit columns,
 * soft-delete columns (IsDeleted, DeletedOn, DeletedBy) and a required SchoolId. Up creates the
 * tables with their foreign keys first and then indexes every foreign-key column. The Employees,
 * Classes, Subjects and Students tables must already exist when this runs, or the foreign-key
 * creation fails.
 */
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
        // One row per employee per record, keyed by EmployeeId and Date. TimeIn is nullable, so a
        // row can carry a Status with no clock-in time. Nothing here makes EmployeeId plus Date
        // unique, so duplicate rows for the same day are accepted by the database.
        migrationBuilder.CreateTable(
            name: "EmployeeAttendance",
            columns: table => new
            {
                Id = table.Column<int>(type: "int", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                EmployeeId = table.Column<int>(type: "int", nullable: false),
                Date = table.Column<DateOnly>(type: "date", nullable: false),
                Status = table.Column<int>(type: "int", nullable: false),
                TimeIn = table.Column<TimeOnly>(type: "time", nullable: true),
                Note = table.Column<string>(type: "nvarchar(max)", nullable: true),
                CreatedOn = table.Column<DateTime>(type: "datetime2", nullable: false),
                CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                ModifiedOn = table.Column<DateTime>(type: "datetime2", nullable: true),
                ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                IsDeleted = table.Column<bool>(type: "bit", nullable: false),
                DeletedOn = table.Column<DateTime>(type: "datetime2", nullable: true),
                DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                SchoolId = table.Column<int>(type: "int", nullable: false)
            },
            constraints: table =>
            {
                // Id uses SQL Server identity with seed 1 and step 1, so the first row gets 1, the
                // next 2, and the database assigns the values.
                table.PrimaryKey("PK_EmployeeAttendance", x => x.Id);
                // No onDelete is passed, so the constraint uses the migration default of no
                // action. SQL Server will reject deleting an Employees row while attendance rows
                // still point to it, even rows flagged IsDeleted.
                table.ForeignKey(
                    name: "FK_EmployeeAttendance_Employees_EmployeeId",
                    column: x => x.EmployeeId,
                    principalTable: "Employees",
                    principalColumn: "Id");
            });

        // Details is the only required text column. DueDate and TeacherId are nullable, so
        // homework can exist without a deadline or an assigned teacher. The attachment path and
        // name are free text with no length limit.
        migrationBuilder.CreateTable(
            name: "Homework",
            columns: table => new
            {
                Id = table.Column<int>(type: "int", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                Date = table.Column<DateOnly>(type: "date", nullable: false),
                DueDate = table.Column<DateOnly>(type: "date", nullable: true),
                Details = table.Column<string>(type: "nvarchar(max)", nullable: false),
                TeacherId = table.Column<int>(type: "int", nullable: true),
                SubjectId = table.Column<int>(type: "int", nullable: false),
                AttachmentPath = table.Column<string>(type: "nvarchar(max)", nullable: true),
                AttachmentName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                ClassId = table.Column<int>(type: "int", nullable: false),
                CreatedOn = table.Column<DateTime>(type: "datetime2", nullable: false),
                CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                ModifiedOn = table.Column<DateTime>(type: "datetime2", nullable: true),
                ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                IsDeleted = table.Column<bool>(type: "bit", nullable: false),
                DeletedOn = table.Column<DateTime>(type: "datetime2", nullable: true),
                DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                SchoolId = table.Column<int>(type: "int", nullable: false)
            },
            constraints: table =>
            {
                // Like the other tables, the key is an identity column, so inserts must not supply
                // Id.
                table.PrimaryKey("PK_Homework", x => x.Id);
                // ClassId is required. With the default no-action delete, a class that still has
                // homework rows cannot be deleted.
                table.ForeignKey(
                    name: "FK_Homework_Classes_ClassId",
                    column: x => x.ClassId,
                    principalTable: "Classes",
                    principalColumn: "Id");
                // TeacherId is nullable, so this constraint is only checked when a value is
                // present. A null TeacherId passes.
                table.ForeignKey(
                    name: "FK_Homework_Employees_TeacherId",
                    column: x => x.TeacherId,
                    principalTable: "Employees",
                    principalColumn: "Id");
                // SubjectId is required and blocks subject deletion the same way the class key
                // blocks class deletion.
                table.ForeignKey(
                    name: "FK_Homework_Subjects_SubjectId",
                    column: x => x.SubjectId,
                    principalTable: "Subjects",
                    principalColumn: "Id");
            });

        // Stores ClassId alongside StudentId, so each attendance row keeps the class it was taken
        // in independently of the student record. As with employee attendance, nothing enforces
        // one row per student per date.
        migrationBuilder.CreateTable(
            name: "StudentAttendance",
            columns: table => new
            {
                Id = table.Column<int>(type: "int", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                StudentId = table.Column<int>(type: "int", nullable: false),
                ClassId = table.Column<int>(type: "int", nullable: false),
                Date = table.Column<DateOnly>(type: "date", nullable: false),
                Status = table.Column<int>(type: "int", nullable: false),
                Note = table.Column<string>(type: "nvarchar(max)", nullable: true),
                CreatedOn = table.Column<DateTime>(type: "datetime2", nullable: false),
                CreatedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                ModifiedOn = table.Column<DateTime>(type: "datetime2", nullable: true),
                ModifiedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                IsDeleted = table.Column<bool>(type: "bit", nullable: false),
                DeletedOn = table.Column<DateTime>(type: "datetime2", nullable: true),
                DeletedBy = table.Column<string>(type: "nvarchar(max)", nullable: true),
                SchoolId = table.Column<int>(type: "int", nullable: false)
            },
            constraints: table =>
            {
                // Same identity-key pattern as the two tables above.
                table.PrimaryKey("PK_StudentAttendance", x => x.Id);
                // Deleting a class that still has attendance rows is refused by the default
                // no-action rule.
                table.ForeignKey(
                    name: "FK_StudentAttendance_Classes_ClassId",
                    column: x => x.ClassId,
                    principalTable: "Classes",
                    principalColumn: "Id");
                // Deleting a student is likewise blocked while attendance rows reference them.
                table.ForeignKey(
                    name: "FK_StudentAttendance_Students_StudentId",
                    column: x => x.StudentId,
                    principalTable: "Students",
                    principalColumn: "Id");
            });

        // SQL Server does not index foreign-key columns on its own. This index supports lookups by
        // employee and the reference check when an Employees row is deleted.
        migrationBuilder.CreateIndex(
            name: "IX_EmployeeAttendance_EmployeeId",
            table: "EmployeeAttendance",
            column: "EmployeeId");

        // Supports filtering homework by class.
        migrationBuilder.CreateIndex(
            name: "IX_Homework_ClassId",
            table: "Homework",
            column: "ClassId");

        // Supports filtering homework by subject.
        migrationBuilder.CreateIndex(
            name: "IX_Homework_SubjectId",
            table: "Homework",
            column: "SubjectId");

        // Indexes the nullable TeacherId. Rows with null are included in the index.
        migrationBuilder.CreateIndex(
            name: "IX_Homework_TeacherId",
            table: "Homework",
            column: "TeacherId");

        // Supports pulling a class's attendance. Date is not part of this index, so date filtering
        // happens after the class lookup.
        migrationBuilder.CreateIndex(
            name: "IX_StudentAttendance_ClassId",
            table: "StudentAttendance",
            column: "ClassId");

        // Last step of Up. After it, every foreign-key column in the three tables has its own
        // single-column index, while SchoolId has neither an index nor a constraint.
        migrationBuilder.CreateIndex(
            name: "IX_StudentAttendance_StudentId",
            table: "StudentAttendance",
            column: "StudentId");
    }
}
