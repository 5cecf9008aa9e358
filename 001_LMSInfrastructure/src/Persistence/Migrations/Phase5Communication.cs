/*
 * Adds seven tables to a SQL Server database through Entity Framework Core migrations: certificate
 * templates and the certificates issued from them, one-to-one conversations and their chat
 * messages, scheduled live classes, SMS templates and an SMS message log. Up creates every
 * principal table before any table whose foreign key points at it, then adds one non-unique index
 * for each new foreign-key column. Down drops the same seven tables with dependents first, so no
 * drop is blocked by a constraint. Every table carries the same audit, soft-delete and non-null
 * SchoolId columns. No SchoolId column is given a foreign key or an index here.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class Phase5Communication : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Created first because IssuedCertificates later points its TemplateId at this table's
            // Id. The block from CreatedOn to SchoolId repeats unchanged in all seven tables:
            // CreatedOn, IsDeleted and SchoolId are required, and the Modified and Deleted pairs
            // are nullable. Because IsDeleted is a plain bit column, rows flagged as deleted stay
            // in the table, and the foreign keys below still count them.
            migrationBuilder.CreateTable(
                name: "CertificateTemplates",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Title = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Body = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    RecipientType = table.Column<int>(type: "int", nullable: false),
                    IsSystem = table.Column<bool>(type: "bit", nullable: false),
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
                    // The Id identity is seeded at 1 with step 1, so the database numbers rows 1,
                    // 2, 3 and so on, and inserts must not supply Id.
                    table.PrimaryKey("PK_CertificateTemplates", x => x.Id);
                });

            // Holds two participants as string ids with no foreign key and no uniqueness rule. The
            // schema therefore allows duplicate pairs, the same pair in swapped order, and a user
            // paired with themselves. LastMessageOn is required, so a conversation row needs a
            // timestamp even before any ChatMessages row exists for it.
            migrationBuilder.CreateTable(
                name: "Conversations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    UserAId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    UserBId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    LastMessageOn = table.Column<DateTime>(type: "datetime2", nullable: false),
                    LastMessagePreview = table.Column<string>(type: "nvarchar(max)", nullable: true),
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
                    table.PrimaryKey("PK_Conversations", x => x.Id);
                });

            // ClassId, StudentId and EmployeeId are all nullable, and nothing in the schema ties
            // them to Audience. Any combination, including all three null, is accepted.
            // DurationMinutes is a plain int with no range check, so zero or negative values are
            // stored as given.
            migrationBuilder.CreateTable(
                name: "LiveClasses",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Title = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Audience = table.Column<int>(type: "int", nullable: false),
                    JoinUrl = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ClassId = table.Column<int>(type: "int", nullable: true),
                    StudentId = table.Column<int>(type: "int", nullable: true),
                    EmployeeId = table.Column<int>(type: "int", nullable: true),
                    StartsOn = table.Column<DateTime>(type: "datetime2", nullable: false),
                    DurationMinutes = table.Column<int>(type: "int", nullable: false),
                    Message = table.Column<string>(type: "nvarchar(max)", nullable: true),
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
                    table.PrimaryKey("PK_LiveClasses", x => x.Id);
                    // These three foreign keys name Classes, Employees and Students, which this
                    // migration does not create. Those tables must already exist when Up runs, or
                    // the CreateTable call fails. No onDelete is given, so the database uses no
                    // action: deleting a referenced row fails while any live class still points at
                    // it. A null column skips the check.
                    table.ForeignKey(
                        name: "FK_LiveClasses_Classes_ClassId",
                        column: x => x.ClassId,
                        principalTable: "Classes",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_LiveClasses_Employees_EmployeeId",
                        column: x => x.EmployeeId,
                        principalTable: "Employees",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_LiveClasses_Students_StudentId",
                        column: x => x.StudentId,
                        principalTable: "Students",
                        principalColumn: "Id");
                });

            // Has no foreign key to SmsTemplates, so each message stores its own Body and
            // recipient number. Status is stored as an int. SentOn, Provider, ProviderMessageId
            // and Error are nullable, so a row can be inserted before any send attempt and filled
            // in afterwards.
            migrationBuilder.CreateTable(
                name: "SmsMessages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ToNumber = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ToName = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Body = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Status = table.Column<int>(type: "int", nullable: false),
                    Purpose = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Provider = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ProviderMessageId = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Error = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    SentOn = table.Column<DateTime>(type: "datetime2", nullable: true),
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
                    table.PrimaryKey("PK_SmsMessages", x => x.Id);
                });

            // Stands alone with no foreign keys in either direction. Because Name has no unique
            // index, two templates in the same school may share a name.
            migrationBuilder.CreateTable(
                name: "SmsTemplates",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Body = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    IsSystem = table.Column<bool>(type: "bit", nullable: false),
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
                    table.PrimaryKey("PK_SmsTemplates", x => x.Id);
                });

            // Must come after CertificateTemplates because of the TemplateId foreign key. Date
            // uses the DateOnly type mapped to SQL date, so it holds no time part. As in
            // LiveClasses, StudentId and EmployeeId are both nullable and not tied to
            // RecipientType by the schema. CertificateNo has no unique index, so repeated numbers
            // are not rejected.
            migrationBuilder.CreateTable(
                name: "IssuedCertificates",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    TemplateId = table.Column<int>(type: "int", nullable: false),
                    CertificateNo = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    RecipientType = table.Column<int>(type: "int", nullable: false),
                    StudentId = table.Column<int>(type: "int", nullable: true),
                    EmployeeId = table.Column<int>(type: "int", nullable: true),
                    Achievement = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Date = table.Column<DateOnly>(type: "date", nullable: false),
                    RenderedTitle = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    RenderedBody = table.Column<string>(type: "nvarchar(max)", nullable: false),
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
                    table.PrimaryKey("PK_IssuedCertificates", x => x.Id);
                    // TemplateId is non-null, so every issued certificate must reference an
                    // existing template row. With the default no-action delete, a hard delete of a
                    // template that has issued certificates is rejected. Setting IsDeleted on the
                    // template leaves the reference intact.
                    table.ForeignKey(
                        name: "FK_IssuedCertificates_CertificateTemplates_TemplateId",
                        column: x => x.TemplateId,
                        principalTable: "CertificateTemplates",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_IssuedCertificates_Employees_EmployeeId",
                        column: x => x.EmployeeId,
                        principalTable: "Employees",
                        principalColumn: "Id");
                    table.ForeignKey(
                        name: "FK_IssuedCertificates_Students_StudentId",
                        column: x => x.StudentId,
                        principalTable: "Students",
                        principalColumn: "Id");
                });

            // Created after Conversations because ConversationId references it. SenderId is a free
            // string: the schema does not check that it equals the conversation's UserAId or
            // UserBId. ReadOn is nullable, so a message can exist without a read time.
            migrationBuilder.CreateTable(
                name: "ChatMessages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ConversationId = table.Column<int>(type: "int", nullable: false),
                    SenderId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Body = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    SentOn = table.Column<DateTime>(type: "datetime2", nullable: false),
                    ReadOn = table.Column<DateTime>(type: "datetime2", nullable: true),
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
                    table.PrimaryKey("PK_ChatMessages", x => x.Id);
                    // No onDelete is given, so deleting a Conversations row that still has
                    // messages fails. The messages must be removed first, or the conversation only
                    // flagged through IsDeleted.
                    table.ForeignKey(
                        name: "FK_ChatMessages_Conversations_ConversationId",
                        column: x => x.ConversationId,
                        principalTable: "Conversations",
                        principalColumn: "Id");
                });

            // SQL Server does not create indexes for foreign-key columns by itself. These seven
            // indexes, one for each foreign key above, serve lookups such as all messages of a
            // conversation. They also serve the referential check the database runs when a
            // referenced row is deleted. None of them is unique.
            migrationBuilder.CreateIndex(
                name: "IX_ChatMessages_ConversationId",
                table: "ChatMessages",
                column: "ConversationId");

            // The indexes on nullable columns also include the null rows, so a certificate with no
            // employee still appears in this index.
            migrationBuilder.CreateIndex(
                name: "IX_IssuedCertificates_EmployeeId",
                table: "IssuedCertificates",
                column: "EmployeeId");

            migrationBuilder.CreateIndex(
                name: "IX_IssuedCertificates_StudentId",
                table: "IssuedCertificates",
                column: "StudentId");

            migrationBuilder.CreateIndex(
                name: "IX_IssuedCertificates_TemplateId",
                table: "IssuedCertificates",
                column: "TemplateId");

            migrationBuilder.CreateIndex(
                name: "IX_LiveClasses_ClassId",
                table: "LiveClasses",
                column: "ClassId");

            migrationBuilder.CreateIndex(
                name: "IX_LiveClasses_EmployeeId",
                table: "LiveClasses",
                column: "EmployeeId");

            migrationBuilder.CreateIndex(
                name: "IX_LiveClasses_StudentId",
                table: "LiveClasses",
                column: "StudentId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drops run in reverse of creation. ChatMessages and IssuedCertificates go before
            // Conversations and CertificateTemplates because their foreign keys would otherwise
            // block those drops. Dropping a table also removes its indexes and outgoing foreign
            // keys, so no DropIndex or DropForeignKey calls are needed.
            migrationBuilder.DropTable(
                name: "ChatMessages");

            migrationBuilder.DropTable(
                name: "IssuedCertificates");

            // Dropping LiveClasses removes its foreign keys to Classes, Employees and Students but
            // leaves those tables and their data untouched.
            migrationBuilder.DropTable(
                name: "LiveClasses");

            // SmsMessages and SmsTemplates have no foreign keys, so their position in this
            // sequence does not matter.
            migrationBuilder.DropTable(
                name: "SmsMessages");

            migrationBuilder.DropTable(
                name: "SmsTemplates");

            // Safe to drop only now, after ChatMessages, whose foreign key referenced it, has
            // already been dropped.
            migrationBuilder.DropTable(
                name: "Conversations");

            // Dropped last among the principals, once IssuedCertificates no longer references it.
            // Running Down discards all certificate, chat, live class and SMS data these tables
            // hold.
            migrationBuilder.DropTable(
                name: "CertificateTemplates");
        }
    }
}
