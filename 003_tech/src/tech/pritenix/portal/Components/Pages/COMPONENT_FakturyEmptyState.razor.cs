/*
 * Renders the empty state of an invoice list by picking one of two child components in code rather
 * than markup. When no company is selected it hands off to COMPONENT_DocumentsEmptyState.
 * Otherwise it fills COMPONENT_EmptyGrid with a title, description, hint and icon that all switch
 * on HasActiveFilter.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace tech.pritenix.portal.Components.Pages;

public class COMPONENT_FakturyEmptyState : ComponentBase
{
    #region Parameters

    [Parameter]
    public bool HasActiveFilter { get; set; }

    [Parameter]
    public bool NoCompanySelected { get; set; }

    [Parameter]
    public EventCallback OnClearFilters { get; set; }

    #endregion Parameters

    private string EmptyStateIcon => HasActiveFilter
        ? "fas fa-search"
        : "fas fa-file-invoice-dollar";

    private string EmptyStateTitle => HasActiveFilter
        ? "Žádná faktura neodpovídá filtru"
        : "Nejsou k dispozici žádné faktury";

    private string EmptyStateDescription => HasActiveFilter
        ? "Pro zadané podmínky jsme v aktuálních dokladech nenašli žádnou odpovídající fakturu."
        : "Jakmile budou faktury k dispozici, zobrazí se na tomto místě.";

    /// <summary>
    /// Null when no filter is active, so the grid gets no hint; ActionText below follows the same
    /// rule.
    /// </summary>
    private string? EmptyStateHint => HasActiveFilter
        ? "Upravte hledaný text nebo zrušte aktivní stavový filtr."
        : null;

    private string? ActionText => HasActiveFilter
        ? "Zrušit filtry"
        : null;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // NoCompanySelected is checked first and overrides HasActiveFilter; this branch passes
        // neither the filter texts nor OnClearFilters.
        if (NoCompanySelected)
        {
            // Sequence numbers are fixed literals that are unique across both branches, because
            // the renderer diffs by sequence number.
            builder.OpenComponent<COMPONENT_DocumentsEmptyState>(0);
            builder.AddComponentParameter(1, "DocumentName", "faktury");
            builder.AddComponentParameter(2, "NoCompanySelected", true);
            builder.CloseComponent();
        }
        else
        {
            builder.OpenComponent<COMPONENT_EmptyGrid>(3);
            builder.AddComponentParameter(4, "Eyebrow", "Přehled faktur");
            builder.AddComponentParameter(5, "Title", EmptyStateTitle);
            builder.AddComponentParameter(6, "Description", EmptyStateDescription);
            builder.AddComponentParameter(7, "Hint", EmptyStateHint);
            builder.AddComponentParameter(8, "IconCssClass", EmptyStateIcon);
            builder.AddComponentParameter(9, "HeadingLevel", 2);
            builder.AddComponentParameter(10, "ActionText", ActionText);
            builder.AddComponentParameter(11, "ActionIconCssClass", "fas fa-times");
            // OnClearFilters is passed to the grid's OnAction in both filter states, even when
            // ActionText is null.
            builder.AddComponentParameter(12, "OnAction", EventCallback.Factory.Create(this, OnClearFilters));
            builder.CloseComponent();
        }
    }
}
