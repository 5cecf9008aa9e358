using Microsoft.EntityFrameworkCore.Migrations;

namespace LMS.Infrastructure.Persistence.Migrations
{
    public partial class Phase7Timetable : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Timetable is dropped before Periods; keep this order if Timetable holds a foreign
            // key to Periods.
            migrationBuilder.DropTable(
                name: "Timetable");

            migrationBuilder.DropTable(
                name: "Periods");
        }
    }
}
