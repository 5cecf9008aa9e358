/*
 * Form and page models for scheduling live classes. The input holds a title, an optional meeting
 * link, an audience, date and time, and a duration, and the page model splits existing classes
 * into upcoming and past lists.
 */
using System.ComponentModel.DataAnnotations;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace LMS.Web.Areas.Admin.Models;

public sealed class LiveClassInput
{
    [Required]
    [StringLength(150)]
    [Display(Name = "Title")]
    public string Title { get; set; } = string.Empty;

    /// <summary>
    /// Optional and capped at 500 characters; UseBuiltInRoom below defaults to true.
    /// </summary>
    [StringLength(500)]
    [Display(Name = "Meeting link")]
    public string? JoinUrl { get; set; }

    [Display(Name = "Video")]
    public bool UseBuiltInRoom { get; set; } = true;

    /// <summary>
    /// Defaults to all students; the class, student and employee fields that follow are all
    /// optional, and no annotation ties any of them to the chosen audience.
    /// </summary>
    [Display(Name = "Who can join")]
    public LiveClassAudience Audience { get; set; } = LiveClassAudience.AllStudents;

    [Display(Name = "Class")]
    public int? ClassId { get; set; }

    [Display(Name = "Student registration no.")]
    public string? StudentRegNo { get; set; }

    [Display(Name = "Employee no.")]
    public string? EmployeeNo { get; set; }

    [Required]
    [Display(Name = "Date")]
    public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);

    [Required]
    [Display(Name = "Time")]
    public TimeOnly Time { get; set; } = new(9, 0);

    /// <summary>
    /// Allowed from 5 to 600 minutes, which is at most ten hours; the default is 60.
    /// </summary>
    [Range(5, 600)]
    [Display(Name = "Duration (minutes)")]
    public int DurationMinutes { get; set; } = 60;

    [StringLength(1000)]
    [Display(Name = "Message to participants")]
    public string? Message { get; set; }
}

public sealed class LiveClassesViewModel
{
    public LiveClassInput Input { get; set; } = new();
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    public List<LiveClass> Upcoming { get; set; } = [];
    public List<LiveClass> Past { get; set; } = [];

    /// <summary>
    /// Defaults to the public Jitsi Meet server domain.
    /// </summary>
    public string JitsiDomain { get; set; } = "meet.jit.si";

    public bool IsRestricted { get; set; }
}
