/*
 * Renders a fixed notice for a signed-in user whose login is not tied to a student record. It sets
 * the page title and writes one static card that tells the user to ask the school office to create
 * the login from their student profile. The page has no typed model, no branches and no tag
 * helpers, so every request produces identical markup.
 */
#pragma warning disable 1591

namespace AspNetCoreGeneratedDocument
{
    using System.Linq;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.Rendering;
    using Microsoft.AspNetCore.Mvc.ViewFeatures;

    #line default
    #line hidden
    using LMS.Web;

#line default
#line hidden
#nullable restore
    [global::Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Areas/Student/Views/Portal/NotLinked.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Areas_Student_Views_Portal_NotLinked : global::Microsoft.AspNetCore.Mvc.Razor.RazorPage<dynamic>
    {
        #pragma warning disable 1998
        /// <summary>
        /// Title is stored in ViewData first, so anything reading the "Title" key after the body
        /// renders sees it. The rest is one literal block.
        /// </summary>
        public override async Task ExecuteAsync()
        {
            ViewData["Title"] = "Student Portal";
            // Static message. Nothing from the request or the user is written into it.
            WriteLiteral("<div class=\"card\" style=\"max-width: 560px\"><div class=\"card-body text-center py-5\">\n    <i class=\"bi bi-person-x fs-1 text-muted d-block mb-2\"></i>\n    <h2 class=\"h5\">This login is not linked to a student record</h2>\n    <p class=\"text-muted mb-0\">Ask the school office to create your login from your student profile (Students → Manage Logins).</p>\n</div></div>\n");
        }
        #pragma warning restore 1998
        /// <summary>
        /// Services set by the Razor view activator before rendering. The dynamic model type
        /// carries through to Html below.
        /// </summary>
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.ViewFeatures.IModelExpressionProvider ModelExpressionProvider { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IUrlHelper Url { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.IViewComponentHelper Component { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IJsonHelper Json { get; private set; } = default!;
        [global::Microsoft.AspNetCore.Mvc.Razor.Internal.RazorInjectAttribute]
        public global::Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<dynamic> Html { get; private set; } = default!;
    }
}
#pragma warning restore 1591
