using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;
using System.Linq;
using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Pages;

/// <summary>
/// Same three-state filter logic as the compact bar, rendered with per-item wrappers and a separate
/// control row.
/// </summary>
public class FilterComponentUniversalOrAnd_tiny4 : ComponentBase
{
	// Parametry
	[Parameter]
	public List<IObjectFilter> UniversalItems { get; set; } // Položky pro filtrování

	[Parameter]
	public EventCallback<FilterResult> OnFilterChanged { get; set; } // Callback při změně filtru

	[Parameter]
	public int MaxItems { get; set; } = 10; // Maximální počet zobrazených položek

	[Parameter]
	public short OrGroup { get; set; } // Skupina pro logické OR celek

	// Pole pro uchování stavů filtrů
	private Dictionary<short, bool?> filterStatuses = new();

	// Metoda pro nastavení výchozího stavu
	protected override void OnInitialized()
	{
		short index = 0;
		foreach (var item in UniversalItems)
		{
			// Items present at initialization get a state here; a BitPosition added later gets
			// its state in OnParametersSet.
			filterStatuses[item.BitPosition] = null; // Inicializace na "nevybráno"
			index++;
		}
	}

	protected override void OnParametersSet()
	{
		foreach (var item in UniversalItems)
		{
			filterStatuses.TryAdd(item.BitPosition, null);
		}
	}

	// Metoda pro přepínání stavu filtru při kliknutí
	private void ToggleFilter(short bitPosition)
	{
		// Clicking advances null -> true -> false -> null; for example, an included item becomes
		// excluded on the next click.
		if (filterStatuses[bitPosition] == true)
		{
			filterStatuses[bitPosition] = false; // Pokud je true, přepnout na false
		}
		else if (filterStatuses[bitPosition] == false)
		{
			filterStatuses[bitPosition] = null;  // Pokud je false, přepnout na null
		}
		else
		{
			filterStatuses[bitPosition] = true;  // Pokud je null, přepnout na true
		}

		// The parent is notified after each toggle with the complete current state.
		UpdateFilters();
	}

	// Metoda pro reset filtrů
	private void ResetFilters()
	{
		// ToList snapshots the keys so values can be reassigned during the loop.
		foreach (var key in filterStatuses.Keys.ToList())
		{
			filterStatuses[key] = null; // Nastavení všech filtrů na null
		}

		UpdateFilters();  // Provést aktualizaci filtrů
	}

	// Aktualizace filtrů
	private void UpdateFilters()
	{
		FilterResult res = new FilterResult();

		// Inicializace skupiny OR, pokud ještě neexistuje
		if (!res.OrFilters.ContainsKey(OrGroup))
		{
			// The group list exists even when empty, so an all-neutral state sends an empty OR
			// list for OrGroup.
			res.OrFilters[OrGroup] = new List<short>();
		}

		// Iterace přes všechny filtrovací položky
		foreach (var filter in filterStatuses)
		{
			if (filter.Value == true)  // Pokud je true, přidáme do OrFilters pro aktuální skupinu OrGroup
			{
				res.OrFilters[OrGroup].Add(filter.Key);
				// Included items stay null in AndFilters; only false there marks an exclusion.
				res.AndFilters[filter.Key] = null; // V tripletu back zůstává null
			}
			else if (filter.Value == false)  // Pokud je false, přidáme do AndFilters a přepíšeme:
			{
				res.AndFilters[filter.Key] = false;
			}
			else
			{
				res.AndFilters[filter.Key] = null;  // V tripletu back zůstává null
			}
		}

		// Odeslání výsledků
		OnFilterChanged.InvokeAsync(res);  // Posíláme aktualizované filtry
	}

	// Funkce pro získání třídy tlačítka podle stavu filtru
	private string GetButtonClass(short bitPosition)
	{
		return filterStatuses[bitPosition] == true ? "btn btn-success" :
			   filterStatuses[bitPosition] == false ? "btn btn-danger" :
			   "btn btn-secondary"; // Pokud je null, bude šedé
	}

	// Přidání proměnné pro uložení stavu zobrazení nebo skrytí ostatních položek
	private bool showAllItems = false;

