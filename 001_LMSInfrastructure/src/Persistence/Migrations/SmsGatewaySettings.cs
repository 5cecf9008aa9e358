using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(AppDbContext))]
    [Migration("20261106104830_SmsGatewaySettings")]
    public partial class SmsGatewaySettings : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.AddColumn<string>(
                name: "SmsApiKey",
                table: "SchoolSettings",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SmsDeviceId",
                table: "SchoolSettings",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SmsFrom",
                table: "SchoolSettings",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SmsPassword",
                table: "SchoolSettings",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SmsProvider",
                table: "SchoolSettings",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SmsUrl",
                table: "SchoolSettings",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "SmsUsername",
                table: "SchoolSettings",
                type: "nvarchar(max)",
                nullable: true);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropColumn(
                name: "SmsApiKey",
                table: "SchoolSettings");

            migrationBuilder.DropColumn(
                name: "SmsDeviceId",
                table: "SchoolSettings");

            migrationBuilder.DropColumn(
                name: "SmsFrom",
                table: "SchoolSettings");

            migrationBuilder.DropColumn(
                name: "SmsPassword",
                table: "SchoolSettings");

            migrationBuilder.DropColumn(
                name: "SmsProvider",
                table: "SchoolSettings");

            migrationBuilder.DropColumn(
                name: "SmsUrl",
                table: "SchoolSettings");

            migrationBuilder.DropColumn(
                name: "SmsUsername",
                table: "SchoolSettings");
        }
    }
}
