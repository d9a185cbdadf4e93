using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the component that used to deal with the response actions collection in the AI Assist View,
    /// allowing users to define individual response actions for the AI Assist View component.
    /// </summary>
    public class ResponseActions : OwningComponentBase
    {
        /// <summary>
        /// Gets or retrieves the AI Assist View responseActions parent.
        /// </summary>
        [CascadingParameter]
        internal SfInlineAIAssist? BaseParent { get; set; }

        /// <summary>
        /// Gets or sets the collection of items to be added in the SfAIAssistView. The default value is empty.
        /// <!-- {% raw %} -->
        /// <example>
        /// <code>
        /// <div id="AIAssist">
        ///   <SfInlineAIAssist>
        ///         <ResponseActions>
        ///              <ResponseItems>
        ///                 <ResponseItem IconCss="e-icons e-copy" Text="Copy"></ResponseItem>
        ///                 <ResponseItem IconCss="e-icons e-undo" Text="Undo"></ResponseItem>
        ///             </ResponseItems>
        ///         </ResponseActions>
        ///   </SfInlineAIAssist>
        /// </div>
        /// </code>
        /// </example>
        /// <!-- {% endraw %} -->
        /// </summary>
        [Parameter]
        public List<ResponseItem> Items { get; set; } = new List<ResponseItem>();

        /// <summary>
        /// Gets or sets the child content.
        /// </summary>
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public RenderFragment? ChildContent { get; set; }

        /// <summary>
        /// Gets or sets the event to be triggered when the response action is clicked.
        /// <!-- {% raw %} -->
        /// <example>
        /// <code>
        ///     <div id="output">
        ///         <SfInlineAIAssist>
        ///                 <ResponseActions ItemSelect="selected">
        ///                 </ResponseActions>
        ///         </SfInlineAIAssist>
        ///     </div>
        ///     @code {
        ///         private void selected(ResponseItemSelectEventArgs args)
        ///         {
        ///            // You can access the selected response action item using args
        ///         }
        ///     }
        /// </code>
        /// </example>
        /// <!-- {% endraw %} -->
        /// </summary>
        [Parameter]
        public EventCallback<ResponseItemSelectEventArgs> ItemSelect { get; set; }

        /// <summary>
        /// Called when the component is initialized.
        /// </summary>
        /// <returns></returns>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync().ConfigureAwait(true);
            if (this.BaseParent != null)
            {
                // Hands the whole component to the parent at first initialization so the parent
                // can read Items and ItemSelect before any reply actions are shown.
                await this.BaseParent.UpdateResponseSettings(this).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Called when the parameters are set.
        /// </summary>
        /// <returns></returns>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync().ConfigureAwait(true);
            if (this.BaseParent != null)
            {
                // Sends the settings again after every parameter update, so a changed Items list
                // or ItemSelect callback reaches the parent. On first render this runs right after
                // the call in OnInitializedAsync, so the parent receives the same instance twice.
                await this.BaseParent.UpdateResponseSettings(this).ConfigureAwait(true);
            }
        }

        /// <summary>
        /// Dispose the object.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                // Clearing the parent and child content after base disposal means later parameter
                // work cannot call back into a disposed assistant.
                this.BaseParent = null;
                this.ChildContent = null;
            }
        }

        /// <inheritdoc/>
        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Cascades this instance to its child content, so nested response-item components can
            // find the block they belong to. The sequence numbers 0 to 3 must stay fixed for the
            // renderer to diff the tree correctly.
            __builder.OpenComponent<CascadingValue<ResponseActions>>(0);
            __builder.AddAttribute(1, "Value", this);
            __builder.AddAttribute(2, "ChildContent", (RenderFragment)((__builder2) =>
            {
                __builder2.AddContent(3, ChildContent);
            }));
            __builder.CloseComponent();
        }
    }
}