	// Metoda pro přepnutí mezi zobrazením nebo skrytím ostatních položek
	private void ToggleShowAllItems()
	{
		showAllItems = !showAllItems;
	}

	// Vykreslení komponenty
	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "div");
		builder.AddAttribute(1, "class", "_selection_container");

		builder.OpenElement(2, "div");
		builder.AddAttribute(3, "class", "filter-buttons");

		// Items are re-sorted on every render; the order follows FilterName, not BitPosition.
		var sortedItems = UniversalItems.OrderBy(item => item.FilterName).ToList();
		int shownCount = 0;
		foreach (var item in sortedItems)
		{
			// When collapsed, at most MaxItems buttons render; a MaxItems of 0 or less shows none
			// until expanded.
			if (shownCount >= MaxItems && !showAllItems)
			{
				break;
			}

			builder.OpenElement(4, "div");
			builder.AddAttribute(5, "class", "filter-item");
			builder.OpenElement(6, "button");
			builder.AddAttribute(7, "class", GetButtonClass(item.BitPosition) + " filter-btn");
			// The lambda captures this loop's item, so each button toggles its own BitPosition.
			builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleFilter(item.BitPosition)));
			builder.AddContent(9, item.FilterName);
			builder.CloseElement();
			builder.CloseElement();
			shownCount++;
		}

		builder.CloseElement();
		builder.AddMarkupContent(10, "\r\n\r\n    ");

		builder.OpenElement(11, "div");
		builder.AddAttribute(12, "class", "filter-controls");

		builder.OpenElement(13, "button");
		builder.AddAttribute(14, "class", "btn btn-primary control-btn");
		builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilters));
		builder.AddContent(16, "Reset All");
		builder.CloseElement();

		// Show More appears only when items exceed MaxItems; with exactly MaxItems items
		// everything already fits.
		if (sortedItems.Count > MaxItems)
		{
			builder.OpenElement(17, "button");
			builder.AddAttribute(18, "class", "btn btn-info control-btn");
			builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleShowAllItems));
			builder.AddContent(20, showAllItems ? "Show Less" : "Show More");
			builder.CloseElement();
		}

		builder.CloseElement();
		builder.CloseElement();
		builder.AddMarkupContent(21, "\r\n\r\n\r\n");
		// Styles are emitted with every instance, so several bars on one page repeat the same
		// rules.
		builder.AddMarkupContent(22, "<style>\r\n    /* Kontejner pro filtry */\r\n    ._selection_container {\r\n        display: flex;\r\n        flex-direction: column;\r\n        align-items: flex-start;\r\n        padding: 10px;\r\n        border: 1px solid #ddd;\r\n        border-radius: 5px;\r\n    }\r\n\r\n    /* Filtry (tlačítka) */\r\n    .filter-buttons {\r\n        display: flex;\r\n        flex-wrap: wrap;\r\n        gap: 10px;\r\n    }\r\n\r\n    .filter-item {\r\n        margin-bottom: 10px;\r\n    }\r\n\r\n    .filter-btn {\r\n        padding: 5px 10px;\r\n        font-size: 0.85rem;\r\n        border-radius: 5px;\r\n        border: none;\r\n        cursor: pointer;\r\n    }\r\n\r\n    .btn-success {\r\n        background-color: #4CAF50;\r\n        color: white;\r\n    }\r\n\r\n    .btn-danger {\r\n        background-color: #f44336;\r\n        color: white;\r\n    }\r\n\r\n    .btn-secondary {\r\n        background-color: #f0f0f0;\r\n        color: black;\r\n    }\r\n\r\n    .btn-primary {\r\n        background-color: #007bff;\r\n        color: white;\r\n    }\r\n\r\n    .btn-info {\r\n        background-color: #17a2b8;\r\n        color: white;\r\n    }\r\n\r\n    /* Kontrolní tlačítka (Reset a Show more/less) */\r\n    .filter-controls {\r\n        margin-top: 15px;\r\n    }\r\n\r\n    .control-btn {\r\n        margin-right: 10px;\r\n        padding: 5px 15px;\r\n    }\r\n</style>");
	}
}
