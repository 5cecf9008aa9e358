/*
 * Renders an attendance-marking form from a list of SheetRow. A toolbar comes first, with one
 * "Mark all" button for each AttendanceStatus value. A table follows with one row per entry,
 * holding a hidden Id, an avatar partial, the name, number and optional sub-line, a radio group of
 * statuses, an optional time-in input and a note input. Every field is named marks[i].Property, so
 * the posted form lines up with list positions. ViewData "ShowTime" adds the time column,
 * "CanEdit" decides whether inputs are disabled, and an inline script keeps a per-status count in
 * #sheet-summary.
 */
namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using LMS.Domain.Enums;
    using LMS.Web.Areas.Admin.Models;

    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Shared/_AttendanceSheet.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Shared__AttendanceSheet : Microsoft.AspNetCore.Mvc.Razor.RazorPage<List<SheetRow>>
    {
        /// <summary>
        /// Partial name used for each row's avatar.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "_Avatar", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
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

        /// <summary>
        /// Maps a status to a Bootstrap colour suffix that the view appends to "btn-outline-"; for
        /// example Late gives "warning", so its class is btn-outline-warning, and any status not
        /// listed falls to "info".
        /// </summary>
        internal static string Tone(AttendanceStatus s) => s switch
        {
            AttendanceStatus.Present => "success",
            AttendanceStatus.Absent => "danger",
            AttendanceStatus.Late => "warning",
            _ => "info"
        };

        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
// The cast yields null when the key is missing or holds a non-bool, and null == true is false, so
// only an explicit true turns on the time column; CanEdit below behaves the same way.
var showTime = ViewData["ShowTime"] as bool? == true;

var canEdit = ViewData["CanEdit"] as bool? == true;

// One array drives both the toolbar buttons and every row's radios, so they always appear in the
// same order, which is the enum's ascending value order.
var statuses = Enum.GetValues<AttendanceStatus>();

            WriteLiteral("<div class=\"d-flex flex-wrap gap-2 align-items-center mb-2 d-print-none\">\n    <span class=\"small text-muted\">Mark all:</span>\n");
 foreach (var s in statuses)
{

            WriteLiteral(" <button type=\"button\"");
            // Builds the class from its parts; for Late the result is "btn btn-sm
            // btn-outline-warning js-all", and js-all is the hook the script uses to find these
            // buttons.
            BeginWriteAttribute("class", " class=\"", 606, "\"", 651, 5);
            WriteAttributeValue("", 614, "btn", 614, 3, true);
            WriteAttributeValue(" ", 617, "btn-sm", 618, 7, true);
            WriteAttributeValue(" ", 624, "btn-outline-", 625, 13, true);
WriteAttributeValue("", 637, Tone(s), 637, 7, false);

            WriteAttributeValue(" ", 644, "js-all", 645, 7, true);
            EndWriteAttribute();
            WriteLiteral(" data-status=\"");
// The status name is written into data-status; the script matches it against the radios' value
// attributes, which come from the same enum values and so always agree.
Write(s);

            WriteLiteral("\"");
            // With a single boolean value Razor omits the attribute when it is false and writes
            // disabled="disabled" when it is true, so buttons are disabled only when canEdit is
            // false.
            BeginWriteAttribute("disabled", " disabled=\"", 669, "\"", 691, 1);
WriteAttributeValue("", 680, !canEdit, 680, 11, false);

            EndWriteAttribute();
            WriteLiteral(">");
Write(s);

            WriteLiteral("</button> ");
}

            WriteLiteral("    <span class=\"ms-auto small\" id=\"sheet-summary\"></span>\n</div>\n<div class=\"card\">\n    <div class=\"table-responsive\">\n        <table class=\"table mb-0 align-middle\" id=\"sheet\">\n            <thead><tr><th style=\"width:40px\">#</th><th>Name</th><th>Status</th>");
 if (showTime)
{

            WriteLiteral(" <th style=\"width:130px\">Time in</th> ");
}

            WriteLiteral("<th style=\"width:220px\" class=\"d-none d-md-table-cell\">Note</th></tr></thead>\n            <tbody>\n");
            // The index i feeds both the displayed number (i + 1) and every field name; the
            // indexes run contiguously from 0, which default MVC list binding expects. An empty
            // list renders only the header row.
            for (var i = 0; i < Model.Count; i++)
            {
                var r = Model[i];

            WriteLiteral("                    <tr>\n                        <td class=\"text-muted small\">");
Write(i + 1);

            WriteLiteral("</td>\n                        <td>\n                            <input type=\"hidden\"");
            // The hidden Id is posted alongside each row's fields so the receiving action can tell
            // which record marks[i] refers to.
            BeginWriteAttribute("name", " name=\"", 1399, "\"", 1418, 3);
            WriteAttributeValue("", 1406, "marks[", 1406, 6, true);
WriteAttributeValue("", 1412, i, 1412, 2, false);

            WriteAttributeValue("", 1414, "].Id", 1414, 4, true);
            EndWriteAttribute();
            BeginWriteAttribute("value", " value=\"", 1419, "\"", 1432, 1);
WriteAttributeValue("", 1427, r.Id, 1427, 5, false);

            EndWriteAttribute();
            WriteLiteral(" />\n                            <div class=\"d-flex align-items-center gap-2\">");
__tagHelperExecutionContext = __tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "e5f1665555da6e0a11b1ba83951f30f498f6b81b60ad0098afd15fac0c65caed8954", async() => {
}
);
__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
__tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_0.Value;
__tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
// The avatar partial receives a boxed tuple of (PhotoPath, Name).
__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model = (object)(ValueTuple.Create(r.PhotoPath, r.Name));
__tagHelperExecutionContext.AddTagHelperAttribute("model", __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
if (!__tagHelperExecutionContext.Output.IsContentModified)
{
    await __tagHelperExecutionContext.SetOutputContentAsync();
}
Write(__tagHelperExecutionContext.Output);
__tagHelperExecutionContext = __tagHelperScopeManager.End();
WriteLiteral("<div><div class=\"fw-semibold\">");
Write(r.Name);

            WriteLiteral("</div><div class=\"small text-muted\">");
Write(r.Number);

            WriteLiteral(" ");
// The sub-line is prefixed with a middle dot only when Sub is non-null; a null Sub writes an empty
// string.
Write(r.Sub == null ? "" :"· " + r.Sub);

            WriteLiteral("</div></div></div>\n                        </td>\n                        <td>\n                            <div class=\"btn-group btn-group-sm\" role=\"group\"");
            BeginWriteAttribute("aria-label", " aria-label=\"", 1839, "\"", 1870, 3);
            WriteAttributeValue("", 1852, "Status", 1852, 6, true);
            WriteAttributeValue(" ", 1858, "for", 1859, 4, true);
WriteAttributeValue(" ", 1862, r.Name, 1863, 7, false);

            EndWriteAttribute();
            WriteLiteral(">\n");
                                foreach (var s in statuses)
                                {

            // All radios in a row share the name marks[i].Status, so only one can be checked and
            // its enum name is the value posted.
            WriteLiteral("                                    <input type=\"radio\" class=\"btn-check js-status\"");
            BeginWriteAttribute("name", " name=\"", 2051, "\"", 2074, 3);
            WriteAttributeValue("", 2058, "marks[", 2058, 6, true);
WriteAttributeValue("", 2064, i, 2064, 2, false);

            WriteAttributeValue("", 2066, "].Status", 2066, 8, true);
            EndWriteAttribute();
            // The id is unique per row and status, for example st-2-Late; the label below points
            // at it through its for attribute.
            BeginWriteAttribute("id", " id=\"", 2075, "\"", 2088, 4);
            WriteAttributeValue("", 2080, "st-", 2080, 3, true);
WriteAttributeValue("", 2083, i, 2083, 2, false);

            WriteAttributeValue("", 2085, "-", 2085, 1, true);
WriteAttributeValue("", 2086, s, 2086, 2, false);

            EndWriteAttribute();
            BeginWriteAttribute("value", " value=\"", 2089, "\"", 2099, 1);
WriteAttributeValue("", 2097, s, 2097, 2, false);

            EndWriteAttribute();
            BeginWriteAttribute("checked", " checked=\"", 2100, "\"", 2126, 1);
// Follows the boolean attribute rule, so checked appears only on the radio matching the row's
// current Status.
WriteAttributeValue("", 2110, r.Status == s, 2110, 16, false);

            EndWriteAttribute();
            // Under HTML form rules disabled controls are not submitted, so when canEdit is false
            // none of these radios post a value.
            BeginWriteAttribute("disabled", " disabled=\"", 2127, "\"", 2149, 1);
WriteAttributeValue("", 2138, !canEdit, 2138, 11, false);

            EndWriteAttribute();
            WriteLiteral(" />\n                                    <label");
            BeginWriteAttribute("class", " class=\"", 2196, "\"", 2227, 3);
            WriteAttributeValue("", 2204, "btn", 2204, 3, true);
            WriteAttributeValue(" ", 2207, "btn-outline-", 2208, 13, true);
WriteAttributeValue("", 2220, Tone(s), 2220, 7, false);

            EndWriteAttribute();
            BeginWriteAttribute("for", " for=\"", 2228, "\"", 2242, 4);
            WriteAttributeValue("", 2234, "st-", 2234, 3, true);
WriteAttributeValue("", 2237, i, 2237, 2, false);

            WriteAttributeValue("", 2239, "-", 2239, 1, true);
WriteAttributeValue("", 2240, s, 2240, 2, false);

            EndWriteAttribute();
            WriteLiteral(">");
// The first letter of the status always shows, while the rest shows only on large screens; for
// example Present shows "P", then "resent" at lg width.
Write(s.ToString()[0]);

            WriteLiteral("<span class=\"d-none d-lg-inline\">");
Write(s.ToString().Substring(1));

            WriteLiteral("</span></label>\n");
                                }

            WriteLiteral("                            </div>\n                        </td>\n");
                        if (showTime) {

            WriteLiteral(" <td><input type=\"time\"");
            BeginWriteAttribute("name", " name=\"", 2489, "\"", 2512, 3);
            WriteAttributeValue("", 2496, "marks[", 2496, 6, true);
WriteAttributeValue("", 2502, i, 2502, 2, false);

            WriteAttributeValue("", 2504, "].TimeIn", 2504, 8, true);
            EndWriteAttribute();
            BeginWriteAttribute("value", " value=\"", 2513, "\"", 2549, 1);
// TimeIn is formatted as HH:mm, the value format a time input reads; a null TimeIn gives null, and
// Razor then leaves out the value attribute so the input starts empty.
WriteAttributeValue("", 2521, r.TimeIn?.ToString("HH:mm"), 2521, 28, false);

            EndWriteAttribute();
            WriteLiteral(" class=\"form-control form-control-sm\"");
            BeginWriteAttribute("disabled", " disabled=\"", 2587, "\"", 2609, 1);
WriteAttributeValue("", 2598, !canEdit, 2598, 11, false);

            EndWriteAttribute();
            BeginWriteAttribute("aria-label", " aria-label=\"", 2610, "\"", 2642, 4);
            WriteAttributeValue("", 2623, "Time", 2623, 4, true);
            WriteAttributeValue(" ", 2627, "in", 2628, 3, true);
            WriteAttributeValue(" ", 2630, "for", 2631, 4, true);
WriteAttributeValue(" ", 2634, r.Name, 2635, 7, false);

            EndWriteAttribute();
            WriteLiteral(" /></td> ");
                        }

            WriteLiteral("                        <td class=\"d-none d-md-table-cell\"><input");
            BeginWriteAttribute("name", " name=\"", 2719, "\"", 2740, 3);
            WriteAttributeValue("", 2726, "marks[", 2726, 6, true);
WriteAttributeValue("", 2732, i, 2732, 2, false);

            WriteAttributeValue("", 2734, "].Note", 2734, 6, true);
            EndWriteAttribute();
            BeginWriteAttribute("value", " value=\"", 2741, "\"", 2756, 1);
// A null Note likewise drops the value attribute; the 250-character limit that follows is checked
// only by the browser.
WriteAttributeValue("", 2749, r.Note, 2749, 7, false);

            EndWriteAttribute();
            WriteLiteral(" class=\"form-control form-control-sm\" maxlength=\"250\" placeholder=\"Optional\"");
            BeginWriteAttribute("disabled", " disabled=\"", 2833, "\"", 2855, 1);
WriteAttributeValue("", 2844, !canEdit, 2844, 11, false);

            EndWriteAttribute();
            BeginWriteAttribute("aria-label", " aria-label=\"", 2856, "\"", 2885, 3);
            WriteAttributeValue("", 2869, "Note", 2869, 4, true);
            WriteAttributeValue(" ", 2873, "for", 2874, 4, true);
WriteAttributeValue(" ", 2877, r.Name, 2878, 7, false);

            EndWriteAttribute();
            WriteLiteral(" /></td>\n                    </tr>\n");
            }

            // summary() counts the checked .js-status radios by value and writes text such as
            // "Present 3 · Absent 1". It runs once on load and on every radio change. Setting
            // checked from a mark-all click fires no change event, so that handler calls summary
            // itself.
            WriteLiteral("            </tbody>\n        </table>\n    </div>\n</div>\n<script>\n    (function () {\n        const summary = () => {\n            const c = {}; document.querySelectorAll(\'#sheet .js-status:checked\').forEach(r => c[r.value] = (c[r.value] || 0) + 1);\n            document.getElementById(\'sheet-summary\').textContent = Object.entries(c).map(([k, v]) => k + \' \' + v).join(\' · \');\n        };\n        document.querySelectorAll(\'.js-all\').forEach(b => b.addEventListener(\'click\', () => {\n            document.querySelectorAll(\'#sheet .js-status[value=\"\' + b.dataset.status + \'\"]\').forEach(r => r.checked = true); summary();\n        }));\n        document.querySelectorAll(\'#sheet .js-status\').forEach(r => r.addEventListener(\'change\', summary)); summary();\n    })();\n</script>\n");
        }
        /// <summary>
        /// Filled in by the Razor page activator before ExecuteAsync runs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<List<SheetRow>> Html { get; private set; } = default!;
    }
}
