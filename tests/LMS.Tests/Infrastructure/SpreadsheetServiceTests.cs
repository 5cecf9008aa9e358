/*
 * Builds a workbook with SpreadsheetService and reads it back as one dictionary per data row,
 * keyed by header. A null cell comes back as an empty string, and text such as a phone number with
 * a space is unchanged.
 */
using LMS.Infrastructure.Services;
using Xunit;

namespace LMS.Tests.Infrastructure;

public class SpreadsheetServiceTests
{
    [Fact]
    public void A_built_workbook_reads_back_as_header_to_cell_rows()
    {
        var sheets = new SpreadsheetService();
        var xlsx = sheets.Build("Students", ["Name", "Class", "Phone"], [["Ali", "5", "0300 1234567"], ["Sara", null!, "0311"]]);

        var rows = sheets.Read(new MemoryStream(xlsx));

        Assert.Equal(2, rows.Count);
        Assert.Equal(new Dictionary<string, string> { ["Name"] = "Ali", ["Class"] = "5", ["Phone"] = "0300 1234567" }, rows[0]);
        Assert.Equal(new Dictionary<string, string> { ["Name"] = "Sara", ["Class"] = "", ["Phone"] = "0311" }, rows[1]);
    }
}
