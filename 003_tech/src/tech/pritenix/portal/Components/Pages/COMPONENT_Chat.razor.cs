using Microsoft.AspNetCore.Components;

namespace tech.pritenix.portal.Components.Pages
{
    /// <summary>
    /// It has no parameters or markup of its own here, so it renders nothing.
    /// </summary>
    public class COMPONENT_Chat : ComponentBase
    {
    }
}
