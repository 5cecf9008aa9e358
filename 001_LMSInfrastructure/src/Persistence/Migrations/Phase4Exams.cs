using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations;

public partial class Phase4Exams : Migration
{
    protected override void Down(Microsoft.EntityFrameworkCore.Migrations.MigrationBuilder migrationBuilder)
    {
        // Child tables holding marks go first, since they reference ClassTests, ExamSubjects and
        // Exams and block those drops otherwise.
        migrationBuilder.DropTable("ClassTestMarks");
        migrationBuilder.DropTable("ExamMarks");
        migrationBuilder.DropTable("ExamSubjects");
        // Parent tables are dropped last, once nothing still references them.
        migrationBuilder.DropTable("ClassTests");
        migrationBuilder.DropTable("Exams");
    }
}
