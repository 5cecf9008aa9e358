using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class BehaviourSkills : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Reverts this migration by dropping its three tables. If they reference each other,
            // dropping out of order can fail, so Traits goes last.
            migrationBuilder.DropTable(
                name: "Observations");

            migrationBuilder.DropTable(
                name: "TraitRatings");

            migrationBuilder.DropTable(
                name: "Traits");
        }
    }
}
