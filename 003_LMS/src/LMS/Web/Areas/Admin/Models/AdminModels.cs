/*
 * Plain data classes that carry values between the Admin area's controllers, views and posted
 * forms. Form inputs state their rules with data-annotation attributes, which the framework checks
 * during model binding; they only block a post where the model's validation state is consulted.
 * Page models hold the lists and select-list options a view renders, and several nest an Input
 * object beside those lists so the form and the list share one model. Apart from two computed
 * flags, none of the classes holds logic.
 */
using System.ComponentModel.DataAnnotations;
using LMS.Application.Attendance;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Rendering;

namespace LMS.Web.Areas.Admin.Models;

public sealed class ThemeViewModel
{
    /// <summary>
    /// Required rejects null, empty and whitespace-only text by default, so the language must be
    /// posted even though the property starts as "en".
    /// </summary>
    [Required, Display(Name = "Language")]
    public string LanguageCode { get; set; } = "en";

    /// <summary>The school-wide sidebar look.</summary>
    [Display(Name = "Sidebar")]
    public NavbarTheme NavbarTheme { get; set; } = NavbarTheme.Dark;

    /// <summary>
    /// The pattern needs a '#' followed by exactly six hex digits in either case: "#1d4ed8" passes,
    /// while "#fff" (three digits) and "1d4ed8" (no hash) fail with "Pick a colour."
    /// </summary>
    [Required, RegularExpression(@"^#[0-9a-fA-F]{6}$", ErrorMessage = "Pick a colour."), Display(Name = "Header colour")]
    public string HeaderColor { get; set; } = "#1d4ed8";

    /// <summary>
    /// The accent colour uses the same six-digit hex rule, so both colours are stored in one
    /// format.
    /// </summary>
    [Required, RegularExpression(@"^#[0-9a-fA-F]{6}$", ErrorMessage = "Pick a colour."), Display(Name = "Accent colour")]
    public string AccentColor { get; set; } = "#4f46e5";

    [Display(Name = "Right-to-left layout (RTL)")]
    public bool IsRtl { get; set; }
}

public sealed class RegionalViewModel
{
    /// <summary>
    /// The time zone starts empty, so Required fails unless the form posts a value; the attribute
    /// does not check that the id names a known zone.
    /// </summary>
    [Required, Display(Name = "Time zone")]
    public string TimeZoneId { get; set; } = string.Empty;

    /// <summary>
    /// StringLength(3) sets only a maximum, so "US" passes and "USDX" fails; there is no minimum
    /// length.
    /// </summary>
    [Required, StringLength(3), Display(Name = "Currency")]
    public string CurrencyCode { get; set; } = string.Empty;

    [Required, StringLength(10), Display(Name = "Currency symbol")]
    public string CurrencySymbol { get; set; } = string.Empty;
}

/// <summary>
/// A flat display row for the roles list; UserCount and PermissionCount are numbers set by whoever
/// builds the row, not counted here.
/// </summary>
public sealed class RoleListItem
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? Description { get; set; }
    public bool IsSystem { get; set; }
    public int UserCount { get; set; }
    public int PermissionCount { get; set; }
}

public sealed class RoleEditViewModel
{
    public string? Id { get; set; }
    /// <summary>
    /// The pattern allows one or more letters, digits, spaces, '&amp;' or '-': "Head of R&amp;D"
    /// passes, "Admin_2" fails on the underscore. StringLength caps the name at 50 characters.
    /// </summary>
    [Required, StringLength(50), Display(Name = "Role name"), RegularExpression(@"^[A-Za-z0-9 &-]+$", ErrorMessage = "Use letters, digits, spaces, '&' or '-'.")]
    public string Name { get; set; } = string.Empty;
    [StringLength(250)]
    public string? Description { get; set; }
    public bool IsSystem { get; set; }
    public bool IsAdmin { get; set; }
    /// <summary>
    /// Starts as an empty list, so code reading it never meets null unless null is assigned.
    /// </summary>
    public List<string> Selected { get; set; } = [];
}

public sealed class ReportCardSearchViewModel
{
    public string? Q { get; set; }
    /// <summary>
    /// The students found for Q; the list is empty until it is filled.
    /// </summary>
    public List<Student> Matches { get; set; } = [];
}

