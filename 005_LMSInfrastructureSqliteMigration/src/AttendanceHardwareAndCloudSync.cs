/*
 * Extends the SQLite schema for hardware attendance and cloud sync as an Entity Framework Core
 * migration. Up adds card numbers to students and employees, clock times to attendance rows and
 * cloud sync settings to SchoolSettings, then creates a device table and a punch table that
 * references it. Down reverses every step, dropping the punch table before the device table it
 * points to, then removing the added columns.
 */
using LMS.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Sqlite.Migrations
{
    public partial class AttendanceHardwareAndCloudSync : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Nullable, so existing student rows can take the new column without a value.
            migrationBuilder.AddColumn<string>(
                name: "CardNo",
                table: "Students",
                type: "TEXT",
                nullable: true);

            // SQLite has no time type, so TimeOnly is stored as TEXT. The column is nullable so
            // existing attendance rows stay valid.
            migrationBuilder.AddColumn<TimeOnly>(
                name: "TimeIn",
                table: "StudentAttendance",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<TimeOnly>(
                name: "TimeOut",
                table: "StudentAttendance",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CloudServerUrl",
                table: "SchoolSettings",
                type: "TEXT",
                nullable: true);

            // CloudSyncHours is the only added column that is non-nullable. A NOT NULL column
            // added to existing rows needs a default, so every current SchoolSettings row gets 0.
            migrationBuilder.AddColumn<int>(
                name: "CloudSyncHours",
                table: "SchoolSettings",
                type: "INTEGER",
                nullable: false,
                defaultValue: 0);

            migrationBuilder.AddColumn<string>(
                name: "CloudSyncKey",
                table: "SchoolSettings",
                type: "TEXT",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CloudSyncLastNote",
                table: "SchoolSettings",
                type: "TEXT",
                nullable: true);

            // SQLite has no date type, so DateTime is stored as TEXT. Null means no value has been
            // recorded.
            migrationBuilder.AddColumn<DateTime>(
                name: "CloudSyncLastOn",
                table: "SchoolSettings",
                type: "TEXT",
                nullable: true);

            // Employees get a CardNo matching the one on Students.
            migrationBuilder.AddColumn<string>(
                name: "CardNo",
                table: "Employees",
                type: "TEXT",
                nullable: true);

            // Only TimeOut is added to EmployeeAttendance, while StudentAttendance receives both
            // TimeIn and TimeOut.
            migrationBuilder.AddColumn<TimeOnly>(
                name: "TimeOut",
                table: "EmployeeAttendance",
                type: "TEXT",
                nullable: true);

            // Each device row carries its own ApiKey and a PunchCount alongside audit and
            // soft-delete columns. SchoolId is required, but no foreign key is declared for it
            // here.
            migrationBuilder.CreateTable(
                name: "AttendanceDevices",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Location = table.Column<string>(type: "TEXT", nullable: true),
                    ApiKey = table.Column<string>(type: "TEXT", nullable: false),
                    IsActive = table.Column<bool>(type: "INTEGER", nullable: false),
                    LastSeenOn = table.Column<DateTime>(type: "TEXT", nullable: true),
                    PunchCount = table.Column<int>(type: "INTEGER", nullable: false),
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
                    // With the Autoincrement annotation, Id becomes INTEGER PRIMARY KEY
                    // AUTOINCREMENT, so SQLite does not reuse ids of deleted rows.
                    table.PrimaryKey("PK_AttendanceDevices", x => x.Id);
                });

            // PersonKind and PersonId are plain integers with no foreign key. Nothing in the
            // database checks that the referenced person exists.
            migrationBuilder.CreateTable(
                name: "AttendancePunches",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Code = table.Column<string>(type: "TEXT", nullable: false),
                    PersonKind = table.Column<int>(type: "INTEGER", nullable: false),
                    PersonId = table.Column<int>(type: "INTEGER", nullable: false),
                    Time = table.Column<DateTime>(type: "TEXT", nullable: false),
                    Direction = table.Column<int>(type: "INTEGER", nullable: false),
                    Source = table.Column<int>(type: "INTEGER", nullable: false),
                    DeviceId = table.Column<int>(type: "INTEGER", nullable: true),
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
                    table.PrimaryKey("PK_AttendancePunches", x => x.Id);
                    // DeviceId is nullable, so a punch may have no device. No onDelete is given,
                    // so the action defaults to none, and deleting a device that still has punches
                    // fails while SQLite foreign key enforcement is on.
                    table.ForeignKey(
                        name: "FK_AttendancePunches_AttendanceDevices_DeviceId",
                        column: x => x.DeviceId,
                        principalTable: "AttendanceDevices",
                        principalColumn: "Id");
                });

            // Indexes DeviceId so punches for a device, and the foreign key check on device
            // deletion, avoid a full table scan.
            migrationBuilder.CreateIndex(
                name: "IX_AttendancePunches_DeviceId",
                table: "AttendancePunches",
                column: "DeviceId");
        }

        /// <summary>
        /// Reverses Up. Values held in the dropped tables and columns are lost, and rerunning Up
        /// brings the columns back empty, with CloudSyncHours at 0.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // AttendancePunches must go first because its foreign key references
            // AttendanceDevices.
            migrationBuilder.DropTable(
                name: "AttendancePunches");

            migrationBuilder.DropTable(
                name: "AttendanceDevices");

            // SQLite has limited ALTER TABLE support, so the EF Core SQLite provider may rebuild
            // the table to drop a column.
            migrationBuilder.DropColumn(
                name: "CardNo",
                table: "Students");

            migrationBuilder.DropColumn(
                name: "TimeIn",
                table: "StudentAttendance");

            migrationBuilder.DropColumn(
                name: "TimeOut",
                table: "StudentAttendance");

            migrationBuilder.DropColumn(
                name: "CloudServerUrl",
                table: "SchoolSettings");

            migrationBuilder.DropColumn(
                name: "CloudSyncHours",
                table: "SchoolSettings");

            migrationBuilder.DropColumn(
                name: "CloudSyncKey",
                table: "SchoolSettings");

            migrationBuilder.DropColumn(
                name: "CloudSyncLastNote",
                table: "SchoolSettings");

            migrationBuilder.DropColumn(
                name: "CloudSyncLastOn",
                table: "SchoolSettings");

            migrationBuilder.DropColumn(
                name: "CardNo",
                table: "Employees");

            // This is the last of the ten added columns removed, which leaves the schema as it was
            // before Up.
            migrationBuilder.DropColumn(
                name: "TimeOut",
                table: "EmployeeAttendance");
        }
    }
}
