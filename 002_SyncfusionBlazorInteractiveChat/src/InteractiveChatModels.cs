using System.Collections.Generic;
namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents a prompt and its associated response within the chat.
    /// </summary>
    public class PromptResponse
    {
        /// <summary>
        /// Gets or sets the prompt text provided by the user.
        /// </summary>
        public string Prompt { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the response text generated for the prompt.
        /// </summary>
        public string Response { get; set; } = string.Empty;
    }

    /// <summary>
    /// Represents a prompt command item displayed in the chat's command library.
    /// </summary>
    public class CommandItem
    {
        /// <summary>
        /// Gets or sets a value indicating whether the command item is disabled.
        /// </summary>
        public bool Disabled { get; set; }

        /// <summary>
        /// Gets or sets the icon CSS class for the command item.
        /// </summary>
        public string IconCss { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the display label of the command item.
        /// </summary>
        public string Label { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the prompt text associated with the command item.
        /// </summary>
        public string Prompt { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the tooltip text for the command item.
        /// </summary>
        public string Tooltip { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the group name used to categorize command items in the menu.
        /// </summary>
        public string GroupBy { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the ID of the command item.
        /// </summary>
        public string ID { get; set; } = string.Empty;
    }

    /// <summary>
    /// Represents a response library item displayed in the chat's response content.
    /// </summary>
    public class ResponseItem
    {
        /// <summary>
        /// Gets or sets a value indicating whether the response item is disabled.
        /// </summary>
        public bool Disabled { get; set; }

        /// <summary>
        /// Gets or sets the icon CSS class for the response item.
        /// </summary>
        public string IconCss { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the display label of the response item.
        /// </summary>
        public string Label { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the tooltip text for the response item.
        /// </summary>
        public string Tooltip { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the group name used to categorize response items in the menu.
        /// </summary>
        public string GroupBy { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the ID of the response item.
        /// </summary>
        public string ID { get; set; } = string.Empty;
    }

    /// <summary>
    /// Represents the event arguments passed when the prompt is requested.
    /// </summary>
    public class PromptRequestedEventArgs
    {
        /// <summary>
        /// Gets or sets a value indicating whether the event should be cancelled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets or sets the prompt text from the user.
        /// </summary>
        public string Prompt { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the response message returned from the prompt.
        /// </summary>
        public string Response { get; set; } = string.Empty;
    }

    /// <summary>
    /// Represents the event arguments passed when a command item is selected.
    /// </summary>
    public class CommandItemSelectEventArgs
    {
        /// <summary>
        /// Gets or sets the selected command item.
        /// </summary>
        public CommandItem Command { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the event should be cancelled.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Represents the event arguments passed when a response item is selected.
    /// </summary>
    public class ResponseItemSelectEventArgs
    {
        /// <summary>
        /// Gets or sets the selected response item.
        /// </summary>
        public ResponseItem Item { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the event should be cancelled.
        /// </summary>
        public bool Cancel { get; set; }
    }

    /// <summary>
    /// Represents the event arguments passed when a toolbar item is clicked.
    /// </summary>
    public class ToolbarItemClickEventArgs
    {
        /// <summary>
        /// Gets or sets the toolbar item that was clicked.
        /// </summary>
        public InlineToolbarItem Item { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the event should be cancelled.
        /// </summary>
        public bool Cancel { get; set; }

        /// <summary>
        /// Gets or sets the mouse event arguments associated with the click event.
        /// </summary>
        public Microsoft.AspNetCore.Components.Web.MouseEventArgs Event { get; set; }
    }

    /// <summary>
    /// Represents the context for a response template in Interactive Chat.
    /// </summary>
    public class ResponseTemplateContext
    {
        /// <summary>
        /// Gets or sets the response content as a string.
        /// </summary>
        public string Response { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the response items model to render custom response item elements.
        /// </summary>
        public List<ResponseItem> ResponseItems { get; set; } = [];
    }
}