/// <summary>One-press backup to the school's home server (Settings, CLOUD SYNC tab).</summary>
public sealed class CloudSyncViewModel
{
    public bool IsDesktop { get; set; }
    public string? ServerUrl { get; set; }
    public string? SyncKey { get; set; }
    public int Hours { get; set; }

    public bool Configured { get; set; }
    /// <summary>
    /// LastOn and LastNote are nullable, so a view must handle the case where neither is set.
    /// </summary>
    public DateTime? LastOn { get; set; }
    public string? LastNote { get; set; }
    /// <summary>
    /// The outcome type is nested in CloudSyncClient; it is nullable, so a page can be shown with
    /// no outcome.
    /// </summary>
    public CloudSyncClient.SyncOutcome? Result { get; set; }
}

/// <summary>One line of the daily marking sheet.</summary>
public sealed class SheetRow
{
    public int Id { get; set; }
    public string Number { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string? PhotoPath { get; set; }
    /// <summary>
    /// Defaults to Present, so a row built without setting Status shows as present.
    /// </summary>
    public AttendanceStatus Status { get; set; } = AttendanceStatus.Present;
    public string? Sub { get; set; }
    public TimeOnly? TimeIn { get; set; }
    public string? Note { get; set; }
}

public sealed class StudentSheetViewModel
{
    [DataType(DataType.Date)]
    public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);
    public int? ClassId { get; set; }
    public string? ClassName { get; set; }
    public bool AlreadyMarked { get; set; }
    public List<SheetRow> Rows { get; set; } = [];
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
}

public sealed class EmployeeSheetViewModel
{
    [DataType(DataType.Date)]
    public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);
    public bool AlreadyMarked { get; set; }
    public List<SheetRow> Rows { get; set; } = [];
}

/// <summary>One row of a posted marking sheet — the `Marks[i].…` property names are the form
/// field names the sheet's inputs use (`name="Marks[@i].Id"`), so these stay public get/set.</summary>
public sealed class MarkInput
{
    public int Id { get; set; }
    public AttendanceStatus Status { get; set; }
    /// <summary>
    /// The time arrives as raw posted text, unlike SheetRow.TimeIn; nothing in this class parses or
    /// checks it.
    /// </summary>
    public string? TimeIn { get; set; }
    [StringLength(250)]
    public string? Note { get; set; }
}

public sealed class ClassReportRow
{
    public int ClassId { get; set; }
    public string ClassName { get; set; } = string.Empty;
    public int Students { get; set; }
    public AttendanceSummary Summary { get; set; } = AttendanceSummary.Empty;
    /// <summary>
    /// Derived, not stored: a class whose summary Total is zero counts as unmarked, and any
    /// positive total counts as marked.
    /// </summary>
    public bool Marked => Summary.Total > 0;
    /// <summary>
    /// Each tuple holds a student's number, name and status; its element names are what views read
    /// them by.
    /// </summary>
    public List<(string number, string name, AttendanceStatus status)> NotPresent { get; set; } = [];
}

public sealed class ClassReportViewModel
{
    public DateOnly Date { get; set; }
    public List<ClassReportRow> Rows { get; set; } = [];
    public int StaffTotal { get; set; }
    public AttendanceSummary Staff { get; set; } = AttendanceSummary.Empty;
}

