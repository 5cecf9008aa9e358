/*
 * View and form models for the admin accounts pages: ledger heads, ledger entry and the income and
 * expense statement. The types only carry data between controllers and views. ClosingBalance is
 * the only member that computes anything, and it works from the statement's opening balance and
 * period totals.
 */
using System.ComponentModel.DataAnnotations;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace LMS.Web.Areas.Admin.Models;

public sealed class HeadsViewModel
{
    public List<AccountHead> Heads { get; set; } = [];
    public HeadInput Input { get; set; } = new();
    /// <summary>
    /// Both dictionaries are keyed by an int and start empty, so the indexer throws
    /// KeyNotFoundException for a key nobody added; TryGetValue or GetValueOrDefault avoids that.
    /// </summary>
    public Dictionary<int, int> UsageCount { get; set; } = [];
    public Dictionary<int, decimal> UsageTotal { get; set; } = [];
}

public sealed class LedgerInput
{
    /// <summary>
    /// The int is nullable so that Required can reject an unchosen dropdown; a plain int would bind
    /// as 0 and pass Required.
    /// </summary>
    [Required(ErrorMessage = "Choose a head.")]
    [Display(Name = "Account head")]
    public int? AccountHeadId { get; set; }

    /// <summary>
    /// DateOnly can never be null, so Required adds little here; a new instance defaults to today
    /// by the server's local clock.
    /// </summary>
    [Required]
    [DataType(DataType.Date)]
    [Display(Name = "Date")]
    public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);

    /// <summary>
    /// The range starts at 0.01, so zero and negative amounts fail validation; the direction of the
    /// entry is carried by Type, not by the sign.
    /// </summary>
    [Range(0.01, 1_000_000_000)]
    public decimal Amount { get; set; }

    [Required]
    [StringLength(250)]
    public string Description { get; set; } = string.Empty;

    [StringLength(50)]
    [Display(Name = "Reference / receipt no.")]
    public string? Reference { get; set; }

    public AccountType Type { get; set; }

    /// <summary>
    /// These totals and the lists below are display data filled by the server, not values the user
    /// posts.
    /// </summary>
    public decimal TodayTotal { get; set; }
    public decimal MonthTotal { get; set; }
    public int MonthCount { get; set; }

    public IEnumerable<SelectListItem> Heads { get; set; } = [];
    public List<LedgerEntry> Recent { get; set; } = [];
}

public sealed class StatementViewModel
{
    public DateOnly From { get; set; }
    public DateOnly To { get; set; }
    public int? HeadId { get; set; }
    public decimal OpeningBalance { get; set; }
    public decimal TotalIncome { get; set; }
    public decimal TotalExpense { get; set; }
    /// <summary>
    /// Computed on every read and never stored: an opening balance of 1000, income of 500 and
    /// expense of 300 give 1000 + 500 − 300 = 1200.
    /// </summary>
    public decimal ClosingBalance => OpeningBalance + TotalIncome - TotalExpense;
    public List<StatementRow> Rows { get; set; } = [];
    public IEnumerable<SelectListItem> Heads { get; set; } = [];
}

/// <summary>The add/rename form of a ledger head.</summary>
public sealed class HeadInput
{
    public int? Id { get; set; }
    public string? Name { get; set; }
    public AccountType Type { get; set; }
}

/// <summary>One ledger line of the statement, with the running balance after it.</summary>
public sealed class StatementRow
{
    public int Id { get; set; }
    public DateOnly Date { get; set; }
    public string Head { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public decimal Income { get; set; }
    public decimal Expense { get; set; }
    public string? Reference { get; set; }
    public LedgerSource Source { get; set; }
    public decimal Balance { get; set; }
}
