/*
 * Turns two flags and a document name into the eyebrow, title, description, hint, icon and
 * optional action for COMPONENT_EmptyGrid. In every property NoCompanySelected is checked first,
 * so it overrides HasSearch. This gives three states: no customer, search with no results, and
 * plain empty list.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace tech.pritenix.portal.Components.Pages;

public class COMPONENT_DocumentsEmptyState : ComponentBase
{
    [Parameter]
    [EditorRequired]
    public string DocumentName { get; set; } = string.Empty;

    [Parameter]
    public bool NoCompanySelected { get; set; }

    [Parameter]
    public bool HasSearch { get; set; }

    [Parameter]
    public EventCallback OnClearSearch { get; set; }

    /// <summary>
    /// For example, NoCompanySelected false and HasSearch true gives "Výsledek hledání".
    /// </summary>
    private string EmptyStateEyebrow =>
        NoCompanySelected
            ? "Doklady zákazníka"
            : HasSearch
                ? "Výsledek hledání"
                : "Přehled dokladů";

    /// <summary>
    /// DocumentName is inserted as given. With the empty default, the sentence is left with a
    /// double space.
    /// </summary>
    private string EmptyStateTitle =>
        NoCompanySelected
            ? "Nejprve zvolte zákazníka"
            : HasSearch
                ? $"Žádné {DocumentName} neodpovídají hledání"
                : $"Nejsou k dispozici žádné {DocumentName}";

    private string EmptyStateDescription =>
        NoCompanySelected
            ? $"Po výběru zákazníka se zde zobrazí jeho {DocumentName}."
            : HasSearch
                ? "Pro zadaný výraz jsme v aktuálních dokladech nenašli žádný odpovídající záznam."
                : $"Jakmile budou {DocumentName} k dispozici, zobrazí se na tomto místě.";

    /// <summary>
    /// The hint is null in the plain empty state, and the grid skips a blank hint.
    /// </summary>
    private string? EmptyStateHint =>
        NoCompanySelected
            ? "Zákazníka můžete vybrat v přehledu zákazníků."
            : HasSearch
                ? "Zkuste hledaný výraz zkrátit nebo vyhledávání zrušit."
                : null;

    private string EmptyStateIcon =>
        NoCompanySelected
            ? "fas fa-user-slash"
            : HasSearch
                ? "fas fa-search"
                : "far fa-folder-open";

    /// <summary>
    /// The text is set only while searching with a customer chosen. A null value keeps the grid
    /// from drawing a button, because its HasAction needs non-blank text.
    /// </summary>
    private string? ActionText =>
        HasSearch && !NoCompanySelected
            ? "Zrušit hledání"
            : null;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<COMPONENT_EmptyGrid>(0);
        builder.AddComponentParameter(1, nameof(COMPONENT_EmptyGrid.Eyebrow), EmptyStateEyebrow);
        builder.AddComponentParameter(2, nameof(COMPONENT_EmptyGrid.Title), EmptyStateTitle);
        builder.AddComponentParameter(3, nameof(COMPONENT_EmptyGrid.Description), EmptyStateDescription);
        builder.AddComponentParameter(4, nameof(COMPONENT_EmptyGrid.Hint), EmptyStateHint);
        builder.AddComponentParameter(5, nameof(COMPONENT_EmptyGrid.IconCssClass), EmptyStateIcon);
        // Overrides the grid's default heading level of 3.
        builder.AddComponentParameter(6, nameof(COMPONENT_EmptyGrid.HeadingLevel), 2);
        builder.AddComponentParameter(7, nameof(COMPONENT_EmptyGrid.ActionText), ActionText);
        // This is always passed, but it is drawn only when the action button exists.
        builder.AddComponentParameter(8, nameof(COMPONENT_EmptyGrid.ActionIconCssClass), "fas fa-times");
        builder.AddComponentParameter(9, nameof(COMPONENT_EmptyGrid.OnAction), EventCallback.Factory.Create(this, OnClearSearch));
        builder.CloseComponent();
    }
}
