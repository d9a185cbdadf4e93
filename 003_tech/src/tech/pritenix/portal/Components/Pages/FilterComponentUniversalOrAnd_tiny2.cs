using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Collections.Generic;
using System.Linq;
using PRITENIX.DATA;

namespace tech.pritenix.portal.Components.Pages;

/// <summary>
/// Compact filter bar: each item cycles neutral, include, exclude; included items form one OR group
/// under OrGroup, excluded items are sent as false in AndFilters.
/// </summary>
public class FilterComponentUniversalOrAnd_tiny2 : ComponentBase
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
			// Keys are BitPosition, so two items sharing a BitPosition share one state and one
			// button colour.
			filterStatuses[item.BitPosition] = null; // Inicializace na "nevybráno"
			index++;
		}
	}

	// A BitPosition added by a later item list gets its state here.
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
		// Cycle order is null -> true -> false -> null, so three clicks return an item to neutral.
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

		// Every click sends a freshly built result, so the parent always gets the full state, not
		// a delta.
		UpdateFilters();
	}

	// Metoda pro reset filtrů
	private void ResetFilters()
	{
		// Keys are copied to a list first because writing to the dictionary while enumerating its
		// live key collection would throw.
		foreach (var key in filterStatuses.Keys.ToList())
		{
			filterStatuses[key] = null; // Nastavení všech filtrů na null
		}

		UpdateFilters();  // Provést aktualizaci filtrů
	}

	// Aktualizace filtrů
	private void UpdateFilters()
	{
		// A new result per call means nothing from the previous send carries over.
		FilterResult res = new FilterResult();

		// Inicializace skupiny OR, pokud ještě neexistuje
		if (!res.OrFilters.ContainsKey(OrGroup))
		{
			// The OR group is always present, empty when nothing is included, so the parent can
			// index it without a check.
			res.OrFilters[OrGroup] = new List<short>();
		}

		// Iterace přes všechny filtrovací položky
		foreach (var filter in filterStatuses)
		{
			if (filter.Value == true)  // Pokud je true, přidáme do OrFilters pro aktuální skupinu OrGroup
			{
				res.OrFilters[OrGroup].Add(filter.Key);
				// Every key gets an AndFilters entry; only excluded items carry false, the rest
				// null.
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

		// Sorting by FilterName only affects display order; state stays keyed by BitPosition.
		var sortedItems = UniversalItems.OrderBy(item => item.FilterName).ToList();
		int shownCount = 0;
		foreach (var item in sortedItems)
		{
			// With MaxItems 10 and 25 items, 10 buttons show until Show More is clicked.
			if (shownCount >= MaxItems && !showAllItems)
			{
				break;
			}

			builder.OpenElement(1, "button");
			builder.AddAttribute(2, "class", GetButtonClass(item.BitPosition) + " half-size-btn");
			builder.AddAttribute(3, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ToggleFilter(item.BitPosition)));
			builder.AddContent(4, item.FilterName);
			builder.CloseElement();
			shownCount++;
		}

		builder.OpenElement(5, "button");
		builder.AddAttribute(6, "class", "btn btn-primary half-size-btn");
		builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetFilters));
		builder.AddContent(8, "Reset All");
		builder.CloseElement();

		if (sortedItems.Count > MaxItems)
		{
			builder.OpenElement(9, "button");
			builder.AddAttribute(10, "class", "btn btn-info half-size-btn");
			builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleShowAllItems));
			builder.AddContent(12, showAllItems ? "Show Less" : "Show More");
			builder.CloseElement();
		}

		builder.CloseElement();
		builder.AddMarkupContent(13, "\r\n\r\n");
		builder.AddMarkupContent(14, "<style>\r\n    .btn-success {\r\n        background-color: #4CAF50;\r\n        color: white;\r\n    }\r\n\r\n    .btn-danger {\r\n        background-color: #f44336;\r\n        color: white;\r\n    }\r\n\r\n    .btn-secondary {\r\n        background-color: #f0f0f0;\r\n        color: black;\r\n    }\r\n\r\n    .btn-primary {\r\n        background-color: #007bff;\r\n        color: white;\r\n    }\r\n\r\n    .btn-info {\r\n        background-color: #17a2b8;\r\n        color: white;\r\n    }\r\n\r\n    .half-size-btn {\r\n        padding: 2px 5px;\r\n        font-size: 0.6rem;\r\n    }\r\n</style>");
	}
}
