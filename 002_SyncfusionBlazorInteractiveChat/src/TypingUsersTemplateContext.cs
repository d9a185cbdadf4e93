using System.Collections.Generic;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Represents the context for displaying users who are currently typing in the chat template.
    /// </summary>
    public class TypingUsersTemplateContext
    {
        /// <summary>
        /// Gets or sets the list of users who are currently typing.
        /// </summary>
        public List<UserModel>? Users { get; set; }
    }
}
