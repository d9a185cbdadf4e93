/*
 * Picks one of two messages for an empty usage grid, based on whether a product item is selected,
 * and renders the shared COMPONENT_EmptyGrid in compact mode with that message. With no selection
 * it asks the user to choose an item from the list and adds a hint. With a selection it says the
 * item has no matching usage records, and it passes no hint.
 */
using Microsoft.AspNetCore.Components.Rendering;

namespace tech.pritenix.portal.Components.Pages;

public partial class COMPONENT_EmptyGrid_balicek_plodiny
{
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        if (SelectedItem is null)
        {
            builder.OpenComponent<COMPONENT_EmptyGrid>(0);
            builder.AddComponentParameter(1, "Compact", true);
            builder.AddComponentParameter(2, "Eyebrow", "Obsah balíčku");
            builder.AddComponentParameter(3, "Title", "Nejprve zvolte komponentu");
            builder.AddComponentParameter(4, "Description", "Vyberte přípravek ze seznamu balíčku. Související plodiny a informace o použití se načtou automaticky.");
            builder.AddComponentParameter(5, "Hint", "Klikněte na řádek přípravku v horním přehledu.");
            builder.AddComponentParameter(6, "IconCssClass", "fas fa-hand-pointer");
            builder.CloseComponent();
        }
        else
        {
            // Sequence numbers 7 to 12 differ from the first branch, so the render diff treats the
            // two branches as separate frames when SelectedItem switches between null and a value.
            builder.OpenComponent<COMPONENT_EmptyGrid>(7);
            builder.AddComponentParameter(8, "Compact", true);
            builder.AddComponentParameter(9, "Eyebrow", "Použití přípravku");
            builder.AddComponentParameter(10, "Title", "K této komponentě nejsou evidována použití");
            builder.AddComponentParameter(11, "Description", "Vybraný přípravek je načtený správně, ale v aktuálních datech nemá žádné odpovídající záznamy použití.");
            builder.AddComponentParameter(12, "IconCssClass", "fas fa-seedling");
            builder.CloseComponent();
        }
    }
}
