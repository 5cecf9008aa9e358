using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class AttendanceHardwareAndCloudSync : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Punch rows go first so that, if they reference devices by foreign key, the devices
            // table can be dropped without a constraint error. Dropping either table discards its
            // rows, and running Up again will not restore them.
            migrationBuilder.DropTable(
                name: "AttendancePunches");

            migrationBuilder.DropTable(
                name: "AttendanceDevices");

            // Each dropped column loses its stored values, such as card numbers and sync settings,
            // for good.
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

            // Only TimeOut is dropped here, so any TimeIn column on EmployeeAttendance is left in
            // place.
            migrationBuilder.DropColumn(
                name: "TimeOut",
                table: "EmployeeAttendance");
        }
    }
}
