#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    using System.Threading.Tasks;
    using Microsoft.EntityFrameworkCore;
    using LMS.Domain.Entities;
    using LMS.Domain.Enums;
    using LMS.Application.Exams;
    using LMS.Web.Areas.StudentPortal.Models;
    #line default
    #line hidden
    #nullable restore
    #nullable disable
#nullable restore
#line 2 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
using Microsoft.AspNetCore.Http.Extensions;
    #line default
    #line hidden
    #nullable disable
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Admin/Views/Reports/StudentReportCard.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Admin_Views_Reports_StudentReportCard : Microsoft.AspNetCore.Mvc.Razor.RazorPage<LMS.Web.Areas.StudentPortal.Models.StudentReportCardViewModel>
    {
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "_PrintHeader", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper;
        #pragma warning disable 1998
        public async override global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line 5 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
 
    Layout = "/Views/Shared/_PrintLayout.cshtml";
    var school = await Db.Schools.FirstAsync();
    var s = Model.Student;
    var exams = Model.Exams.OrderBy(e => e.Exam.StartDate).ToList();
    var latest = Model.Exams.FirstOrDefault();
    var subjects = exams.SelectMany(e => e.Result.Subjects.Select(x => x.Subject)).Distinct().ToList();
    var subjectTotals = subjects.Select(sub =>
    {
        var on = exams.Select(e => e.Result.Subjects.FirstOrDefault(x => x.Subject == sub)).Where(x => x != null).ToList();
        var tot = on.Sum(x => x!.Total);
        var obt = on.Sum(x => x!.Obtained ?? 0m);
        return (sub!, tot, obt, pct: tot == 0 ? 0m : Math.Round(obt * 100m / tot, 1), passed: on.All(x => x.Passed), grade: on.LastOrDefault()?.Grade);
    }).ToList();
    var grandTotal = exams.Sum(e => e.Result.TotalMarks);
    var grandObtained = exams.Sum(e => e.Result.Obtained);
    var grandPct = grandTotal == 0 ? 0m : Math.Round(grandObtained * 100m / grandTotal, 1);
    var allPassed = exams.Count > 0 && exams.All(e => e.Result.Passed);

    var testTotal = Model.Tests.Sum(t => t.TotalMarks);
    var testObtained = Model.Tests.Sum(t => t.Obtained);
    var affAvg = Model.RatingAverage(TraitDomain.Affective);
    var psyAvg = Model.RatingAverage(TraitDomain.Psychomotor);
    var hasRating = Model.Ratings.Count > 0;
    var overallRating = hasRating ? Math.Round((decimal)Model.Ratings.Average(r => r.Score), 1) : 0m;
    var overallScore = Math.Round(new[] { grandPct, (decimal)Model.Attendance.PresentPercent, hasRating ? overallRating * 20 : grandPct }.Average(), 1);
    string Stars(decimal v) => string.Concat(Enumerable.Repeat("★", Math.Clamp((int)Math.Round(v), 0, 5))) + string.Concat(Enumerable.Repeat("☆", 5 - Math.Clamp((int)Math.Round(v), 0, 5)));
    var initials = string.Concat(s.Name.Split(' ', StringSplitOptions.RemoveEmptyEntries).Take(2).Select(p => char.ToUpperInvariant(p[0])));

#line default
#line hidden
#nullable disable
    WriteLiteral("<div class=\"sheet rc\">\n    ");
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "8367c74be2f3faa3bdde7416a61cd74e16a73d81639b8edc546abe7a751c24596702", async() => {
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model = 
#nullable restore
#line (42,34)-(42,40) 1 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
school

#line default
#line hidden
#nullable disable
            ;
            __tagHelperExecutionContext.AddTagHelperAttribute("model", __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral(@"
    <div class=""rc__title"">Student Report Card</div>

    <div class=""rc__student"">
");
#nullable restore
#line 46 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
         if (!string.IsNullOrEmpty(s.PhotoPath))
        {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <img");
            BeginWriteAttribute("src", " src=\"", 2401, "\"", 2419, 1);
#nullable restore
#line 47 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
WriteAttributeValue("", 2407, s.PhotoPath, 2407, 12, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            BeginWriteAttribute("alt", " alt=\"", 2420, "\"", 2426, 0);
            EndWriteAttribute();
            WriteLiteral(" class=\"rc__photo\" /> ");
#nullable restore
#line 47 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                             
        }
        else
        {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <div class=\"rc__photo rc__photo--mono\">");
#nullable restore
#line 50 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                Write(initials);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div> ");
#nullable restore
#line 50 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                    
        }

#line default
#line hidden
#nullable disable
            WriteLiteral(@"        <div class=""rc__info"">
            <div><span>Registration</span><strong>");
#nullable restore
#line 53 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                            Write(s.RegistrationNo);

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></div>\n            <div><span>Date of birth</span><strong>");
#nullable restore
#line 54 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                               Write(s.DateOfBirth?.ToString("dd MMMM yyyy") ?? "—");

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></div>\n            <div><span>Attendance</span><strong>");
#nullable restore
#line 55 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                          Write(Model.Attendance.PresentPercent);

#line default
#line hidden
#nullable disable
            WriteLiteral(" %</strong></div>\n            <div><span>Name</span><strong>");
#nullable restore
#line 56 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                        Write(s.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></div>\n            <div><span>Gender</span><strong>");
#nullable restore
#line 57 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                         Write(s.Gender?.ToString() ?? "—");

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></div>\n            <div><span>Leaves</span><strong>");
#nullable restore
#line 58 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                        Write(Model.Attendance.Leave);

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></div>\n            <div><span>Class</span><strong>");
#nullable restore
#line 59 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                     Write(s.Class?.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></div>\n            <div><span>Admission date</span><strong>");
#nullable restore
#line 60 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                               Write(s.AdmissionDate.ToString("dd MMMM yyyy"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></div>\n            <div><span>Absents</span><strong>");
#nullable restore
#line 61 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                       Write(Model.Attendance.Absent);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"</strong></div>
        </div>
    </div>

    <div class=""rc__section"">
        <div class=""rc__section-title""><i class=""bi bi-mortarboard""></i> Cognitive domain – examination</div>
        <table class=""rc__table"">
            <thead>
                <tr><th class=""text-start"">Examinations</th>");
#nullable restore
#line 69 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                     foreach (var sub in subjects) { 

#line default
#line hidden
#nullable disable
            WriteLiteral(" <th class=\"rc__vertical\"><span>");
#nullable restore
#line 69 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                              Write(sub);

#line default
#line hidden
#nullable disable
            WriteLiteral("</span></th> ");
#nullable restore
#line 69 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                     }

#line default
#line hidden
#nullable disable
            WriteLiteral(@"<th class=""rc__vertical""><span>Obtained marks</span></th><th class=""rc__vertical""><span>Total marks</span></th><th class=""rc__vertical""><span>Percentage</span></th><th class=""rc__vertical""><span>Grade</span></th><th>Status</th></tr>
            </thead>
            <tbody>
");
#nullable restore
#line 72 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                 if (exams.Count == 0)
                {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <tr><td");
            BeginWriteAttribute("colspan", " colspan=\"", 4033, "\"", 4064, 1);
#nullable restore
#line 73 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
WriteAttributeValue("", 4043, subjects.Count + 6, 4043, 21, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" class=\"text-center text-muted py-3\">No exam results yet.</td></tr> ");
#nullable restore
#line 73 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                                            }

#line default
#line hidden
#nullable disable
#nullable restore
#line 75 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                 foreach (var e in exams)
                {

#line default
#line hidden
#nullable disable
            WriteLiteral(@"                    <tr>
                        <td class=""text-start"">");
#nullable restore
#line 78 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                           Write(e.Exam.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td>\n");
#nullable restore
#line 79 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                         foreach (var sub in subjects)
                        {
                            var r = e.Result.Subjects.FirstOrDefault(x => x.Subject == sub);

#line default
#line hidden
#nullable disable
            WriteLiteral(" <td>");
#nullable restore
#line 81 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                             Write(r == null ? "—" : r.IsAbsent ? "Abs" : r.Obtained?.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td> ");
#nullable restore
#line 81 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                                       }

#line default
#line hidden
#nullable disable
            WriteLiteral(@"                        <td class=""rc__accent"">");
#nullable restore
#line 82 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                          Write(e.Result.Obtained.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><td>");
#nullable restore
#line 82 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                         Write(e.Result.TotalMarks.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><td>");
#nullable restore
#line 82 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                                Write(e.Result.Percent.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("%</td><td>");
#nullable restore
#line 82 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                                                                           Write(e.Result.Grade);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><td");
            BeginWriteAttribute("class", " class=\"", 4689, "\"", 4741, 1);
#nullable restore
#line 82 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
WriteAttributeValue("", 4697, e.Result.Passed ? "rc__pass" : "rc__fail", 4697, 44, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">");
#nullable restore
#line 82 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                                      Write(e.Result.Passed ? "PASS" : "FAIL");

#line default
#line hidden
#nullable disable
            WriteLiteral("</td>\n                    </tr>\n");
#nullable restore
#line 84 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                }

#line default
#line hidden
#nullable disable
#nullable restore
#line 85 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                 if (exams.Count > 0)
                {

#line default
#line hidden
#nullable disable
            WriteLiteral(@"                    <tr class=""rc__row-total"">
                        <td class=""text-start"">Over all performance</td>
");
#nullable restore
#line 88 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                         foreach (var subj in subjectTotals)
                        {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <td>");
#nullable restore
#line 89 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                         Write(subj.obt.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td> ");
#nullable restore
#line 89 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                         }

#line default
#line hidden
#nullable disable
            WriteLiteral("                        <td>");
#nullable restore
#line 90 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                       Write(grandObtained.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><td>");
#nullable restore
#line 90 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                        Write(grandTotal.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><td>");
#nullable restore
#line 90 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                 Write(grandPct);

#line default
#line hidden
#nullable disable
            WriteLiteral("%</td><td>");
#nullable restore
#line 90 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                Write(latest?.Result.Grade);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><td");
            BeginWriteAttribute("class", " class=\"", 5257, "\"", 5303, 1);
#nullable restore
#line 90 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
WriteAttributeValue("", 5265, allPassed ? "rc__pass" : "rc__fail", 5265, 38, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">");
#nullable restore
#line 90 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                             Write(allPassed ? "PASS" : "FAIL");

#line default
#line hidden
#nullable disable
            WriteLiteral("</td>\n                    </tr>\n                    <tr class=\"rc__row-sub\"><td class=\"text-start\"");
            BeginWriteAttribute("colspan", " colspan=\"", 5433, "\"", 5464, 1);
#nullable restore
#line 92 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
WriteAttributeValue("", 5443, subjects.Count + 6, 5443, 21, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">Subject wise performance</td></tr>\n                    <tr><td class=\"text-start\">Total marks</td>");
#nullable restore
#line 93 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                 foreach (var subj in subjectTotals)
                                                                {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <td>");
#nullable restore
#line 94 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                 Write(subj.tot.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td> ");
#nullable restore
#line 94 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                      }

#line default
#line hidden
#nullable disable
            WriteLiteral(@"<td colspan=""5"" rowspan=""4"" class=""rc__summary"">
                        <div><span>Total score</span><strong class=""rc__accent"">");
#nullable restore
#line 96 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                           Write(grandObtained.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral(" / ");
#nullable restore
#line 96 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                                Write(grandTotal.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></div>\n                        <div><span>Percentage</span><strong class=\"rc__accent\">");
#nullable restore
#line 97 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                            Write(grandPct);

#line default
#line hidden
#nullable disable
            WriteLiteral("%</strong><span class=\"ms-3\">Grade</span><strong>");
#nullable restore
#line 97 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                                  Write(latest?.Result.Grade ?? "—");

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></div>\n                        <div><span>Status</span><strong");
            BeginWriteAttribute("class", " class=\"", 6078, "\"", 6124, 1);
#nullable restore
#line 98 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
WriteAttributeValue("", 6086, allPassed ? "rc__pass" : "rc__fail", 6086, 38, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">");
#nullable restore
#line 98 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                       Write(allPassed ? "PASS" : "FAIL");

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></div>\n                    </td></tr>\n                    <tr><td class=\"text-start\">Percentage</td>");
#nullable restore
#line 100 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                              foreach (var subj in subjectTotals)
                                                             {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <td>");
#nullable restore
#line 101 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                              Write(subj.pct);

#line default
#line hidden
#nullable disable
            WriteLiteral("%</td> ");
#nullable restore
#line 101 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                               }

#line default
#line hidden
#nullable disable
            WriteLiteral("</tr>\n                    <tr><td class=\"text-start\">Grade</td>");
#nullable restore
#line 102 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                          foreach (var subj in subjectTotals)
                                         {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <td>");
#nullable restore
#line 103 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                          Write(subj.grade ?? "—");

#line default
#line hidden
#nullable disable
            WriteLiteral("</td> ");
#nullable restore
#line 103 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                       }

#line default
#line hidden
#nullable disable
            WriteLiteral("</tr>\n                    <tr><td class=\"text-start\">Status</td>");
#nullable restore
#line 104 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                          foreach (var subj in subjectTotals)
                                         {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <td");
            BeginWriteAttribute("class", " class=\"", 6553, "\"", 6598, 1);
#nullable restore
#line 105 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
WriteAttributeValue("", 6561, subj.passed ? "rc__pass" : "rc__fail", 6561, 37, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(">");
#nullable restore
#line 105 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                 Write(subj.passed ? "PASS" : "FAIL");

#line default
#line hidden
#nullable disable
            WriteLiteral("</td> ");
#nullable restore
#line 105 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                      }

#line default
#line hidden
#nullable disable
            WriteLiteral("</tr>\n");
#nullable restore
#line 106 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                }

#line default
#line hidden
#nullable disable
            WriteLiteral("            </tbody>\n        </table>\n");
#nullable restore
#line 109 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
         if (latest != null)
        {

#line default
#line hidden
#nullable disable
            WriteLiteral(@"            <div class=""rc__compare"">
                <div class=""rc__compare-label"">Comparison<br />with class</div>
                <div><span>Class strength</span><strong>");
#nullable restore
#line 112 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                  Write(latest.Class.ClassSize);

#line default
#line hidden
#nullable disable
            WriteLiteral(" students</strong></div>\n                <div><span>Class average</span><strong>");
#nullable restore
#line 113 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                   Write(latest.Class.Average.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("%</strong></div>\n                <div><span>Class max average</span><strong>");
#nullable restore
#line 114 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                       Write(latest.Class.Max.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("%</strong></div>\n                <div><span>Class min average</span><strong>");
#nullable restore
#line 115 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                       Write(latest.Class.Min.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("%</strong></div>\n                <div><span>Student position</span><strong>");
#nullable restore
#line 116 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                   Write(latest.Class.Position is { } p ? $"{p}{(p == 1 ? "st" : p == 2 ? "nd" : p == 3 ? "rd" : "th")} out of {latest.Class.ClassSize}" : "—");

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></div>\n            </div>\n");
#nullable restore
#line 118 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
        }

#line default
#line hidden
#nullable disable
            WriteLiteral(@"    </div>

    <div class=""rc__grid"">
        <div class=""rc__section"">
            <div class=""rc__section-title""><i class=""bi bi-ui-checks""></i> Cognitive domain – class tests</div>
            <table class=""rc__table"">
                <thead><tr><th class=""text-start"">Subjects</th><th class=""rc__vertical""><span>Total tests</span></th><th class=""rc__vertical""><span>Total marks</span></th><th class=""rc__vertical""><span>Obtained</span></th><th class=""rc__vertical""><span>Average</span></th></tr></thead>
                <tbody>
");
#nullable restore
#line 124 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                 if (Model.Tests.Count == 0)
                {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <tr><td colspan=\"5\" class=\"text-center text-muted py-2\">No class tests.</td></tr> ");
#nullable restore
#line 125 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                     }

#line default
#line hidden
#nullable disable
#nullable restore
#line 126 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                 foreach (var t in Model.Tests)
                {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <tr><td class=\"text-start\">");
#nullable restore
#line 127 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                  Write(t.Subject);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><td>");
#nullable restore
#line 127 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                  Write(t.Tests);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><td>");
#nullable restore
#line 127 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                 Write(t.TotalMarks.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><td>");
#nullable restore
#line 127 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                                 Write(t.Obtained.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><td>");
#nullable restore
#line 127 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                                                Write(t.Percent);

#line default
#line hidden
#nullable disable
            WriteLiteral("%</td></tr> ");
#nullable restore
#line 127 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                                                          }

#line default
#line hidden
#nullable disable
            WriteLiteral(@"                </tbody>
            </table>
            <div class=""rc__mini"">
                <div><span>Overall tests</span><strong>");
#nullable restore
#line 130 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                  Write(Model.Tests.Sum(t => t.Tests));

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></div>\n                <div><span>Obtained marks</span><strong>");
#nullable restore
#line 131 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                   Write(testObtained.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></div>\n                <div><span>Total marks</span><strong>");
#nullable restore
#line 132 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                 Write(testTotal.ToString("0.#"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></div>\n                <div><span>Score</span><strong class=\"rc__accent\">");
#nullable restore
#line 133 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                              Write(testTotal == 0 ? 0m : Math.Round(testObtained * 100m / testTotal, 1));

#line default
#line hidden
#nullable disable
            WriteLiteral("%</strong></div>\n            </div>\n        </div>\n");
#nullable restore
#line 136 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
         foreach (var dom in new[] { TraitDomain.Affective, TraitDomain.Psychomotor })
        {
            var ratings = Model.Ratings.Where(r => r.Trait.Domain == dom).ToList();
            var avg = dom == TraitDomain.Affective ? affAvg : psyAvg;

#line default
#line hidden
#nullable disable
            WriteLiteral("            <div class=\"rc__section\">\n                <div class=\"rc__section-title\"><i");
            BeginWriteAttribute("class", " class=\"", 9307, "\"", 9383, 2);
            WriteAttributeValue("", 9315, "bi", 9315, 2, true);
#nullable restore
#line 139 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
WriteAttributeValue(" ", 9317, dom == TraitDomain.Affective ? "bi-emoji-smile" : "bi-lightning", 9318, 65, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral("></i> ");
#nullable restore
#line 139 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                             Write(dom == TraitDomain.Affective ? "Affective domains" : "Psychomotor domains");

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\n                <table class=\"rc__table\">\n                    <thead><tr><th class=\"text-start\">");
#nullable restore
#line 141 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                Write(dom == TraitDomain.Affective ? "Behaviours" : "Skills");

#line default
#line hidden
#nullable disable
            WriteLiteral("</th><th class=\"text-end\">Rating 1 to 5</th></tr></thead>\n                    <tbody>\n");
#nullable restore
#line 143 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                         if (ratings.Count == 0)
                        {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <tr><td colspan=\"2\" class=\"text-center text-muted py-2\">Not rated yet.</td></tr> ");
#nullable restore
#line 144 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                       }

#line default
#line hidden
#nullable disable
#nullable restore
#line 145 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                         foreach (var rt in ratings)
                        {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <tr><td class=\"text-start\">");
#nullable restore
#line 146 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                              Write(rt.Trait?.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><td class=\"text-end\"><span class=\"rc__stars\">");
#nullable restore
#line 146 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                               Write(Stars(rt.Score));

#line default
#line hidden
#nullable disable
            WriteLiteral("</span> ");
#nullable restore
#line 146 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                                         Write(rt.Score);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr> ");
#nullable restore
#line 146 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                            }

#line default
#line hidden
#nullable disable
            WriteLiteral("                    </tbody>\n                </table>\n                <div class=\"rc__mini\">\n                    <div><span>Overall rating</span><strong class=\"rc__accent\">");
#nullable restore
#line 149 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                        Write(avg);

#line default
#line hidden
#nullable disable
            WriteLiteral(" <span class=\"rc__stars\">");
#nullable restore
#line 149 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                           Write(Stars(avg));

#line default
#line hidden
#nullable disable
            WriteLiteral("</span></strong></div>\n                    <div><span>Score</span><strong class=\"rc__accent\">");
#nullable restore
#line 150 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                  Write(Math.Round(avg * 20));

#line default
#line hidden
#nullable disable
            WriteLiteral("%</strong></div>\n                </div>\n            </div>\n");
#nullable restore
#line 153 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
        }

#line default
#line hidden
#nullable disable
            WriteLiteral(@"    </div>

    <div class=""rc__section"">
        <div class=""rc__section-title""><i class=""bi bi-chat-left-text""></i> Comments / observations</div>
        <div class=""rc__comments"">
");
#nullable restore
#line 157 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
             if (Model.Observations.Count == 0)
            {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <span class=\"text-muted\">—</span> ");
#nullable restore
#line 158 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                       }

#line default
#line hidden
#nullable disable
#nullable restore
#line 159 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
             foreach (var o in Model.Observations.Take(4))
            {

#line default
#line hidden
#nullable disable
            WriteLiteral(" <div>");
#nullable restore
#line 160 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                       Write(o.Note);

#line default
#line hidden
#nullable disable
            WriteLiteral(" <span class=\"text-muted\">(");
#nullable restore
#line 160 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                         Write(o.Date.ToString("dd MMM yyyy"));

#line default
#line hidden
#nullable disable
#nullable restore
#line 160 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                               Write(o.Teacher == null ? "" : ", " + o.Teacher.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral(")</span></div> ");
#nullable restore
#line 160 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                         }

#line default
#line hidden
#nullable disable
            WriteLiteral(@"        </div>
    </div>

    <div class=""rc__footer"">
        <div>
            <div class=""rc__footer-label"">Overall rating</div><div class=""rc__accent rc__big"">");
#nullable restore
#line 165 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                          Write(overallRating);

#line default
#line hidden
#nullable disable
            WriteLiteral(" <span class=\"rc__stars\">");
#nullable restore
#line 165 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                         Write(Stars(overallRating));

#line default
#line hidden
#nullable disable
            WriteLiteral("</span></div>\n            <div class=\"rc__footer-label mt-1\">Overall score</div><div class=\"rc__accent rc__big\">");
#nullable restore
#line 166 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                                                                                      Write(overallScore);

#line default
#line hidden
#nullable disable
            WriteLiteral(@"%</div>
        </div>
        <div class=""rc__sign""><div>");
#nullable restore
#line 167 "/Volumes/Sandisk/backbone5.0.9/LMS.Web/Areas/Admin/Views/Reports/StudentReportCard.cshtml"
                              Write(DateTime.Today.ToString("dd MMMM yyyy"));

#line default
#line hidden
#nullable disable
            WriteLiteral("<small>Date</small></div><div>&nbsp;<small>Signature</small></div><div>&nbsp;<small>Stamp</small></div></div>\n    </div>\n</div>\n");
        }
        #pragma warning restore 1998
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public LMS.Application.Abstractions.IAppDbContext Db { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<LMS.Web.Areas.StudentPortal.Models.StudentReportCardViewModel> Html { get; private set; } = default!;
        #nullable disable
    }
}
#pragma warning restore 1591
