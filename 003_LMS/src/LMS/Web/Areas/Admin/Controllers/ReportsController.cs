/*
 * Builds the admin reports catalogue: each action checks access, queries the data, flattens it
 * into a ReportTable of string cells (columns, rows and an optional totals row) and passes it to
 * Render. Render either streams that table as an Excel workbook or shows the shared "Report" view
 * with the action's filter fields pre-filled. Student-based reports start from
 * teacherScope.Students and check AllowsClass, so a restricted user sees only permitted students.
 * Fee, staff attendance and accounts reports are gated by OfficeOnly. Missing filters default to
 * the current month or today's date.
 */
using LMS.Application.Abstractions;
using LMS.Application.Attendance;
using LMS.Application.Common;
using LMS.Application.Exams;
using LMS.Application.Grading;
using LMS.Application.Reports;
using LMS.Domain.Entities;
using LMS.Domain.Enums;
using LMS.Web.Areas.Admin.Models;
using LMS.Web.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
namespace LMS.Web.Areas.Admin.Controllers;

/// <summary>The report catalogue, each with its filters and an Excel download. Student lists honour
/// class restrictions; fee, staff and accounts reports are office-only.</summary>
[LMS.Web.Authorization.HasPermission("Reports.View")]
    [Area("Admin")]
    public class ReportsController : Controller
    {
        private readonly IAppDbContext db;
        private readonly ISpreadsheetService spreadsheets;
        private readonly ISchoolContext schoolContext;
        /// <summary>
        /// Access scope shared by every action: it supplies the scoped student query, the class
        /// check, the class dropdown and the All flag behind OfficeOnly.
        /// </summary>
        private readonly TeacherScope teacherScope;
        /// <summary>
        /// Builds the printable report-card model for the ReportCard action.
        /// </summary>
        private readonly StudentPortalData portal;
        /// <summary>
        /// MIME type for Open XML workbooks, used when Render returns a file.
        /// </summary>
        private const string Xlsx = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";

        public ReportsController(IAppDbContext db, ISpreadsheetService spreadsheets, ISchoolContext schoolContext, TeacherScope teacherScope, StudentPortalData portal)
        {
            this.db = db;
            this.spreadsheets = spreadsheets;
            this.schoolContext = schoolContext;
            this.teacherScope = teacherScope;
            this.portal = portal;
        }

        /// <summary>
        /// True only when the current user's scope covers everything (All). The office-only actions
        /// return Forbid when this is false.
        /// </summary>
        private async Task<bool> OfficeOnly(CancellationToken ct) => (await teacherScope.GetAsync(ct)).All;

        /// <summary>
        /// Server-local date, read again on every use. It sets default months and ranges, ages, and
        /// the date stamp in download file names.
        /// </summary>
        private static DateOnly Today => DateOnly.FromDateTime(DateTime.Today);

        /// <summary>One student's report card: search by name, registration no. or father, then print.</summary>
        public async Task<IActionResult> ReportCard(string? q, int? studentId, CancellationToken ct)
        {
            ViewData["Title"] = "Student Report Card";

            // Both the search and the direct id lookup go through the scoped query, so a student
            // outside the user's scope cannot be found either way.
            var query = (await teacherScope.Students(ct)).Include(x => x.Class);
            // Without a studentId the action is a search page; with one it renders that student's
            // card.
            if (studentId is not { } sid)
            {
                var vm = new ReportCardSearchViewModel { Q = q };
                if (!string.IsNullOrWhiteSpace(q))
                {
                    var term = q.Trim();
                    // The normalized term is compared for exact registration equality, while the
                    // raw trimmed term still drives the substring matches on name, registration
                    // and father.
                    var reg = NumberSequence.Normalize(term);
                    vm.Matches = await query
                        .Where(x => x.Name.Contains(term) || x.RegistrationNo == reg || x.RegistrationNo.Contains(term) || x.Father.Name.Contains(term))
                        .OrderBy(x => x.Name).Take(30).ToListAsync(ct);
                }
                return View(vm);
            }

            // An id that exists but lies outside the scope yields null here, so it returns
            // NotFound rather than Forbid.
            var student = await query.FirstOrDefaultAsync(x => x.Id == sid, ct);
            if (student is null) return NotFound();
            // forPrint: true asks the portal for the print layout of the card; the result is shown
            // in the StudentReportCard view.
            var model = await portal.ReportCardAsync(student, forPrint: true, ct);
            return View("StudentReportCard", model);
        }

        /// <summary>
        /// Lists the static Catalog; each entry names the action that produces that report.
        /// </summary>
        public IActionResult Index()
        {
            ViewData["Title"] = "Reports";
            return View(Catalog);
        }

        /// <summary>
        /// The report catalogue shown on the index page.
        /// </summary>
        public static readonly ReportLink[] Catalog =
        [
            new ReportLink("Student Report Card",         "ReportCard",     "One-page report card: exams, subject-wise performance, class tests, behaviour & skills, comments.", "bi-award"),
            new ReportLink("Students Info Report",         "Students",       "Admission details of every student: father, class, discount, dates, gender, IDs.",         "bi-people"),
            new ReportLink("Parents Info Report",          "Parents",        "Father and mother contact, education, occupation and income.",                             "bi-telephone"),
            new ReportLink("Fee Collection Report",        "FeeCollection",  "Every receipt in a date range with method and reference, totals by day.",                  "bi-cash-coin"),
            new ReportLink("Fee Status Report",            "FeeStatus",      "Per class for a month: billed, collected, outstanding and defaulters.",                    "bi-receipt"),
            new ReportLink("Students Monthly Attendance",   "StudentAttendance", "Present / absent / leave / late days and % per student for a month.",              "bi-calendar-check"),
            new ReportLink("Staff Monthly Attendance",      "StaffAttendance",   "Present / absent / leave / late days and % per employee for a month.",              "bi-person-badge"),
            new ReportLink("Accounts Report",              "Accounts",       "Income and expense by account head for a month range, with profit.",                        "bi-calculator"),
            new ReportLink("Student Progress Report",      "Progress",       "One student's exams, class tests and attendance over time.",                                "bi-graph-up"),
        ];

        // --------------------------------------------------------------- student lists

        public async Task<IActionResult> Students(int? classId, string? status, string? format, CancellationToken ct)
        {
            // An explicitly requested class that the scope does not allow is refused outright
            // instead of silently returning an empty list.
            if (classId is int decided && !await teacherScope.AllowsClass(decided, ct)) return Forbid();
            // Parsing ignores case; a missing or unrecognised status falls back to Active, and
            // that value is echoed back into the filter.
            var st = Enum.TryParse<StudentStatus>(status, true, out var s) ? s : StudentStatus.Active;
            // Starts from the scoped students, so even the "All classes" view holds only permitted
            // students.
            var query = (await teacherScope.Students(ct)).Include(x => x.Class).Where(x => x.Status == st);
            if (classId is int cid) query = query.Where(x => x.ClassId == cid);
            // Sorted by the class's SortOrder, then by student name, so classes appear in their
            // school order.
            var rows = await query.OrderBy(x => x.Class.SortOrder).ThenBy(x => x.Name).ToListAsync(ct);

            // When a class is selected the subtitle takes the class name from the first row, so an
            // empty result shows a blank class name. A zero discount prints as an empty cell, and
            // guardian mobile falls back to the father's mobile.
            var table = new ReportTable
            {
                Title = "Students Info Report",
                Subtitle = $"{(classId is null ? "All classes" : rows.FirstOrDefault()?.Class?.Name ?? "")} · {st} · {rows.Count} student(s)",
                Columns =
                [
                    new("#"), new("Reg. no."), new("Student"), new("Father"), new("Class"),
                    new("Discount", true), new("Admission"), new("Date of birth"), new("Age", true),
                    new("Gender"), new("Birth form / NIC"), new("Religion"), new("Caste"), new("Guardian mobile"), new("Status"),
                ],
                Rows = rows.Select((x, i) => new List<string?>
                {
                    (i + 1).ToString(), x.RegistrationNo, x.Name, x.Father.Name, x.Class?.Name,
                    x.FeeDiscount == 0 ? "" : x.FeeDiscount.ToString("N0"), x.AdmissionDate.ToString("dd-MM-yyyy"),
                    x.DateOfBirth?.ToString("dd-MM-yyyy"), Age(x.DateOfBirth), x.Gender?.ToString(),
                    x.BirthFormNo, x.Religion, x.Caste, x.GuardianPhone ?? x.Father.Mobile, x.Status.ToString(),
                }).ToList(),
            };
            // Filters carry the current values so the form redisplays the choices that produced
            // this table.
            return Render(table, format, new ReportPageViewModel
            {
                Action = nameof(Students),
                Table = table,
                Filters =
                [
                    ClassFilter(await ClassOptions(ct), classId),
                    new("status", "Status", "select", st.ToString(), Enum.GetNames<StudentStatus>().Select(n => new SelectListItem(n, n))),
                ],
            });
        }

        /// <summary>
        /// Same scoping and class check as Students, but fixed to active students and with no
        /// status filter.
        /// </summary>
        public async Task<IActionResult> Parents(int? classId, string? format, CancellationToken ct)
        {
            if (classId is int decided && !await teacherScope.AllowsClass(decided, ct)) return Forbid();
            var query = (await teacherScope.Students(ct)).Include(x => x.Class).Where(x => x.Status == StudentStatus.Active);
            if (classId is int cid) query = query.Where(x => x.ClassId == cid);
            var rows = await query.OrderBy(x => x.Class.SortOrder).ThenBy(x => x.Name).ToListAsync(ct);

            var table = new ReportTable
            {
                Title = "Parents Info Report",
                Subtitle = $"{rows.Count} student(s)",
                Columns =
                [
                    new("#"), new("Reg. no."), new("Student"), new("Class"),
                    new("Father"), new("Father NIC"), new("Education"), new("Mobile"), new("Occupation"), new("Profession"), new("Income", true),
                    new("Mother"), new("Mother NIC"), new("Education"), new("Mobile"), new("Occupation"), new("Profession"), new("Income", true),
                ],
                Rows = rows.Select((x, i) => new List<string?>
                {
                    (i + 1).ToString(), x.RegistrationNo, x.Name, x.Class?.Name,
                    x.Father.Name, x.Father.NationalId, x.Father.Education, x.Father.Mobile, x.Father.Occupation, x.Father.Profession, x.Father.MonthlyIncome?.ToString("N0"),
                    x.Mother.Name, x.Mother.NationalId, x.Mother.Education, x.Mother.Mobile, x.Mother.Occupation, x.Mother.Profession, x.Mother.MonthlyIncome?.ToString("N0"),
                }).ToList(),
            };
            return Render(table, format, new ReportPageViewModel
            {
                Action = nameof(Parents),
                Table = table,
                Filters = [ClassFilter(await ClassOptions(ct), classId)],
            });
        }

        // --------------------------------------------------------------- fees

        public async Task<IActionResult> FeeCollection(DateOnly? from, DateOnly? to, int? classId, string? format, CancellationToken ct)
        {
            // Fee data is office-only; because only whole-school users pass this check, the class
            // filter below needs no AllowsClass check.
            if (!await OfficeOnly(ct)) return Forbid();
            // Normalizes the dates: for example, from=20th and to=5th of one month becomes
            // 5th..20th, and no dates at all gives the first of this month through today.
            var (f, t) = Range(from, to);
            // Both ends are inclusive. The invoice, its student and the student's class are loaded
            // so each receipt row can show them.
            var query = db.FeePayments.AsNoTracking()
                .Include(p => p.Invoice).ThenInclude(i => i.Student).ThenInclude(s => s.Class)
                .Where(p => p.Date >= f && p.Date <= t);
            if (classId is int cid) query = query.Where(p => p.Invoice.Student.ClassId == cid);
            // Ordering by Id after Date keeps receipts from the same day in a stable order.
            var pays = await query.OrderBy(p => p.Date).ThenBy(p => p.Id).ToListAsync(ct);
            // The branding currency symbol is placed in the amount column heading.
            var cur = await Cur(ct);

            // One row per receipt — multiple payments can share a student and month (payment 2
            // settles what payment 1 left open), so collapsing by invoice would lose money.
            var table = new ReportTable
            {
                Title = "Fee Collection Report",
                Subtitle = $"{f:dd MMM yyyy} – {t:dd MMM yyyy} · {pays.Count} receipt(s)",
                Columns =
                [
                    new("Date"), new("Receipt"), new("Student"), new("Reg. no."), new("Class"), new("Invoice"),
                    new("Fee month"), new("Method"), new("Reference"), new("Fine", true), new($"Amount ({cur})", true),
                ],
                Rows = pays.Select(p => new List<string?>
                {
                    p.Date.ToString("dd-MM-yyyy"), p.ReceiptNo, p.Invoice?.Student?.Name, p.Invoice?.Student?.RegistrationNo,
                    p.Invoice?.Student?.Class?.Name, p.Invoice?.InvoiceNo, p.Invoice?.Month.ToString("MMM yyyy"),
                    p.Method.ToString(), p.Reference, p.FineIncluded == 0 ? "" : p.FineIncluded.ToString("N0"), p.Amount.ToString("N0"),
                }).ToList(),
                Totals = ["Total", null, null, null, null, null, null, null, null, pays.Sum(p => p.FineIncluded).ToString("N0"), pays.Sum(p => p.Amount).ToString("N0")],
            };
            // The totals row holds one cell per column: nine blanks after the label, then the
            // summed fine and amount.
            return Render(table, format, new ReportPageViewModel
            {
                Action = nameof(FeeCollection),
                Table = table,
                Filters = [new("from", "From", "date", f.ToString("yyyy-MM-dd")), new("to", "To", "date", t.ToString("yyyy-MM-dd")), ClassFilter(await ClassOptions(ct), classId)],
            });
        }

        public async Task<IActionResult> FeeStatus(string? month, string? format, CancellationToken ct)
        {
            // Office-only, like the other fee report.
            if (!await OfficeOnly(ct)) return Forbid();
            // An unparseable or missing month falls back to the first day of the current month.
            var m = MonthRange.TryParse(month, out var d) ? d : new DateOnly(Today.Year, Today.Month, 1);

            // Invoices are matched on Month equal to m; cancelled invoices are left out of every
            // figure.
            var invoices = await db.FeeInvoices.AsNoTracking().Include(i => i.Student)
                .Where(i => i.Month == m && i.Status != InvoiceStatus.Cancelled).ToListAsync(ct);
            // Every class gets a row, including classes with no invoices, which show zeros and a
            // blank percentage.
            var classes = await db.Classes.AsNoTracking().OrderBy(c => c.SortOrder).ToListAsync(ct);
            var cur = await Cur(ct);

            // Invoices are grouped per class in memory by the student's ClassId.
            var rows = classes.Select(c =>
            {
                var here = invoices.Where(i => i.Student.ClassId == c.Id).ToList();
                var billed = here.Sum(i => i.Total);
                var paid = here.Sum(i => i.Paid);
                // A defaulter is any invoice still Unpaid or Partial.
                var defaulters = here.Count(i => i.Status is InvoiceStatus.Unpaid or InvoiceStatus.Partial);
                // Collected % is paid*100/billed with no decimals: billed 20,000 and paid 15,000
                // gives "75%". A billed total of zero leaves the cell blank, so there is no
                // division by zero.
                return new List<string?>
                {
                    c.Name, here.Count.ToString(), billed.ToString("N0"), paid.ToString("N0"), (billed - paid).ToString("N0"),
                    billed == 0 ? "" : (paid * 100 / billed).ToString("0") + "%", defaulters.ToString(),
                };
            }).ToList();

            // Grand totals are summed over the whole invoice list rather than by adding up the
            // per-class rows.
            var billedSum = invoices.Sum(i => i.Total);
            var paidSum = invoices.Sum(i => i.Paid);
            var table = new ReportTable
            {
                Title = "Fee Status Report",
                Subtitle = m.ToString("MMMM yyyy"),
                Columns =
                [
                    new("Class"), new("Invoices", true), new($"Billed ({cur})", true), new($"Collected ({cur})", true),
                    new($"Outstanding ({cur})", true), new("Collected %", true), new("Defaulters", true),
                ],
                Rows = rows,
                Totals = ["Total", invoices.Count.ToString(), billedSum.ToString("N0"), paidSum.ToString("N0"),
                    (billedSum - paidSum).ToString("N0"), billedSum == 0 ? "" : (paidSum * 100 / billedSum).ToString("0") + "%",
                    invoices.Count(i => i.Status is InvoiceStatus.Unpaid or InvoiceStatus.Partial).ToString()],
            };
            return Render(table, format, new ReportPageViewModel
            {
                Action = nameof(FeeStatus),
                Table = table,
                Filters = [new("month", "Month", "month", m.ToString("yyyy-MM"))],
            });
        }

        // --------------------------------------------------------------- attendance

        public async Task<IActionResult> StudentAttendance(string? month, int? classId, string? format, CancellationToken ct)
        {
            // The month window runs from m to the day before the next month: m on the 1st of a
            // 30-day month gives end on the 30th.
            var m = MonthRange.TryParse(month, out var d) ? d : new DateOnly(Today.Year, Today.Month, 1);
            var end = m.AddMonths(1).AddDays(-1);
            // Same class check as the student lists: a class outside the scope is refused.
            if (classId is int decided && !await teacherScope.AllowsClass(decided, ct)) return Forbid();

            var query = (await teacherScope.Students(ct)).Include(x => x.Class).Where(x => x.Status == StudentStatus.Active);
            if (classId is int cid) query = query.Where(x => x.ClassId == cid);
            var students = await query.OrderBy(x => x.Class.SortOrder).ThenBy(x => x.Name).ToListAsync(ct);

            // Loads only StudentId and Status for every attendance mark in the month. The marks
            // are then matched to each listed student in memory.
            var marks = await db.StudentAttendance.AsNoTracking()
                .Where(a => a.Date >= m && a.Date <= end)
                .Select(a => new { a.StudentId, a.Status })
                .ToListAsync(ct);

            // "Days marked" counts distinct dates that have any student attendance record in the
            // month, whichever class the record belongs to.
            var days = await db.StudentAttendance.Where(a => a.Date >= m && a.Date <= end).Select(a => a.Date).Distinct().CountAsync(ct);

            // Each student becomes a tuple of number, name, class name and the summary of that
            // student's statuses. A student with no marks gets a summary with zero total.
            var table = AttendanceTable("Students Monthly Attendance Report",
                $"{m:MMMM yyyy} · {days} day(s) marked · {students.Count} student(s)",
                "Reg. no.", "Class",
                students.Select(s => (s.RegistrationNo, s.Name, (string?)s.Class?.Name,
                    AttendanceSummary.Of(marks.Where(x => x.StudentId == s.Id).Select(x => x.Status)))));

            return Render(table, format, new ReportPageViewModel
            {
                Action = nameof(StudentAttendance),
                Table = table,
                Filters = [new("month", "Month", "month", m.ToString("yyyy-MM")), ClassFilter(await ClassOptions(ct), classId)],
            });
        }

        /// <summary>
        /// Office-only; it lists every active employee, sorted by name.
        /// </summary>
        public async Task<IActionResult> StaffAttendance(string? month, string? format, CancellationToken ct)
        {
            if (!await OfficeOnly(ct)) return Forbid();
            var m = MonthRange.TryParse(month, out var d) ? d : new DateOnly(Today.Year, Today.Month, 1);
            var end = m.AddMonths(1).AddDays(-1);

            var employees = await db.Employees.AsNoTracking().Where(e => e.Status == EmployeeStatus.Active).OrderBy(e => e.Name).ToListAsync(ct);
            // Only EmployeeId and Status are fetched; rows are matched per employee in memory, as
            // in the student version.
            var marks = await db.EmployeeAttendance.AsNoTracking().Where(a => a.Date >= m && a.Date <= end)
                .Select(a => new { a.EmployeeId, a.Status }).ToListAsync(ct);
            var days = await db.EmployeeAttendance.Where(a => a.Date >= m && a.Date <= end).Select(a => a.Date).Distinct().CountAsync(ct);

            var table = AttendanceTable("Staff Monthly Attendance Report",
                $"{m:MMMM yyyy} · {days} day(s) marked · {employees.Count} employee(s)",
                "Employee no.", "Designation",
                employees.Select(e => (e.EmployeeNo, e.Name, (string?)e.Designation.ToString(),
                    AttendanceSummary.Of(marks.Where(x => x.EmployeeId == e.Id).Select(x => x.Status)))));

            return Render(table, format, new ReportPageViewModel
            {
                Action = nameof(StaffAttendance),
                Table = table,
                Filters = [new("month", "Month", "month", m.ToString("yyyy-MM"))],
            });
        }

        /// <summary>
        /// Shared layout for both attendance reports: counts per status, marked days and present
        /// percentage, plus a totals row.
        /// </summary>
        private static ReportTable AttendanceTable(string title, string subtitle, string numberCol, string groupCol,
            IEnumerable<(string number, string name, string? group, AttendanceSummary s)> rows)
        {
            // Materialized once because the rows are enumerated twice (totals and table), and each
            // enumeration would re-filter the marks.
            var all = rows.ToList();
            // Adds the per-row summaries together with +, starting from Empty. The totals row
            // therefore reflects every status across all rows.
            var totals = all.Aggregate(AttendanceSummary.Empty, (a, r) => a + r.s);

            // The present percentage uses one optional decimal ("0.#") and is left blank when no
            // days were marked, both per row and in totals.
            return new ReportTable
            {
                Title = title,
                Subtitle = subtitle,
                Columns =
                [
                    new("#"), new(numberCol), new("Name"), new(groupCol),
                    new("Present", true), new("Absent", true), new("Leave", true), new("Late", true),
                    new("Marked days", true), new("Present %", true),
                ],
                Rows = all.Select((r, i) => new List<string?>
                {
                    (i + 1).ToString(), r.number, r.name, r.group,
                    r.s.Present.ToString(), r.s.Absent.ToString(), r.s.Leave.ToString(), r.s.Late.ToString(),
                    r.s.Total.ToString(), r.s.Total == 0 ? "" : r.s.PresentPercent.ToString("0.#") + "%",
                }).ToList(),
                Totals = ["Total", null, null, null,
                    totals.Present.ToString(), totals.Absent.ToString(), totals.Leave.ToString(), totals.Late.ToString(),
                    totals.Total.ToString(), totals.Total == 0 ? "" : totals.PresentPercent.ToString("0.#") + "%"],
            };
        }

        // --------------------------------------------------------------- accounts

        public async Task<IActionResult> Accounts(string? from, string? to, string? format, CancellationToken ct)
        {
            // Office-only.
            if (!await OfficeOnly(ct)) return Forbid();
            // To defaults to the current month. From defaults to five months earlier, giving a
            // six-month window when neither is given.
            if (!MonthRange.TryParse(to, out var t)) t = new DateOnly(Today.Year, Today.Month, 1);
            if (!MonthRange.TryParse(from, out var f)) f = t.AddMonths(-5);

            // The code reads months[0] and months[^1], so it needs Months to return at least one
            // month. The end date is the last day of the final month.
            var months = MonthRange.Months(f, t);
            var start = months[0];
            var end = months[^1].AddMonths(1).AddDays(-1);

            // Entries in the window are loaded with their account head, since type and name drive
            // the grouping.
            var entries = await db.LedgerEntries.AsNoTracking().Include(e => e.AccountHead)
                .Where(e => e.Date >= start && e.Date <= end).ToListAsync(ct);

            // One row per account head, with a column per month — income and expense separated,
            // then a profit row.
            var table = new ReportTable
            {
                Title = "Accounts Report",
                Subtitle = $"{months[0]:MMM yyyy} – {months[^1]:MMM yyyy} · amounts in {await Cur(ct)}",
                Columns = new List<ReportColumn>
                {
                    new("Type"),
                    new("Head"),
                }
                .Concat(months.Select(m => new ReportColumn(m.ToString("MMM yy"), true)))
                .Append(new ReportColumn("Total", true))
                .ToList(),
            };

            // Income heads are listed before expense heads; within each type, heads are grouped by
            // name and sorted alphabetically.
            var rows = new List<List<string?>>();
            foreach (var type in new[] { AccountType.Income, AccountType.Expense })
            {
                // Grouping is by head name, so two heads of the same type that share a name add
                // into one row.
                foreach (var head in entries.Where(e => e.AccountHead.Type == type).GroupBy(e => e.AccountHead.Name).OrderBy(g => g.Key))
                {
                    var row = new List<string?> { type.ToString(), head.Key };
                    // One cell per month for this head, plus a final cell summing the head across
                    // the whole window. Amount leaves zero totals blank.
                    foreach (var m in months)
                        row.Add(Amount(head.Where(e => e.Date.Year == m.Year && e.Date.Month == m.Month), type));
                    row.Add(Amount(head, type));
                    rows.Add(row);
                }
            }

            // The local function Total is declared below but can be called here. It sums across
            // all loaded entries per month and over the whole window.
            rows.Add(Total("Total income", es => es.Sum(e => e.Income)));
            rows.Add(Total("Total expense", es => es.Sum(e => e.Expense)));
            table.Rows = rows;
            // Profit is income minus expense for each entry, and it becomes the highlighted totals
            // row rather than a body row.
            table.Totals = Total("Profit / (loss)", es => es.Sum(e => e.Income - e.Expense));

            // A totals row across all heads, per month and overall.
            List<string?> Total(string label, Func<IEnumerable<LedgerEntry>, decimal> sum)
            {
                // The label goes in the Head column; the Type cell stays empty.
                var row = new List<string?> { "", label };
                // Month cells use "N0", so unlike the head rows, zero sums print as "0" instead of
                // blank.
                row.AddRange(months.Select(m => sum(entries.Where(e => e.Date.Year == m.Year && e.Date.Month == m.Month)).ToString("N0")));
                row.Add(sum(entries).ToString("N0"));
                return row;
            }

            return Render(table, format, new ReportPageViewModel
            {
                Action = nameof(Accounts),
                Table = table,
                Filters =
                [
                    new("from", "From month", "month", months[0].ToString("yyyy-MM")),
                    new("to", "To month", "month", months[^1].ToString("yyyy-MM")),
                ],
            });
        }

        // --------------------------------------------------------------- progress

        public async Task<IActionResult> Progress(string? studentRegNo, string? format, CancellationToken ct)
        {
            // The only filter is the registration number; the last argument is the example hint
            // text for the input.
            var filters = new List<FilterField>
            {
                new("studentRegNo", "Student registration no.", "text", studentRegNo, null, "e.g. DEMO-0001"),
            };

            Student? s = null;
            // A null input is treated as empty, and an empty normalized value skips the lookup
            // entirely.
            var reg = NumberSequence.Normalize(studentRegNo ?? "");
            if (reg.Length > 0)
            {
                // An exact match on the normalized number, within the user's scope.
                s = await (await teacherScope.Students(ct)).Include(x => x.Class).FirstOrDefaultAsync(x => x.RegistrationNo == reg, ct);
            }

            if (s is null)
            {
                // An error is raised only when something was entered but matched no student. The
                // page is then returned without a table, bypassing Render.
                if (reg.Length > 0) TempData["Error"] = $"No student with registration no. \"{reg}\".";
                return View("Report", new ReportPageViewModel { Action = nameof(Progress), Filters = filters, Hint = "Enter a registration number to see the student's exams, tests and attendance." });
            }

            // Exam results
            var grades = await db.GradeScales.AsNoTracking().OrderBy(g => g.SortOrder).ToListAsync(ct);
            // When no fail criteria are stored, a default-constructed FailCriteria supplies the
            // pass thresholds.
            var criteria = await db.FailCriteria.AsNoTracking().FirstOrDefaultAsync(ct) ?? new FailCriteria();
            var results = new List<List<string?>>();
            // Every exam mark for the student, with subjects loaded for the names in the result
            // rows.
            var marksAll = await db.ExamMarks.AsNoTracking().Where(m => m.StudentId == s.Id).Include(m => m.Subject).ToListAsync(ct);
            // One result row per exam. The exam and its subject setup are fetched with a query
            // each inside the loop.
            foreach (var byExam in marksAll.GroupBy(m => m.ExamId))
            {
                var exam = await db.Exams.AsNoTracking().FirstOrDefaultAsync(x => x.Id == byExam.Key, ct);
                // The subject totals come from the setup of the class recorded on the exam's first
                // mark, keyed by subject id.
                var setup = await db.ExamSubjects.AsNoTracking().Where(x => x.ExamId == byExam.Key && x.ClassId == byExam.First().ClassId)
                    .ToDictionaryAsync(x => x.SubjectId, x => x.TotalMarks, ct);
                // Marks for subjects missing from that setup are dropped, and an absent mark is
                // passed as null marks.
                var r = ResultCalculator.Compute(byExam.Where(m => setup.ContainsKey(m.SubjectId)).Select(m =>
                    new SubjectResult(m.Subject.Name, setup[m.SubjectId], m.IsAbsent ? null : m.Marks)), grades, criteria);
                // Each exam row holds start date, "Exam", exam name, obtained/total, percent,
                // grade, and Pass or Fail from the calculator.
                results.Add([exam?.StartDate.ToString("dd-MM-yyyy"), "Exam", exam?.Name, $"{r.Obtained:0.##} / {r.TotalMarks:0.##}", $"{r.Percent:0.#}%",
                    r.Grade, r.Passed ? "Pass" : "Fail"]);
            }

            var tests = await db.ClassTestMarks.AsNoTracking().Where(m => m.StudentId == s.Id).Include(m => m.Test).ThenInclude(t => t.Subject).OrderBy(m => m.Test.Date).ToListAsync(ct);
            foreach (var t in tests)
            {
                // A zero-total test or an absence gives 0 and missing marks count as 0; for
                // example, 15 out of 20 gives 15*100/20 = 75.
                var pct = t.Test.TotalMarks == 0 || t.IsAbsent ? 0 : (t.Marks ?? 0) * 100 / t.Test.TotalMarks;
                // The grade is blank when no scales exist or none matches. An absent student gets
                // no percent and no pass/fail; otherwise the percent is compared with
                // SubjectPassPercent.
                results.Add([$"{t.Test.Date:dd-MM-yyyy}", "Class test", $"{t.Test.Subject?.Name}{(t.Test.Title == null ? "" : " – " + t.Test.Title)}",
                    t.IsAbsent ? "Absent" : $"{t.Marks:0.##} / {t.Test.TotalMarks:0.##}", t.IsAbsent ? "" : $"{pct:0.#}%",
                    grades.Count == 0 ? "" : GradeCalculator.FindGrade(grades, pct)?.Grade, t.IsAbsent ? "" : pct >= criteria.SubjectPassPercent ? "Pass" : "Fail"]);
            }

            var att = await db.StudentAttendance.AsNoTracking().Where(a => a.StudentId == s.Id).ToListAsync(ct);
            // Attendance is grouped into calendar months keyed by the first of the month, one row
            // per month.
            foreach (var g in att.GroupBy(a => new DateOnly(a.Date.Year, a.Date.Month, 1)).OrderBy(g => g.Key))
            {
                var sum = AttendanceSummary.Of(g.Select(a => a.Status));
                // A month is "Good" at 75% present or more and "Low" below that; the marks column
                // shows attended over total days.
                results.Add([g.Key.ToString("MMM yyyy"), "Attendance",
                    $"P {sum.Present} · A {sum.Absent} · L {sum.Leave} · T {sum.Late}",
                    $"{sum.Attended} / {sum.Total} days", $"{sum.PresentPercent:0.#}%", "", sum.PresentPercent >= 75 ? "Good" : "Low"]);
            }
            // Rows are sorted by the Type text (Attendance, then Class test, then Exam) and then
            // by the Date cell compared as text.
            results = results.OrderBy(r => r[1]).ThenBy(r => r[0]).ToList();

            var table = new ReportTable
            {
                Title = "Student Progress Report",
                Subtitle = $"{s.Name} · {s.RegistrationNo} · {s.Class?.Name} · father {s.Father.Name}",
                Columns = [new("Date"), new("Type"), new("Item"), new("Marks / days", true), new("%", true), new("Grade"), new("Result")],
                Rows = results,
            };
            return Render(table, format, new ReportPageViewModel { Action = nameof(Progress), Table = table, Filters = filters });
        }

        // --------------------------------------------------------------- rendering

        private IActionResult Render(ReportTable table, string? format, ReportPageViewModel page)
        {
            // Only a case-insensitive "xlsx" format triggers a download; any other value renders
            // the page.
            if (string.Equals(format, "xlsx", StringComparison.OrdinalIgnoreCase))
            {
                // Copies the rows so that adding the totals as the last sheet row does not alter
                // the table itself.
                var rows = new List<IReadOnlyList<string?>>(table.Rows);
                if (table.Totals is not null) rows.Add(table.Totals!);
                // Sheet names are cut to 31 characters, Excel's worksheet-name limit. The file
                // name joins the table's FileName with today's date as yyyyMMdd.
                return File(spreadsheets.Build(table.Title.Length > 31 ? table.Title[..31] : table.Title,
                    table.Columns.Select(c => c.Title).ToList(), rows),
                    Xlsx, $"{table.FileName}-{Today:yyyyMMdd}.xlsx");
            }

            // The view takes its title from the table and the rest from the page model built by
            // the action.
            ViewData["Title"] = table.Title;
            return View("Report", page);
        }


        // --------------------------------------------------------------- helpers

        private static (DateOnly from, DateOnly to) Range(DateOnly? from, DateOnly? to)
        {
            // to defaults to today and from to the first of to's month; a reversed pair is swapped
            // so from is never after to.
            var t = to ?? Today;
            var f = from ?? new DateOnly(t.Year, t.Month, 1);
            return f <= t ? (f, t) : (t, f);
        }

        private static string? Age(DateOnly? dob)
        {
            if (dob is null) return null;
            var d = dob.Value;
            // Counts whole years: a birth in October seen in March of a year 14 years later gives
            // 14, and since that year's birthday is still ahead, it drops to 13.
            var years = Today.Year - d.Year;
            if (Today < d.AddYears(years)) years--;
            return years.ToString();
        }

        /// <summary>
        /// Adds an "All classes" choice with an empty value, which posts back as an empty classId
        /// and so removes the class filter.
        /// </summary>
        private static FilterField ClassFilter(IEnumerable<SelectListItem> classes, int? selected)
            => new("classId", "Class", "select", selected?.ToString(), new[] { new SelectListItem("All classes", "") }.Concat(classes));

        /// <summary>
        /// Class choices come from the teacher scope rather than straight from the database.
        /// </summary>
        private Task<List<SelectListItem>> ClassOptions(CancellationToken ct) => teacherScope.ClassOptions(ct);

        /// <summary>
        /// Currency symbol from the school's branding, fetched fresh on each call.
        /// </summary>
        private async Task<string> Cur(CancellationToken ct) => (await schoolContext.GetBrandingAsync(ct)).CurrencySymbol;

        /// <summary>
        /// Sums the Income or Expense field depending on the head's type, and returns a blank
        /// string for a zero total so empty cells stay empty.
        /// </summary>
        internal static string Amount(IEnumerable<LedgerEntry> entries, AccountType type)
        {
            var total = entries.Sum(e => type == AccountType.Income ? e.Income : e.Expense);
            return total == 0 ? "" : total.ToString("N0");
        }
    }
