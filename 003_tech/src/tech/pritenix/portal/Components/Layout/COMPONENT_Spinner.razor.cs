//PRITENIX
using PRITENIX;
using PRITENIX.DATA;
using PRITENIX.HUB;
using PRITENIX.ReturnValues;

//WELROVEL

//Microsoft
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

//Syncfusion
using Syncfusion.Blazor.Spinner;

namespace tech.pritenix.portal.Components.Layout;

/// <summary>
/// Renders fixed markup with no parameters or state: a relatively positioned div holding two
/// always-visible Syncfusion spinners.
/// </summary>
public class COMPONENT_Spinner : ComponentBase
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are literal constants so render-tree diffing can match frames between
        // renders, so keep them unique and unchanged when editing.
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "position: relative;");

        // This first spinner uses size 12 with the Bootstrap type; the second uses size 22 with
        // Bootstrap4, and both render at once inside the same wrapper.
        builder.OpenComponent<SfSpinner>(2);
        builder.AddComponentParameter(3, "Visible", true);
        builder.AddComponentParameter(4, "Size", "12");
        builder.AddComponentParameter(5, "Type", SpinnerType.Bootstrap);
        builder.CloseComponent();

        builder.OpenComponent<SfSpinner>(6);
        builder.AddComponentParameter(7, "Visible", true);
        builder.AddComponentParameter(8, "Size", "22");
        builder.AddComponentParameter(9, "Type", SpinnerType.Bootstrap4);
        builder.CloseComponent();

        builder.CloseElement();
    }
}