/// <summary>One person's row on the multi-day attendance report: how many of the days
/// are what (the summary bar) and their mark on each day, keyed by date.</summary>
public sealed class PersonAttendanceRow
{
    public int Id { get; set; }
    public string? Group { get; set; }
    public string Number { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public AttendanceSummary Summary { get; set; } = AttendanceSummary.Empty;
    /// <summary>
    /// One entry per date that has a mark; a date missing from the dictionary has no status to show
    /// for that person.
    /// </summary>
    public Dictionary<DateOnly, AttendanceStatus> Days { get; set; } = [];
}

/// <summary>Attendance between two dates — one column per day. Up to 31 days; a range any
/// longer doesn't lay out.</summary>
public sealed class RangeReportViewModel
{
    public int? ClassId { get; set; }
    public string? Q { get; set; }
    public DateOnly From { get; set; }
    public DateOnly To { get; set; }
    public List<DateOnly> Dates { get; set; } = [];
    public List<PersonAttendanceRow> Rows { get; set; } = [];
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    public bool IsEmployees { get; set; }
    /// <summary>
    /// Counts the Dates list, not the span between From and To. For example, 1 to 31 January gives
    /// 31 dates and false, while 1 January to 1 February gives 32 and true.
    /// </summary>
    public bool TooManyDays => Dates.Count > 31;
}

/// <summary>The school's homework register, filtered by the day a task was given, the class,
/// or who set it.</summary>
public sealed class HomeworkIndexViewModel
{
    /// <summary>
    /// All three filters are nullable, so an empty filter binds to null instead of a zero id.
    /// </summary>
    public DateOnly? Date { get; set; }
    public int? ClassId { get; set; }
    public int? TeacherId { get; set; }
    public List<Homework> Items { get; set; } = [];
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    public IEnumerable<SelectListItem> Teachers { get; set; } = [];
}

/// <summary>Create/edit a set homework entry.</summary>
public sealed class HomeworkEditViewModel
{
    public int? Id { get; set; }
    [DataType(DataType.Date), Display(Name = "Due date")]
    public DateOnly? DueDate { get; set; }
    /// <summary>
    /// Date is required and defaults to today; DueDate has no Required and may stay null.
    /// </summary>
    [Required, DataType(DataType.Date), Display(Name = "Homework date")]
    public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);

    /// <summary>
    /// The id is nullable, so an unselected dropdown binds to null and Required reports "Choose a
    /// class." A plain int would bind 0 and pass.
    /// </summary>
    [Display(Name = "Class"), Required(ErrorMessage = "Choose a class.")]
    public int? ClassId { get; set; }

    /// <summary>
    /// Subject uses the same nullable-plus-Required pattern as the class.
    /// </summary>
    [Display(Name = "Subject"), Required(ErrorMessage = "Choose a subject.")]
    public int? SubjectId { get; set; }

    /// <summary>
    /// Not required, so the setter may be left blank.
    /// </summary>
    [Display(Name = "Set by")]
    public int? TeacherId { get; set; }

    /// <summary>
    /// The details must be non-blank and at most 4000 characters.
    /// </summary>
    [Required, StringLength(4000), Display(Name = "Homework details")]
    public string Details { get; set; } = string.Empty;

    /// <summary>The subjects the user may set homework for, as (subjectId, classId, subjectName) rows.</summary>
    public List<(int subjectId, int classId, string subjectName)> Subjects { get; set; } = [];

    /// <summary>
    /// The option lists are not posted back, so they must be filled again before the form is shown
    /// again.
    /// </summary>
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    public IEnumerable<SelectListItem> Teachers { get; set; } = [];

    [Display(Name = "Attachment (image or PDF)")]
    public IFormFile? Attachment { get; set; }

    public string? AttachmentPath { get; set; }
    public string? AttachmentName { get; set; }
    /// <summary>
    /// AttachmentPath and AttachmentName are plain strings beside the upload; RemoveAttachment is a
    /// posted flag that starts false.
    /// </summary>
    public bool RemoveAttachment { get; set; }
}

/// <summary>The attendance device fleet and enrollments (Admin ▸ Devices).</summary>
public sealed class AttendanceDevicesViewModel
{
    public List<AttendanceDevice> Devices { get; set; } = [];
    public List<Student> Students { get; set; } = [];
    public List<Employee> Employees { get; set; } = [];
    public string? Q { get; set; }
    public string ApiBase { get; set; } = string.Empty;
    public List<AttendancePunch> RecentPunches { get; set; } = [];
    /// <summary>
    /// Keyed by kind and id together, so a student and an employee with the same numeric id map to
    /// separate names.
    /// </summary>
    public Dictionary<(PunchPersonKind, int), string> PunchNames { get; set; } = [];
}

public sealed class TraitRow
{
    public int? Id { get; set; }
    public TraitDomain Domain { get; set; }
    /// <summary>
    /// A trait name must be non-blank and at most 100 characters; IsActive starts true for a new
    /// row.
    /// </summary>
    [Required, StringLength(100)]
    public string Name { get; set; } = string.Empty;
    public bool IsActive { get; set; } = true;
}

