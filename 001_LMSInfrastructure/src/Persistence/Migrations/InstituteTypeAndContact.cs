/*
 * Adds to the Institutes table a required Type column and six optional contact and payment
 * columns, and Down removes the same seven. The nvarchar types are SQL Server column types.
 * Existing rows get "School" as their Type, and null in every new contact column.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    /// <summary>
    /// Adds a <c>Type</c> column on <c>Institutes</c> and the institute contact-detail columns.
    /// </summary>
    public partial class InstituteTypeAndContact : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // A non-null column added to a table that already has rows needs a default, or SQL
            // Server rejects the change. Here every existing institute becomes "School".
            migrationBuilder.AddColumn<string>(
                name: "Type",
                table: "Institutes",
                type: "nvarchar(16)",
                maxLength: 16,
                nullable: false,
                defaultValue: "School");

            // This column and the five after it are nullable, so existing rows keep null and need
            // no default.
            migrationBuilder.AddColumn<string>(
                name: "AccountName",
                table: "Institutes",
                type: "nvarchar(100)",
                maxLength: 100,
                nullable: true);

            // The bKash, Nagad, Rocket and contact phone columns hold at most 15 characters, so
            // the database refuses a longer number on save.
            migrationBuilder.AddColumn<string>(
                name: "BkashNumber",
                table: "Institutes",
                type: "nvarchar(15)",
                maxLength: 15,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ContactPersonName",
                table: "Institutes",
                type: "nvarchar(100)",
                maxLength: 100,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "ContactPersonPhoneNumber",
                table: "Institutes",
                type: "nvarchar(15)",
                maxLength: 15,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "NagadNumber",
                table: "Institutes",
                type: "nvarchar(15)",
                maxLength: 15,
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "RocketNumber",
                table: "Institutes",
                type: "nvarchar(15)",
                maxLength: 15,
                nullable: true);
        }

        /// <summary>
        /// Reverses Up by dropping each added column, so any type and contact data saved since then
        /// is lost.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping Type loses each institute's stored type. If Up runs again, every row is set
            // back to "School".
            migrationBuilder.DropColumn(name: "Type", table: "Institutes");
            migrationBuilder.DropColumn(name: "AccountName", table: "Institutes");
            migrationBuilder.DropColumn(name: "BkashNumber", table: "Institutes");
            migrationBuilder.DropColumn(name: "ContactPersonName", table: "Institutes");
            migrationBuilder.DropColumn(name: "ContactPersonPhoneNumber", table: "Institutes");
            migrationBuilder.DropColumn(name: "NagadNumber", table: "Institutes");
            migrationBuilder.DropColumn(name: "RocketNumber", table: "Institutes");
        }
    }
}
