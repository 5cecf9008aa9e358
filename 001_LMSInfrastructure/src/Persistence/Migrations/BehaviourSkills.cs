/*
 * Adds behaviour-tracking storage to the database schema as an Entity Framework Core migration. Up
 * creates three tables (teacher observations on students, a catalogue of traits, and per-exam
 * trait ratings), then indexes their foreign-key columns; Down removes the tables again. Up
 * creates the tables in dependency order, so each foreign key points at a table that already
 * exists. Down drops them in an order where no remaining table still references a dropped one.
 * Every table carries the same audit, soft-delete and SchoolId columns, and the attributes bind
 * the migration to AppDbContext and give its ordering identifier among the other migrations.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261106082215_BehaviourSkills")]
    public partial class BehaviourSkills : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Observations references Students and Employees, which must already exist from
            // earlier migrations. The identity annotation "1, 1" means seed 1 and step 1, so the
            // first row gets Id 1 and the next gets 2. IsDeleted, DeletedOn and DeletedBy mark a
            // row as deleted without removing it.
            migrationBuilder.CreateTable(
                name: "Observations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    StudentId = table.Column<int>(type: "int", nullable: false),
                    Date = table.Column<DateOnly>(type: "date", nullable: false),
                    Kind = table.Column<int>(type: "int", nullable: false),
                    Note = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    TeacherId = table.Column<int>(type: "int", nullable: true),
                    VisibleToParents = table.Column<bool>(type: "bit", nullable: false),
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
                    table.PrimaryKey("PK_Observations", x => x.Id);
                    // TeacherId is nullable, so an observation may have no teacher, but a non-null
                    // value must match an Employees Id. No onDelete is passed here or on the
                    // student key, so the default of no action applies: deleting a referenced
                    // employee or student fails while observations still point to it.
                    table.ForeignKey(
                        name: "FK_Observations_Employees_TeacherId",
                        column: x => x.TeacherId,
                        principalTable: "Employees",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Observations_Students_StudentId",
                        column: x => x.StudentId,
                        principalTable: "Students",
                        principalColumn: "Id");
                });

            // Traits has no foreign keys of its own and must be created before TraitRatings, whose
            // TraitId constraint references it.
            migrationBuilder.CreateTable(
                name: "Traits",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Domain = table.Column<int>(type: "int", nullable: false),
                    SortOrder = table.Column<int>(type: "int", nullable: false),
                    IsActive = table.Column<bool>(type: "bit", nullable: false),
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
                    table.PrimaryKey("PK_Traits", x => x.Id);
                });

            // Each rating links an exam, a student and a trait with an integer Score. The schema
            // puts no range on Score and no uniqueness on the exam, student and trait combination.
            // ClassId is stored with neither a foreign key nor an index, so the database does not
            // check it against any table.
            migrationBuilder.CreateTable(
                name: "TraitRatings",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ExamId = table.Column<int>(type: "int", nullable: false),
                    ClassId = table.Column<int>(type: "int", nullable: false),
                    StudentId = table.Column<int>(type: "int", nullable: false),
                    TraitId = table.Column<int>(type: "int", nullable: false),
                    Score = table.Column<int>(type: "int", nullable: false),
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
                    table.PrimaryKey("PK_TraitRatings", x => x.Id);
                    // Like those on Observations, these three constraints pass no onDelete, so an
                    // exam, student or trait that has ratings cannot be deleted until those
                    // ratings are removed.
                    table.ForeignKey(
                        name: "FK_TraitRatings_Exams_ExamId",
                        column: x => x.ExamId,
                        principalTable: "Exams",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_TraitRatings_Students_StudentId",
                        column: x => x.StudentId,
                        principalTable: "Students",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_TraitRatings_Traits_TraitId",
                        column: x => x.TraitId,
                        principalTable: "Traits",
                        principalColumn: "Id");
                });

            // The indexes are added only after all three tables exist. Each covers one foreign-key
            // column, which speeds lookups such as all observations for a student, as well as the
            // checks run when a referenced row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_Observations_StudentId",
                table: "Observations",
                column: "StudentId");

            migrationBuilder.CreateIndex(
                name: "IX_Observations_TeacherId",
                table: "Observations",
                column: "TeacherId");

            migrationBuilder.CreateIndex(
                name: "IX_TraitRatings_ExamId",
                table: "TraitRatings",
                column: "ExamId");

            migrationBuilder.CreateIndex(
                name: "IX_TraitRatings_StudentId",
                table: "TraitRatings",
                column: "StudentId");

            migrationBuilder.CreateIndex(
                name: "IX_TraitRatings_TraitId",
                table: "TraitRatings",
                column: "TraitId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // No other table references Observations, so it can be dropped first. Dropping a table
            // also removes its indexes and its own constraints.
            migrationBuilder.DropTable(
                name: "Observations");

            // TraitRatings must be dropped before Traits, because its foreign key to Traits would
            // otherwise block dropping Traits.
            migrationBuilder.DropTable(
                name: "TraitRatings");

            migrationBuilder.DropTable(
                name: "Traits");
        }
    }
}