public sealed class TraitsViewModel
{
    public List<TraitRow> Affective { get; set; } = [];
    public List<TraitRow> Psychomotor { get; set; } = [];
}

/// <summary>Ratings of a class's students on the traits of one domain, for an exam.</summary>
public sealed class RateViewModel
{
    public int? ExamId { get; set; }
    public int? ClassId { get; set; }
    public TraitDomain Domain { get; set; } = TraitDomain.Affective;
    public List<Trait> Traits { get; set; } = [];
    public List<(int id, string number, string name)> Students { get; set; } = [];
    /// <summary>
    /// Looked up by a student and trait id pair; a pair with no entry has no score to show.
    /// </summary>
    public Dictionary<(int studentId, int traitId), int> Scores { get; set; } = [];
    public bool CanEdit { get; set; }
    public string? ExamName { get; set; }
    public string? ClassName { get; set; }

    public IEnumerable<SelectListItem> Exams { get; set; } = [];
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
}

/// <summary>One cell of the Rate sheet: a student's score on one trait.</summary>
public sealed class RatingCell
{
    public int StudentId { get; set; }
    public int TraitId { get; set; }
    /// <summary>
    /// Nullable, so a blank cell binds to null instead of failing as a non-number.
    /// </summary>
    public int? Score { get; set; }
}

/// <summary>A standing note on a pupil.</summary>
public sealed class ObservationInput
{
    [Display(Name = "Observed by")]
    public int? TeacherId { get; set; }

    /// <summary>
    /// The student is named by registration number text, not by id.
    /// </summary>
    [Required, Display(Name = "Student registration no.")]
    public string StudentRegNo { get; set; } = string.Empty;
    [Required, DataType(DataType.Date)]
    public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);
    /// <summary>
    /// Kind starts as Neutral and the date as today, so only the student and the note must be
    /// typed.
    /// </summary>
    public ObservationKind Kind { get; set; } = ObservationKind.Neutral;
    [Required, StringLength(2000)]
    public string Note { get; set; } = string.Empty;

    /// <summary>
    /// Defaults to true, so a new note is visible to parents and student unless the box is cleared.
    /// </summary>
    [Display(Name = "Visible to parents and student")]
    public bool VisibleToParents { get; set; } = true;
}

/// <summary>The register page: every observation, with the form to add one. Searchable by
/// name or registration number and class-filterable.</summary>
public sealed class ObservationsViewModel
{
    public string? Q { get; set; }
    public int? ClassId { get; set; }
    public ObservationInput Input { get; set; } = new();
    public List<Observation> Items { get; set; } = [];
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    public IEnumerable<SelectListItem> Teachers { get; set; } = [];
}

/// <summary>Per-domain report (affective or psychomotor): the traits to read back, and
/// a row per student with their score on each — plus the per-trait and grand averages.</summary>
public sealed class DomainReportViewModel
{
    public int? ExamId { get; set; }
    public int? ClassId { get; set; }
    public TraitDomain Domain { get; set; } = TraitDomain.Affective;
    public string? ExamName { get; set; }
    public string? ClassName { get; set; }
    public List<Trait> Traits { get; set; } = [];
    /// <summary>
    /// Each row pairs a student with scores keyed by trait id and a nullable average, so a row may
    /// carry no average.
    /// </summary>
    public List<(Student student, Dictionary<int, int> scores, decimal? average)> Rows { get; set; } = [];
    /// <summary>
    /// Keyed by trait id to match the keys in each row's scores; the values are nullable.
    /// </summary>
    public Dictionary<int, decimal?> TraitAverages { get; set; } = [];
    public IEnumerable<SelectListItem> Exams { get; set; } = [];
    public IEnumerable<SelectListItem> Classes { get; set; } = [];
}

/// <summary>
/// A record, so two scores with the same trait, domain and score compare equal.
/// </summary>
public sealed record TraitScore(string Trait, TraitDomain Domain, int Score);

/// <summary>Issuing form: which template, for whom.</summary>
public sealed class IssueCertificateInput
{
    /// <summary>
    /// Nullable with Required, like the homework ids, so an unpicked template fails with "Choose a
    /// template."
    /// </summary>
    [Required(ErrorMessage = "Choose a template.")]
    [Display(Name = "Template")]
    public int? TemplateId { get; set; }

