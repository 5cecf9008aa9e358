/*
 * Renders the student live-class page from a StudentLiveClassesViewModel, writing HTML top to
 * bottom. It shows a header with the current time, four count cards, a Monday-to-Sunday strip of
 * day links with per-day counts, filter tabs, a heading chosen from Model.Filter, and then either
 * an empty-state card or one list row per entry in Model.Items. A single `now` value is captured
 * at the start, and every live, ended and starts-in decision is made against it. Each anchor built
 * through AnchorTagHelper carries the childId from ViewData. Day links add a day, tabs add a
 * filter, and built-in room buttons add the class id.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;
    using LMS.Web;

    #line default
    #line hidden
    using global::LMS.Web.Areas.StudentPortal;

#line default
#line hidden
#nullable restore
    /// <summary>
    /// The Identifier metadata ties this class to its view path. The generic argument fixes Model
    /// as StudentLiveClassesViewModel, so every Model.* access below is typed against it.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Student/Views/Portal/LiveClasses.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Student_Views_Portal_LiveClasses : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<global::LMS.Web.Areas.StudentPortal.Models.StudentLiveClassesViewModel>
    {
        /// <summary>
        /// Shared asp-action value. Both the day strip and the filter tabs use it, so they reload
        /// the same LiveClasses action and differ only in their route values.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-action", "LiveClasses", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        /// <summary>
        /// Action target used only by the join button of classes held in the built-in room.
        /// External-link classes use a plain href instead.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("asp-action", "Join", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #line hidden
        #pragma warning disable 0649
        /// <summary>
        /// Holds the context of the anchor currently being built. Each Begin on the scope manager
        /// replaces it, and the matching End restores the outer one, so Begin and End must stay
        /// paired for every anchor.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        #pragma warning restore 0649
        /// <summary>
        /// Scratch holder for one rendered route value. It sits between EndWriteTagHelperAttribute
        /// and its copy into RouteValues, and each attribute overwrites it.
        /// </summary>
        private string __tagHelperStringValueBuffer;
        #pragma warning disable 0169
        /// <summary>
        /// Runs the tag helpers registered on an execution context. One instance serves every
        /// anchor on the page.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #pragma warning restore 0169
        /// <summary>
        /// Backing store for the lazily built scope manager. It stays null until the first
        /// tag-helper anchor is rendered.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Built on first access and wired to StartTagHelperWritingScope and
        /// EndTagHelperWritingScope. The body of each anchor is therefore captured into the tag
        /// helper's output instead of going straight to the response.
        /// </summary>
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
        /// <summary>
        /// Refilled with a fresh instance from CreateTagHelper for each anchor. The field only ever
        /// refers to the anchor being processed at that moment.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the whole page in document order. The date values and tab data computed first are
        /// read by every later section.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            // Read once as an untyped ViewData entry and written unchanged into the childId route
            // value of every tag-helper link, so navigation keeps the same childId.
            var childId = ViewData["ChildId"];
            // Local clock captured once. The header time, the day strip's today marker and every
            // class status compare against this same instant, so one render cannot disagree with
            // itself.
            var now = DateTime.Now;
            var today = DateOnly.FromDateTime(now);
            // DayOfWeek counts Sunday as 0, so adding 6 and taking the remainder by 7 gives the
            // number of days since Monday. Wednesday (3) gives 9 % 7 = 2, moving back two days to
            // Monday. Sunday (0) gives 6, moving back six days, so Sunday ends the week instead of
            // starting it.
            var monday = today.AddDays(-(((int)today.DayOfWeek + 6) % 7));
            // Keys must match the values Model.Filter can hold for the active-tab check to light
            // up. "all" counts Model.All directly, while the other counts come precomputed from
            // the model. No tab uses the key "day", so no tab is highlighted while filtering by a
            // single day.
            var tabs = new (string Key, string Label, string Icon, int Count)[]
            {
                ("all", "All", "bi-collection-play", Model.All.Count),
                ("today", "Today", "bi-calendar-event", Model.Today),
                ("tomorrow", "Tomorrow", "bi-calendar-plus", Model.Tomorrow),
                ("week", "Week", "bi-calendar-week", Model.Week),
                ("past", "Past", "bi-clock-history", Model.Past)
            };
            // When Filter is "day", Model.Day must have a value, because .Value on an empty
            // nullable throws InvalidOperationException. The format gives the full weekday name, a
            // two-digit day and the full month name, using the current culture. Any filter not
            // listed falls back to "All classes".
            var heading = Model.Filter switch
            {
                "day" => Model.Day!.Value.ToString("dddd, dd MMMM"),
                "today" => "Today's classes",
                "tomorrow" => "Tomorrow's classes",
                "week" => "This week",
                "past" => "Past classes",
                _ => "All classes"
            };

#line default
#line hidden
#nullable restore
            // Static header markup. It ends inside the clock span so the time written next lands
            // inside it.
            WriteLiteral("<div class=\"lc-hero mb-4\">\r\n    <div>\r\n        <h2 class=\"lc-hero__title\"><i class=\"bi bi-camera-video me-2\"></i>Live Class Portal</h2>\r\n        <p class=\"lc-hero__text mb-0\">Join your scheduled online classes, review upcoming sessions and stay connected with your teachers, all in one place.</p>\r\n    </div>\r\n    <span class=\"lc-hero__clock\"><i class=\"bi bi-clock me-1\"></i>");

#line default
#line hidden
#nullable restore
            // 12-hour time with an AM/PM designator, such as 02:05 followed by PM. The class rows
            // below use 24-hour times instead.
            Write(now.ToString("hh:mm tt"));

#line default
#line hidden
#nullable restore
            // Opens the four count cards. The first card shows the size of Model.All, the same
            // number shown on the "All" tab.
            WriteLiteral("</span>\r\n</div>\r\n\r\n<div class=\"row g-3 mb-4\">\r\n    <div class=\"col-6 col-xl-3\"><div class=\"card h-100\"><div class=\"card-body d-flex align-items-center gap-3\"><span class=\"kpi-icon bg-main-50 text-main-600\"><i class=\"bi bi-collection-play\"></i></span><div><div class=\"fs-4 fw-bold lh-1\">");

#line default
#line hidden
#nullable restore
            Write(Model.All.Count);

#line default
#line hidden
#nullable restore
            WriteLiteral("</div><div class=\"stat-label\">Total classes</div></div></div></div></div>\r\n    <div class=\"col-6 col-xl-3\"><div class=\"card h-100\"><div class=\"card-body d-flex align-items-center gap-3\"><span class=\"kpi-icon bg-danger-50 text-danger-600\"><i class=\"bi bi-broadcast\"></i></span><div><div");
            // The class attribute is built piece by piece so that a conditional part can be
            // appended after the fixed ones.
            BeginWriteAttribute("class", " class=\"", 1791, "\"", 1858, 4);
            WriteAttributeValue("", 1799, "fs-4", 1799, 4, true);
            WriteAttributeValue(" ", 1803, "fw-bold", 1804, 8, true);
            WriteAttributeValue(" ", 1811, "lh-1", 1812, 5, true);
#nullable restore
            // The live-now number turns red only when at least one class is live. At zero the
            // empty string adds nothing visible to the attribute.
            WriteAttributeValue(" ", 1816, Model.LiveNow > 0 ? "text-danger" : "", 1817, 41, false);

#line default
#line hidden
#nullable restore
            EndWriteAttribute();
            WriteLiteral(">");

#line default
#line hidden
#nullable restore
            // Live count comes from the model. It is not recounted from the per-row `live` flag
            // computed further down.
            Write(Model.LiveNow);

#line default
#line hidden
#nullable restore
            WriteLiteral("</div><div class=\"stat-label\">Live now</div></div></div></div></div>\r\n    <div class=\"col-6 col-xl-3\"><div class=\"card h-100\"><div class=\"card-body d-flex align-items-center gap-3\"><span class=\"kpi-icon bg-success-50 text-success-600\"><i class=\"bi bi-calendar-event\"></i></span><div><div class=\"fs-4 fw-bold lh-1\">");

#line default
#line hidden
#nullable restore
            Write(Model.Today);

#line default
#line hidden
#nullable restore
            WriteLiteral("</div><div class=\"stat-label\">Today</div></div></div></div></div>\r\n    <div class=\"col-6 col-xl-3\"><div class=\"card h-100\"><div class=\"card-body d-flex align-items-center gap-3\"><span class=\"kpi-icon bg-warning-50 text-warning-600\"><i class=\"bi bi-calendar-week\"></i></span><div><div class=\"fs-4 fw-bold lh-1\">");

#line default
#line hidden
#nullable restore
            Write(Model.Week);

#line default
#line hidden
#nullable restore
            // Closes the count cards and opens the week strip container that the loop below fills.
            WriteLiteral("</div><div class=\"stat-label\">This week</div></div></div></div></div>\r\n</div>\r\n\r\n<div class=\"card mb-4\">\r\n    <div class=\"card-body\">\r\n        <div class=\"small fw-semibold mb-2\"><i class=\"bi bi-calendar3 me-1 text-main-600\"></i>This week <span class=\"text-muted fw-normal\">· tap a day to filter</span></div>\r\n        <div class=\"lc-week\">\r\n");
#nullable restore

#line default
#line hidden
#nullable restore
            // Exactly seven links, Monday through Sunday of the week that contains today.
            for (var i = 0; i < 7; i++)
            {
                var d = monday.AddDays(i);
                // The model's count for that date decides whether a count dot appears under the
                // day.
                var n = Model.CountOn(d);

#line default
#line hidden
#nullable restore
                WriteLiteral("                ");
                // Opens a tag-helper scope for one anchor. The lambda is the anchor's body and
                // runs only later, when the output content is produced.
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("a", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "222060a3233e5b079af8272e49653ad8b7e6a0289e76447dc1e2ea3047a8820f9574", async() => {
                    WriteLiteral("\r\n                    <span class=\"lc-day__name\">");
                    // Uses the first three letters of the DayOfWeek enum name, such as "Wed". Enum
                    // names are not localised, so this stays English whatever the culture.
                    Write(d.DayOfWeek.ToString().Substring(0, 3));
                    WriteLiteral("</span>\r\n                    <span class=\"lc-day__num\">");
                    Write(d.Day);
                    WriteLiteral("</span>\r\n");
#nullable restore

#line default
#line hidden
#nullable restore
                    // Days with no classes get no dot at all, not a zero.
                    if (n > 0)
                    {

#line default
#line hidden
#nullable restore
                        WriteLiteral(" <span class=\"lc-day__dot\">");

#line default
#line hidden
#nullable restore
                        Write(n);

#line default
#line hidden
#nullable restore
                        WriteLiteral("</span> ");
#nullable restore

#line default
#line hidden
#nullable restore
                    }

#line default
#line hidden
#nullable restore
                    WriteLiteral("                ");
                }
                );
                __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper);
                BeginAddHtmlAttributeValues(__tagHelperExecutionContext, "class", 3, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                AddHtmlAttributeValue("", 3015, "lc-day", 3015, 6, true);
#nullable restore
                // Marks the link for the current date so the strip shows where today falls in the
                // week.
                AddHtmlAttributeValue(" ", 3021, d == today ? "is-today" : "", 3022, 31, false);
                // Highlights the day currently filtered. When Model.Day is null the comparison is
                // false, so no day is active.
                AddHtmlAttributeValue(" ", 3053, d == Model.Day ? "active" : "", 3054, 33, false);

#line default
#line hidden
                EndAddHtmlAttributeValues(__tagHelperExecutionContext);
                // Action and route values must be set on the tag helper before RunAsync, because
                // the href is built from them during the run.
                __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Action = (string)__tagHelperAttribute_0.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                // The RouteValues indexer can only be assigned when the dictionary exists.
                // Otherwise this fails with an error naming the asp-route-childId attribute.
                if (__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues == null)
                {
                    throw new InvalidOperationException(InvalidTagHelperIndexerAssignment("asp-route-childId", "Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper", "RouteValues"));
                }
                BeginWriteTagHelperAttribute();
#nullable restore
#line 53 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                                                  // childId is rendered into a buffer and so reaches
                                                  // RouteValues as a string.
                                                  WriteLiteral(childId);

#line default
#line hidden
#nullable restore
                __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                // RouteValues is keyed by the route name without the asp-route- prefix.
                __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["childId"] = __tagHelperStringValueBuffer;
                __tagHelperExecutionContext.AddTagHelperAttribute("asp-route-childId", __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["childId"], global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                BeginWriteTagHelperAttribute();
#nullable restore
#line 53 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                                                                                            // Invariant-style date text with a four-digit year,
                                                                                            // two-digit month and two-digit day. The receiving
                                                                                            // action can parse it back into a single day.
                                                                                            WriteLiteral(d.ToString("yyyy-MM-dd"));

#line default
#line hidden
#nullable restore
                __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["day"] = __tagHelperStringValueBuffer;
                __tagHelperExecutionContext.AddTagHelperAttribute("asp-route-day", __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["day"], global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                // Produces the anchor's tag and href from the Action and RouteValues set above.
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                // If no tag helper replaced the body, the deferred lambda is run now so the day
                // name, number and dot are included.
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                // Closes the scope opened by Begin and restores the outer context. Skipping it
                // would leave later anchors nested inside this one.
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
#nullable restore
                WriteLiteral("\r\n");
#nullable restore
            }

#line default
#line hidden
#nullable restore
            WriteLiteral("        </div>\r\n    </div>\r\n</div>\r\n\r\n<div class=\"lc-tabs mb-3\">\r\n");
#nullable restore

#line default
#line hidden
#nullable restore
            // One tab per entry in the fixed tabs array, in the order all, today, tomorrow, week,
            // past.
            foreach (var t in tabs)
            {

#line default
#line hidden
#nullable restore
                WriteLiteral(" ");
                __tagHelperExecutionContext = __tagHelperScopeManager.Begin("a", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "222060a3233e5b079af8272e49653ad8b7e6a0289e76447dc1e2ea3047a8820f15318", async() => {
                    WriteLiteral("<i");
                    BeginWriteAttribute("class", " class=\"", 3680, "\"", 3698, 2);
                    WriteAttributeValue("", 3688, "bi", 3688, 2, true);
#nullable restore
                    // The icon class from the tuple follows the fixed "bi" prefix.
                    WriteAttributeValue(" ", 3690, t.Icon, 3691, 7, false);

#line default
#line hidden
#nullable restore
                    EndWriteAttribute();
                    WriteLiteral("></i>");
#nullable restore
                    Write(t.Label);
#nullable restore
                    WriteLiteral(" <span class=\"lc-tab__count\">");
#nullable restore
                    Write(t.Count);
#nullable restore
                    WriteLiteral("</span>");
                }
                );
                __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper>();
                __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper);
                BeginAddHtmlAttributeValues(__tagHelperExecutionContext, "class", 2, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                AddHtmlAttributeValue("", 3549, "lc-tab", 3549, 6, true);
#nullable restore
                // A tab is active only on an exact, case-sensitive match between Model.Filter and
                // its key.
                AddHtmlAttributeValue(" ", 3555, Model.Filter == t.Key ? "active" : "", 3556, 40, false);

#line default
#line hidden
                EndAddHtmlAttributeValues(__tagHelperExecutionContext);
#nullable restore
#line default
#line hidden
                __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Action = (string)__tagHelperAttribute_0.Value;
                __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
                if (__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues == null)
                {
                    throw new InvalidOperationException(InvalidTagHelperIndexerAssignment("asp-route-childId", "Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper", "RouteValues"));
                }
                BeginWriteTagHelperAttribute();
#nullable restore
#line 58 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                                                  WriteLiteral(childId);

#line default
#line hidden
#nullable restore
                __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["childId"] = __tagHelperStringValueBuffer;
                __tagHelperExecutionContext.AddTagHelperAttribute("asp-route-childId", __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["childId"], global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                BeginWriteTagHelperAttribute();
#nullable restore
#line 58 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                                                                                // The tab key becomes the filter route value, which
                                                                                // is the value Model.Filter is compared against on
                                                                                // the next render.
                                                                                WriteLiteral(t.Key);

#line default
#line hidden
#nullable restore
                __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["filter"] = __tagHelperStringValueBuffer;
                __tagHelperExecutionContext.AddTagHelperAttribute("asp-route-filter", __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["filter"], global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                if (!__tagHelperExecutionContext.Output.IsContentModified)
                {
                    await __tagHelperExecutionContext.SetOutputContentAsync();
                }
                Write(__tagHelperExecutionContext.Output);
                __tagHelperExecutionContext = __tagHelperScopeManager.End();
#nullable restore
                WriteLiteral(" ");
#nullable restore
#line 59 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
}

#line default
#line hidden
#nullable restore
            WriteLiteral("</div>\r\n\r\n<div class=\"d-flex align-items-baseline justify-content-between mb-2\">\r\n    <h5 class=\"mb-0\">");
#nullable restore

#line default
#line hidden
#nullable restore
            // Heading chosen by the switch at the top of the method.
            Write(heading);

#line default
#line hidden
#nullable restore
            WriteLiteral("</h5>\r\n    <span class=\"text-muted small\">");
#nullable restore

#line default
#line hidden
#nullable restore
            // Shows the number of filtered rows, which can differ from the "All" count.
            Write(Model.Items.Count);

#line default
#line hidden
#nullable restore
            WriteLiteral(" class");
#nullable restore

#line default
#line hidden
#nullable restore
            // Pluralisation: 1 gives "1 class", while 0 and 3 give "0 classes" and "3 classes".
            Write(Model.Items.Count == 1 ? "" : "es");

#line default
#line hidden
#nullable restore
            WriteLiteral(" found</span>\r\n</div>\r\n<div class=\"card\">\r\n");
#nullable restore

#line default
#line hidden
#nullable restore
            // With no rows, an explanatory card replaces the list entirely. No empty list element
            // is written.
            if (Model.Items.Count == 0)
            {

#line default
#line hidden
#nullable restore
                // Fixed empty-state message. It is the same text for every filter.
                WriteLiteral("        <div class=\"card-body text-center py-5\"><i class=\"bi bi-calendar-x lc-empty-icon\"></i><h5 class=\"mt-3 mb-1\">No classes found</h5><p class=\"text-muted mb-0\">There are no live classes or meetings for this selection.</p></div>\r\n");
#nullable restore

#line default
#line hidden
#nullable restore
            }
            else
            {

#line default
#line hidden
#nullable restore
                WriteLiteral("        <ul class=\"list-group list-group-flush\">\r\n");
#nullable restore

#line default
#line hidden
#nullable restore
                // Status values are computed per row from the same `now`, so the badge and the
                // button in a row always agree.
                foreach (var c in Model.Items)
                {
                    // End time is the start plus the duration. A 10:00 start with 45 minutes ends
                    // at 10:45.
                    var end = c.StartsOn.AddMinutes(c.DurationMinutes);
                    // Both ends are inclusive. At exactly 10:45 that class is still live, and it
                    // becomes past only after 10:45.
                    var live = c.StartsOn <= now && end >= now;
                    var past = end < now;
                    // Time left until the start. It is only read for rows that are neither live
                    // nor past, where it is always positive.
                    var toIn = c.StartsOn - now;

#line default
#line hidden
#nullable restore
                    WriteLiteral("                <li");
                    BeginWriteAttribute("class", " class=\"", 4650, "\"", 4706, 3);
                    WriteAttributeValue("", 4658, "list-group-item", 4658, 15, true);
                    WriteAttributeValue(" ", 4673, "lc-item", 4674, 8, true);
#nullable restore
                    // Live rows get an extra row class next to the two fixed ones.
                    WriteAttributeValue(" ", 4681, live ? "is-live" : "", 4682, 24, false);

#line default
#line hidden
#nullable restore
                    EndWriteAttribute();
                    WriteLiteral(">\r\n                    <div class=\"lc-item__date\"><span class=\"lc-item__day\">");
#nullable restore

#line default
#line hidden
#nullable restore
                    // Date block showing the two-digit day and the abbreviated month name of the
                    // start.
                    Write(c.StartsOn.ToString("dd"));

#line default
#line hidden
#nullable restore
                    WriteLiteral("</span><span class=\"lc-item__mon\">");
#nullable restore

#line default
#line hidden
#nullable restore
                    Write(c.StartsOn.ToString("MMM"));

#line default
#line hidden
#nullable restore
                    WriteLiteral("</span></div>\r\n                    <div class=\"flex-grow-1 min-w-0\">\r\n                        <div class=\"d-flex align-items-center flex-wrap gap-2\"><span class=\"fw-semibold\">");
#nullable restore

#line default
#line hidden
#nullable restore
                    Write(c.Title);

#line default
#line hidden
#nullable restore
                    WriteLiteral("</span>");
#nullable restore
#line 96 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                                                         // At most one badge per row, checked in order: LIVE,
                                                         // then Ended, then "Starts in" for classes less than
                                                         // 24 hours away. Later classes get no badge.
                                                         if (live)
                                                        {

#line default
#line hidden
#nullable restore
                        WriteLiteral(" <span class=\"badge text-bg-danger\"><i class=\"bi bi-broadcast me-1\"></i>LIVE</span> ");
#nullable restore
#line 97 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                                                        }
                                                        else if (past)
                                                        {

#line default
#line hidden
#nullable restore
                        WriteLiteral(" <span class=\"badge text-bg-secondary\">Ended</span> ");
#nullable restore
#line 98 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                                                        }
                                                        else if (toIn.TotalHours < 24)
                                                        {

#line default
#line hidden
#nullable restore
                        WriteLiteral(" <span class=\"badge text-bg-warning\">Starts in ");
#nullable restore

#line default
#line hidden
#nullable restore
                        // Whole hours are shown from one hour up. For example, 2 h 40 min shows "2
                        // h" and 25 minutes shows "25 min". Under a minute, such as 30 seconds,
                        // truncates to 0, which Math.Max raises to "1 min".
                        Write(toIn.TotalHours >= 1 ? $"{(int)toIn.TotalHours} h" : $"{Math.Max(1, (int)toIn.TotalMinutes)} min");

#line default
#line hidden
#nullable restore
                        WriteLiteral("</span> ");
#nullable restore
#line 99 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                                                        }

#line default
#line hidden
#nullable restore
                    WriteLiteral("</div>\r\n                        <div class=\"small text-muted mt-1\"><i class=\"bi bi-clock me-1\"></i>");
#nullable restore

#line default
#line hidden
#nullable restore
                    // Start shown as short weekday and 24-hour time, followed by the end time and
                    // the duration in minutes.
                    Write(c.StartsOn.ToString("ddd, HH:mm"));

#line default
#line hidden
#nullable restore
                    WriteLiteral(" – ");
#nullable restore

#line default
#line hidden
#nullable restore
                    Write(end.ToString("HH:mm"));

#line default
#line hidden
#nullable restore
                    WriteLiteral(" · ");
#nullable restore

#line default
#line hidden
#nullable restore
                    Write(c.DurationMinutes);

#line default
#line hidden
#nullable restore
                    WriteLiteral(" min <span class=\"ms-2\"><i");
                    BeginWriteAttribute("class", " class=\"", 5638, "\"", 5711, 3);
                    WriteAttributeValue("", 5646, "bi", 5646, 2, true);
#nullable restore
                    // Icon and label both follow UseBuiltInRoom, the same flag that picks between
                    // the two join button styles further down.
                    WriteAttributeValue(" ", 5648, c.UseBuiltInRoom ? "bi-camera-video" : "bi-link-45deg", 5649, 57, false);

#line default
#line hidden
#nullable restore
                    WriteAttributeValue(" ", 5706, "me-1", 5707, 5, true);
                    EndWriteAttribute();
                    WriteLiteral("></i>");
#nullable restore
                    Write(c.UseBuiltInRoom ? "Built-in room" : "External link");
#nullable restore
                    WriteLiteral("</span> ");
#nullable restore
#line 103 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                                                                                                     // The teacher name is written only when the row has
                                                                                                     // an Employee, so a row without one just omits that
                                                                                                     // part.
                                                                                                     if (c.Employee != null)
                                                                                                    {

#line default
#line hidden
#nullable restore
                        WriteLiteral(" <span class=\"ms-2\"><i class=\"bi bi-person me-1\"></i>");
#nullable restore

#line default
#line hidden
#nullable restore
                        Write(c.Employee.Name);

#line default
#line hidden
#nullable restore
                        WriteLiteral("</span> ");
#nullable restore
#line 104 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                                                                                                     }

#line default
#line hidden
#nullable restore
                    WriteLiteral("</div>\r\n");
#nullable restore
#line 105 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                         // Blank or whitespace-only messages are skipped. pre-wrap keeps the
                         // message's own line breaks.
                         if (!string.IsNullOrWhiteSpace(c.Message))
                        {

#line default
#line hidden
#nullable restore
                        WriteLiteral(" <div class=\"small mt-1\" style=\"white-space:pre-wrap\">");
#nullable restore
#line 106 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                                                                                     Write(c.Message);

#line default
#line hidden
#nullable restore
                        WriteLiteral("</div> ");
#nullable restore
#line 106 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                                                                                                       }

#line default
#line hidden
#nullable restore
                    WriteLiteral("                    </div>\r\n");
#nullable restore
#line 108 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                     // Ended classes get no button. Live and upcoming classes each get one.
                     if (!past)
                    {
                        // Built-in rooms route to the Join action with childId and the class id.
                        // Other classes link straight to their JoinUrl.
                        if (c.UseBuiltInRoom)
                        {

#line default
#line hidden
#nullable restore
                            WriteLiteral(" ");
                            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("a", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "222060a3233e5b079af8272e49653ad8b7e6a0289e76447dc1e2ea3047a8820f29236", async() => {
                                WriteLiteral("<i class=\"bi bi-camera-video me-1\"></i>");
#nullable restore
                                // The room button appears before the start as well. Only its
                                // wording and colour change once the class is live.
                                Write(live ? "Join now" : "Enter room");
                            }
                            );
                            __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper>();
                            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper);
                            BeginAddHtmlAttributeValues(__tagHelperExecutionContext, "class", 3, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                            AddHtmlAttributeValue("", 6181, "btn", 6181, 3, true);
#nullable restore
                            // Red button while live, outlined button before the start.
                            AddHtmlAttributeValue(" ", 6184, live ? "btn-danger" : "btn-outline-primary", 6185, 46, false);

#line default
#line hidden
                            AddHtmlAttributeValue(" ", 6231, "flex-shrink-0", 6232, 14, true);
                            EndAddHtmlAttributeValues(__tagHelperExecutionContext);
#nullable restore
#line default
#line hidden
                            __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.Action = (string)__tagHelperAttribute_1.Value;
                            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_1);
                            if (__Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues == null)
                            {
                                throw new InvalidOperationException(InvalidTagHelperIndexerAssignment("asp-route-childId", "Microsoft.AspNetCore.Mvc.TagHelpers.AnchorTagHelper", "RouteValues"));
                            }
                            BeginWriteTagHelperAttribute();
#nullable restore
#line 112 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                                                                                                                            WriteLiteral(childId);

#line default
#line hidden
#nullable restore
                            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                            __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["childId"] = __tagHelperStringValueBuffer;
                            __tagHelperExecutionContext.AddTagHelperAttribute("asp-route-childId", __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["childId"], global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                            BeginWriteTagHelperAttribute();
#nullable restore
#line 112 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                                                                                                                                        // The class id is rendered into the buffer as the id
                                                                                                                                        // route value for the Join action.
                                                                                                                                        WriteLiteral(c.Id);

#line default
#line hidden
#nullable restore
                            __tagHelperStringValueBuffer = EndWriteTagHelperAttribute();
                            __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["id"] = __tagHelperStringValueBuffer;
                            __tagHelperExecutionContext.AddTagHelperAttribute("asp-route-id", __Microsoft_AspNetCore_Mvc_TagHelpers_AnchorTagHelper.RouteValues["id"], global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
                            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
                            if (!__tagHelperExecutionContext.Output.IsContentModified)
                            {
                                await __tagHelperExecutionContext.SetOutputContentAsync();
                            }
                            Write(__tagHelperExecutionContext.Output);
                            __tagHelperExecutionContext = __tagHelperScopeManager.End();
#nullable restore
                            WriteLiteral(" ");
#nullable restore
#line 112 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                        }
else
{

#line default
#line hidden
#nullable restore
                            WriteLiteral(" <a");
                            BeginWriteAttribute("class", " class=\"", 6430, "\"", 6502, 3);
                            WriteAttributeValue("", 6438, "btn", 6438, 3, true);
#nullable restore
                            // Same styling rule as the room button, so both kinds of class look
                            // the same.
                            WriteAttributeValue(" ", 6441, live ? "btn-danger" : "btn-outline-primary", 6442, 46, false);

#line default
#line hidden
#nullable restore
                            WriteAttributeValue(" ", 6488, "flex-shrink-0", 6489, 14, true);
                            EndWriteAttribute();
                            BeginWriteAttribute("href", " href=\"", 6503, "\"", 6520, 1);
#nullable restore
                            // The class's external join address, written as the href attribute
                            // value.
                            WriteAttributeValue("", 6510, c.JoinUrl, 6510, 10, false);

#line default
#line hidden
#nullable restore
                            EndWriteAttribute();
                            // Opens in a new tab, and rel="noopener" keeps the opened page from
                            // reaching back through window.opener.
                            WriteLiteral(" target=\"_blank\" rel=\"noopener\"><i class=\"bi bi-box-arrow-up-right me-1\"></i>");
#nullable restore
                            // Before the start the label is "Join", not "Enter room".
                            Write(live ? "Join now" : "Join");
#nullable restore
                            WriteLiteral("</a> ");
#nullable restore
#line 114 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                        }
                    }

#line default
#line hidden
#nullable restore
                    WriteLiteral("                </li>\r\n");
#nullable restore
#line 117 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
                }

#line default
#line hidden
#nullable restore
                // Closes the list. It is written only when at least one row exists.
                WriteLiteral("        </ul>\r\n");
#nullable restore
#line 118 "X:\ERP_SAAS\LMS\src\LMS.Web\Areas\StudentPortal\Views\Portal\LiveClasses.cshtml"
            }

#line default
#line hidden
#nullable restore
            // Closes the card that wraps either the list or the empty state.
            WriteLiteral("</div>\r\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Services set on the page by the Razor view activator before rendering. Until then the
        /// default! initialisers leave them unset.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        /// <summary>
        /// Html is typed to the same view model as the page.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<global::LMS.Web.Areas.StudentPortal.Models.StudentLiveClassesViewModel> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
