/*
 * Extends the attendance schema with card numbers, clock-in and clock-out times, cloud-sync
 * settings, and two new tables for devices and their punches. Up adds nullable columns to five
 * existing tables and creates AttendanceDevices before AttendancePunches, because punches hold a
 * foreign key to devices. Down undoes the same changes in the opposite order, dropping the
 * dependent punches table first. Columns removed by Down lose their stored values, and running Up
 * again does not bring them back.
 */
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class AttendanceHardwareAndCloudSync : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The column is nullable, so existing student rows stay valid with NULL and need no
            // default value.
            migrationBuilder.AddColumn<string>(
                name: "CardNo",
                table: "Students",
                type: "nvarchar(max)",
                nullable: true);

            // A SQL time column maps to TimeOnly, holding a time of day with no date; NULL means
            // no time has been recorded.
            migrationBuilder.AddColumn<TimeOnly>(
                name: "TimeIn",
                table: "StudentAttendance",
                type: "time",
                nullable: true);

            migrationBuilder.AddColumn<TimeOnly>(
                name: "TimeOut",
                table: "StudentAttendance",
                type: "time",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CloudServerUrl",
                table: "SchoolSettings",
                type: "nvarchar(max)",
                nullable: true);

            // Because this column is non-nullable, existing SchoolSettings rows need a value, and
            // defaultValue 0 fills them. For example, a school row created before this migration
            // reads CloudSyncHours = 0 afterwards.
            migrationBuilder.AddColumn<int>(
                name: "CloudSyncHours",
                table: "SchoolSettings",
                type: "int",
                nullable: false,
                defaultValue: 0);

            // Nullable like the other sync text columns, so schools with no sync configured keep
            // NULL here.
            migrationBuilder.AddColumn<string>(
                name: "CloudSyncKey",
                table: "SchoolSettings",
                type: "nvarchar(max)",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CloudSyncLastNote",
                table: "SchoolSettings",
                type: "nvarchar(max)",
                nullable: true);

            // Stays NULL until something writes a sync time, so code reading it must handle the
            // unset case.
            migrationBuilder.AddColumn<DateTime>(
                name: "CloudSyncLastOn",
                table: "SchoolSettings",
                type: "datetime2",
                nullable: true);

            migrationBuilder.AddColumn<string>(
                name: "CardNo",
                table: "Employees",
                type: "nvarchar(max)",
                nullable: true);

            // Only TimeOut is added to EmployeeAttendance, while StudentAttendance gets both
            // TimeIn and TimeOut.
            migrationBuilder.AddColumn<TimeOnly>(
                name: "TimeOut",
                table: "EmployeeAttendance",
                type: "time",
                nullable: true);

            // Devices carry audit and soft-delete columns (IsDeleted, DeletedOn, DeletedBy) plus a
            // non-null SchoolId. No foreign key on SchoolId is created here.
            migrationBuilder.CreateTable(
                name: "AttendanceDevices",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Name = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    Location = table.Column<string>(type: "nvarchar(max)", nullable: true),
                    ApiKey = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    IsActive = table.Column<bool>(type: "bit", nullable: false),
                    LastSeenOn = table.Column<DateTime>(type: "datetime2", nullable: true),
                    PunchCount = table.Column<int>(type: "int", nullable: false),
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
                    // Id is an identity column starting at 1 and increasing by 1, so the database
                    // assigns it on insert.
                    table.PrimaryKey("PK_AttendanceDevices", x => x.Id);
                });

            // PersonKind and PersonId are plain ints with no foreign key, so the database does not
            // check that the referenced person exists. Direction and Source are stored as ints.
            migrationBuilder.CreateTable(
                name: "AttendancePunches",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("SqlServer:Identity", "1, 1"),
                    Code = table.Column<string>(type: "nvarchar(max)", nullable: false),
                    PersonKind = table.Column<int>(type: "int", nullable: false),
                    PersonId = table.Column<int>(type: "int", nullable: false),
                    Time = table.Column<DateTime>(type: "datetime2", nullable: false),
                    Direction = table.Column<int>(type: "int", nullable: false),
                    Source = table.Column<int>(type: "int", nullable: false),
                    DeviceId = table.Column<int>(type: "int", nullable: true),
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
                    table.PrimaryKey("PK_AttendancePunches", x => x.Id);
                    // DeviceId is nullable, so a punch can exist with no device. No onDelete is
                    // given, so the migration default of NoAction applies, and SQL Server rejects
                    // deleting a device that punches still reference.
                    table.ForeignKey(
                        name: "FK_AttendancePunches_AttendanceDevices_DeviceId",
                        column: x => x.DeviceId,
                        principalTable: "AttendanceDevices",
                        principalColumn: "Id");
                });

            // Indexes the foreign-key column so lookups and joins from a device to its punches do
            // not scan the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_AttendancePunches_DeviceId",
                table: "AttendancePunches",
                column: "DeviceId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Punches must be dropped before devices, because their foreign key references
            // AttendanceDevices. Dropping devices first would fail on that constraint.
            migrationBuilder.DropTable(
                name: "AttendancePunches");

            migrationBuilder.DropTable(
                name: "AttendanceDevices");

            // Dropping a column discards its data. Card numbers entered after Up are lost when
            // Down runs.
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

            // Any configured sync interval is lost here. Re-running Up recreates the column with
            // the default 0 in every row.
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

            // Employee rows lose their recorded TimeOut values.
            migrationBuilder.DropColumn(
                name: "TimeOut",
                table: "EmployeeAttendance");
        }
    }
}
