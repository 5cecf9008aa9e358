/*
 * Renders a printable receipt for one fee payment. It shows the school header partial, a table of
 * payment and invoice details, and an amounts table ending with the balance still owed on the
 * invoice. The school row, branding and the payment's invoice are read once at the top. The header
 * partial is rendered through a tag helper execution context that is opened, given the partial's
 * name and model, run, written and then closed before the rest of the markup. Model.Invoice is
 * dereferenced directly, so the payment must arrive with its Invoice set.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using global::Microsoft.AspNetCore.Mvc;
    using global::Microsoft.AspNetCore.Mvc.Rendering;
    using global::Microsoft.AspNetCore.Mvc.ViewFeatures;
#nullable restore
#line (1,2)-(2,35) "D:\LMS\src\LMS.Web\Areas\Admin\Views\_ViewImports.cshtml"
using LMS.Application.Abstractions;
using Microsoft.EntityFrameworkCore;

#line default
#line hidden
#nullable disable
    using global::LMS.Domain.Entities;
    using global::LMS.Domain.Enums;
    using global::Microsoft.AspNetCore.Builder;
    using global::Microsoft.AspNetCore.Hosting;
    using global::Microsoft.AspNetCore.Http;
    using global::Microsoft.AspNetCore.Routing;
    using global::Microsoft.Extensions.Configuration;
    using global::Microsoft.Extensions.DependencyInjection;
    using global::Microsoft.Extensions.Hosting;
    using global::Microsoft.Extensions.Logging;
    /// <summary>
    /// Razor page whose Model is a single FeePayment.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Admin/Views/Fees/Receipt.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Admin_Views_Fees_Receipt : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<
#nullable restore
#line (1,8)-(1,22) "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
FeePayment

#line default
#line hidden
#nullable disable
    >
    {
        /// <summary>
        /// Holds the context for the tag helper element currently being processed. It is replaced
        /// by Begin and restored by End around the partial element.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        /// <summary>
        /// A single runner is kept for the page and executes the tag helpers added to each context.
        /// </summary>
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private string __tagHelperStringValueBuffer;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// The scope manager is created lazily on first use. It is bound to this page's start and
        /// end writing-scope methods, so a tag helper's child content is captured into a buffer
        /// instead of the response.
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
        /// Holds the partial tag helper instance for the one partial element on the page.
        /// </summary>
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper;
        /// <summary>
        /// The static name="_PrintHeader" attribute is built once and shared by every render. Its
        /// value becomes the partial's Name below.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "_PrintHeader", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        #pragma warning disable 1998
        /// <summary>
        /// Writes the receipt in document order. The partial header is written first, then the
        /// detail and amount tables.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (3,2)-(3,55) "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
 
    Layout = "/Views/Shared/_PrintLayout.cshtml";
    // FirstAsync takes the first Schools row with no ordering, and it throws
    // InvalidOperationException if there are none.
    var school = await Db.Schools.FirstAsync();
    var branding = await SchoolContext.GetBrandingAsync();
    var cur = branding.CurrencySymbol;
    var inv = Model.Invoice;
    // The remaining balance is Total minus Paid, floored at zero so an overpayment never shows as
    // negative. For example, Total 5000 and Paid 3000 give 2000, while Paid 5500 gives 0 instead
    // of -500.
    var remaining = Math.Max(0, inv.Total - inv.Paid);

#line default
#line hidden
#nullable disable
            WriteLiteral("<div class=\"sheet\" style=\"min-height: 0\">\n    ");
            // Opens a scope for a self-closing partial element. Its body delegate is empty because
            // a self-closing tag has no child content.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("partial", global::Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "8d36e8de6c938c6d4ad3f52571b0d4192fbf4d6fbef5c78cbb68ffcb074004b54704", async() => {
            }
            );
            // Creates the partial tag helper and adds it to the context, so the runner executes
            // it.
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = CreateTagHelper<global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
#nullable restore
#line 4 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
// Points the partial at the header view named by the static attribute.
__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_0.Value;

#line default
#line hidden
#nullable disable
            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
#nullable restore
#line 4 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
// Passes the School as the partial's model, so the header renders with school data rather than
// this page's FeePayment.
__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model = (object)(school);

#line default
#line hidden
#nullable disable
            // Records the model attribute on the context alongside the name attribute.
            __tagHelperExecutionContext.AddTagHelperAttribute("model", __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            // Runs the partial tag helper. If it left the content unmodified,
            // SetOutputContentAsync fills in the element's own child content, which is empty here.
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            // Writes the tag helper's output, then End closes the scope opened by Begin. The two
            // calls must stay paired, or later tag helpers would run in the wrong context.
            Write(__tagHelperExecutionContext.Output);
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral(@"
    <div class=""letter-title"">Fee Receipt</div>
    <table class=""table table-sm table-bordered w-auto"">
        <tr><th>Receipt no.</th><td>");
#nullable restore
#line 7 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                       Write(Model.ReceiptNo);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><th>Date</th><td>");
#nullable restore
#line 7 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                                          // The dd MMM yyyy format gives the day, abbreviated
                                          // month name and four-digit year.
                                          Write(Model.Date.ToString("dd MMM yyyy"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr>\n        <tr><th>Student</th><td>");
#nullable restore
#line 8 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                           // With a null Student, the ?. yields null and the cell is left empty.
                           // The registration number and class cells behave the same way.
                           Write(inv.Student?.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><th>Reg. no.</th><td>");
#nullable restore
#line 8 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                                                              Write(inv.Student?.RegistrationNo);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr>\n        <tr><th>Class</th><td>");
#nullable restore
#line 9 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                          Write(inv.Student?.Class?.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><th>Invoice</th><td>");
#nullable restore
#line 9 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                                                                     Write(inv.InvoiceNo);

#line default
#line hidden
#nullable disable
            WriteLiteral(" · ");
#nullable restore
#line 9 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                                                                                    // The invoice's billing month is shown with an
                                                                                    // abbreviated month name and four-digit year.
                                                                                    Write(inv.Month.ToString("MMM yyyy"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr>\n        <tr><th>Method</th><td>");
#nullable restore
#line 10 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                           Write(Model.Method);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><th>Reference</th><td>");
#nullable restore
#line 10 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                                                                   Write(Model.Reference);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr>\n    </table>\n    <table class=\"table table-sm w-auto\">\n        <tr><td>Invoice total</td><td class=\"text-end\">");
#nullable restore
#line 13 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                                                               Write(cur);

#line default
#line hidden
#nullable disable
            WriteLiteral(" ");
#nullable restore
#line 13 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                                                                        Write(inv.Total.ToString("N0"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr>\n");
#nullable restore
#line 14 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
         // The late-fine row is shown only when this payment's FineIncluded is positive.
         if (Model.FineIncluded > 0) { 

#line default
#line hidden
#nullable disable
            WriteLiteral(" <tr><td>Late fine</td><td class=\"text-end\">");
#nullable restore
#line 14 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                                                                                       Write(cur);

#line default
#line hidden
#nullable disable
            WriteLiteral(" ");
#nullable restore
#line 14 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                                                                                                Write(Model.FineIncluded.ToString("N0"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr> ");
#nullable restore
#line 14 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                                                                                                                                           }

#line default
#line hidden
#nullable disable
            WriteLiteral("        <tr class=\"fw-bold fs-5\"><td>Amount received</td><td class=\"text-end\">");
#nullable restore
#line 15 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                                                                         Write(cur);

#line default
#line hidden
#nullable disable
            WriteLiteral(" ");
#nullable restore
#line 15 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                                                                                  // The amount received is the payment's own Amount,
                                                                                  // written as stored and not derived from the rows
                                                                                  // above it.
                                                                                  Write(Model.Amount.ToString("N0"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr>\n        <tr><td>Remaining balance</td><td class=\"text-end\">");
#nullable restore
#line 16 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                                                               Write(cur);

#line default
#line hidden
#nullable disable
            WriteLiteral(" ");
#nullable restore
#line 16 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Receipt.cshtml"
                                                                        // Prints the floored balance computed at the top, in
                                                                        // N0 format.
                                                                        Write(remaining.ToString("N0"));

#line default
#line hidden
#nullable disable
            // Adds the two signature captions and closes the sheet div opened at the start.
            WriteLiteral("</td></tr>\n    </table>\n    <div class=\"sign-row\"><div>Received by</div><div>Parent / depositor</div><" +
                    "/div>\n</div>\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// SchoolContext and Db are the injected services used at the top of ExecuteAsync. All of
        /// these properties are filled in from dependency injection when the page is activated,
        /// before ExecuteAsync runs.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public ISchoolContext SchoolContext { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IAppDbContext Db { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IJsonHelper Json { get; private set; } = default!;
        /// <summary>
        /// Html is typed to this page's model, FeePayment.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<FeePayment> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
