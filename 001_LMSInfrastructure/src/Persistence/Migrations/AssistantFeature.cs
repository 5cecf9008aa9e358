/*
 * Schema step that gives each school's settings three AI columns and creates the two tables that
 * hold assistant conversations and their messages. Up adds the columns, then creates
 * AiConversations before AiMessages, which references it. Down undoes the same steps with the
 * tables dropped child first. The column types are SQL Server's; the SQLite schema comes from the
 * separate migrations assembly named in DependencyInjection.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261106114721_AssistantFeature")]
    public partial class AssistantFeature : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // All three columns are nullable with no default, so settings rows that already exist
            // get null and the add succeeds on a populated table.
            migrationBuilder.AddColumn<string>(
                name: "AiApiKey",
                table: "SchoolSettings",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AiModel",
                table: "SchoolSettings",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AiProvider",
                table: "SchoolSettings",
                type: "nvarchar(max)",
                nullable: true);

            // Carries the audit, soft-delete and SchoolId columns that AppDbContext stamps and
            // filters on. Neither SchoolId nor UserId gets a foreign key or an index here. Ids
            // come from an identity column that starts at 1 and steps by 1.
            migrationBuilder.CreateTable(
                name: "AiConversations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    UserId = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Title = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    LastMessageOn = table.Column<DateTime>(type: "datetime2", nullable: false),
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
                    table.PrimaryKey("PK_AiConversations", x => x.Id);
                });

            // Role and ActionStatus are stored as integers. The token counts are bigint. The chart
            // and action payloads are nullable text, so a message without them saves null.
            migrationBuilder.CreateTable(
                name: "AiMessages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    ConversationId = table.Column<int>(type: "int", nullable: false),
                    Role = table.Column<int>(type: "int", nullable: false),
                    Content = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    ChartsJson = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ActionJson = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ActionStatus = table.Column<int>(type: "int", nullable: false),
                    ActionResult = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    Model = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    InputTokens = table.Column<long>(type: "bigint", nullable: false),
                    OutputTokens = table.Column<long>(type: "bigint", nullable: false),
                    SentOn = table.Column<DateTime>(type: "datetime2", nullable: false),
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
                    table.PrimaryKey("PK_AiMessages", x => x.Id);
                    // No onDelete is given, so the database does not cascade from a conversation
                    // to its messages; this matches the client-side cascading set in AppDbContext.
                    table.ForeignKey(
                        name: "FK_AiMessages_AiConversations_ConversationId",
                        column: x => x.ConversationId,
                        principalTable: "AiConversations",
                        principalColumn: "Id");
                });

            // Indexes the foreign key, so loading one conversation's messages does not scan the
            // whole table.
            migrationBuilder.CreateIndex(
                name: "IX_AiMessages_ConversationId",
                table: "AiMessages",
                column: "ConversationId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // AiMessages goes first because its foreign key references AiConversations; dropping
            // the parent first would fail on that constraint.
            migrationBuilder.DropTable(
                name: "AiMessages");

            migrationBuilder.DropTable(
                name: "AiConversations");

            // Dropping these columns loses every school's stored AI settings.
            migrationBuilder.DropColumn(
                name: "AiApiKey",
                table: "SchoolSettings");

            migrationBuilder.DropColumn(
                name: "AiModel",
                table: "SchoolSettings");

            migrationBuilder.DropColumn(
                name: "AiProvider",
                table: "SchoolSettings");
        }
    }
}
