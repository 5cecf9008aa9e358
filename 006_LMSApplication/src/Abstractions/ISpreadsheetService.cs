/*
 * Reads xlsx rows as string-keyed dictionaries, and builds a named sheet from headers and string
 * rows as bytes.
 */
namespace LMS.Application.Abstractions;

public interface ISpreadsheetService
{
    IReadOnlyList<IReadOnlyDictionary<string, string>> Read(Stream xlsx);
    byte[] Build(string sheetName, IReadOnlyList<string> headers, IEnumerable<IReadOnlyList<string>> rows);
}
