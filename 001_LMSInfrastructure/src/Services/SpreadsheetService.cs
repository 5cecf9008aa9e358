using ClosedXML.Excel;
using LMS.Application.Abstractions;

namespace LMS.Infrastructure.Services;

/// <summary>Reads and writes .xlsx workbooks: one sheet, a header row, then data rows.</summary>
public sealed class SpreadsheetService : ISpreadsheetService
{
    /// <summary>
    /// Reads the first sheet; the first used row names the columns. Blank rows are skipped, and a
    /// header cell that is empty gets no entry.
    /// </summary>
    public IReadOnlyList<IReadOnlyDictionary<string, string>> Read(Stream xlsx)
    {
        using var book = new XLWorkbook(xlsx);
        var sheet = book.Worksheets.First();
        var used = sheet.RangeUsed();
        if (used is null) return [];
        var rows = used.Rows().ToList();
        var headers = rows[0].Cells().Select(c => c.GetString().Trim()).ToList();
        var result = new List<IReadOnlyDictionary<string, string>>();
        foreach (var row in rows.Skip(1))
        {
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < headers.Count; i++)
                if (headers[i].Length > 0) map[headers[i]] = row.Cell(i + 1).GetFormattedString().Trim();
            if (map.Values.Any(v => v.Length > 0)) result.Add(map);
        }
        return result;
    }

    public byte[] Build(string sheetName, IReadOnlyList<string> headers, IEnumerable<IReadOnlyList<string>> rows)
    {
        using var book = new XLWorkbook();
        var sheet = book.Worksheets.Add(sheetName);
        for (int c = 0; c < headers.Count; c++) sheet.Cell(1, c + 1).Value = headers[c];
        sheet.Row(1).Style.Font.Bold = true;
        int r = 2;
        foreach (var row in rows)
        {
            for (int c = 0; c < row.Count; c++) sheet.Cell(r, c + 1).Value = row[c];
            r++;
        }
        sheet.Columns().AdjustToContents();
        using var ms = new MemoryStream();
        book.SaveAs(ms);
        return ms.ToArray();
    }
}
