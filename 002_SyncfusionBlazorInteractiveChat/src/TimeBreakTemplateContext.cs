using System;

namespace Syncfusion.Blazor.InteractiveChat
{
    /// <summary>
    /// Provides context information for time-related templates within the application.
    /// </summary>
    public class TimeBreakTemplateContext
    {
        /// <summary>
        /// Gets or sets the date and time of the current message.
        /// </summary>
        public DateTime? MessageDate { get; set; }
    }
}
