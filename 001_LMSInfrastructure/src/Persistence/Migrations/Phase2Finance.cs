/*
 * Reverses the Phase2Finance migration by dropping seven finance tables one after another,
 * deleting all data they hold.
 */
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Migrations.Operations.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

#nullable disable

namespace LMS.Infrastructure.Persistence.Migrations
{
    public partial class Phase2Finance : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "FeeInvoiceLines");

            migrationBuilder.DropTable(
                name: "FeeParticulars");

            migrationBuilder.DropTable(
                name: "FeePayments");

            migrationBuilder.DropTable(
                name: "LedgerEntries");

            migrationBuilder.DropTable(
                name: "SalaryPayments");

            // FeeInvoices is dropped only after FeeInvoiceLines, FeeParticulars and FeePayments
            // are gone.
            migrationBuilder.DropTable(
                name: "FeeInvoices");

            // AccountHeads is dropped last, so it still exists while every other table here is
            // removed.
            migrationBuilder.DropTable(
                name: "AccountHeads");
        }
    }
}
