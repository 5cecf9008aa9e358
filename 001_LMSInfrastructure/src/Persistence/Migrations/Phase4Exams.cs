/*
 * Creates the SQL Server tables for class tests, exams, the marks recorded against each, and the
 * subjects set for an exam in a class, and removes them again on rollback. Up builds five tables
 * so that every table exists before another table's foreign key points at it, then adds one
 * non-unique index per foreign key column. Each table repeats the same audit and soft-delete
 * columns plus a required SchoolId. Down drops the referencing tables first, so no foreign key
 * still points at a table being dropped.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations;

public partial class Phase4Exams : Migration
{
    /// <summary>
    /// Runs when the migration is applied. The Classes, Subjects and Students tables referenced
    /// below are not created here and must already exist, or adding the foreign keys fails. Table
    /// order matters: ClassTests is created before ClassTestMarks, and Exams before ExamMarks and
    /// ExamSubjects, because each foreign key needs its target table.
    /// </summary>
    protected override void Up(MigrationBuilder migrationBuilder)
    {
        // Identity "1, 1" means seed 1 and step 1, so the first row gets Id 1 and the next gets 2.
        // Date is a SQL date and holds no time of day. TotalMarks as decimal(18,2) keeps two
        // digits after the point and up to 16 before it, so 100 is stored as 100.00. IsDeleted is
        // a required flag, while DeletedOn and DeletedBy are nullable and only record when and by
        // whom a row was deleted.
        migrationBuilder.CreateTable(
            name: "ClassTests",
            columns: table => new
            {
                Id = table.Column<int>(type: "int", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                ClassId = table.Column<int>(type: "int", nullable: false),
                SubjectId = table.Column<int>(type: "int", nullable: false),
                Date = table.Column<DateOnly>(type: "date", nullable: false),
                TotalMarks = table.Column<decimal>(type: "decimal(18,2)", precision: 18, scale: 2, nullable: false),
                Title = table.Column<string>(type: "nvarchar(max)", nullable: true),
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
                // Nothing here overrides the default, so SQL Server makes this primary key
                // clustered on Id.
                table.PrimaryKey("PK_ClassTests", x => x.Id);
                // No onDelete argument is given, so the referential action defaults to NoAction.
                // SQL Server will refuse to delete a Classes row while a class test still
                // references it, rather than cascading the delete.
                table.ForeignKey(
                    name: "FK_ClassTests_Classes_ClassId",
                    column: x => x.ClassId,
                    principalTable: "Classes",
                    principalColumn: "Id");
                table.ForeignKey(
                    name: "FK_ClassTests_Subjects_SubjectId",
                    column: x => x.SubjectId,
                    principalTable: "Subjects",
                    principalColumn: "Id");
            });

        // Exams has no foreign keys of its own. Its link to classes and subjects is made only
        // through the ExamSubjects and ExamMarks rows that point at it. Unlike the Title of a
        // class test, Name is required, and StartDate and EndDate are both required date columns.
        migrationBuilder.CreateTable(
            name: "Exams",
            columns: table => new
            {
                Id = table.Column<int>(type: "int", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                StartDate = table.Column<DateOnly>(type: "date", nullable: false),
                EndDate = table.Column<DateOnly>(type: "date", nullable: false),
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
                table.PrimaryKey("PK_Exams", x => x.Id);
            });

        // Holds one mark row for a student in a class test. Marks is nullable, so a row can exist
        // without a score, and IsAbsent is a separate required flag. Nothing here makes
        // (ClassTestId, StudentId) unique, so keeping one row per pair is up to the code that
        // writes these rows.
        migrationBuilder.CreateTable(
            name: "ClassTestMarks",
            columns: table => new
            {
                Id = table.Column<int>(type: "int", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                ClassTestId = table.Column<int>(type: "int", nullable: false),
                StudentId = table.Column<int>(type: "int", nullable: false),
                Marks = table.Column<decimal>(type: "decimal(18,2)", precision: 18, scale: 2, nullable: true),
                IsAbsent = table.Column<bool>(type: "bit", nullable: false),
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
                table.PrimaryKey("PK_ClassTestMarks", x => x.Id);
                // This key needs ClassTests to exist, which is why that table is created earlier
                // in Up. Like the other keys, it uses NoAction, so a class test that still has
                // marks cannot be deleted.
                table.ForeignKey(
                    name: "FK_ClassTestMarks_ClassTests_ClassTestId",
                    column: x => x.ClassTestId,
                    principalTable: "ClassTests",
                    principalColumn: "Id");
                table.ForeignKey(
                    name: "FK_ClassTestMarks_Students_StudentId",
                    column: x => x.StudentId,
                    principalTable: "Students",
                    principalColumn: "Id");
            });

        // Each row carries an exam, class, student and subject, all required, and a nullable Marks
        // value beside a required IsAbsent flag. Foreign keys and indexes are added for ExamId,
        // StudentId and SubjectId only. ClassId gets neither in this migration, so the database
        // accepts any int value there.
        migrationBuilder.CreateTable(
            name: "ExamMarks",
            columns: table => new
            {
                Id = table.Column<int>(type: "int", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                ExamId = table.Column<int>(type: "int", nullable: false),
                ClassId = table.Column<int>(type: "int", nullable: false),
                StudentId = table.Column<int>(type: "int", nullable: false),
                SubjectId = table.Column<int>(type: "int", nullable: false),
                Marks = table.Column<decimal>(type: "decimal(18,2)", precision: 18, scale: 2, nullable: true),
                IsAbsent = table.Column<bool>(type: "bit", nullable: false),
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
                table.PrimaryKey("PK_ExamMarks", x => x.Id);
                table.ForeignKey(
                    name: "FK_ExamMarks_Exams_ExamId",
                    column: x => x.ExamId,
                    principalTable: "Exams",
                    principalColumn: "Id");
                table.ForeignKey(
                    name: "FK_ExamMarks_Students_StudentId",
                    column: x => x.StudentId,
                    principalTable: "Students",
                    principalColumn: "Id");
                table.ForeignKey(
                    name: "FK_ExamMarks_Subjects_SubjectId",
                    column: x => x.SubjectId,
                    principalTable: "Subjects",
                    principalColumn: "Id");
            });

        // Records, for one exam in one class, a subject with its TotalMarks and a SortOrder.
        // SortOrder is a plain required int with no uniqueness rule, so two subjects can share a
        // value. Like ExamMarks, this table depends on Exams already existing.
        migrationBuilder.CreateTable(
            name: "ExamSubjects",
            columns: table => new
            {
                Id = table.Column<int>(type: "int", nullable: false)
                    .Annotation("SqlServer:Identity", "1, 1"),
                ExamId = table.Column<int>(type: "int", nullable: false),
                ClassId = table.Column<int>(type: "int", nullable: false),
                SubjectId = table.Column<int>(type: "int", nullable: false),
                TotalMarks = table.Column<decimal>(type: "decimal(18,2)", precision: 18, scale: 2, nullable: false),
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
                table.PrimaryKey("PK_ExamSubjects", x => x.Id);
                table.ForeignKey(
                    name: "FK_ExamSubjects_Classes_ClassId",
                    column: x => x.ClassId,
                    principalTable: "Classes",
                    principalColumn: "Id");
                table.ForeignKey(
                    name: "FK_ExamSubjects_Exams_ExamId",
                    column: x => x.ExamId,
                    principalTable: "Exams",
                    principalColumn: "Id");
                table.ForeignKey(
                    name: "FK_ExamSubjects_Subjects_SubjectId",
                    column: x => x.SubjectId,
                    principalTable: "Subjects",
                    principalColumn: "Id");
            });

        // SQL Server does not index foreign key columns on its own. These single-column,
        // non-unique indexes serve lookups by parent id and the check that NoAction keys perform
        // when a parent row is deleted. For example, deleting a ClassTests row makes SQL Server
        // look for ClassTestMarks rows with that ClassTestId, which this index serves.
        migrationBuilder.CreateIndex(
            name: "IX_ClassTestMarks_ClassTestId",
            table: "ClassTestMarks",
            column: "ClassTestId");

        migrationBuilder.CreateIndex(
            name: "IX_ClassTestMarks_StudentId",
            table: "ClassTestMarks",
            column: "StudentId");

        migrationBuilder.CreateIndex(
            name: "IX_ClassTests_ClassId",
            table: "ClassTests",
            column: "ClassId");

        migrationBuilder.CreateIndex(
            name: "IX_ClassTests_SubjectId",
            table: "ClassTests",
            column: "SubjectId");

        // When an Exams row is deleted, SQL Server must look for matching rows in both ExamMarks
        // and ExamSubjects. It uses this index and IX_ExamSubjects_ExamId to do so.
        migrationBuilder.CreateIndex(
            name: "IX_ExamMarks_ExamId",
            table: "ExamMarks",
            column: "ExamId");

        migrationBuilder.CreateIndex(
            name: "IX_ExamMarks_StudentId",
            table: "ExamMarks",
            column: "StudentId");

        migrationBuilder.CreateIndex(
            name: "IX_ExamMarks_SubjectId",
            table: "ExamMarks",
            column: "SubjectId");

        migrationBuilder.CreateIndex(
            name: "IX_ExamSubjects_ClassId",
            table: "ExamSubjects",
            column: "ClassId");

        migrationBuilder.CreateIndex(
            name: "IX_ExamSubjects_ExamId",
            table: "ExamSubjects",
            column: "ExamId");

        migrationBuilder.CreateIndex(
            name: "IX_ExamSubjects_SubjectId",
            table: "ExamSubjects",
            column: "SubjectId");
    }

    /// <summary>
    /// Reverses Up. Indexes and foreign keys are not dropped one by one, because dropping a table
    /// also removes its own indexes and constraints.
    /// </summary>
    protected override void Down(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
    {
        // The three referencing tables go first. Dropping ClassTests or Exams while
        // ClassTestMarks, ExamMarks or ExamSubjects still hold foreign keys to them would be
        // refused.
        migrationBuilder.DropTable("ClassTestMarks");
        migrationBuilder.DropTable("ExamMarks");
        migrationBuilder.DropTable("ExamSubjects");
        // Only the tables created in Up are dropped. Classes, Subjects and Students stay in place.
        migrationBuilder.DropTable("ClassTests");
        migrationBuilder.DropTable("Exams");
    }
}
