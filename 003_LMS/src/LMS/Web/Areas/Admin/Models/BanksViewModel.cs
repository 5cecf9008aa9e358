/*
 * Carries the admin bank-account page: a list of stored Bank entities next to one input model
 * whose data-annotation rules validate a new bank's name, account number, optional address,
 * invoice instructions and logo when the form posts back.
 */
using System.ComponentModel.DataAnnotations;
using LMS.Domain.Entities;
using Microsoft.AspNetCore.Http;

namespace LMS.Web.Areas.Admin.Models;

public sealed class BankInputModel
{
    [Required, StringLength(150), Display(Name = "Bank name")]
    public string Name { get; set; } = string.Empty;

    [Required, StringLength(50), Display(Name = "Account number")]
    public string AccountNumber { get; set; } = string.Empty;

    [StringLength(300), Display(Name = "Branch address")]
    public string? Address { get; set; }

    [StringLength(1000), Display(Name = "Instructions on invoice")]
    public string? Instructions { get; set; }

    /// <summary>
    /// Left null when the form is posted without a file.
    /// </summary>
    [Display(Name = "Bank logo")]
    public IFormFile? Logo { get; set; }
}

public sealed class BanksViewModel
{
    public List<Bank> Banks { get; set; } = new();
    public BankInputModel Input { get; set; } = new();
}
