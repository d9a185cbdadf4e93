/*
 * Renders one file attached to a chat message in one of three forms, chosen from its MIME type: an
 * inline image for "image/" types, a video element with a play icon for "video/" types, and
 * otherwise a card showing a file-type icon, the file name and a readable size. The chat component
 * arrives as a cascading parameter and is used only to draw the file-type icon. The component also
 * cascades itself to its child content. ChatMessageGroup creates one instance for each message
 * that has an attached file.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Syncfusion.Blazor.Inputs;
using System.ComponentModel;
using Microsoft.AspNetCore.Components.Web;
using System;


namespace Syncfusion.Blazor.InteractiveChat.Internal
{
    /// <summary>
    /// Renders a file or image attachment inside an interactive chat message.
    /// </summary>
   
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class Attachment : SfBaseComponent
    {
        /// <summary>
        /// Null when the component is rendered outside a chat; the file card then shows an empty
        /// icon instead of failing.
        /// </summary>
        [CascadingParameter]
        internal SfChatUI Parent { get; set; }

        /// <summary>
        /// Gets or sets the file-info model for the attachment.
        /// </summary>
        
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public FileInfo FileAttachment { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the message was sent by the current user.
        /// </summary>
        
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsCurrentUser { get; set; }

        /// <summary>
        /// Gets the current upload progress state of the attachment.
        /// </summary>
        
        [Parameter]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public string ProgressState { get; set; }

        /// <summary>
        /// Gets or sets the string localizer for resource string localization.
        /// </summary>

        [Inject]
        internal ISyncfusionStringLocalizer Localizer { get; set; }

        /// <summary>
        /// Case-sensitive ordinal prefix test, so "image/png" matches but "Image/png" does not;
        /// false when no file is set. It is checked before IsVideoFile, so the image branch is
        /// decided first.
        /// </summary>
        internal bool IsImageFile()
        {
            return FileAttachment != null && FileAttachment.MimeContentType.StartsWith("image/", StringComparison.Ordinal);
        }

        internal bool IsVideoFile()
        {
            return FileAttachment != null && FileAttachment.MimeContentType.StartsWith("video/", StringComparison.Ordinal);
        }

        /// <summary>
        /// Converts bytes to KB and divides again into MB once the value reaches 1024 KB,
        /// formatting two decimals in the current culture. Example: 1536 gives 1.5, shown as "1.50
        /// KB"; 3145728 gives 3072 KB, so it divides again and returns "3.00 MB". There is no unit
        /// above MB, and zero returns "0.00 KB".
        /// </summary>
        internal static string GetFileSize(double fileSize)
        {
            double num = fileSize / 1024;
            string decimalValue;
            if (num < 1024)
            {
                decimalValue = $"{num:F2} KB";
            }
            else
            {
                double num2 = num / 1024;
                decimalValue = $"{num2:F2} MB";
            }

            return decimalValue;
        }

        /// <summary>
        /// Delegates to the parent chat's shared helper, which picks the icon from the file name;
        /// returns empty markup when there is no parent.
        /// </summary>
        private MarkupString RenderFileTypeSvg(string fileName)
        {
            if (Parent != null)
            {
                return Parent.interactiveChatBase.RenderFileTypeSvg(fileName);
            }
            return new MarkupString(string.Empty);
        }


        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            // Wraps the output in a fixed cascading value of this instance, so descendants can
            // read it without subscribing to changes.
            __builder.OpenComponent<CascadingValue<Attachment>>(0);
            __builder.AddAttribute(1, "Value", this);
            __builder.AddAttribute(2, "IsFixed", true);
            __builder.AddAttribute(3, "ChildContent", (RenderFragment)((__builder2) => {
                // Renders nothing at all without a file; otherwise the image test wins over the
                // video test, and anything else falls through to the generic file card.
                if (FileAttachment != null)
                {
                    if (IsImageFile())
                    {
                        __builder2.OpenElement(4, "div");
                        __builder2.AddAttribute(5, "class", "e-image-wrapper");
                        __builder2.OpenElement(6, "img");
                        __builder2.AddAttribute(7, "class", "e-image");
                        __builder2.AddAttribute(8, "src", FileAttachment.FileSource);
                        __builder2.AddAttribute(9, "alt", FileAttachment.Name);
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                    }
                    else if (IsVideoFile())
                    {
                        __builder2.OpenElement(10, "div");
                        __builder2.AddAttribute(11, "class", "e-video-wrapper");
                        __builder2.OpenElement(12, "video");
                        __builder2.AddAttribute(13, "class", "e-video");
                        // Picture-in-picture is turned off, playback stays inline, and the browser
                        // is asked to preload only metadata.
                        __builder2.AddAttribute(14, "disablepictureinpicture", "true");
                        __builder2.AddAttribute(15, "playsinline", "true");
                        __builder2.AddAttribute(16, "preload", "metadata");
                        __builder2.AddAttribute(17, "title", FileAttachment.Name);
                        __builder2.OpenElement(18, "source");
                        __builder2.AddAttribute(19, "src", FileAttachment.FileSource);
                        __builder2.AddAttribute(20, "type", FileAttachment.MimeContentType);
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(21, "\r\n                ");
                        // The play icon sits beside the video element inside the same wrapper, not
                        // as one of the video's own controls.
                        __builder2.AddMarkupContent(22, "<div class=\"e-play-icon-wrapper\"><span class=\"e-chat-video-play e-icons\" title=\"Play\"></span></div>");
                        __builder2.CloseElement();
                    }
                    else
                    {
                        __builder2.OpenElement(23, "div");
                        __builder2.AddAttribute(24, "class", "e-file-wrapper");
                        __builder2.OpenElement(25, "div");
                        __builder2.AddAttribute(26, "class", "e-chat-file-icon-svg");
                        // Icon markup comes from RenderFileTypeSvg as a MarkupString, so it is
                        // inserted as raw markup rather than encoded text.
                        __builder2.AddContent(27, RenderFileTypeSvg(FileAttachment.Name));
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(28, "\r\n                ");
                        __builder2.OpenElement(29, "div");
                        __builder2.AddAttribute(30, "class", "e-chat-file-details");
                        __builder2.OpenElement(31, "div");
                        __builder2.AddAttribute(32, "class", "e-chat-file-name");
                        __builder2.AddAttribute(33, "title", FileAttachment.Name);
                        __builder2.AddContent(34, FileAttachment.Name);
                        __builder2.CloseElement();
                        __builder2.AddMarkupContent(35, "\r\n                    ");
                        __builder2.OpenElement(36, "div");
                        __builder2.AddAttribute(37, "class", "e-chat-file-size");
                        // Size is passed in bytes and formatted through GetFileSize.
                        __builder2.AddContent(38, GetFileSize(FileAttachment.Size));
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                        __builder2.CloseElement();
                    }
                }
            }));
            __builder.CloseComponent();
        }
    }
}
