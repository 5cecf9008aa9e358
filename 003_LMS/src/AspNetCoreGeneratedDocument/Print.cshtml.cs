/*
 * Renders printable fee challans for a list of invoices. Each invoice gets one landscape sheet
 * with three side-by-side copies labelled for the bank, the school and the student. Every copy
 * repeats the same school header, invoice details, fee breakdown, totals and bank details. The
 * school record and the currency symbol are read once before any markup is written, and all copies
 * of all invoices share them. Layout points at the print layout, so the sheets are wrapped for
 * printing rather than in the admin shell. An empty invoice list still writes the style block but
 * no sheets.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System;
    using System.Collections.Generic;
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
    /// Razor page whose Model is a List&lt;FeeInvoice&gt;. The only query this page runs is the
    /// school lookup. Each invoice's Student, Class, Father, Lines and Bank are read exactly as
    /// they arrive in the model, and this page does nothing to load them.
    /// </summary>
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Admin/Views/Fees/Print.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Admin_Views_Fees_Print : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<
#nullable restore
#line (1,8)-(1,46) "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
List<FeeInvoice>

#line default
#line hidden
#nullable disable
    >
    {
        #pragma warning disable 1998
        /// <summary>
        /// Writes the challan HTML in document order. The two awaited lookups at the top finish
        /// before any markup is written, so each later Write reads values that are already in
        /// memory.
        /// </summary>
        public override async global::System.Threading.Tasks.Task ExecuteAsync()
        {
#nullable restore
#line (3,2)-(3,55) "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
 
    Layout = "/Views/Shared/_PrintLayout.cshtml";
    // FirstAsync takes the first Schools row with no ordering, and it throws
    // InvalidOperationException when the table is empty, which stops the whole render. With more
    // than one school, the row used is whichever one the database returns first.
    var school = await Db.Schools.FirstAsync();
    // The branding object is awaited once, and only its CurrencySymbol is kept for the total rows
    // further down.
    var cur = (await SchoolContext.GetBrandingAsync()).CurrencySymbol;
    // The order of this array sets the left-to-right order of the copies on the sheet. Its three
    // entries match the three grid columns declared in the CSS below, so a fourth label would wrap
    // onto a second grid row.
    var copies = new[] { "Bank copy", "School copy", "Student copy" };

#line default
#line hidden
#nullable disable
            // The grid has three equal columns. page-break-after: always makes each invoice's
            // challan sheet end its own printed page, so two invoices never share a page.
            WriteLiteral(@"<style>
    .challan-sheet { display: grid; grid-template-columns: repeat(3, 1fr); gap: 4mm; page-break-after: always; font-size: 8.5pt; }
    .challan { border: 1px solid #111; padding: 3mm; }
    .challan table td { padding: 1px 2px; }
    .challan .total { font-weight: 700; border-top: 1px solid #111; }
    .copy-label { text-align: center; font-size: 7pt; letter-spacing: .1em; text-transform: uppercase; border-bottom: 1px dashed #999; margin-bottom: 2mm; }
</style>
");
#nullable restore
#line (17,3)-(18,6) "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
// One sheet per invoice, in the order the list was given. There is no sorting here.
foreach (var invoice in Model) { 
    

#line default
#line hidden
#nullable disable
            WriteLiteral("    <div class=\"sheet sheet-landscape\">\n        <div class=\"challan-sheet\">\n");
#nullable restore
#line 21 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
             // The same challan block is written once per label. Only the copy-label text differs,
             // so all three copies always show identical figures.
             foreach (var copy in copies)
            {

#line default
#line hidden
#nullable disable
            WriteLiteral("                <div class=\"challan\">\n                    <div class=\"copy-label\">");
#nullable restore
#line 23 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                       // Write HTML-encodes the label. Every later Write of a
                                       // model value is encoded the same way.
                                       Write(copy);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\n                    <div class=\"d-flex align-items-center gap-2 mb-1\">\n");
#nullable restore
#line 25 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                         // The logo image is written only when LogoPath has text. Otherwise the
                         // header holds just the school name and phone.
                         if (!string.IsNullOrEmpty(school.LogoPath))
                        { 

#line default
#line hidden
#nullable disable
            WriteLiteral(" <img");
            // Builds the img src attribute from LogoPath, which is encoded as an attribute value.
            BeginWriteAttribute("src", " src=\"", 1346, "\"", 1368, 1);
#nullable restore
#line 26 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
WriteAttributeValue("", 1352, school.LogoPath, 1352, 16, false);

#line default
#line hidden
#nullable disable
            EndWriteAttribute();
            // Zero values are written for alt, so the image gets an empty alt attribute.
            BeginWriteAttribute("alt", " alt=\"", 1369, "\"", 1375, 0);
            EndWriteAttribute();
            WriteLiteral(" style=\"width:9mm;height:9mm;object-fit:contain\" /> ");
#nullable restore
#line 26 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                          }

#line default
#line hidden
#nullable disable
            WriteLiteral("                        <div><div class=\"fw-bold\">");
#nullable restore
#line 27 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                          Write(school.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div><div style=\"font-size:7pt\">");
#nullable restore
#line 27 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                         Write(school.Phone);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div></div>\n                    </div>\n                    <div class=\"fw-bold text-center\">FEE INVOICE — ");
#nullable restore
#line 29 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                 // Formats the billing month as the full month name
                                                                 // and four-digit year, then upper-cases the result
                                                                 // with the current culture.
                                                                 Write(invoice.Month.ToString("MMMM yyyy").ToUpper());

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\n                    <table class=\"w-100 mb-1\">\n                        <tr><td>Invoice no.</td><td class=\"text-end\">");
#nullable restore
#line 31 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                   Write(invoice.InvoiceNo);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr>\n                        <tr><td>Issue / due</td><td class=\"text-end\">");
#nullable restore
#line 32 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                 // The dd-MM-yy format gives two-digit day, month and
                                                                 // year. The due date is the value wrapped in strong.
                                                                 Write(invoice.IssueDate.ToString("dd-MM-yy"));

#line default
#line hidden
#nullable disable
            WriteLiteral(" / <strong>");
#nullable restore
#line 32 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                             Write(invoice.DueDate.ToString("dd-MM-yy"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong></td></tr>\n                        <tr><td>Student</td><td class=\"text-end\">");
#nullable restore
#line 33 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                              // When Student is null, the ?. yields null and
                                                              // Write(null) writes nothing, so the cell stays
                                                              // empty. The registration number and class cells
                                                              // below behave the same way.
                                                              Write(invoice.Student?.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr>\n                        <tr><td>Reg. no. / class</td><td class=\"text-end\">");
#nullable restore
#line 34 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                            Write(invoice.Student?.RegistrationNo);

#line default
#line hidden
#nullable disable
            WriteLiteral(" · ");
#nullable restore
#line 34 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                              Write(invoice.Student?.Class?.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr>\n");
#nullable restore
#line 35 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                         // The Father row appears only when Student is set and the father's name
                         // has non-whitespace text. When Student is null, the ?. short-circuits
                         // the whole chain to null and the row is skipped.
                         if (!string.IsNullOrWhiteSpace(invoice.Student?.Father.Name)) { 

#line default
#line hidden
#nullable disable
            WriteLiteral(" <tr><td>Father</td><td class=\"text-end\">");
#nullable restore
#line 35 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                                                                    Write(invoice.Student.Father.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr> ");
#nullable restore
#line 35 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                                                                                               }

#line default
#line hidden
#nullable disable
            WriteLiteral("                    </table>\n                    <table class=\"w-100\">\n                        <tr><td>Tuition fee</td><td class=\"text-end\">");
#nullable restore
#line 38 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                               // N0 rounds to a whole number and adds the culture's
                                                               // group separators. For example, 12500 prints as
                                                               // "12,500" under a culture that uses commas.
                                                               Write(invoice.Tuition.ToString("N0"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr>\n");
#nullable restore
#line 39 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                         // The Discount row is shown only for a positive discount. The minus sign
                         // is literal text; this page subtracts nothing.
                         if (invoice.Discount > 0) { 

#line default
#line hidden
#nullable disable
            WriteLiteral(" <tr><td>Discount</td><td class=\"text-end\">−");
#nullable restore
#line 39 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                                         Write(invoice.Discount.ToString("N0"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr> ");
#nullable restore
#line 39 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                            }

#line default
#line hidden
#nullable disable
#nullable restore
#line 40 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                         // Extra charge lines are sorted by SortOrder ascending. OrderBy is
                         // stable, so lines with equal SortOrder keep their collection order.
                         foreach (var line in invoice.Lines.OrderBy(l => l.SortOrder)) { 

#line default
#line hidden
#nullable disable
            WriteLiteral(" <tr><td>");
#nullable restore
#line 40 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                                                           Write(line.Description);

#line default
#line hidden
#nullable disable
            WriteLiteral("</td><td class=\"text-end\">");
#nullable restore
#line 40 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                                                                                        Write(line.Amount.ToString("N0"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr> ");
#nullable restore
#line 40 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                                                                                                                }

#line default
#line hidden
#nullable disable
#nullable restore
#line 41 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                         // A previous-balance row is added only when Arrears is positive, so zero
                         // or negative arrears print nothing.
                         if (invoice.Arrears > 0) { 

#line default
#line hidden
#nullable disable
            WriteLiteral(" <tr><td>Previous balance</td><td class=\"text-end\">");
#nullable restore
#line 41 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                                               Write(invoice.Arrears.ToString("N0"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr> ");
#nullable restore
#line 41 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                              }

#line default
#line hidden
#nullable disable
            // The payable amount is invoice.Total as stored, not a sum of the rows above. The
            // breakdown and the total agree only as far as the invoice keeps them consistent.
            WriteLiteral("                        <tr class=\"total\"><td>Payable by due date</td><td class=\"text-end\">");
#nullable restore
#line 42 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                       Write(cur);

#line default
#line hidden
#nullable disable
            WriteLiteral(" ");
#nullable restore
#line 42 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                Write(invoice.Total.ToString("N0"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr>\n");
#nullable restore
#line 43 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                         // The after-due-date row appears only when LateFine is positive.
                         if (invoice.LateFine > 0) { 

#line default
#line hidden
#nullable disable
            WriteLiteral(" <tr class=\"total\"><td>After due date</td><td class=\"text-end\">");
#nullable restore
#line 43 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                   Write(cur);

#line default
#line hidden
#nullable disable
            WriteLiteral(" ");
#nullable restore
#line 43 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                            // The late amount is Total plus LateFine. For
                                                                                                            // example, Total 5000 and LateFine 200 print as
                                                                                                            // "5,200".
                                                                                                            Write((invoice.Total + invoice.LateFine).ToString("N0"));

#line default
#line hidden
#nullable disable
            WriteLiteral("</td></tr> ");
#nullable restore
#line 43 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                                            }

#line default
#line hidden
#nullable disable
            WriteLiteral("                    </table>\n");
#nullable restore
#line 45 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                     // Bank name, account number and instructions are written only when the
                     // invoice has a Bank. Otherwise the copy goes straight to the signature line.
                     if (invoice.Bank is not null)
                    { 

#line default
#line hidden
#nullable disable
            WriteLiteral("                        <div class=\"mt-2\" style=\"font-size:7pt\"><strong>");
#nullable restore
#line 46 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                   Write(invoice.Bank.Name);

#line default
#line hidden
#nullable disable
            WriteLiteral("</strong> · A/C ");
#nullable restore
#line 46 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                Write(invoice.Bank.AccountNumber);

#line default
#line hidden
#nullable disable
            WriteLiteral("<br />");
#nullable restore
#line 46 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                                                                                                                              Write(invoice.Bank.Instructions);

#line default
#line hidden
#nullable disable
            WriteLiteral("</div>\n");
#nullable restore
#line 47 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
                    }

#line default
#line hidden
#nullable disable
            // Closes each copy with the depositor-signature and stamp line and ends that copy's
            // challan div.
            WriteLiteral("                    <div class=\"mt-3 d-flex justify-content-between\" style=\"font-size:7pt\"><span>Depositor signature</span><span>Bank / cashier stamp</span></div>\n                </div>\n");
#nullable restore
#line 50 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
            }

#line default
#line hidden
#nullable disable
            // Closes the grid and the sheet for the current invoice, after all three copies are
            // written.
            WriteLiteral("        </div>\n    </div>\n");
#nullable restore
#line 53 "D:\LMS\src\LMS.Web\Areas\Admin\Views\Fees\Print.cshtml"
}

#line default
#line hidden
#nullable disable
        }
        #pragma warning restore 1998
        /// <summary>
        /// SchoolContext and Db are the two injected services this page calls. Like the other
        /// properties below, they are filled in from dependency injection when the page is
        /// activated, before ExecuteAsync runs.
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
        /// Html is typed to the page's model type, List&lt;FeeInvoice&gt;.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public IHtmlHelper<List<FeeInvoice>> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
