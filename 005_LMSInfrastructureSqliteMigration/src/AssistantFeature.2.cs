/*
 * Extends the SQLite schema for the assistant. Up adds three nullable AI settings columns to
 * SchoolSettings and creates AiConversations and AiMessages, with a key from each message to its
 * conversation and an index on that key. Down undoes the same steps in reverse. Up creates the
 * conversation table before the message table that points at it, and Down drops the messages
 * first, so the key between them never points at a missing table. Both new tables carry the same
 * audit, soft-delete and SchoolId columns as the tables made by InitialCreate.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Sqlite.Migrations
{
    public partial class AssistantFeature
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // All three settings columns are nullable, so SchoolSettings rows that already exist
            // stay valid with no value filled in, and a school has no AI provider, model or key
            // until one is saved.
            migrationBuilder.AddColumn<string>(
                name: "AiApiKey",
                table: "SchoolSettings",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AiModel",
                table: "SchoolSettings",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "AiProvider",
                table: "SchoolSettings",
                type: "TEXT",
                nullable: true);

            // UserId is text like AspNetUsers.Id but has no key to it. LastMessageOn is a required
            // column of its own, beside the audit CreatedOn.
            migrationBuilder.CreateTable(
                name: "AiConversations",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    UserId = table.Column<string>(type: "TEXT", nullable: false),
                    Title = table.Column<string>(type: "TEXT", nullable: false),
                    LastMessageOn = table.Column<DateTime>(type: "TEXT", nullable: false),
                    CreatedOn = table.Column<DateTime>(type: "TEXT", nullable: false),
                    CreatedBy = table.Column<string>(type: "TEXT", nullable: true),
                    ModifiedOn = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ModifiedBy = table.Column<string>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    DeletedOn = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedBy = table.Column<string>(type: "TEXT", nullable: true),
                    SchoolId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AiConversations", x => x.Id);
                });

            // Role and ActionStatus are enum values stored as integers. ChartsJson and ActionJson
            // hold JSON as text and are null when a message has none. InputTokens and OutputTokens
            // map from long, so they can hold values past the 32-bit int range.
            migrationBuilder.CreateTable(
                name: "AiMessages",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    ConversationId = table.Column<int>(type: "INTEGER", nullable: false),
                    Role = table.Column<int>(type: "INTEGER", nullable: false),
                    Content = table.Column<string>(type: "TEXT", nullable: false),
                    ChartsJson = table.Column<string>(type: "TEXT", nullable: true),
                    ActionJson = table.Column<string>(type: "TEXT", nullable: true),
                    ActionStatus = table.Column<int>(type: "INTEGER", nullable: false),
                    ActionResult = table.Column<string>(type: "TEXT", nullable: true),
                    Model = table.Column<string>(type: "TEXT", nullable: true),
                    InputTokens = table.Column<long>(type: "INTEGER", nullable: false),
                    OutputTokens = table.Column<long>(type: "INTEGER", nullable: false),
                    SentOn = table.Column<DateTime>(type: "TEXT", nullable: false),
                    CreatedOn = table.Column<DateTime>(type: "TEXT", nullable: false),
                    CreatedBy = table.Column<string>(type: "TEXT", nullable: true),
                    ModifiedOn = table.Column<DateTime>(type: "TEXT", nullable: true),
                    ModifiedBy = table.Column<string>(type: "TEXT", nullable: true),
                    IsDeleted = table.Column<bool>(type: "INTEGER", nullable: false),
                    DeletedOn = table.Column<DateTime>(type: "TEXT", nullable: true),
                    DeletedBy = table.Column<string>(type: "TEXT", nullable: true),
                    SchoolId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_AiMessages", x => x.Id);
                    // No delete action is given, so the database refuses to delete a conversation
                    // row while message rows still point at it, instead of removing the messages
                    // with it.
                    table.ForeignKey(
                        name: "FK_AiMessages_AiConversations_ConversationId",
                        column: x => x.ConversationId,
                        principalTable: "AiConversations",
                        principalColumn: "Id");
                });

            // Indexing the key column lets one conversation's messages be read without scanning
            // the whole table, and lets the key check on delete find dependents the same way.
            migrationBuilder.CreateIndex(
                name: "IX_AiMessages_ConversationId",
                table: "AiMessages",
                column: "ConversationId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Messages go first because they hold the key into AiConversations.
            migrationBuilder.DropTable(
                name: "AiMessages");

            migrationBuilder.DropTable(
                name: "AiConversations");

            // Dropping the columns discards any AI provider, model and key that a school has
            // saved.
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
