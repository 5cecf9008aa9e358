/*
 * Renders a printable salary slip for one SalaryPayment inside the print layout. ExecuteAsync
 * first loads the first school row and the school branding. It then runs the "_PrintHeader"
 * partial with that school as its model and writes the slip details, the amounts with the branding
 * currency symbol, an optional note and a signature row, in that order. The tag helper fields hold
 * the partial's execution context from Begin to End, so that pair must stay matched around each
 * tag helper.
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
#line 1 "/Areas/Admin/Views/_ViewImports.cshtml"
using LMS.Web.Areas.Admin.Models;

#line default
#line hidden
    using System.Text.Encodings.Web;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.AspNetCore.Razor.TagHelpers;
    /// <summary>
    /// Links this class to the view path /Areas/Admin/Views/Salary/Slip.cshtml, which is the
    /// identifier the view engine uses to find it.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Admin/Views/Salary/Slip.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Admin_Views_Salary_Slip : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<LMS.Domain.Entities.SalaryPayment>
    {
        /// <summary>
        /// Holds the context of the tag helper currently running; it is set by Begin and replaced
        /// by the context End returns.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private string __tagHelperStringValueBuffer;
        /// <summary>
        /// Backing field for the scope manager, left null until first use.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __tagHelperScopeManager
        {
            get
            {
                // Built lazily on first access and bound to this page's StartTagHelperWritingScope
                // and EndTagHelperWritingScope, so tag helper content is written to its own buffer
                // rather than straight to the page.
                if (__backed__tagHelperScopeManager == null)
                {
                    __backed__tagHelperScopeManager = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager(StartTagHelperWritingScope, EndTagHelperWritingScope);
                }
                return __backed__tagHelperScopeManager;
            }
        }
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper;
        #pragma warning disable 1998
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#line 2 "/Areas/Admin/Views/Salary/Slip.cshtml"
      
    // The slip markup becomes the body of this shared print layout.
    Layout = "/Views/Shared/_PrintLayout.cshtml";
    // FirstAsync throws InvalidOperationException when the Schools set is empty, so the page
    // cannot render without at least one school row.
    var school = await Db.Schools.FirstAsync();
    // Only the currency symbol from the branding is used, and it is prefixed to every amount
    // below.
    var brand = await SchoolContext.GetBrandingAsync();
    var cur = brand.CurrencySymbol;
    // The null-forgiving operator silences the compiler only; if Employee was not loaded, the
    // first e.Name access throws NullReferenceException.
    var e = Model.Employee!;

#line default
#line hidden
            WriteLiteral("<div class=\"sheet\" style=\"min-height: 0\">\n    ");
            // Opens a scope for a self-closing partial element; the empty lambda stands for its
            // body, since the element has no child content.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "e0f6f9372126e997d9ee7cba39e243ceebab164614ab7f1ef1d554ab26c02fba4643", async() => {
            }
            );
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
            // The partial name comes from the static attribute at the bottom of the class, so this
            // header is always "_PrintHeader".
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_0.Value;
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
#line 7 "/Areas/Admin/Views/Salary/Slip.cshtml"
// The school loaded above becomes the header partial's model.
__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model = school;

#line default
#line hidden
            __tagHelperExecutionContext.AddTagHelperAttribute("model", __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // Content is generated from the body only when the tag helper has not already set it,
            // which keeps the partial's output intact.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // End pops this scope and restores the previous context, so it must follow Write for
            // every Begin.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\n    <div class=\"letter-title\">Salary Slip — ");
#line 8 "/Areas/Admin/Views/Salary/Slip.cshtml"
                                      // Uses the current culture's full month name and four-digit
                                      // year.
                                      Write(Model.Month.ToString("MMMM yyyy"));

#line default
#line hidden
            WriteLiteral("</div>\n    <table class=\"table table-sm table-bordered w-auto\">\n        <tr><th>Slip no.</th><td>");
#line 10 "/Areas/Admin/Views/Salary/Slip.cshtml"
                          Write(Model.SlipNo);

#line default
#line hidden
            WriteLiteral("</td><th>Paid on</th><td>");
#line 10 "/Areas/Admin/Views/Salary/Slip.cshtml"
                                                      // The payment date prints as a two-digit day, the
                                                      // abbreviated month name and a four-digit year, all
                                                      // in the current culture.
                                                      Write(Model.Date.ToString("dd MMM yyyy"));

#line default
#line hidden
            WriteLiteral("</td></tr>\n        <tr><th>Employee</th><td>");
#line 11 "/Areas/Admin/Views/Salary/Slip.cshtml"
                           // Write HTML-encodes the value, so markup characters in employee fields
                           // print as text.
                           Write(e.Name);

#line default
#line hidden
            WriteLiteral("</td><th>Employee no.</th><td>");
#line 11 "/Areas/Admin/Views/Salary/Slip.cshtml"
                                                    Write(e.EmployeeNo);

#line default
#line hidden
            WriteLiteral("</td></tr>\n        <tr><th>Designation</th><td>");
#line 12 "/Areas/Admin/Views/Salary/Slip.cshtml"
                                Write(e.Designation);

#line default
#line hidden
            WriteLiteral("</td><th>Method</th><td>");
#line 12 "/Areas/Admin/Views/Salary/Slip.cshtml"
                                                            Write(Model.Method);

#line default
#line hidden
            WriteLiteral("</td></tr>\n    </table>\n    <table class=\"table table-sm w-auto\">\n        <tr><td>Basic salary</td><td class=\"text-end\">");
#line 15 "/Areas/Admin/Views/Salary/Slip.cshtml"
                                              Write(cur);

#line default
#line hidden
            WriteLiteral(" ");
#line 15 "/Areas/Admin/Views/Salary/Slip.cshtml"
                                                // N0 rounds to whole units with group separators;
                                                // for example 12345.6 prints as 12,346 under an
                                                // English culture.
                                                Write(Model.Basic.ToString("N0"));

#line default
#line hidden
            WriteLiteral("</td></tr>\n        <tr><td>Bonus / allowances</td><td class=\"text-end\">");
#line 16 "/Areas/Admin/Views/Salary/Slip.cshtml"
                                                            Write(cur);

#line default
#line hidden
            WriteLiteral(" ");
#line 16 "/Areas/Admin/Views/Salary/Slip.cshtml"
                                                              Write(Model.Bonus.ToString("N0"));

#line default
#line hidden
            // The minus sign is literal text placed before the currency symbol and does not come
            // from the Deduction value.
            WriteLiteral("</td></tr>\n        <tr><td>Deductions</td><td class=\"text-end\">−");
#line 17 "/Areas/Admin/Views/Salary/Slip.cshtml"
                                              Write(cur);

#line default
#line hidden
            WriteLiteral(" ");
#line 17 "/Areas/Admin/Views/Salary/Slip.cshtml"
                                                   Write(Model.Deduction.ToString("N0"));

#line default
#line hidden
            WriteLiteral("</td></tr>\n        <tr class=\"fw-bold fs-5\"><td>Net paid</td><td class=\"text-end\">");
#line 18 "/Areas/Admin/Views/Salary/Slip.cshtml"
                                                  Write(cur);

#line default
#line hidden
            WriteLiteral(" ");
#line 18 "/Areas/Admin/Views/Salary/Slip.cshtml"
                                                    // Net is printed as stored on the payment; it is not
                                                    // recomputed here from Basic, Bonus and Deduction.
                                                    Write(Model.Net.ToString("N0"));

#line default
#line hidden
            WriteLiteral("</td></tr>\n    </table>\n");
#line 20 "/Areas/Admin/Views/Salary/Slip.cshtml"
     // The note paragraph is written only when Note has a non-whitespace character; null, empty or
     // blank notes write nothing.
     if (!string.IsNullOrWhiteSpace(Model.Note)) { 

#line default
#line hidden
            WriteLiteral(" <p class=\"small\">");
#line 20 "/Areas/Admin/Views/Salary/Slip.cshtml"
                                             Write(Model.Note);

#line default
#line hidden
            WriteLiteral("</p> ");
#line 20 "/Areas/Admin/Views/Salary/Slip.cshtml"
                           }

#line default
#line hidden
            // The signature row is written on every slip and closes the sheet div opened at the
            // top.
            WriteLiteral("    <div class=\"sign-row\"><div>Employee signature</div><div>Accountant / Princi" +
"pal</div></div>\n</div>\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// These injected properties are set by the view activator before ExecuteAsync runs; the
        /// default! values only stand until then, and of these properties this page reads only
        /// SchoolContext and Db.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public LMS.Application.Abstractions.ISchoolContext SchoolContext { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public LMS.Application.Abstractions.IAppDbContext Db { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<LMS.Domain.Entities.SalaryPayment> Html { get; private set; } = default!;
        /// <summary>
        /// Runs the tag helpers in a given execution context and produces their output for Write.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        /// <summary>
        /// One static attribute instance shared by every render, carrying the partial's name with
        /// double-quote style.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "_PrintHeader", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
    }
}
#pragma warning restore 1591
