using LMS.Infrastructure.Persistence;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Sqlite.Migrations
{
    public partial class AttendanceHardwareAndCloudSync : Migration
    {
        /// <summary>
        /// Reverts this migration's schema additions; any data held in the dropped tables and
        /// columns is lost and does not come back if the migration is reapplied.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Punches go before devices so that a punch row pointing at a device never outlives
            // the table it refers to.
            migrationBuilder.DropTable(
                name: "AttendancePunches");

            migrationBuilder.DropTable(
                name: "AttendanceDevices");

            // SQLite cannot drop a column in place in every case, so EF Core may rebuild the table
            // to remove it.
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

            migrationBuilder.DropColumn(
                name: "TimeOut",
                table: "EmployeeAttendance");
        }
    }
}
