using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Inputs;
using Syncfusion.Blazor.Navigations;
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.SplitButtons;

namespace Syncfusion.Blazor.InteractiveChat
{
    public partial class SfChatUI : SfBaseComponent
    {
        /// <summary>
        ///  Represents the access to a basic interaction between an     
        /// assembly and the Syncfusion ChatUI component.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.All, typeof(SfChatUI))]
        public SfChatUI() : base()
        {
            // Holds the Messages value at construction time; later assignments to Messages do not
            // update this field here.
            this.messagesCollection = this.Messages;
            // Starts empty so load-on-demand and grouping never see null before the first render.
            this.groupedMessages = new List<List<ChatMessage>>();
        }
    }
}
