namespace LMS.Domain.Enums;

// What a ledger entry is linked to, if anything.
public enum LedgerSource
{
    /// <summary>
    /// Manual means the entry has no linked fee or salary record.
    /// </summary>
    Manual = 1,
    Fee,
    Salary,
}
