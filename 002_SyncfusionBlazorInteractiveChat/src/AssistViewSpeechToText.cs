#nullable enable

using System.ComponentModel;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the AssistViewSpeechToText.
    /// </summary>
    public class AssistViewSpeechToText : SfOwningComponentBase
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
        /// Gets or sets a value indicating whether to enable speech recognition.
        /// </summary>
        /// <remarks>
        /// Configure this option as "true" to activate voice recognition. Notably, browser support varies;
        /// currently available, for instance, in both Chrome and Safari. A detailed browser support matrix can be found on Mozilla Developer's Network (MDN) SpeechRecognition page:
        /// [MDN SpeechRecognition](https://developer.mozilla.org/en-US/docs/Web/API/SpeechRecognition#browser_compatibility).
        /// </remarks>
        [Parameter]
        public bool Enable { get; set; }

        /// <summary>
        /// Gets or sets the current listening state of speech to text.
        /// </summary>
        /// <remarks>
        /// This property can be used for our custom integration using speech recognition API.
        /// </remarks>
        [Parameter]
        public SpeechToTextState ListeningState { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to allow interim results in speech recognition.
        /// </summary>
        /// <remarks>
        /// When <c>true</c>, interim results are enabled, allowing the speech recognition to return provisional
        /// transcriptions while the user is still speaking.This can provide immediate feedback before the final result
        /// is produced.
        /// </remarks>
        /// <value>Default value is <c>true</c>.</value>
        [Parameter]
        public bool AllowInterimResults { get; set; } = true;

        /// <summary>
        /// Gets or sets the language used for recognition.
        /// </summary>
        /// <value>Default value is <c>en-US</c>.</value>
        [Parameter]
        public string Language { get; set; } = "en-US";

        /// <summary>
        /// Gets or sets the CSS class names applied to the root element of the Text Box Speech to Text component.
        /// </summary>
        /// <remarks>Use this property to customize the appearance or layout of the component by specifying one or
        /// more CSS classes. Multiple class names should be separated by spaces, following standard CSS conventions.
        /// Multiple values can be given separated by a space.
        /// If not set, the component renders according to its default styles.</remarks>
        [Parameter]
        public string CssClass { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the recognized speech text.
        /// </summary>
        [Parameter]
        public string Transcript { get; set; } = string.Empty;

        /// <summary>
        /// Occurs when speech recognition begins successfully; argument contains interim transcript and timing.
        /// </summary>
        [Parameter]
        public EventCallback<SpeechRecognitionStartedEventArgs> RecognitionStart { get; set; }

        /// <summary>
        /// Occurs when speech recognition terminates and reports the final error state.
        /// </summary>
        [Parameter]
        public EventCallback<SpeechRecognitionStoppedEventArgs> RecognitionStop { get; set; }

        /// <summary>
        /// Occurs when the interim transcript changes during recognition.
        /// </summary>
        [Parameter]
        public EventCallback<TranscriptChangeEventArgs> TranscriptChanged { get; set; }

        /// <summary>
        /// Occurs when a recognition error occurs during speech processing.
        /// </summary>
        /// <seealso cref="RecognitionErrorType"/>
        [Parameter]
        public EventCallback<SpeechRecognitionErrorEventArgs> RecognitionError { get; set; }

        /// <summary>
        /// Lets the parent write back the listening state from the recognition process without
        /// going through parameter binding. A later parameter set from the consumer overwrites this
        /// value.
        /// </summary>
        internal void UpdateListeningState(SpeechToTextState ListeningState)
        {
            this.ListeningState = ListeningState;
        }

        /// <summary>
        /// Lets the parent store the recognized text. As with the listening state, the next
        /// parameter pass from the consumer replaces it.
        /// </summary>
        internal void UpdateTranscript(string Transcript)
        {
            this.Transcript = Transcript;
        }

        /// <summary>
        /// Registers the speech-to-text settings with the parent synchronously during
        /// initialization.
        /// </summary>
        protected override void OnInitialized()
        {
            base.OnInitialized();
            // A null parent skips registration silently.
            BaseParent?.UpdateSpeechToTextSettings(this);
        }

        /// <summary>
        /// The settings are pushed to the parent on every parameter pass, with no change check.
        /// Every property change therefore reaches the parent, including ListeningState and
        /// Transcript.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync().ConfigureAwait(true);
            if (BaseParent != null)
            {
                BaseParent.UpdateSpeechToTextSettings(this);
            }
        }

        /// <summary>
        /// Drops the parent and child content references on an explicit dispose, after the base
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
        /// Cascades this instance to nested content through a typed CascadingValue. The sequence
        /// numbers are fixed literals so the renderer can diff the tree.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            RenderFragment content = childBuilder => childBuilder.AddContent(3, ChildContent);
            builder.OpenComponent<CascadingValue<AssistViewSpeechToText>>(0);
            builder.AddAttribute(1, "Value", this);
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
        }
    }
}
