namespace PRITENIX.AI.Models;

public class WelrovelAiConversationTurn
{
	/// <summary>
	/// Both properties start as empty strings, never null.
	/// </summary>
	public string Role { get; set; } = string.Empty;
	public string Content { get; set; } = string.Empty;
}
