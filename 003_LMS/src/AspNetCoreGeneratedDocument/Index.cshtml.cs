/*
 * Renders the admin timetable page for one class. A GET form lets the user pick a class, and when
 * a class is chosen a POST form shows a grid of days by periods with subject, teacher and room
 * inputs for each slot. ExecuteAsync writes the page and chooses between warnings and the grid.
 * Every tag-helper element goes through RenderTagHelperAsync, which sets the shared _context field
 * that each configure callback then fills in. Nested elements push and pop that context through
 * the scope manager, so the parent context is back in place when a child element finishes.
 */
namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Text.Encodings.Web;
    using System.Threading.Tasks;
    using LMS.Web.Areas.Admin.Models;
    using Microsoft.AspNetCore.Html;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Razor.Internal;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using Microsoft.AspNetCore.Razor.Hosting;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using Microsoft.AspNetCore.Razor.TagHelpers;

    /// <summary>
    /// Razor page typed to ClassTimetableViewModel, and its Model is read throughout the render
    /// methods.
    /// </summary>
    [RazorCompiledItemMetadata("Identifier", "/Areas/Admin/Views/Timetable/Index.cshtml")]
    internal sealed class Areas_Admin_Views_Timetable_Index : RazorPage<ClassTimetableViewModel>
    {
        /// <summary>
        /// Each tag-helper call site appends its own suffix to this prefix, so every element gets a
        /// distinct unique id for its tag-helper scope.
        /// </summary>
        private const string IdPrefix = "55ac69c1cfbc8de217126ccd2fbb5adfa455f3ffef44d7cd14c5645843613964";

        /// <summary>
        /// Placeholder options carry this empty value, so leaving a select on its placeholder posts
        /// an empty string for that field.
        /// </summary>
        private static readonly TagHelperAttribute EmptyValue = new TagHelperAttribute("value", "", HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// The id matches the label's for attribute, and the name makes the GET picker submit the
        /// choice as classId.
        /// </summary>
        private static readonly TagHelperAttribute ClassSelectId = new TagHelperAttribute("id", new HtmlString("classId"), HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute ClassSelectName = new TagHelperAttribute("name", "classId", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute FormSelectClass = new TagHelperAttribute("class", new HtmlString("form-select"), HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute SecondaryButtonClass = new TagHelperAttribute("class", new HtmlString("btn btn-outline-secondary"), HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Fixed attribute instances shared by every render of the page, each handed to the
        /// tag-helper context as it is needed.
        /// </summary>
        private static readonly TagHelperAttribute PrintAction = new TagHelperAttribute("asp-action", "Print", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute BlankTarget = new TagHelperAttribute("target", new HtmlString("_blank"), HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute LinkButtonClass = new TagHelperAttribute("class", new HtmlString("btn btn-link"), HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute PeriodsAction = new TagHelperAttribute("asp-action", "Periods", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute TeacherAction = new TagHelperAttribute("asp-action", "Teacher", HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// A GET form sends the picked class in the query string. The timetable form below posts
        /// instead.
        /// </summary>
        private static readonly TagHelperAttribute GetMethod = new TagHelperAttribute("method", "get", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute PickerFormClass = new TagHelperAttribute("class", new HtmlString("row g-2 align-items-end"), HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute AlertLinkClass = new TagHelperAttribute("class", new HtmlString("alert-link"), HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute SubjectsController = new TagHelperAttribute("asp-controller", "Subjects", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute EditAction = new TagHelperAttribute("asp-action", "Edit", HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly TagHelperAttribute PostMethod = new TagHelperAttribute("method", "post", HtmlAttributeValueStyle.DoubleQuotes);

        /// <summary>
        /// The runner executes the helpers registered on a context. _context is the context
        /// currently being configured and is swapped by Begin and End as scopes nest.
        /// </summary>
        private readonly TagHelperRunner _runner = new TagHelperRunner();
        private TagHelperScopeManager _scopeManager;
        private TagHelperExecutionContext _context;

        /// <summary>
        /// These properties are set by the view activator before ExecuteAsync runs.
        /// </summary>
        [RazorInject]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; }

        [RazorInject]
        public IUrlHelper Url { get; private set; }

        [RazorInject]
        public IViewComponentHelper Component { get; private set; }

        [RazorInject]
        public IJsonHelper Json { get; private set; }

        [RazorInject]
        public IHtmlHelper<ClassTimetableViewModel> Html { get; private set; }

        /// <summary>
        /// Created on first use and then reused, so nested Begin and End calls on one page share a
        /// single stack of scopes.
        /// </summary>
        private TagHelperScopeManager ScopeManager =>
            _scopeManager ??= new TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);

        /// <summary>
        /// The picker is always written. After it, exactly one of these is written: the no-periods
        /// warning, the no-subjects warning, or the timetable grid. The missing-periods check comes
        /// first, so it wins even when a class is selected. With no class chosen and periods
        /// present, only the picker appears.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            WriteLiteral("<div class=\"card mb-3\"><div class=\"card-body\">\n    ");
            // The form tag helper plus the end-of-form helper wrap the picker content. The form
            // has no action, so it submits back to the current action.
            await RenderTagHelperAsync("form", IdPrefix + "9641", RenderClassPickerAsync, () =>
            {
                var form = CreateTagHelper<FormTagHelper>();
                _context.Add(form);
                _context.Add(CreateTagHelper<RenderAtEndOfFormTagHelper>());
                form.Method = (string)GetMethod.Value;
                _context.AddTagHelperAttribute(GetMethod);
                _context.AddHtmlAttribute(PickerFormClass);
            });
            WriteLiteral("\n</div></div>\n\n");

            if (Model.Periods.Count == 0)
            {
                WriteLiteral(" <div class=\"alert alert-warning\">No periods defined yet. ");
                await RenderAnchorAsync(IdPrefix + "20432", "Set up the daily periods", AlertLinkClass, null, PeriodsAction, null, null, null);
                WriteLiteral(" first.</div> ");
            }
            else if (Model.ClassId.HasValue)
            {
                // A class with no subjects gets a link to that class's Subjects edit page, with
                // the class id as the id route value, instead of an empty grid.
                if (Model.Subjects.Count == 0)
                {
                    WriteLiteral(" <div class=\"alert alert-warning\">");
                    Write(Model.ClassName);
                    WriteLiteral(" has no subjects. ");
                    await RenderAnchorAsync(IdPrefix + "22313", "Assign subjects", AlertLinkClass, SubjectsController, EditAction, "id", Model.ClassId, null);
                    WriteLiteral(" first.</div> ");
                }
                else
                {
                    WriteLiteral("        ");
                    // A POST form; the form tag helper's default behaviour for non-GET forms is to
                    // add an antiforgery token to this timetable form.
                    await RenderTagHelperAsync("form", IdPrefix + "25034", RenderTimetableAsync, () =>
                    {
                        var form = CreateTagHelper<FormTagHelper>();
                        _context.Add(form);
                        _context.Add(CreateTagHelper<RenderAtEndOfFormTagHelper>());
                        form.Method = (string)PostMethod.Value;
                        _context.AddTagHelperAttribute(PostMethod);
                    });
                    WriteLiteral("\n");
                }
            }
        }

        /// <summary>
        /// Writes the class select with a placeholder first, then the Open submit button and the
        /// navigation links.
        /// </summary>
        private async Task RenderClassPickerAsync()
        {
            WriteLiteral("\n        <div class=\"col-md-4\"><label class=\"form-label small\" for=\"classId\">Class</label>");
            await RenderTagHelperAsync("select", IdPrefix + "10016",
                () => RenderPlaceholderOptionAsync(IdPrefix + "10266", "-- Select class --"),
                () =>
                {
                    var select = CreateTagHelper<SelectTagHelper>();
                    _context.Add(select);
                    _context.AddHtmlAttribute(ClassSelectId);
                    select.Name = (string)ClassSelectName.Value;
                    _context.AddTagHelperAttribute(ClassSelectName);
                    // Model.Classes fills the select after the placeholder option. The select tag
                    // helper marks the item matching the current value as selected.
                    select.Items = Model.Classes;
                    _context.AddTagHelperAttribute("asp-items", select.Items, HtmlAttributeValueStyle.DoubleQuotes);
                    _context.AddHtmlAttribute(FormSelectClass);
                });
            WriteLiteral("</div>\n        <div class=\"col-md-5 d-flex gap-2\"><button class=\"btn btn-outline-primary\" type=\"submit\">Open</button>");
            // The Print link needs a class id, so it only appears once a class is open. It opens
            // in a new tab and passes the id as the classId route value.
            if (Model.ClassId.HasValue)
            {
                WriteLiteral(" ");
                await RenderAnchorAsync(IdPrefix + "13545", "<i class=\"bi bi-printer me-1\"></i>Print", SecondaryButtonClass, null, PrintAction, "classId", Model.ClassId, BlankTarget);
                WriteLiteral(" ");
            }
            // Periods and Teacher view links are always shown. No controller is given, so they
            // resolve against the current controller.
            await RenderAnchorAsync(IdPrefix + "16228", "Periods", LinkButtonClass, null, PeriodsAction, null, null, null);
            await RenderAnchorAsync(IdPrefix + "17521", "Teacher view", LinkButtonClass, null, TeacherAction, null, null, null);
            WriteLiteral("</div>\n    ");
        }

        /// <summary>
        /// Builds the grid: a header of days, then one row per period, with either a Break cell or
        /// a set of inputs for each day.
        /// </summary>
        private async Task RenderTimetableAsync()
        {
            // Posts the open class id back with the cells, so the handler knows which class the
            // grid belongs to.
            WriteLiteral("\n            <input type=\"hidden\" name=\"classId\"");
            BeginWriteAttribute("value", " value=\"", 1352, "\"", 1374, 1);
            WriteAttributeValue("", 1360, Model.ClassId, 1360, 14, false);
            EndWriteAttribute();
            WriteLiteral(" />\n            <div class=\"card\">\n                <div class=\"card-header d-flex justify-content-between\"><span>");
            Write(Model.ClassName);
            WriteLiteral(" — weekly timetable</span><span class=\"small text-muted\">Pick a subject per slot; teacher and room are optional</span></div>\n                <div class=\"table-responsive\">\n                    <table class=\"table table-bordered table-sm mb-0\" style=\"font-size:.8rem\">\n                        <thead class=\"table-light\"><tr><th>Period</th>");
            // The days are written in Model.Days order. The inner loop walks the same collection,
            // so the columns line up with the header.
            foreach (var day in Model.Days)
            {
                WriteLiteral(" <th class=\"text-center\">");
                Write(day);
                WriteLiteral("</th> ");
            }
            WriteLiteral("</tr></thead>\n                        <tbody>\n");

            // n numbers the editable cells across the whole grid, giving names such as
            // cells[0].Day. It only advances for non-break cells, so the indices stay consecutive
            // from zero, which list model binding needs. Example: 5 days and 3 periods, one of
            // them a break, give 10 cells numbered 0 to 9.
            int n = 0;
            foreach (var p in Model.Periods)
            {
                WriteLiteral("                                <tr");
                // Break rows get the table-warning class. Other rows get an empty class value.
                BeginWriteAttribute("class", " class=\"", 2124, "\"", 2167, 1);
                WriteAttributeValue("", 2132, p.IsBreak ? "table-warning" : "", 2132, 35, false);
                EndWriteAttribute();
                WriteLiteral(">\n                                    <td class=\"text-nowrap\"><strong>");
                Write(p.Name);
                WriteLiteral("</strong><div class=\"small text-muted\">");
                // HH:mm is a 24-hour clock, so a period from 13:05 to 13:50 shows as 13:05–13:50.
                Write(p.StartTime.ToString("HH:mm"));
                WriteLiteral("–");
                Write(p.EndTime.ToString("HH:mm"));
                WriteLiteral("</div></td>\n");
                foreach (var d in Model.Days)
                {
                    // Break periods get no inputs at all, so nothing is posted for them and n is
                    // left unchanged.
                    if (p.IsBreak)
                    {
                        WriteLiteral(" <td class=\"text-center text-muted small align-middle\">Break</td>");
                    }
                    else
                    {
                        // Cells is keyed by the pair of day and period id. When no entry exists, e
                        // is null, so no subject or teacher is preselected and the room is empty.
                        Model.Cells.TryGetValue((d, p.Id), out var e);

                        WriteLiteral("                                        <td style=\"min-width:150px\">\n " +
                                      "                                           <input type=\"hidden\"");
                        // Hidden Day and PeriodId fields identify the slot, so each posted entry
                        // carries its own key alongside its values.
                        BeginWriteAttribute("name", " name=\"", 2815, "\"", 2835, 3);
                        WriteAttributeValue("", 2822, "cells[", 2822, 6, true);
                        WriteAttributeValue("", 2828, n, 2828, 2, false);
                        WriteAttributeValue("", 2830, "].Day", 2830, 5, true);
                        EndWriteAttribute();
                        BeginWriteAttribute("value", " value=\"", 2836, "\"", 2846, 1);
                        WriteAttributeValue("", 2844, d, 2844, 2, false);
                        EndWriteAttribute();
                        WriteLiteral(" /><input type=\"hidden\"");
                        BeginWriteAttribute("name", " name=\"", 2870, "\"", 2895, 3);
                        WriteAttributeValue("", 2877, "cells[", 2877, 6, true);
                        WriteAttributeValue("", 2883, n, 2883, 2, false);
                        WriteAttributeValue("", 2885, "].PeriodId", 2885, 10, true);
                        EndWriteAttribute();
                        BeginWriteAttribute("value", " value=\"", 2896, "\"", 2909, 1);
                        WriteAttributeValue("", 2904, p.Id, 2904, 5, false);
                        EndWriteAttribute();

                        WriteLiteral(" />\n                                            <select");
                        BeginWriteAttribute("name", " name=\"", 2965, "\"", 2991, 3);
                        WriteAttributeValue("", 2972, "cells[", 2972, 6, true);
                        WriteAttributeValue("", 2978, n, 2978, 2, false);
                        WriteAttributeValue("", 2980, "].SubjectId", 2980, 11, true);
                        EndWriteAttribute();
                        WriteLiteral(" class=\"form-select form-select-sm mb-1\"");
                        // A single boolean attribute value follows Razor's rule: false leaves out
                        // disabled entirely, and true writes it. Disabled fields are not submitted
                        // by the browser, so a read-only grid posts no cell values.
                        BeginWriteAttribute("disabled", " disabled=\"", 3032, "\"", 3060, 1);
                        WriteAttributeValue("", 3043, !Model.CanEdit, 3043, 17, false);
                        EndWriteAttribute();
                        BeginWriteAttribute("aria-label", " aria-label=\"", 3061, "\"", 3092, 3);
                        WriteAttributeValue("", 3074, "Subject", 3074, 7, true);
                        WriteAttributeValue(" ", 3081, d, 3082, 2, false);
                        WriteAttributeValue(" ", 3084, p.Name, 3085, 7, false);
                        EndWriteAttribute();
                        WriteLiteral(">");
                        // The placeholder comes first and stays selected when no subject matches,
                        // posting an empty SubjectId.
                        await RenderPlaceholderOptionAsync(IdPrefix + "33756", "—");
                        foreach (var s in Model.Subjects)
                        {
                            WriteLiteral(" ");
                            // Subjects are pairs of id and display text. An option is marked
                            // selected only when its id equals the stored SubjectId.
                            await RenderOptionAsync(IdPrefix + "35207", s.Item1, s.Item2, e?.SubjectId == s.Item1, 3190);
                            WriteLiteral(" ");
                        }

                        WriteLiteral("</select>\n                                            <select");
                        BeginWriteAttribute("name", " name=\"", 3294, "\"", 3320, 3);
                        WriteAttributeValue("", 3301, "cells[", 3301, 6, true);
                        WriteAttributeValue("", 3307, n, 3307, 2, false);
                        WriteAttributeValue("", 3309, "].TeacherId", 3309, 11, true);
                        EndWriteAttribute();
                        WriteLiteral(" class=\"form-select form-select-sm mb-1\"");
                        BeginWriteAttribute("disabled", " disabled=\"", 3361, "\"", 3389, 1);
                        WriteAttributeValue("", 3372, !Model.CanEdit, 3372, 17, false);
                        EndWriteAttribute();
                        BeginWriteAttribute("aria-label", " aria-label=\"", 3390, "\"", 3421, 3);
                        WriteAttributeValue("", 3403, "Teacher", 3403, 7, true);
                        WriteAttributeValue(" ", 3410, d, 3411, 2, false);
                        WriteAttributeValue(" ", 3413, p.Name, 3414, 7, false);
                        EndWriteAttribute();
                        WriteLiteral(">");
                        // The teacher select works the same way as the subject select, matching on
                        // TeacherId, with its placeholder reading Teacher.
                        await RenderPlaceholderOptionAsync(IdPrefix + "39684", "Teacher");
                        foreach (var t in Model.Teachers)
                        {
                            WriteLiteral(" ");
                            await RenderOptionAsync(IdPrefix + "41141", t.Item1, t.Item2, e?.TeacherId == t.Item1, 3525);
                            WriteLiteral(" ");
                        }

                        WriteLiteral("</select>\n                                            <input");
                        BeginWriteAttribute("name", " name=\"", 3628, "\"", 3649, 3);
                        WriteAttributeValue("", 3635, "cells[", 3635, 6, true);
                        WriteAttributeValue("", 3641, n, 3641, 2, false);
                        WriteAttributeValue("", 3643, "].Room", 3643, 6, true);
                        EndWriteAttribute();
                        BeginWriteAttribute("value", " value=\"", 3650, "\"", 3666, 1);
                        // A null room from a missing cell is a single null value, so Razor leaves
                        // out the value attribute rather than writing an empty one.
                        WriteAttributeValue("", 3658, e?.Room, 3658, 8, false);
                        EndWriteAttribute();
                        WriteLiteral(" class=\"form-control form-control-sm\" placeholder=\"Room\" maxlength=\"50\"");
                        BeginWriteAttribute("disabled", " disabled=\"", 3738, "\"", 3766, 1);
                        WriteAttributeValue("", 3749, !Model.CanEdit, 3749, 17, false);
                        EndWriteAttribute();
                        BeginWriteAttribute("aria-label", " aria-label=\"", 3767, "\"", 3795, 3);
                        WriteAttributeValue("", 3780, "Room", 3780, 4, true);
                        WriteAttributeValue(" ", 3784, d, 3785, 2, false);
                        WriteAttributeValue(" ", 3787, p.Name, 3788, 7, false);
                        EndWriteAttribute();
                        WriteLiteral(" />\n                                        </td>\n");
                        // Only this branch advances the index, keeping it in step with the cells
                        // actually written.
                        n++;
                    }
                }
                WriteLiteral("                                </tr>\n");
            }
            WriteLiteral("                        </tbody>\n                    </table>\n                </div>\n");
            // The Save button is only shown when editing is allowed, matching the disabled inputs
            // above.
            if (Model.CanEdit)
            {
                WriteLiteral(@" <div class=""card-body border-top""><button class=""btn btn-primary"" type=""submit""><i class=""bi bi-check2 me-1""></i>Save timetable</button> <span class=""small text-muted ms-2"">Saving checks that no teacher is in two classes at the same time.</span></div> ");
            }
            WriteLiteral("            </div>\n        ");
        }

        /// <summary>
        /// Wraps fixed text as child content. WriteLiteral does not HTML-encode, so markup such as
        /// the printer icon in link text is rendered as HTML.
        /// </summary>
        private Func<Task> Literal(string text) => () =>
        {
            WriteLiteral(text);
            return Task.CompletedTask;
        };

        /// <summary>
        /// Starts a scope, registers the helpers and attributes through configure, runs the
        /// helpers, then writes the finished element and pops back to the enclosing context.
        /// </summary>
        private async Task RenderTagHelperAsync(string tagName, string uniqueId, Func<Task> childContent, Action configure)
        {
            _context = ScopeManager.Begin(tagName, TagMode.StartTagAndEndTag, uniqueId, childContent);
            // configure reads _context, so it must run after Begin has set it and before the
            // runner executes the helpers.
            configure();
            await _runner.RunAsync(_context);
            // When no helper replaced the content, the child content delegate is run here. Any
            // nested RenderTagHelperAsync calls inside it begin and end their own scopes before
            // this one ends.
            if (!_context.Output.IsContentModified)
            {
                await _context.SetOutputContentAsync();
            }
            // Writes the complete element: tag, attributes produced by the helpers, and content.
            Write(_context.Output);
            // End returns the parent scope's context, or null at the top level, restoring _context
            // for the caller's remaining configuration and output.
            _context = ScopeManager.End();
        }

        /// <summary>
        /// Option with an empty value, used as the first entry of each select.
        /// </summary>
        private Task RenderPlaceholderOptionAsync(string uniqueId, string text)
        {
            return RenderTagHelperAsync("option", uniqueId, Literal(text), () =>
            {
                var option = CreateTagHelper<OptionTagHelper>();
                _context.Add(option);
                option.Value = (string)EmptyValue.Value;
                _context.AddTagHelperAttribute(EmptyValue);
            });
        }

        /// <summary>
        /// Unlike Literal, Write HTML-encodes the option text, so subject and teacher names are
        /// shown as plain text.
        /// </summary>
        private Task RenderOptionAsync(string uniqueId, int value, string text, bool selected, int selectedOffset)
        {
            return RenderTagHelperAsync("option", uniqueId, () =>
            {
                Write(text);
                return Task.CompletedTask;
            }, () =>
            {
                var option = CreateTagHelper<OptionTagHelper>();
                _context.Add(option);
                // The integer value is written into a buffer and read back as a string for the
                // option tag helper's Value.
                BeginWriteTagHelperAttribute();
                WriteLiteral(value);
                option.Value = EndWriteTagHelperAttribute();
                _context.AddTagHelperAttribute("value", option.Value, HtmlAttributeValueStyle.DoubleQuotes);
                // selected is a single boolean value, so the attribute is written only when the
                // option matches the stored cell value.
                BeginAddHtmlAttributeValues(_context, "selected", 1, HtmlAttributeValueStyle.DoubleQuotes);
                AddHtmlAttributeValue("", selectedOffset, selected, selectedOffset, 23, false);
                EndAddHtmlAttributeValues(_context);
            });
        }

        /// <summary>
        /// Builds an anchor tag helper. controller, routeKey and extra are each optional and
        /// skipped when null. cssClass and action are always applied.
        /// </summary>
        private Task RenderAnchorAsync(string uniqueId, string content, TagHelperAttribute cssClass, TagHelperAttribute controller, TagHelperAttribute action, string routeKey, object routeValue, TagHelperAttribute extra)
        {
            return RenderTagHelperAsync("a", uniqueId, Literal(content), () =>
            {
                var anchor = CreateTagHelper<AnchorTagHelper>();
                _context.Add(anchor);
                _context.AddHtmlAttribute(cssClass);
                // Without a controller, the link uses the current controller from the ambient
                // route values.
                if (controller != null)
                {
                    anchor.Controller = (string)controller.Value;
                    _context.AddTagHelperAttribute(controller);
                }
                anchor.Action = (string)action.Value;
                _context.AddTagHelperAttribute(action);
                // The route value is written into a buffer and stored as a string, and the same
                // string is recorded as the asp-route- attribute.
                if (routeKey != null)
                {
                    BeginWriteTagHelperAttribute();
                    WriteLiteral(routeValue);
                    anchor.RouteValues[routeKey] = EndWriteTagHelperAttribute();
                    _context.AddTagHelperAttribute("asp-route-" + routeKey, anchor.RouteValues[routeKey], HtmlAttributeValueStyle.DoubleQuotes);
                }
                // Extra plain attributes, such as target for the Print link, are passed through
                // unchanged.
                if (extra != null)
                {
                    _context.AddHtmlAttribute(extra);
                }
            });
        }
    }
}
