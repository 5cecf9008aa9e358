/*
 * Creates the relational schema for chapters, questions, question papers and the items that place
 * questions on papers, and removes it again on rollback. Up creates the four tables in dependency
 * order, so each foreign key's target exists before the table that points at it. It then adds one
 * non-unique index per foreign key column. Every table gets the same identity key, audit columns,
 * deletion flags and a non-null SchoolId. Down drops the tables in an order where no remaining
 * table still references a dropped one.
 */
using LMS.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.SqlServer.Metadata;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class QuestionBank : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Chapters is created first because Questions.ChapterId references it; Subjects must
            // already exist from an earlier migration. The identity annotation "1, 1" means ids
            // start at 1 and grow by 1 per insert.
            migrationBuilder.CreateTable(
                name: "Chapters",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SubjectId = table.Column<int>(type: "int", nullable: false),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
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
                    table.PrimaryKey("PK_Chapters", x => x.Id);
                    // No onDelete argument is given, so the builder's default of no action
                    // applies: deleting a Subjects row that still has chapters fails in the
                    // database instead of cascading.
                    table.ForeignKey(
                        name: "FK_Chapters_Subjects_SubjectId",
                        column: x => x.SubjectId,
                        principalTable: "Subjects",
                        principalColumn: "Id");
                });

            // Papers do not depend on Questions or Chapters, so this table could be created at any
            // point before QuestionPaperItems. TotalMarks is stored on its own, and nothing in
            // this schema ties it to the sum of item marks.
            migrationBuilder.CreateTable(
                name: "QuestionPapers",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Title = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Date = table.Column<DateOnly>(type: "date", nullable: false),
                    ClassId = table.Column<int>(type: "int", nullable: false),
                    SubjectId = table.Column<int>(type: "int", nullable: false),
                    ExamId = table.Column<int>(type: "int", nullable: true),
                    DurationMinutes = table.Column<int>(type: "int", nullable: false),
                    Instructions = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    TotalMarks = table.Column<decimal>(type: "decimal(18,2)", precision: 18, scale: 2, nullable: false),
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
                    table.PrimaryKey("PK_QuestionPapers", x => x.Id);
                    // Classes, Exams and Subjects must already exist. None of the three keys
                    // cascades, so a referenced class, exam or subject row cannot be deleted while
                    // papers point at it.
                    table.ForeignKey(
                        name: "FK_QuestionPapers_Classes_ClassId",
                        column: x => x.ClassId,
                        principalTable: "Classes",
                        principalColumn: "Id");
                    // ExamId is nullable, so a paper can exist without an exam. The constraint is
                    // only checked when a value is present.
                    table.ForeignKey(
                        name: "FK_QuestionPapers_Exams_ExamId",
                        column: x => x.ExamId,
                        principalTable: "Exams",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_QuestionPapers_Subjects_SubjectId",
                        column: x => x.SubjectId,
                        principalTable: "Subjects",
                        principalColumn: "Id");
                });

            // Questions must follow Chapters because of the ChapterId key, and it must precede
            // QuestionPaperItems. Type and Difficulty are plain int columns with no check
            // constraint, so the database accepts any integer. The four option columns and Answer
            // are all nullable, so the schema does not require any of them for a given Type.
            migrationBuilder.CreateTable(
                name: "Questions",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    SubjectId = table.Column<int>(type: "int", nullable: false),
                    ChapterId = table.Column<int>(type: "int", nullable: true),
                    Type = table.Column<int>(type: "int", nullable: false),
                    Difficulty = table.Column<int>(type: "int", nullable: false),
                    Text = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Marks = table.Column<decimal>(type: "decimal(18,2)", precision: 18, scale: 2, nullable: false),
                    OptionA = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OptionB = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OptionC = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    OptionD = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Answer = table.Column<string>(type: "nvarchar(max)", nullable: true),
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
                    table.PrimaryKey("PK_Questions", x => x.Id);
                    // ChapterId is optional: a question with a NULL chapter is still tied to a
                    // subject through SubjectId. Nothing here requires the chapter's SubjectId to
                    // match the question's SubjectId.
                    table.ForeignKey(
                        name: "FK_Questions_Chapters_ChapterId",
                        column: x => x.ChapterId,
                        principalTable: "Chapters",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_Questions_Subjects_SubjectId",
                        column: x => x.SubjectId,
                        principalTable: "Subjects",
                        principalColumn: "Id");
                });

            // This is the link table between papers and questions, so it is created last. Its own
            // Marks and SortOrder belong to each placement, so the same question can carry
            // different marks or positions on different papers. There is no unique constraint on
            // (PaperId, QuestionId), so one question may appear twice on the same paper.
            migrationBuilder.CreateTable(
                name: "QuestionPaperItems",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    PaperId = table.Column<int>(type: "int", nullable: false),
                    QuestionId = table.Column<int>(type: "int", nullable: false),
                    Marks = table.Column<decimal>(type: "decimal(18,2)", precision: 18, scale: 2, nullable: false),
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
                    table.PrimaryKey("PK_QuestionPaperItems", x => x.Id);
                    // Both keys are non-null and use no action on delete. A paper or question with
                    // items cannot be deleted until those item rows are removed.
                    table.ForeignKey(
                        name: "FK_QuestionPaperItems_QuestionPapers_PaperId",
                        column: x => x.PaperId,
                        principalTable: "QuestionPapers",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_QuestionPaperItems_Questions_QuestionId",
                        column: x => x.QuestionId,
                        principalTable: "Questions",
                        principalColumn: "Id");
                });

            // SQL Server does not index foreign key columns automatically. Each of the eight
            // foreign keys above therefore gets its own index here, which speeds up joins and the
            // reference checks made when a parent row is deleted.
            migrationBuilder.CreateIndex(
                name: "IX_Chapters_SubjectId",
                table: "Chapters",
                column: "SubjectId");

            migrationBuilder.CreateIndex(
                name: "IX_QuestionPaperItems_PaperId",
                table: "QuestionPaperItems",
                column: "PaperId");

            migrationBuilder.CreateIndex(
                name: "IX_QuestionPaperItems_QuestionId",
                table: "QuestionPaperItems",
                column: "QuestionId");

            migrationBuilder.CreateIndex(
                name: "IX_QuestionPapers_ClassId",
                table: "QuestionPapers",
                column: "ClassId");

            // ExamId is nullable, so this index also holds the NULL entries for papers without an
            // exam.
            migrationBuilder.CreateIndex(
                name: "IX_QuestionPapers_ExamId",
                table: "QuestionPapers",
                column: "ExamId");

            migrationBuilder.CreateIndex(
                name: "IX_QuestionPapers_SubjectId",
                table: "QuestionPapers",
                column: "SubjectId");

            migrationBuilder.CreateIndex(
                name: "IX_Questions_ChapterId",
                table: "Questions",
                column: "ChapterId");

            migrationBuilder.CreateIndex(
                name: "IX_Questions_SubjectId",
                table: "Questions",
                column: "SubjectId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // QuestionPaperItems goes first because it references both QuestionPapers and
            // Questions. Dropping either parent earlier would fail while its foreign key still
            // exists. Dropping a table also removes its indexes and constraints, so no DropIndex
            // calls are needed.
            migrationBuilder.DropTable(
                name: "QuestionPaperItems");

            migrationBuilder.DropTable(
                name: "QuestionPapers");

            // Questions must be dropped before Chapters, because Questions.ChapterId still
            // references Chapters until this table is gone.
            migrationBuilder.DropTable(
                name: "Questions");

            // Chapters is dropped last among these tables. Subjects, Classes and Exams are left in
            // place because this migration did not create them.
            migrationBuilder.DropTable(
                name: "Chapters");
        }
    }
}
