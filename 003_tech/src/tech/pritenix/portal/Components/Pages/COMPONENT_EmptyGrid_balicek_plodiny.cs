/*
 * Holds the selected product item that decides which empty-grid message is rendered.
 */
using Microsoft.AspNetCore.Components;
using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Pages;

public partial class COMPONENT_EmptyGrid_balicek_plodiny : ComponentBase
{

    [Parameter]
    public ProductItem? SelectedItem { get; set; }


}
