/*
 * Renders the admin attendance scan screen, which has an input for a card reader or typed number,
 * a hidden result card and a list of recent scans. ExecuteAsync first checks whether the user
 * holds "Attendance.Manage". Without it, the input and submit button are rendered disabled and a
 * warning line appears. The form passes through the form tag helpers, which attach the id and
 * autocomplete attributes. The Scripts section carries browser code that intercepts submission,
 * posts the code and chosen direction to the Punch action, and draws the JSON reply into the
 * result card and the log.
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
    using Microsoft.AspNetCore.Mvc.TagHelpers;
    using System.Text.Encodings.Web;
    using Microsoft.AspNetCore.Razor;
    using Microsoft.AspNetCore.Razor.Runtime;
    using Microsoft.AspNetCore.Razor.Runtime.TagHelpers;
    using Microsoft.AspNetCore.Mvc.Razor;
    using Microsoft.AspNetCore.Mvc.Razor.TagHelpers;
    using LMS.Domain;
    using LMS.Domain.Entities;
    using LMS.Web;
    using LMS.Web.Services;
    #line hidden
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Admin/Views/Attendance/Scan.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Admin_Views_Attendance_Scan : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        /// <summary>
        /// Context of the tag helper element being rendered now; Begin replaces it and End restores
        /// the enclosing one.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Backing field for the scope manager below, left null until first use.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Created lazily on first access, so the writing-scope callbacks are bound to this page
        /// instance only once per render.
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
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper;
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper;
        #pragma warning disable 1998
        /// <summary>
        /// Writes the page markup in document order; the body of the form and the Scripts section
        /// are passed as lambdas that run later, when their content is requested.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {

            // A single permission check drives three outputs: the disabled attribute on the input,
            // the disabled attribute on the button, and the warning alert.
            bool canMark = LMS.Web.Services.Navigation.Can(User, "Attendance.Manage");

            WriteLiteral("<div class=\"scan\">\n    <div class=\"scan__panel card\">\n        <div class=\"card-body\">\n            <div class=\"d-flex align-items-center gap-2 mb-3\">\n                <span class=\"kpi-icon bg-main-50 text-main-600\"><i class=\"bi bi-upc-scan\"></i></span>\n                <div><h5 class=\"mb-0\">Scan attendance</h5><div class=\"small text-muted\">Card, barcode, QR or typed registration / employee no.</div></div>\n                <span class=\"ms-auto fs-4 fw-semibold\" id=\"clock\"></span>\n            </div>\n            ");
            // The lambda holds the form's inner markup; it is not written here but only when
            // SetOutputContentAsync asks for the content.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("form", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.StartTagAndEndTag, "eb6d15aba58de0bd2e2fd7c9a5beeaa24f79d6a4599025feb71f7a1f014767d35303", async() => {
                WriteLiteral("\n                <div class=\"input-group input-group-lg mb-2\">\n                    <input id=\"code\" class=\"form-control\" placeholder=\"Scan a card or type a number, then Enter\" autofocus ");
                // Writes either nothing or the bare word disabled inside the tag, so a user
                // without the permission cannot type into or submit the form from the page.
                Write(canMark ? "" : "disabled");
                WriteLiteral(" />\n                    <button class=\"btn btn-primary\" type=\"submit\" ");
                Write(canMark ? "" : "disabled");
                WriteLiteral("><i class=\"bi bi-check2\"></i></button>\n                </div>\n                <div class=\"d-flex gap-3 small align-items-center\">\n                    <span class=\"text-muted\">Direction:</span>\n                    <label class=\"form-check mb-0\"><input class=\"form-check-input\" type=\"radio\" name=\"dir\"");
                // An empty value attribute, so the "Auto" radio submits an empty string as the
                // direction, while the other two send "in" or "out".
                BeginWriteAttribute("value", " value=\"", 1238, "\"", 1246, 0);
                EndWriteAttribute();
                WriteLiteral(" checked /> <span class=\"form-check-label\">Auto (first in, then out)</span></label>\n                    <label class=\"form-check mb-0\"><input class=\"form-check-input\" type=\"radio\" name=\"dir\" value=\"in\" /> <span class=\"form-check-label\">In</span></label>\n                    <label class=\"form-check mb-0\"><input class=\"form-check-input\" type=\"radio\" name=\"dir\" value=\"out\" /> <span class=\"form-check-label\">Out</span></label>\n                    <button type=\"button\" class=\"btn btn-sm btn-outline-secondary ms-auto\" id=\"fs\" title=\"Full screen\"><i class=\"bi bi-arrows-fullscreen\"></i></button>\n                </div>\n            ");
            }
            );
            // The form tag helper and the end-of-form helper run on the same element, so both are
            // added to one context before it runs.
            __Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.FormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_FormTagHelper);
            __Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.RenderAtEndOfFormTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_RenderAtEndOfFormTagHelper);
            // Supplies id="scan-form", which the script later looks up with getElementById to hook
            // the submit handler.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_0);
            // autocomplete="off" keeps the browser from offering earlier codes while a reader is
            // typing.
            __tagHelperExecutionContext.AddHtmlAttribute(__tagHelperAttribute_1);
            // Runs the helpers first. If none of them replaced the element's content, the body
            // lambda above is rendered as the content.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // Ends the form scope and brings back the outer context, which is null at this level.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\n");
#nullable restore
#line 31 "/Users/devuser/Desktop/lms_2.0/LMS.Web/Areas/Admin/Views/Attendance/Scan.cshtml"
  // The alert is emitted only when the permission check failed; users who can mark see nothing
  // here.
  if (!canMark) { 

#line default
#line hidden
#nullable disable
            WriteLiteral(" <div class=\"alert alert-warning mt-3 mb-0 small\">Your role can view attendance but not mark it.</div> ");
#nullable restore
#line 31 "/Users/devuser/Desktop/lms_2.0/LMS.Web/Areas/Admin/Views/Attendance/Scan.cshtml"
                                                                                                                                 } 

#line default
#line hidden
#nullable disable
            // The result card starts with the hidden attribute and stays hidden until the first
            // reply arrives, when the script clears it.
            WriteLiteral("            <div class=\"small text-muted mt-3\"><i class=\"bi bi-info-circle me-1\"></i>USB barcode / RFID readers type the number and press Enter by themselves. Print cards with barcodes from Students → Student ID Cards, or assign RFID card numbers under Attendance → Devices &amp; Cards.</div>\n        </div>\n    </div>\n    <div class=\"scan__result card\" id=\"result\" hidden>\n        <div class=\"card-body text-center\">\n            <img id=\"r-photo\" class=\"scan__photo\"");
            BeginWriteAttribute("alt", " alt=\"", 2484, "\"", 2490, 0);
            EndWriteAttribute();
            WriteLiteral(@" hidden />
            <div id=""r-initials"" class=""scan__photo scan__photo--mono""></div>
            <h3 id=""r-name"" class=""mb-0 mt-3""></h3>
            <div id=""r-sub"" class=""text-muted""></div>
            <div id=""r-badge"" class=""scan__badge mt-3""></div>
            <div id=""r-msg"" class=""text-muted small mt-2""></div>
            <div class=""d-flex justify-content-center gap-4 mt-3 small""><span>In <strong id=""r-in"">—</strong></span><span>Out <strong id=""r-out"">—</strong></span></div>
        </div>
    </div>
    <div class=""scan__log card"">
        <div class=""card-header d-flex justify-content-between""><span>Recent scans</span><span class=""badge text-bg-light border"" id=""count"">0</span></div>
        <ul class=""list-group list-group-flush"" id=""log""><li class=""list-group-item text-muted small"">Nothing scanned yet.</li></ul>
    </div>
</div>
");
            // Registers the "Scripts" section; the layout decides where it is written.
            DefineSection("Scripts", async() => {
                // The script runs once in an immediately invoked function. n counts the scans
                // shown, and the clock text is refreshed every 1000 ms with hours, minutes and
                // seconds.
                WriteLiteral(@"
    <script>
        (function () {
            const code = document.getElementById('code'), form = document.getElementById('scan-form'), log = document.getElementById('log'), result = document.getElementById('result');
            const token = document.querySelector('input[name=__RequestVerificationToken]')?.value;
            let n = 0;
            setInterval(() => document.getElementById('clock').textContent = new Date().toLocaleTimeString([], { hour: '2-digit', minute: '2-digit', second: '2-digit' }), 1000);
            const ok = new Audio('data:audio/wav;base64,UklGRl9vT19XQVZFZm10IBAAAAABAAEAQB8AAEAfAAABAAgAZGF0YTtvT18AgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgICAgIA=');
            const beep = (good) => { try { const ctx = new (window.AudioContext || window.webkitAudioContext)(); const o = ctx.createOscillator(); const g = ctx.createGain(); o.connect(g); g.connect(ctx.destination); o.frequen");
                // beep plays an 880 Hz tone for 120 ms on a match and a 220 Hz tone for 350 ms
                // otherwise; audio errors are swallowed. On submit, a blank trimmed value is
                // ignored. Otherwise the input is cleared and refocused at once, so a reader can
                // send the next code while the request is still in flight. The token, when
                // present, goes both in the form body and in the RequestVerificationToken header.
                WriteLiteral("cy.value = good ? 880 : 220; g.gain.value = .15; o.start(); setTimeout(() => { o.stop(); ctx.close(); }, good ? 120 : 350); } catch { } };\n            form.addEventListener('submit', async e => {\n                e.preventDefault(); const v = code.value.trim(); if (!v) return; code.value = ''; code.focus();\n                const dir = document.querySelector('input[name=dir]:checked').value;\n                const fd = new FormData(); fd.append('code', v); fd.append('direction', dir); if (token) fd.append('__RequestVerificationToken', token);\n                const r = await fetch('");
#nullable restore
#line 57 "/Users/devuser/Desktop/lms_2.0/LMS.Web/Areas/Admin/Views/Attendance/Scan.cshtml"
                                      // Resolves the Punch action against the current route
                                      // values, so the post goes to the same area and controller
                                      // as this view.
                                      Write(Url.Action("Punch"));

#line default
#line hidden
#nullable disable
                // A non-OK response becomes an object with found false and a message such as
                // "Request failed (403)", so show and beep always receive an object. When there is
                // no photo, the initials come from the first letters of the first two words of the
                // name: "jane q doe" becomes "JQ"; an unmatched code shows "?".
                WriteLiteral(@"', { method: 'POST', body: fd, headers: { 'RequestVerificationToken': token || '' } });
                const d = r.ok ? await r.json() : { found: false, message: 'Request failed (' + r.status + ')' };
                show(d, v); beep(d.found);
            });
            function show(d, v) {
                result.hidden = false; result.classList.toggle('is-bad', !d.found);
                const photo = document.getElementById('r-photo'), ini = document.getElementById('r-initials');
                if (d.found && d.photo) { photo.src = d.photo; photo.hidden = false; ini.hidden = true; } else { photo.hidden = true; ini.hidden = false; ini.textContent = d.found ? d.name.split(' ').slice(0, 2).map(s => s[0]).join('').toUpperCase() : '?'; }
                document.getElementById('r-name').textContent = d.found ? d.name : 'Not found';
                document.getElementById('r-sub').textContent = d.found ? d.sub : v;
                const b = document.getElementById('r-badge'); b.textContent = d.found ? (d.dire");
                // Badge colour is chosen in order: unmatched is danger, then Out is secondary,
                // then a Late status is warning, and anything else is success. On the first scan
                // (n equal to 0) the placeholder item is cleared before any entry is added. New
                // entries go to the top, and names and codes pass through esc before being put
                // into the HTML.
                WriteLiteral(@"ction === 'In' ? 'IN · ' + d.status : 'OUT') : 'UNKNOWN CARD';
                b.className = 'scan__badge mt-3 ' + (!d.found ? 'bg-danger' : d.direction === 'Out' ? 'bg-secondary' : d.status === 'Late' ? 'bg-warning text-dark' : 'bg-success');
                document.getElementById('r-msg').textContent = d.message || '';
                document.getElementById('r-in').textContent = d.timeIn || '—'; document.getElementById('r-out').textContent = d.timeOut || '—';
                if (n === 0) log.innerHTML = '';
                n++; document.getElementById('count').textContent = n;
                log.insertAdjacentHTML('afterbegin', `<li class=""list-group-item d-flex justify-content-between small""><span><strong>${esc(d.found ? d.name : v)}</strong> <span class=""text-muted"">${esc(d.found ? d.sub : 'unknown')}</span></span><span class=""${d.found ? (d.direction === 'Out' ? 'text-secondary' : 'text-success') : 'text-danger'}"">${d.found ? d.direction + ' ' + (d.direction === 'In' ? d.timeIn : d.timeOut) : 'rejecte");
                // The log keeps at most 25 items by dropping the oldest from the bottom. esc
                // replaces &, <, > and double quotes with entities. Clicking anywhere except an
                // input, button, link or label returns focus to the code field, so the reader's
                // keystrokes keep landing in it.
                WriteLiteral(@"d'}</span></li>`);
                while (log.children.length > 25) log.lastElementChild.remove();
            }
            const esc = s => String(s).replace(/[&<>""]/g, c => ({ '&': '&amp;', '<': '&lt;', '>': '&gt;', '""': '&quot;' }[c]));
            document.getElementById('fs').addEventListener('click', () => document.documentElement.requestFullscreen?.());
            document.addEventListener('click', e => { if (!e.target.closest('input, button, a, label')) code.focus(); });
        })();
    </script>
    ");
#nullable restore
#line 83 "/Users/devuser/Desktop/lms_2.0/LMS.Web/Areas/Admin/Views/Attendance/Scan.cshtml"
// Writes a hidden antiforgery token input into the Scripts section, after the script.
Write(Html.AntiForgeryToken());

#line default
#line hidden
#nullable disable
                WriteLiteral("\n");
            }
            );
        }
        #pragma warning restore 1998
        /// <summary>
        /// Set by the view activator before ExecuteAsync runs, like the other injected properties
        /// below.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; }
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; }
        /// <summary>
        /// Runs each tag helper added to an execution context, in the order ExecuteAsync adds them.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        #nullable disable
        /// <summary>
        /// Static and read-only, so one attribute instance is shared by every render of this page.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("id", new global::Microsoft.AspNetCore.Html.HtmlString("scan-form"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_1 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("autocomplete", new global::Microsoft.AspNetCore.Html.HtmlString("off"), global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #pragma warning restore 1591
    }
}
#pragma warning restore 1591
