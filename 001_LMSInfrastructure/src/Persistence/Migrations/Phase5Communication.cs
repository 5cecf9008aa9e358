using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    /// <inheritdoc />
    public partial class Phase5Communication : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Drop order matters: ChatMessages goes before Conversations and IssuedCertificates
            // before CertificateTemplates, so no table is dropped while another still points at
            // it.
            migrationBuilder.DropTable(
                name: "ChatMessages");

            migrationBuilder.DropTable(
                name: "IssuedCertificates");

            migrationBuilder.DropTable(
                name: "LiveClasses");

            migrationBuilder.DropTable(
                name: "SmsMessages");

            migrationBuilder.DropTable(
                name: "SmsTemplates");

            // Conversations is dropped only after ChatMessages is gone.
            migrationBuilder.DropTable(
                name: "Conversations");

            // CertificateTemplates is dropped last, after IssuedCertificates.
            migrationBuilder.DropTable(
                name: "CertificateTemplates");
        }
    }
}
