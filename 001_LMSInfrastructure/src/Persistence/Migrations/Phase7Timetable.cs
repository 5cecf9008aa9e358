/*
 * Creates the Periods and Timetable tables and removes them again on rollback. Each Timetable row
 * ties one class, day, period and subject to an optional teacher and room. Up must create Periods
 * before Timetable, because Timetable's foreign key points at it; Down drops them in the reverse
 * order for the same reason. Classes, Employees and Subjects must already exist when Up runs. Both
 * tables carry the same audit, soft-delete and SchoolId columns.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261106093542_Phase7Timetable")]
    public partial class Phase7Timetable : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Id is an identity column with seed 1 and step 1, so SQL Server numbers rows 1, 2, 3
            // and inserts must not supply it. StartTime and EndTime map TimeOnly to SQL time, and
            // IsBreak and SortOrder are plain stored values with no constraint between them.
            migrationBuilder.CreateTable(
                name: "Periods",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    StartTime = table.Column<TimeOnly>(type: "time", nullable: false),
                    EndTime = table.Column<TimeOnly>(type: "time", nullable: false),
                    IsBreak = table.Column<bool>(type: "bit", nullable: false),
                    SortOrder = table.Column<int>(type: "int", nullable: false),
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
                    // Periods gets only a primary key, so SchoolId here is an ordinary int column
                    // with no foreign key or index.
                    table.PrimaryKey("PK_Periods", x => x.Id);
                });

            // TeacherId and Room are nullable, so a slot can be saved with no teacher or room,
            // while ClassId, Day, PeriodId and SubjectId are required.
            migrationBuilder.CreateTable(
                name: "Timetable",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ClassId = table.Column<int>(type: "int", nullable: false),
                    Day = table.Column<int>(type: "int", nullable: false),
                    PeriodId = table.Column<int>(type: "int", nullable: false),
                    SubjectId = table.Column<int>(type: "int", nullable: false),
                    TeacherId = table.Column<int>(type: "int", nullable: true),
                    Room = table.Column<string>(type: "nvarchar(max)", nullable: true),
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
                    // The primary key is the only uniqueness rule on this table, so nothing in
                    // this migration stops two rows from sharing the same class, day and period.
                    table.PrimaryKey("PK_Timetable", x => x.Id);
                    // None of the four foreign keys sets onDelete, so they use NoAction: deleting
                    // a class, employee, period or subject that a timetable row still references
                    // fails rather than cascading.
                    table.ForeignKey(
                        name: "FK_Timetable_Classes_ClassId",
                        column: x => x.ClassId,
                        principalTable: "Classes",
                        principalColumn: "Id");
                    // Because TeacherId is nullable, this key is checked only on rows that have a
                    // teacher; rows with null pass.
                    table.ForeignKey(
                        name: "FK_Timetable_Employees_TeacherId",
                        column: x => x.TeacherId,
                        principalTable: "Employees",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Timetable_Periods_PeriodId",
                        column: x => x.PeriodId,
                        principalTable: "Periods",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Timetable_Subjects_SubjectId",
                        column: x => x.SubjectId,
                        principalTable: "Subjects",
                        principalColumn: "Id");
                });

            // SQL Server does not index foreign key columns on its own, so each of these four
            // indexes backs lookups by its column and the reference check made when a parent row
            // is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_Timetable_ClassId",
                table: "Timetable",
                column: "ClassId");

            migrationBuilder.CreateIndex(
                name: "IX_Timetable_PeriodId",
                table: "Timetable",
                column: "PeriodId");

            migrationBuilder.CreateIndex(
                name: "IX_Timetable_SubjectId",
                table: "Timetable",
                column: "SubjectId");

            migrationBuilder.CreateIndex(
                name: "IX_Timetable_TeacherId",
                table: "Timetable",
                column: "TeacherId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Timetable is dropped first because its foreign key to Periods would block dropping
            // Periods while it exists.
            migrationBuilder.DropTable(
                name: "Timetable");

            migrationBuilder.DropTable(
                name: "Periods");
        }
    }
}
