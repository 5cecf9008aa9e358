/*
 * Tests the small shared helpers by calling each static method directly: next-number generation
 * from existing numbers, whitespace normalization, lenient date parsing, month ranges, month-key
 * parsing and a school's default account heads. Each test builds its own inputs and no state is
 * shared, so the tests can run in any order.
 */
using LMS.Application.Accounts;
using LMS.Application.Common;
using LMS.Application.Reports;
using LMS.Domain.Enums;
using Xunit;

namespace LMS.Tests.Application;

public class CommonTests
{
    [Fact]
    public void Next_starts_at_one_padded_to_width()
    {
        // With no existing numbers the count starts at 1, padded to four digits by default.
        Assert.Equal("R0001", NumberSequence.Next("R", []));
        // The prefix is trimmed first, so " INV- " becomes "INV-", and the third argument sets the
        // width to three.
        Assert.Equal("INV-001", NumberSequence.Next(" INV- ", [], 3));
    }

    [Fact]
    public void Next_follows_the_highest_numeric_suffix_for_the_prefix()
    {
        // Only values that are the prefix followed by digits alone count, ignoring case and outer
        // spaces. " r0012 " gives 12, while "R-OLD", "R12A", "X0099", the bare "R" and the
        // oversized "R99999999999" are skipped, so 12 + 1 gives R0013.
        Assert.Equal("R0013", NumberSequence.Next("R", [" r0012 ", "R0003", "R-OLD", "R12A", "X0099", "R", "R99999999999"]));
        // Width is a minimum: 12346 needs five digits and is not cut to four.
        Assert.Equal("R12346", NumberSequence.Next("R", ["R12345"]));
        // With an empty prefix, "7" counts but "A9" does not, giving 8 padded to 0008.
        Assert.Equal("0008", NumberSequence.Next("", ["7", "A9"]));
    }

    [Fact]
    public void Normalize_removes_all_whitespace()
    {
        Assert.Equal("AB-12", NumberSequence.Normalize(" A B-\t1 2 "));
    }

    /// <summary>
    /// When a slash date reads both ways, day-first wins; 12/25 only fits month-first. "44927" is
    /// taken as an Excel day serial and gives 1 January 2023.
    /// </summary>
    [Theory]
    [InlineData("03/04/2024", 2024, 4, 3)]      // day first
    [InlineData("12/25/2024", 2024, 12, 25)]    // only month-first fits
    [InlineData(" 2024/03/04 ", 2024, 3, 4)]
    [InlineData("2024-03-04T10:30:00", 2024, 3, 4)] // general parse
    [InlineData("44927", 2023, 1, 1)]              // Excel serial
    public void Dates_parse_many_shapes(string value, int y, int m, int d) =>
        Assert.Equal(new DateOnly(y, m, d), Dates.TryParse(value));

    /// <summary>
    /// Serials are accepted only inside a window, so 1 and 80000 both give null.
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData(" ")]
    [InlineData("someday")]
    [InlineData("1")]        // serial numbers start above 1
    [InlineData("80000")]    // and stay below 80000
    public void Dates_unreadable_values_are_null(string? value) => Assert.Null(Dates.TryParse(value));

    [Fact]
    public void Months_runs_inclusively_by_month_in_either_direction()
    {
        var expected = new List<DateOnly> { new(2024, 12, 1), new(2025, 1, 1), new(2025, 2, 1), new(2025, 3, 1) };

        // Days are ignored: 31 December to 1 March still covers four months, each returned as its
        // first day.
        Assert.Equal(expected, MonthRange.Months(new DateOnly(2024, 12, 31), new DateOnly(2025, 3, 1)));
        // Reversed ends give the same ascending list.
        Assert.Equal(expected, MonthRange.Months(new DateOnly(2025, 3, 15), new DateOnly(2024, 12, 2)));
        Assert.Equal([new DateOnly(2025, 3, 1)], MonthRange.Months(new DateOnly(2025, 3, 31), new DateOnly(2025, 3, 1)));
    }

    [Fact]
    public void Last_counts_back_from_the_current_month_and_is_never_empty()
    {
        var march = new DateOnly(2025, 3, 20);

        // The current month is counted, so three months from 20 March are January to March.
        Assert.Equal([new DateOnly(2025, 1, 1), new DateOnly(2025, 2, 1), new DateOnly(2025, 3, 1)], MonthRange.Last(3, march));
        // A zero count still returns the current month, so the list is never empty.
        Assert.Equal([new DateOnly(2025, 3, 1)], MonthRange.Last(0, march));
    }

    [Theory]
    [InlineData("2024-03", true, 2024, 3)]
    [InlineData("2024-3", false, 1, 1)]
    [InlineData("2024/03", false, 1, 1)]
    [InlineData("2024-13", false, 1, 1)]
    [InlineData("0000-05", false, 1, 1)]
    [InlineData("abcd-05", false, 1, 1)]
    [InlineData(null, false, 1, 1)]
    public void MonthRange_TryParse_accepts_only_yyyy_MM(string? value, bool ok, int y, int m)
    {
        Assert.Equal(ok, MonthRange.TryParse(value, out var month));
        Assert.Equal(ok ? new DateOnly(y, m, 1) : default, month);
    }

    [Fact]
    public void Default_heads_include_the_two_system_heads_posting_looks_up()
    {
        // School 4's defaults must all carry that id, have distinct names, list exactly the Fees
        // income and Salaries expense heads as system heads in that order, and include at least
        // one non-system head of each type.
        var heads = SystemHeads.Defaults(4).ToList();

        Assert.All(heads, h => Assert.Equal(4, h.SchoolId));
        Assert.Equal(heads.Count, heads.Select(h => h.Name).Distinct().Count());
        Assert.Equal([(SystemHeads.Fees, AccountType.Income), (SystemHeads.Salaries, AccountType.Expense)],
            heads.Where(h => h.IsSystem).Select(h => (h.Name, h.Type)));
        Assert.Contains(heads, h => !h.IsSystem && h.Type == AccountType.Income);
        Assert.Contains(heads, h => !h.IsSystem && h.Type == AccountType.Expense);
    }
}
