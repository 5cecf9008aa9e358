/*
 * Renders the live room page by handing its whole model to the "_LiveRoom" partial view and
 * writing that partial's output, followed by a single newline. The model is a tuple of the live
 * class, its join, embed and chat URLs and an isHost flag, and the page adds no other markup. The
 * tag helper scope manager is created on first use and brackets the partial's execution context.
 * Begin opens that context, the partial tag helper runs inside it, and End closes it again.
 */
namespace AspNetCoreGeneratedDocument
{
    using LMS.Domain.Entities;

    /// <summary>
    /// Ties this class to the view path /Views/Shared/LiveRoomPage.cshtml, the key under which the
    /// view engine looks the page up.
    /// </summary>
    [Microsoft.AspNetCore.Razor.Hosting.RazorCompiledItemMetadataAttribute("Identifier", "/Views/Shared/LiveRoomPage.cshtml")]
    [global::System.Runtime.CompilerServices.CreateNewOnMetadataUpdateAttribute]
    internal sealed class Views_Shared_LiveRoomPage : Microsoft.AspNetCore.Mvc.Razor.RazorPage<(LiveClass cls, string joinUrl, string embedUrl, string chatUrl, bool isHost)>
    {
        /// <summary>
        /// Static and shared by every instance; its value "_LiveRoom" becomes the partial's Name,
        /// and the attribute itself is also recorded on the execution context.
        /// </summary>
        private static readonly global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute __tagHelperAttribute_0 = new global::Microsoft.AspNetCore.Razor.TagHelpers.TagHelperAttribute("name", "_LiveRoom", global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperExecutionContext __tagHelperExecutionContext;
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner __tagHelperRunner = new global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperRunner();
        private global::Microsoft.AspNetCore.Razor.Runtime.TagHelpers.TagHelperScopeManager __backed__tagHelperScopeManager = null;
        /// <summary>
        /// Built on first access from this page's StartTagHelperWritingScope and
        /// EndTagHelperWritingScope, so any child content a tag helper renders goes into this
        /// page's own writer stack.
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
        private global::Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper;

        public override async System.Threading.Tasks.Task ExecuteAsync()
        {
            // Opens a context for a self-closing partial tag; the empty async delegate is its
            // child content, since the tag has no body, and the string identifies this tag
            // instance.
            __tagHelperExecutionContext = __tagHelperScopeManager.Begin("partial", Microsoft.AspNetCore.Razor.TagHelpers.TagMode.SelfClosing, "76a10619d16d1f82445214db677d2f0fe058070b28905e6b3dd27df954b2651b3639", async() => {
            });
            __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper = CreateTagHelper<Microsoft.AspNetCore.Mvc.TagHelpers.PartialTagHelper>();
            __tagHelperExecutionContext.Add(__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper);
// Name has to be set before RunAsync, because the partial tag helper looks up the view by this
// name while it processes.
__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Name = (string)__tagHelperAttribute_0.Value;

            __tagHelperExecutionContext.AddTagHelperAttribute(__tagHelperAttribute_0);
// The tuple model is assigned as object, so the partial gets the same five values this page
// received.
__Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model = (object)Model;

            __tagHelperExecutionContext.AddTagHelperAttribute("model", __Microsoft_AspNetCore_Mvc_TagHelpers_PartialTagHelper.Model, global::Microsoft.AspNetCore.Razor.TagHelpers.HtmlAttributeValueStyle.DoubleQuotes);
            await __tagHelperRunner.RunAsync(__tagHelperExecutionContext);
            // When no tag helper has supplied content, SetOutputContentAsync runs the empty child
            // delegate to fill it before the output is written.
            if (!__tagHelperExecutionContext.Output.IsContentModified)
            {
                await __tagHelperExecutionContext.SetOutputContentAsync();
            }
            Write(__tagHelperExecutionContext.Output);
            // End must pair with the Begin above; it restores the enclosing context so later tags
            // do not nest inside this one.
            __tagHelperExecutionContext = __tagHelperScopeManager.End();
            WriteLiteral("\n");
        }
        /// <summary>
        /// Filled in by the Razor page activator before ExecuteAsync runs; the default! initialiser
        /// only silences nullable warnings.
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
        public Microsoft.AspNetCore.Mvc.Rendering.IHtmlHelper<(LiveClass cls, string joinUrl, string embedUrl, string chatUrl, bool isHost)> Html { get; private set; } = default!;
    }
}
