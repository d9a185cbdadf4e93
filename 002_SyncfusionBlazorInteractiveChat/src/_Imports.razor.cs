/*
 * Holds an _Imports class whose Execute method has an empty body and does nothing; the using
 * directives above it bring the chat, input, popup, navigation and interop namespaces into this
 * file.
 */
using Syncfusion.Blazor.Popups;
using Syncfusion.Blazor.Buttons;
using Syncfusion.Blazor.InteractiveChat.Internal;
using Syncfusion.Blazor.Inputs;
using Microsoft.AspNetCore.Components.Web;
using Syncfusion.Blazor.Navigations;
using System.Timers;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using System.Text.Json;
using Syncfusion.Blazor.DropDowns;
using Syncfusion.Blazor.SplitButtons;
using Syncfusion.Blazor;
using Syncfusion.Blazor.Spinner;

namespace Syncfusion.Blazor.InteractiveChat
{
	public class _Imports
	{
        protected void Execute()
        {
        }
    }
}
