/*
 * Renders the admin page for entering exam marks, with a selector form at the top and, once an
 * exam and a class are both chosen, either a prompt to set them up or an editable grid of marks.
 * The selector is a GET form posting back to the Marks action with examId and classId, and the
 * model's flags then decide which block follows. The grid is a POST form whose inputs bind as a
 * flat list named cells[n], one entry per student-subject pair, carrying StudentId, SubjectId and
 * Value. Editing depends on canEdit, worked out once at the top: it removes the disabled attribute
 * from inputs and shows the save and delete buttons. An inline script keeps each row's total
 * current and flags out-of-range marks as they are typed.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.Linq;
    using global::System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (1,2)-(1,29) "/Areas/Admin/Views/Exams/Marks.cshtml"
using LMS.Web.Services;

#line default
#line hidden
#nullable disable

#nullable restore
#line (2,2)-(2,9) "/Areas/Admin/Views/Exams/Marks.cshtml"
using System.Globalization;

#line default
#line hidden
#nullable disable

    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Admin/Views/Exams/Marks.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Admin_Views_Exams_Marks : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<LMS.Web.Areas.Admin.Models.ExamMarksViewModel>
    {
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (4,4)-(4,64) "/Areas/Admin/Views/Exams/Marks.cshtml"
// Computed once and reused for every input's disabled attribute and for showing the save/delete
// buttons, so the whole grid is either editable or read-only.
bool canEdit = Navigation.Can(User, "Exams.Manage");

#line default
#line hidden
#nullable disable

#nullable restore
#line (5,5)-(5,42) "/Areas/Admin/Views/Exams/Marks.cshtml"
// Invariant culture keeps the dot as the decimal separator in input values and data-max, which the
// browser-side parseFloat and unary plus expect; a comma would make parseFloat stop at the
// separator.
var inv = CultureInfo.InvariantCulture;

#line default
#line hidden
#nullable disable

            WriteLiteral("<div class=\"card mb-3\"><div class=\"card-body\">\r\n    ");
#nullable restore
#line (7,5)-(11,18) "/Areas/Admin/Views/Exams/Marks.cshtml"
 // GET form back to the same action, so pressing Open reloads the page with examId and classId in
 // the query string; the dropdown names match those parameters.
 using (Html.BeginForm("Marks", "Exams", FormMethod.Get, new { @class = "row g-2 align-items-end" }))
{

#line default
#line hidden
#nullable disable

            WriteLiteral("        <div class=\"col-md-4\"><label class=\"form-label small\" for=\"examId\">Exam</label>");
#nullable restore
#line 9 "/Areas/Admin/Views/Exams/Marks.cshtml"
                                                                                                                 // The option label renders as an empty-valued first
                                                                                                                 // option, so submitting without a choice sends an
                                                                                                                 // empty examId.
                                                                                                                 Write(Html.DropDownList("examId", Model.Exams, "-- Select exam --", new { @class = "form-select", id = "examId" }));

#line default
#line hidden
#nullable disable

            WriteLiteral("</div>\r\n        <div class=\"col-md-4\"><label class=\"form-label small\" for=\"classId\">Class</label>");
#nullable restore
#line 10 "/Areas/Admin/Views/Exams/Marks.cshtml"
                                                                                                                Write(Html.DropDownList("classId", Model.Classes, "-- Select class --", new { @class = "form-select", id = "classId" }));

#line default
#line hidden
#nullable disable

            WriteLiteral("</div>\r\n        <div class=\"col-md-2\"><button class=\"btn btn-outline-primary w-100\" type=\"submit\">Open</button></div>\r\n    ");
#nullable restore
#line 11 "/Areas/Admin/Views/Exams/Marks.cshtml"
}

#line default
#line hidden
#nullable disable

            WriteLiteral("\r\n</div></div>\r\n\r\n");
#nullable restore
#line (15,1)-(54,3) "/Areas/Admin/Views/Exams/Marks.cshtml"
// Nothing below the selector is rendered unless both an exam and a class are chosen.
if (Model.ExamId.HasValue)
{
    if (Model.ClassId.HasValue)
    {
        // When the class is not set up for the exam, only a warning is shown, and its link passes
        // the same examId and classId to Setup.
        if (Model.NotSetUp)
        {

#line default
#line hidden
#nullable disable

            WriteLiteral(" <div class=\"alert alert-warning\">");
#nullable restore
#line 18 "/Areas/Admin/Views/Exams/Marks.cshtml"
                                Write(Model.ClassName);

#line default
#line hidden
#nullable disable

            WriteLiteral(" is not set up for ");
#nullable restore
#line 18 "/Areas/Admin/Views/Exams/Marks.cshtml"
            Write(Model.ExamName);

#line default
#line hidden
#nullable disable

            WriteLiteral(" yet. ");
#nullable restore
#line 18 "/Areas/Admin/Views/Exams/Marks.cshtml"
                                                                                                                                                              Write(Html.ActionLink("Set it up", "Setup", new { examId = Model.ExamId, classId = Model.ClassId }, new { @class = "alert-link" }));

#line default
#line hidden
#nullable disable

            WriteLiteral(" first.</div> ");
#nullable restore
#line 18 "/Areas/Admin/Views/Exams/Marks.cshtml"
        }
        else
        {

#line default
#line hidden
#nullable disable

            WriteLiteral(@"        <div class=""d-flex flex-wrap justify-content-between align-items-center mb-2 gap-2"">
            <span class=""small text-muted"">");
#nullable restore
#line 20 "/Areas/Admin/Views/Exams/Marks.cshtml"
                                            Write(Model.ExamName);

#line default
#line hidden
#nullable disable

            WriteLiteral(" — ");
#nullable restore
#line 20 "/Areas/Admin/Views/Exams/Marks.cshtml"
                                                       Write(Model.ClassName);

#line default
#line hidden
#nullable disable

            WriteLiteral(" · ");
#nullable restore
#line 20 "/Areas/Admin/Views/Exams/Marks.cshtml"
                                                                       // Count of students, i.e. grid rows; each row holds
                                                                       // one input per column.
                                                                       Write(Model.Rows.Count);

#line default
#line hidden
#nullable disable

            WriteLiteral(" student(s). Enter marks, or <strong>A</strong> for absent; leave blank if not en" +
            @"tered.</span>
            <div class=""d-flex gap-2"">
                <a class=""btn btn-sm btn-outline-secondary"" target=""_blank"" href=""");
#nullable restore
#line 22 "/Areas/Admin/Views/Exams/Marks.cshtml"
           // Both report links open in a new tab and carry the current exam and class; the result
           // cards link also passes combine=1.
           Write(Url.Action("ResultSheet", new { examId = Model.ExamId, classId = Model.ClassId }));

#line default
#line hidden
#nullable disable

            WriteLiteral("\"><i class=\"bi bi-table me-1\"></i>Result sheet</a>\r\n                <a class=\"btn btn-sm btn-outline-secondary\" target=\"_blank\" href=\"");
#nullable restore
#line 23 "/Areas/Admin/Views/Exams/Marks.cshtml"
           Write(Url.Action("ResultCards", new { examId = Model.ExamId, classId = Model.ClassId, combine = 1 }));

#line default
#line hidden
#nullable disable

            WriteLiteral("\"><i class=\"bi bi-printer me-1\"></i>Result cards</a>\r\n            </div>\r\n        </div>\r\n        ");
#nullable restore
#line 26 "/Areas/Admin/Views/Exams/Marks.cshtml"
   // POST form with a fixed id; the inline script scopes its row lookup to this id.
   using (Html.BeginForm("Marks", "Exams", FormMethod.Post, new { id = "marks-form" }))
  {

#line default
#line hidden
#nullable disable

            WriteLiteral("            <input type=\"hidden\" name=\"examId\"");
            // The hidden examId and classId travel with the POST, so saving or clearing acts on
            // the exam and class on screen.
            BeginWriteAttribute("value", " value=\"", 1792, "\"", 1813, 1);
#nullable restore
#line 27 "/Areas/Admin/Views/Exams/Marks.cshtml"
WriteAttributeValue("", 1800, Model.ExamId, 1800, 13, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" /><input type=\"hidden\" name=\"classId\"");
            BeginWriteAttribute("value", " value=\"", 1852, "\"", 1874, 1);
#nullable restore
#line 27 "/Areas/Admin/Views/Exams/Marks.cshtml"
WriteAttributeValue("", 1860, Model.ClassId, 1860, 14, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" />\r\n            <div class=\"card\">\r\n                <div class=\"table-responsive\">\r\n                    <table class=\"table table-sm mb-0 align-middle\">\r\n                        <thead><tr><th style=\"position:sticky;left:0;background:#fff\">Student</th>");
#nullable restore
#line 31 "/Areas/Admin/Views/Exams/Marks.cshtml"
                                                                    // Header cell per subject column with its maximum
                                                                    // marks; "0.##" drops trailing zeros, so 50 shows as
                                                                    // 50 and 12.5 as 12.5.
                                                                    foreach (var c in Model.Columns)
                                                                    {

#line default
#line hidden
#nullable disable

            WriteLiteral(" <th class=\"text-center\">");
#nullable restore
#line 31 "/Areas/Admin/Views/Exams/Marks.cshtml"
                                                                                                   Write(c.Name);

#line default
#line hidden
#nullable disable

            WriteLiteral("<br /><span class=\"fw-normal small text-muted\">/ ");
#nullable restore
#line 31 "/Areas/Admin/Views/Exams/Marks.cshtml"
                                                                                                                                Write(c.TotalMarks.ToString("0.##"));

#line default
#line hidden
#nullable disable

            WriteLiteral("</span></th> ");
#nullable restore
#line 31 "/Areas/Admin/Views/Exams/Marks.cshtml"
                                                                    }

#line default
#line hidden
#nullable disable

            WriteLiteral("<th class=\"text-end\">Total</th></tr></thead>\r\n                        <tbody>\r\n");
#nullable restore
#line 33 "/Areas/Admin/Views/Exams/Marks.cshtml"
                             // Index shared by the whole grid and incremented per cell, not per
                             // row, so with 3 students and 2 subjects the names run cells[0] to
                             // cells[5] with no gaps.
                             int rowIdx = 0;

#line default
#line hidden
#nullable disable

#nullable restore
#line 33 "/Areas/Admin/Views/Exams/Marks.cshtml"
                              foreach (var row in Model.Rows)
                  {

#line default
#line hidden
#nullable disable

            WriteLiteral("                                <tr>\r\n                                    <td style=\"position:sticky;left:0;background:#fff\" class=\"text-nowrap\">");
#nullable restore
#line 35 "/Areas/Admin/Views/Exams/Marks.cshtml"
                                                                                                Write(row.Name);

#line default
#line hidden
#nullable disable

            WriteLiteral(" <span class=\"small text-muted\">");
#nullable restore
#line 35 "/Areas/Admin/Views/Exams/Marks.cshtml"
                                                                         Write(row.RegistrationNo);

#line default
#line hidden
#nullable disable

            WriteLiteral("</span></td>\r\n");
#nullable restore
#line 36 "/Areas/Admin/Views/Exams/Marks.cshtml"
                         foreach (var c in Model.Columns)
                {
                    // Looks up this student's entry for the column's subject; a subject missing
                    // from Cells gives the default for the value type.
                    var cell = row.Cells.GetValueOrDefault(c.SubjectId);
                    // Absent wins over any stored value and shows as "A"; otherwise a value is
                    // formatted with up to two decimals (33.333 becomes "33.33", 40 becomes "40"),
                    // and no value leaves the box empty.
                    var val = cell.absent ? "A" : (cell.value.HasValue ? cell.value.Value.ToString("0.##", inv) : "");

#line default
#line hidden
#nullable disable

            WriteLiteral("                                        <td style=\"min-width:90px\">\r\n                                            <input type=\"hidden\"");
            // Each cell carries its own StudentId and SubjectId in hidden inputs under the same
            // index as its Value, so every posted entry is self-describing.
            BeginWriteAttribute("name", " name=\"", 3471, "\"", 3497, 3);
            WriteAttributeValue("", 3478, "cells[", 3478, 6, true);
#nullable restore
#line 40 "/Areas/Admin/Views/Exams/Marks.cshtml"
WriteAttributeValue("", 3484, rowIdx, 3484, 2, false);

#line default
#line hidden
#nullable disable
            WriteAttributeValue("", 3486, "].StudentId", 3486, 11, true);
            EndWriteAttribute();
            BeginWriteAttribute("value", " value=\"", 3498, "\"", 3518, 1);
#nullable restore
#line 40 "/Areas/Admin/Views/Exams/Marks.cshtml"
WriteAttributeValue("", 3506, row.StudentId, 3506, 12, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" /><input type=\"hidden\"");
            BeginWriteAttribute("name", " name=\"", 3542, "\"", 3568, 3);
            WriteAttributeValue("", 3549, "cells[", 3549, 6, true);
#nullable restore
#line 41 "/Areas/Admin/Views/Exams/Marks.cshtml"
WriteAttributeValue("", 3555, rowIdx, 3555, 2, false);

#line default
#line hidden
#nullable disable
            WriteAttributeValue("", 3557, "].SubjectId", 3557, 11, true);
            EndWriteAttribute();
            BeginWriteAttribute("value", " value=\"", 3569, "\"", 3589, 1);
#nullable restore
#line 41 "/Areas/Admin/Views/Exams/Marks.cshtml"
WriteAttributeValue("", 3577, c.SubjectId, 3577, 12, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" />\r\n                                            <input");
            BeginWriteAttribute("name", " name=\"", 3644, "\"", 3666, 3);
            WriteAttributeValue("", 3651, "cells[", 3651, 6, true);
#nullable restore
#line 42 "/Areas/Admin/Views/Exams/Marks.cshtml"
WriteAttributeValue("", 3657, rowIdx, 3657, 2, false);

#line default
#line hidden
#nullable disable
            WriteAttributeValue("", 3659, "].Value", 3659, 7, true);
            EndWriteAttribute();
            BeginWriteAttribute("value", " value=\"", 3667, "\"", 3679, 1);
#nullable restore
#line 42 "/Areas/Admin/Views/Exams/Marks.cshtml"
WriteAttributeValue("", 3675, val, 3675, 4, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" class=\"form-control form-control-sm text-center js-mark\" data-max=\"");
#nullable restore
#line 42 "/Areas/Admin/Views/Exams/Marks.cshtml"
                                                                                            // data-max is the column's maximum, which the script
                                                                                            // uses to flag marks above it.
                                                                                            Write(c.TotalMarks.ToString("0.##", inv));

#line default
#line hidden
#nullable disable

            // Browser validation accepts only "A"/"a" or an unsigned decimal such as 7 or 7.5;
            // negatives and comma decimals fail the pattern.
            WriteLiteral("\" pattern=\"^([Aa]|\\d+(\\.\\d+)?)$\"");
            BeginWriteAttribute("disabled", " disabled=\"", 3815, "\"", 3837, 1);
#nullable restore
#line 42 "/Areas/Admin/Views/Exams/Marks.cshtml"
// With a boolean as the only value, a false (canEdit true) drops the disabled attribute entirely,
// while true renders it; disabled inputs are not submitted with the form.
WriteAttributeValue("", 3826, !canEdit, 3826, 11, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // The label combines the subject and student names, e.g. "Maths marks for" followed by
            // the name, so each box is identifiable without the table headers.
            BeginWriteAttribute("aria-label", " aria-label=\"", 3838, "\"", 3876, 4);
#nullable restore
#line 42 "/Areas/Admin/Views/Exams/Marks.cshtml"
WriteAttributeValue("", 3851, c.Name, 3851, 7, false);

#line default
#line hidden
#nullable disable
            WriteAttributeValue(" ", 3858, "marks", 3859, 6, true);
            WriteAttributeValue(" ", 3864, "for", 3865, 4, true);
#nullable restore
#line 42 "/Areas/Admin/Views/Exams/Marks.cshtml"
WriteAttributeValue(" ", 3868, row.Name, 3869, 7, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            WriteLiteral(" />\r\n                                        </td>\r\n");
#nullable restore
#line 44 "/Areas/Admin/Views/Exams/Marks.cshtml"
                    // Incremented after all three inputs of a cell are written, so StudentId,
                    // SubjectId and Value share one index.
                    rowIdx++;
                }

#line default
#line hidden
#nullable disable

            // Total cell starts empty and is filled only by the script.
            WriteLiteral("                                    <td class=\"text-end fw-semibold js-total\"></td>\r\n                                </tr>\r\n");
#nullable restore
#line 47 "/Areas/Admin/Views/Exams/Marks.cshtml"
                }

#line default
#line hidden
#nullable disable

            WriteLiteral("                        </tbody>\r\n                    </table>\r\n                </div>\r\n            </div>\r\n");
#nullable restore
#line 52 "/Areas/Admin/Views/Exams/Marks.cshtml"
             // Without edit permission no submit buttons are rendered, so the grid is view-only.
             if (canEdit)
            {

#line default
#line hidden
#nullable disable

            WriteLiteral("                <div class=\"d-flex gap-2 mt-3\">\r\n                    <button class=\"btn btn-primary\" type=\"submit\"><i class=\"bi bi-check2 me-1\"></i>Save marks</button>\r\n                    <button class=\"btn btn-outline-danger\" type=\"submit\"");
            // formaction sends this button's submit to ClearMarks instead of Marks, with the same
            // hidden examId, classId and cell fields.
            BeginWriteAttribute("formaction", " formaction=\"", 4545, "\"", 4583, 1);
#nullable restore
#line 54 "/Areas/Admin/Views/Exams/Marks.cshtml"
WriteAttributeValue("", 4558, Url.Action("ClearMarks"), 4558, 25, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // confirm returning false cancels the submit, so nothing is posted unless the user
            // accepts the prompt.
            WriteLiteral(" onclick=\"return confirm(\'Delete ALL marks for this exam and class?\');\">Delete all marks</button>\r\n                </div>\r\n");
#nullable restore
#line 56 "/Areas/Admin/Views/Exams/Marks.cshtml"
            }

            WriteLiteral("        ");
  }

#line default
#line hidden
#nullable disable

            // total() parses each mark; a non-empty entry that is not "A" and is not a number, is
            // below 0 or is above data-max gets is-invalid and is left out of the sum. With max 50
            // and entries 45, A and 60, the 60 is flagged and the total shows 45; a row with no
            // valid number shows a blank total. Enter moves focus by the first row's input count,
            // which lands on the same column one row down because every row has one input per
            // column; on the last row the index is out of range and the optional call does
            // nothing.
            WriteLiteral(@"
        <script>
            // Live row totals and out-of-range highlighting. Enter moves down a column like a spreadsheet.
            (function () {
                const rows = [...document.querySelectorAll('#marks-form tbody tr')];
                const total = tr => { let t = 0, any = false; tr.querySelectorAll('.js-mark').forEach(i => { const v = parseFloat(i.value); const bad = i.value && !/^[Aa]$/.test(i.value) && (isNaN(v) || v < 0 || v > +i.dataset.max); i.classList.toggle('is-invalid', bad); if (!isNaN(v) && !bad) { t += v; any = true; } }); tr.querySelector('.js-total').textContent = any ? t.toLocaleString() : ''; };
                rows.forEach(total);
                document.querySelectorAll('.js-mark').forEach((inp, idx, all) => {
                    inp.addEventListener('input', () => total(inp.closest('tr')));
                    inp.addEventListener('keydown', e => { if (e.key === 'Enter') { e.preventDefault(); const cols = rows[0].querySelectorAll('.js-mark').length; all[idx + cols]?.focus(); } });
                });
            })();
        </script>
");
#nullable restore
#line 72 "/Areas/Admin/Views/Exams/Marks.cshtml"
        }
    }
}

#line default
#line hidden
#nullable disable

        }
        #pragma warning restore 1998
        /// <summary>
        /// Helper properties filled in by the framework when the page is activated; Url and Html
        /// are the ones used for links and forms above.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<LMS.Web.Areas.Admin.Models.ExamMarksViewModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
