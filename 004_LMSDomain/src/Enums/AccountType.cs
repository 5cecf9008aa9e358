/*
 * Ledger account direction; Expense is implicitly 2, after Income at 1.
 */
namespace LMS.Domain.Enums;

public enum AccountType
{
    Income = 1,
    Expense,
}
