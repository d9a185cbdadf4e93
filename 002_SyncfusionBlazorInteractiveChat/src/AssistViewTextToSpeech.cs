using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Holds the read-aloud settings for responses and pushes them to the enclosing SfAIAssistView
    /// on initialization and on every parameter change.
    /// </summary>
    public class AssistViewTextToSpeech : SfOwningComponentBase
    {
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
        /// Gets or sets the language of the text to be spoken.
        /// </summary>
        /// <value>Default value is <c>en-US</c>.</value>
        [Parameter]
        public string Language { get; set; } = "en-US";

        /// <summary>
        /// Gets or sets the pitch of the speech synthesis.
        /// </summary>
        /// <remarks>
        /// This property works only if the <see cref="Language"/> is specified.
        /// </remarks>
        /// <value>Default value is <c>1</c>.</value>
        [Parameter]
        public double SpeechPitch { get; set; } = 1;

        /// <summary>
        /// Gets or sets the rate of the speech synthesis.
        /// </summary>
        /// <value>Default value is <c>1</c>.</value>
        [Parameter]
        public double SpeechRate { get; set; } = 1;

        /// <summary>
        /// Gets or sets the volume of the speech synthesis.
        /// </summary>
        /// <value>Default value is <c>1</c>.</value>
        [Parameter]
        public double Volume { get; set; } = 1.0;

        /// <summary>
        /// Gets or sets the specific voice to be used for speech synthesis.
        /// </summary>
        [Parameter]
        public string Voice { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the input text to be spoken.
        /// </summary>
        /// <remarks>This property is used to assign the TTS value when it is not set in the AssistViewMessage model.
        /// </remarks>
        [Parameter]
        public string InputText { get; set; } = string.Empty;

        /// <summary>
        /// Registers the text-to-speech settings with the parent once, during synchronous
        /// initialization.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // A null parent, meaning the component is rendered outside an SfAIAssistView, skips
            // registration.
            BaseParent?.UpdateTextToSpeechSettings(this);
        }

        /// <summary>
        /// The settings are sent to the parent on every parameter pass without comparison, so
        /// changes to Language, SpeechPitch, SpeechRate, Volume, Voice or InputText always reach
        /// it.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync().ConfigureAwait(true);
            if (BaseParent != null)
            {
                BaseParent.UpdateTextToSpeechSettings(this);
            }
        }

        /// <summary>
        /// Clears the parent and child content references on an explicit dispose, after the base
        /// class has been disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                BaseParent = null;
                ChildContent = null;
            }
        }

        /// <summary>
        /// Cascades this instance to nested content. The sequence numbers are fixed literals so the
        /// renderer can diff the tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderFragment content = childBuilder => childBuilder.AddContent(3, ChildContent);
            builder.OpenComponent<CascadingValue<AssistViewTextToSpeech>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
        }
    }
}
