using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

#nullable disable

namespace Syncfusion.Blazor.InteractiveChat
{
	/// <summary>
	/// Specifies the display mode for displaying the AI response in the interactive chat.
	/// </summary>
	public enum ResponseDisplayMode
	{
		/// <summary>
		/// Displays the AI response inline within the conversation view.
		/// This is the default behavior where responses appear as part of the chat flow.
		/// </summary>
		Inline,

		/// <summary>
		/// Displays the AI response in a popup window.
		/// This mode is useful when you want to show responses temporarily.
		/// </summary>
		Popup
	}

/// <summary>
/// Specifies the format in which the content should be saved.
/// The SaveFormat enum defines whether the content is encoded as Base64 or stored as a Blob.
/// </summary>

public enum SaveFormat
{
/// <summary>
/// Saves the content as a Blob (binary data).
/// </summary>
[EnumMember(Value = "Blob")]
Blob,

/// <summary>
/// Saves the content as a Base64-encoded string, suitable for embedding or transferring as text.
/// </summary>
[EnumMember(Value = "Base64")]
Base64,
}

/// <summary>
/// Specifies the position of the toolbar.
/// The ToolbarPosition enum defines whether the toolbar appears inline or at the bottom.
/// </summary>
public enum ToolbarPosition
{
	/// <summary>
	/// The toolbar is displayed inline within the layout.
	/// </summary>
	Inline,

	/// <summary>
	/// The toolbar is displayed at the bottom.
	/// </summary>
	Bottom
}

}
