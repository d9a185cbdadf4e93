using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the AI Assist view component that provides a conversation interface for interacting with AI assistants. 
    /// It manages prompts, responses, attachments, suggestions, and supports customization of templates, toolbar buttons, and user interactions.
    /// </summary>
    public class AssistView : SfOwningComponentBase
    {
        /// <summary>
        /// Reference to the parent <see cref="AssistViews"/> container component.
        /// </summary>
        /// <remarks>
        /// Populated by Blazor cascading parameter binding; must not be set by consumers.
        /// </remarks>
        [CascadingParameter]
        internal AssistViews? Parent { get; set; }

        /// <summary>
        /// Gets or sets a reference to the parent <see cref="SfAIAssistView"/> component.
        /// </summary>
        /// <remarks>
        /// This property is intended for internal use only and allows the child component to access or interact with its parent component.
        /// Do not set this property from application code.
        /// </remarks>
        [CascadingParameter]
        internal SfAIAssistView? BaseParent { get; set; }

        /// <summary>
        /// Gets or sets the content to be rendered inside the component.
        /// </summary>
        /// <remarks>
        /// This property is typically used to specify additional markup or content within the component's root element. If no content is provided, the component may render with its default appearance.
        /// </remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Parameter]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to display a clear button.
        /// </summary>
        [Parameter]
        public bool ShowClearButton { get; set; }

        /// <summary>
        /// Gets or sets a template used to replace the default AIAssistView banner.
        /// </summary>
        /// <remarks>
        /// When defined, the custom content renders exactly where the default banner usually appears.
        /// Use this to show branding, instructions, or other dynamic UI at the start of the conversation.
        /// If not set, the built-in default banner is rendered instead.
        /// </remarks>
        /// <example>
        /// <para>The banner template can contain any Razor expression, including <c>@if</c> statements for conditional logic:</para>
        /// <code>
        /// &lt;AssistView BannerTemplate="@bannerTemplate"/&gt;
        /// 
        /// @code {
        ///     RenderFragment bannerTemplate = @&lt;div class="custom-banner"&gt;
        ///         &lt;div class="banner-container"&gt;
        ///             &lt;img src="path/to/icon-or-logo" alt="Custom Banner" /&gt;
        ///             &lt;h1&gt;Welcome to Our Service&lt;/h1&gt;
        ///         &lt;/div&gt;
        ///     &lt;/div&gt;;
        /// }
        /// </code>
        /// </example>
        [Parameter]
        public RenderFragment? BannerTemplate { get; set; }

        /// <summary>
        /// Gets or sets a custom template for rendering individual prompt items within the AIAssistView.
        /// </summary>
        /// <example>
        /// <para>The prompt item template can contain any Razor expression, including <c>@if</c> statements for conditional logic:</para>
        /// <code>
        /// &lt;AssistView PromptItemTemplate="@promptItemTemplate"/&gt;
        /// 
        /// @code {
        ///     RenderFragment&lt;PromptItemTemplateContext&gt; promptItemTemplate = context =&gt;
        ///         @&lt;div class="custom-prompt-item"&gt;
        ///             &lt;div class="prompt-avatar"&gt;
        ///                 &lt;i class="fa-solid fa-user"&gt;&lt;/i&gt;
        ///             &lt;/div&gt;
        ///             &lt;div class="prompt-content"&gt;
        ///                 &lt;p&gt;&lt;b&gt;You:&lt;/b&gt; @context.Value&lt;/p&gt;
        ///             &lt;/div&gt;
        ///         &lt;/div&gt;;
        /// }
        /// </code>
        /// <code>
        /// &lt;AssistView PromptItemTemplate="@promptItemTemplate"/&gt;
        /// 
        /// @code {
        ///     RenderFragment&lt;PromptItemTemplateContext&gt; promptItemTemplate = (context) =&gt; 
        ///         @&lt;div class="custom-prompt-item"&gt;
        ///             &lt;div class="prompt-avatar"&gt;
        ///                 &lt;i class="fa-solid fa-user"&gt;&lt;/i&gt;
        ///             &lt;/div&gt;
        ///             &lt;div class="prompt-content"&gt;
        ///                 @if (context.Type == PromptItemType.Value) 
        ///                 {
        ///                     &lt;p&gt;&lt;b&gt;You:&lt;/b&gt; @context.Value&lt;/p&gt;
        ///                 } 
        ///             &lt;/div&gt;
        ///         &lt;/div&gt;;
        /// }
        /// </code>
        /// <code>
        /// &lt;AssistView PromptItemTemplate="@promptItemTemplate"/&gt;
        /// 
        /// @code {
        ///     RenderFragment&lt;PromptItemTemplateContext&gt; promptItemTemplate = (context) =&gt; 
        ///         @&lt;div class="custom-prompt-item"&gt;
        ///             &lt;div class="prompt-avatar"&gt;
        ///                 &lt;i class="fa-solid fa-user"&gt;&lt;/i&gt;
        ///             &lt;/div&gt;
        ///             &lt;div class="prompt-content"&gt;
        ///                 @if (context.Type == PromptItemType.Value) 
        ///                 {
        ///                     &lt;p&gt;&lt;b&gt;You:&lt;/b&gt; @context.Value&lt;/p&gt;
        ///                 } 
        ///                 else if (context.Type == PromptItemType.Attachments) 
        ///                 {
        ///                     &lt;p&gt;&lt;b&gt;Attachments:&lt;/b&gt;&lt;/p&gt;
        ///                     &lt;ul&gt;
        ///                         @foreach (var attachment in context.Attachments) 
        ///                         {
        ///                             &lt;li&gt;@attachment.FileName file is uploaded and ready to share.&lt;/li&gt;
        ///                         }
        ///                     &lt;/ul&gt;
        ///                 }
        ///             &lt;/div&gt;
        ///         &lt;/div&gt;;
        /// }
        /// </code>
        /// </example>
        [Parameter]
        public RenderFragment<PromptItemTemplateContext>? PromptItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the template used for rendering response items.
        /// This allows customizing how each response is displayed, including branding or status information.
        /// </summary>
        /// <remarks>
        /// If not set, the component will use its default rendering logic for response items.
        /// </remarks>
        /// <example>
        /// <para>The response item template can contain any Razor expression, including <c>@if</c> statements for conditional logic:</para>
        /// <code>
        /// &lt;AssistView ResponseItemTemplate="@responseItemTemplate"/&gt;
        /// 
        /// @code {
        ///     RenderFragment&lt;ResponseItemTemplateContext&gt; responseItemTemplate = context =&gt;
        ///     {
        ///         string message = string.Empty;
        ///         if (context.Prompt == "message 1") 
        ///         {
        ///             message = "Response to Message 1";
        ///         } 
        ///         else if (context.Prompt == "message 2") 
        ///         {
        ///             message = "Response to Message 2";
        ///         } 
        ///         else if (context.Prompt == "message 3") 
        ///         {
        ///             message = "Response to Message 3";
        ///         } 
        ///         else 
        ///         {
        ///             message = "Default message";
        ///         }
        ///         return
        ///             @&lt;div class="custom-response-item"&gt;
        ///                 &lt;div class="response-avatar"&gt;
        ///                     &lt;img src="path/to/bot-avatar.svg" alt="BotProfile" /&gt;
        ///                 &lt;/div&gt;
        ///                 &lt;div class="response-content"&gt;
        ///                     &lt;p&gt;&lt;b&gt;Bot:&lt;/b&gt; @message&lt;/p&gt;
        ///                 &lt;/div&gt;
        ///             &lt;/div&gt;;
        ///     }
        /// }
        /// </code>
        /// <code>
        /// &lt;AssistView ResponseItemTemplate="@responseItemTemplate"/&gt;
        /// 
        /// @code {
        ///     RenderFragment&lt;ResponseItemTemplateContext&gt; responseItemTemplate = context =&gt;
        ///     {
        ///         string message = string.Empty;
        ///         if (context.Prompt == "message 1") 
        ///         {
        ///             message = "Response to Message 1";
        ///         } 
        ///         else if (context.Prompt == "message 2") 
        ///         {
        ///             message = "Response to Message 2";
        ///         } 
        ///         else if (context.Prompt == "message 3") 
        ///         {
        ///             message = "Response to Message 3";
        ///         } 
        ///         else 
        ///         {
        ///             message = "Default message";
        ///         }
        ///         return
        ///             @&lt;div class="custom-response-item"&gt;
        ///                 &lt;div class="response-avatar"&gt;
        ///                     &lt;img src="path/to/bot-avatar.svg" alt="BotProfile" /&gt;
        ///                 &lt;/div&gt;
        ///                 &lt;div class="response-content"&gt;
        ///                     @if (context.Status == "Completed") 
        ///                     {
        ///                         &lt;p&gt;&lt;b&gt;Bot:&lt;/b&gt; @message&lt;/p&gt;
        ///                     } 
        ///                     else if (context.Status == "Failed") 
        ///                     {
        ///                         &lt;p&gt;&lt;b&gt;Bot:&lt;/b&gt; Failed to generate response.&lt;/p&gt;
        ///                     }
        ///                 &lt;/div&gt;
        ///             &lt;/div&gt;;
        ///     }
        /// }
        /// </code>
        /// </example>
        [Parameter]
        public RenderFragment<ResponseItemTemplateContext>? ResponseItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets a render fragment that defines the template for rendering individual prompt suggestions in the AssistView.
        /// </summary>
        /// <example>
        /// <para>The prompt suggestion item template can contain any Razor expression, including <c>@if</c> statements for conditional logic:</para>
        /// <code>
        /// &lt;AssistView PromptSuggestionItemTemplate="@promptSuggestionItemTemplate"/&gt;
        /// 
        /// @code {
        ///     RenderFragment&lt;PromptSuggestionItemTemplateContext&gt; promptSuggestionItemTemplate = context =&gt;
        ///         @&lt;span&gt;&lt;b&gt;@context.value&lt;/b&gt;&lt;/span&gt;;
        /// }
        /// </code>
        /// <code>
        /// &lt;AssistView PromptSuggestionItemTemplate="@promptSuggestionItemTemplate"/&gt;
        /// 
        /// @code {
        ///     RenderFragment&lt;PromptSuggestionItemTemplateContext&gt; promptSuggestionItemTemplate = context =&gt;
        ///         @&lt;span&gt;
        ///             @if (context.RequestRenderingType == RenderingType.Adding)
        ///             {
        ///                 &lt;b&gt;New suggestions are here.&lt;/b&gt;
        ///             }
        ///             else if(context.RequestRenderingType == RenderingType.Regenerating)
        ///             {
        ///                 &lt;b&gt;Loading fresh suggestions...&lt;/b&gt;
        ///             }
        ///             else
        ///             {
        ///                 &lt;b&gt;@context.value&lt;/b&gt;
        ///             }
        ///         &lt;/span&gt;;
        /// }
        /// </code>
        /// <code>
        /// &lt;AssistView PromptSuggestionItemTemplate="@promptSuggestionItemTemplate"/&gt;
        /// 
        /// @code {
        ///     RenderFragment&lt;PromptSuggestionItemTemplateContext&gt; promptSuggestionItemTemplate = context =&gt;
        ///     {
        ///         string icon = "";
        ///         if (context.value == "Suggestion one") icon = "bi bi-briefcase";
        ///         else if (context.value == "Suggestion two") icon = "bi bi-palette";
        ///         else if (context.value == "Suggestion three") icon = "bi bi-globe2";
        ///     return
        ///         @&lt;span&gt;
        ///             @if (context.RequestRenderingType == RenderingType.Adding || context.RequestRenderingType == RenderingType.Regenerating)
        ///             {
        ///                 if (context.RequestRenderingType == RenderingType.Adding)
        ///                 {
        ///                     &lt;b&gt;New suggestions are here.&lt;/b&gt;
        ///                 }
        ///                 else if (context.RequestRenderingType == RenderingType.Regenerating)
        ///                 {
        ///                     &lt;b&gt;Loading fresh suggestions...&lt;/b&gt;
        ///                 }
        ///                 else
        ///                 {
        ///                     &lt;b&gt;@context.value&lt;/b&gt;
        ///                 }
        ///             }
        ///             else
        ///             {
        ///                 &lt;i class="@icon"&gt;&lt;/i&gt;
        ///                 &lt;b&gt;@context.value&lt;/b&gt;
        ///             }
        ///         &lt;/span&gt;;
        ///     }
        /// }
        /// </code>
        /// </example>
        [Parameter]
        public RenderFragment<PromptSuggestionItemTemplateContext>? PromptSuggestionItemTemplate { get; set; }

        /// <summary>
        /// Gets or sets the template used for rendering the assistive view in the application.
        /// </summary>
        /// <remarks>
        /// The footer template allows customization of the appearance and content of the assistive view. 
        /// If no footer template is specified, a default template is used. 
        /// This property can be set with a custom <see cref="RenderFragment"/> to provide personalized branding or feedback messages.
        /// </remarks>
        [Parameter]
        public RenderFragment? FooterTemplate { get; set; }

        /// <summary>
        /// Gets or sets the template used to render the conversation view in the AI Assist section.
        /// </summary>
        /// <remarks>
        /// The conversation template provides a customizable UI for rendering the banner, response items, prompt items, and prompt suggestions. If not specified,
        /// the component uses its default conversation layout.
        /// </remarks>
        [Parameter]
        public RenderFragment? ViewTemplate { get; set; }

        /// <summary>
        /// Gets or sets the header text displayed for the AI Assist view.
        /// </summary>
        /// <remarks>
        /// The default value is "AI Assist". This property can be set to customize the title shown in the view's header.
        /// </remarks>
        [Parameter]
        public string Header { get; set; } = "AI Assist";

        /// <summary>
        /// Gets or sets the CSS classes applied used to render an icon inside the component.
        /// </summary>
        /// <remarks>
        /// This property is typically used to apply styles for the icon. Multiple classes can be provided,
        /// separated by spaces, to customize the icon's appearance. If no icon class is specified, the default icon
        /// provided by the component is used. To override the rendered tag or add additional icon classes, include the
        /// relevant classes in the IconCss value.
        /// </remarks>
        [Parameter]
        public string IconCss { get; set; } = string.Empty;

        /// <summary>
        /// Registers this view with the enclosing SfAIAssistView once, on first initialization.
        /// Parameter changes after that are not pushed to the parent from here, so a view whose
        /// properties change later keeps the settings captured at registration.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The base initialization runs first so that the component is fully set up before the
            // parent reads its properties.
            await base.OnInitializedAsync().ConfigureAwait(true);
            // BaseParent is null when this view is rendered outside an SfAIAssistView; in that
            // case nothing is registered and the view only cascades itself.
            if (BaseParent != null)
            {
                // ConfigureAwait(true) keeps the continuation on the renderer's synchronization
                // context, which Blazor components need for any later state or render calls.
                await BaseParent.UpdateViewProperties(this).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Clears the cascaded references and the child content so that a disposed view no longer
        /// holds on to its parent components or the markup delegate.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The base class is disposed before the references are cleared.
            base.Dispose(disposing);
            // The references are cleared only on an explicit dispose, not when the call comes from
            // a finalizer path.
            if (disposing)
            {
                Parent = null;
                BaseParent = null;
                ChildContent = null;
            }
        }

        /// <summary>
        /// Renders nothing of its own. It wraps ChildContent in a CascadingValue of this instance
        /// so nested template or toolbar parts can find their enclosing view.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The child fragment is wrapped in a new delegate so that ChildContent is read each
            // time the cascade renders, not once when the tree is built. Sequence numbers 0 to 3
            // are fixed literals, so the renderer can diff this tree between renders.
            RenderFragment content = childBuilder => childBuilder.AddContent(3, ChildContent);
            // The cascade is typed as AssistView, so only descendants declaring a cascading
            // parameter of this type receive it.
            builder.OpenComponent<CascadingValue<AssistView>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
        }
    }
}
