/*
 * Schema migration that adds two columns to the LiveClasses table: a nullable text RoomName and a
 * required bit flag UseBuiltInRoom; Down drops both columns again.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261105224140_LiveClassRoom")]
    public partial class LiveClassRoom : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so rows that already exist simply get NULL and need no backfill.
            migrationBuilder.AddColumn<string>(
                name: "RoomName",
                table: "LiveClasses",
                type: "nvarchar(max)",
                nullable: true);

            // The false default fills existing rows, which a non-nullable column needs in order to
            // be added to a populated table.
            migrationBuilder.AddColumn<bool>(
                name: "UseBuiltInRoom",
                table: "LiveClasses",
                type: "bit",
                nullable: false,
                defaultValue: false);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the columns discards their stored values, so re-applying Up leaves RoomName
            // NULL and UseBuiltInRoom false.
            migrationBuilder.DropColumn(
                name: "RoomName",
                table: "LiveClasses");

            migrationBuilder.DropColumn(
                name: "UseBuiltInRoom",
                table: "LiveClasses");
        }
    }
}