    /// <summary>
    /// Neither the registration number nor the employee number is required here, so a post with
    /// both blank still passes attribute validation.
    /// </summary>
    [Display(Name = "Student registration no.")]
    public string? StudentRegNo { get; set; }

    [Display(Name = "Employee no.")]
    public string? EmployeeNo { get; set; }

    [StringLength(500), Display(Name = "Achievement / remarks")]
    public string? Achievement { get; set; }

    /// <summary>
    /// The issue date is required and defaults to today.
    /// </summary>
    [Required, DataType(DataType.Date)]
    public DateOnly Date { get; set; } = DateOnly.FromDateTime(DateTime.Today);
}

public sealed class CertificatesViewModel
{
    public IssueCertificateInput Input { get; set; } = new();
    public List<CertificateTemplate> Templates { get; set; } = [];
    public List<IssuedCertificate> History { get; set; } = [];
}

/// <summary>Template editor input. `Id` null means create.</summary>
public sealed class CertificateTemplateInput
{
    public int? Id { get; set; }
    public bool IsSystem { get; set; }

    [Required, StringLength(100), Display(Name = "Template name")]
    public string Name { get; set; } = string.Empty;

    [Required, StringLength(150), Display(Name = "Certificate title")]
    public string Title { get; set; } = string.Empty;

    [Required, StringLength(4000), Display(Name = "Body")]
    public string Body { get; set; } = string.Empty;

    [Display(Name = "For")]
    public RecipientType RecipientType { get; set; } = RecipientType.Student;
}

public sealed class CertificateTemplatesViewModel
{
    public List<CertificateTemplate> Templates { get; set; } = [];
    public CertificateTemplateInput Input { get; set; } = new();
}

/// <summary>The send-message form.</summary>
public sealed class SendSmsInput
{
    /// <summary>"class", "employee", "individual" — the strings the form posts.</summary>
    public string Audience { get; set; } = "class";

    /// <summary>
    /// No attribute ties ClassId or Number to Audience, so a post missing either still passes
    /// attribute validation.
    /// </summary>
    [Display(Name = "Class")]
    public int? ClassId { get; set; }

    /// <summary>The mobile number when <see cref="Audience"/> is "individual".</summary>
    [StringLength(30), Display(Name = "Mobile number")]
    public string? Number { get; set; }

    /// <summary>
    /// The text must be non-blank and at most 1000 characters, the same limit as a template body.
    /// </summary>
    [Required, StringLength(1000)]
    public string Message { get; set; } = string.Empty;

    /// <summary>Which saved template to start from, or blank to type one-off
    /// <see cref="Message"/> text.</summary>
    [Display(Name = "Template")]
    public int? TemplateId { get; set; }
}

public sealed class SendSmsViewModel
{
    public SendSmsInput Input { get; set; } = new();

    public IEnumerable<SelectListItem> Classes { get; set; } = [];
    public List<SmsTemplate> Templates { get; set; } = [];

    /// <summary>
    /// The number sent today, supplied by whoever builds the page.
    /// </summary>
    public int SentToday { get; set; }

    /// <summary>
    /// Provider defaults to "Log" and IsOffice to true.
    /// </summary>
    public string Provider { get; set; } = "Log";
    public bool IsOffice { get; set; } = true;
}

public sealed class SmsLogViewModel
{
    public string? Q { get; set; }
    /// <summary>
    /// Starts as a new empty page, so the view has a non-null result before any search runs.
    /// </summary>
    public PagedList<SmsMessage> Results { get; set; } = new();
}

public sealed class SmsTemplateInput
{
    public int? Id { get; set; }

    [Required, StringLength(100), Display(Name = "Template name")]
    public string Name { get; set; } = string.Empty;

    /// <summary>
    /// The body shares the 1000-character limit of SendSmsInput.Message, so any saved body fits the
    /// send form.
    /// </summary>
    [Required, StringLength(1000), Display(Name = "Message")]
    public string Body { get; set; } = string.Empty;
}

public sealed class SmsTemplatesViewModel
{
    public List<SmsTemplate> Templates { get; set; } = [];
    /// <summary>
    /// The templates list sits beside one editor input, so listing and editing share one page
    /// model.
    /// </summary>
    public SmsTemplateInput Input { get; set; } = new();
}
