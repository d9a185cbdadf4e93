/*
 * Shows the products from the injected global list that have filter bit 29 set, along with their
 * ordered quantities and a running net total. OnInitializedAsync seeds the AND filter and runs
 * ApplyFilterAsync. Each quantity button calls POPTAVKA_Add_Async, which passes the change to the
 * inherited ProductITEM_Change_Objednat and then filters again. ApplyFilterAsync rebuilds
 * FilteredGridData and totalPrice from scratch each time, then asks the component to re-render.
 */
using PRITENIX.DATA;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http.Json;
using System.Threading.Tasks;
using tech.pritenix.portal.Resources;
namespace tech.pritenix.portal.Components.Pages;



public partial class Page_03_Objednavka : ProductFunctionsComponent
{
    [Inject] private GlobalData _globalData { get; set; } = default!;
    [Inject] private NavigationManager Navigation { get; set; }

    public ObservableCollection<ProductItem> FilteredGridData { get; set; }

    FilterResult globalFilterResult = new FilterResult();

    protected override async Task OnInitializedAsync()
    {
        FilteredGridData = _globalData.Products ?? new ObservableCollection<ProductItem>();

        globalFilterResult.AndFilters = new Dictionary<short, bool?>();
        // Keys are bit indexes: true keeps products with that bit set, false keeps those with it
        // clear, and null is skipped.
        globalFilterResult.AndFilters.Add((short)29, true);

        await ApplyFilterAsync();
    }

    private string searchText = string.Empty;

    public async Task POPTAVKA_Add_Async(ProductItem product, int amount)
    {
        await ProductITEM_Change_Objednat(product, amount);
        await ApplyFilterAsync(); // Re-filter the grid after the change
    }

    private async Task ApplyFilterAsync()
    {
        // Skips filtering until OnInitializedAsync has assigned the grid data.
        if (FilteredGridData == null) return; // Ensure FilteredGridData is initialized

        var filteredData = await Task.Run(() =>
        {
            // Start with all products
            var result = (_globalData.Products ?? new ObservableCollection<ProductItem>()).AsEnumerable();

            // Apply AND filters
            foreach (var filter in globalFilterResult.AndFilters)
            {
                // A new mask is made per iteration, so each deferred Where captures its own bit;
                // the index must lie in 0 to 2047 or Set throws.
                var filterBitMask = new BitArray(2048);
                filterBitMask.Set(filter.Key, true);

                if (filter.Value == true)
                {
                    result = result.Where(p => BitwiseAndResultIsNonZero(p.BitFilterUnlimited, filterBitMask));
                }
                else if (filter.Value == false)
                {
                    result = result.Where(p => BitwiseAndResultIsZero(p.BitFilterUnlimited, filterBitMask));
                }
            }

            // Apply OR filters
            if (globalFilterResult.OrFilters.Any())
            {
                var groupedResults = result;
                foreach (var orFilter in globalFilterResult.OrFilters)
                {
                    var groupResult = Enumerable.Empty<ProductItem>();
                    foreach (var filterValue in orFilter.Value)
                    {
                        var filterBitMask = new BitArray(2048);
                        filterBitMask.Set(filterValue, true);

                        groupResult = groupResult.Union(groupedResults.Where(p => BitwiseAndResultIsNonZero(p.BitFilterUnlimited, filterBitMask)));
                    }
                    // Groups are ANDed together: with groups {3,5} and {7}, a product needs bit 3
                    // or 5, plus bit 7.
                    groupedResults = groupedResults.Intersect(groupResult);
                }
                result = groupedResults;
            }

            return result;
        });

        // The deferred query built above is only enumerated here.
        FilteredGridData = new ObservableCollection<ProductItem>(filteredData);
        // Net sum of quantity times unit price, e.g. 3 × 12.50 + 2 × 4.00 = 45.50; the markup
        // multiplies it by 1.21 for the gross figure.
        totalPrice = FilteredGridData.Sum(item => (decimal)item.OBJEDNAVKAPOPTAVKA_Objednat * item.Cena);



        await InvokeAsync(StateHasChanged);
    }

    private bool BitwiseAndResultIsNonZero(BitArray bitArray1, BitArray bitArray2)
    {
        // Cloning keeps And, which works in place, from altering the product's own bits; And
        // throws unless both arrays are 2048 bits long.
        BitArray result = bitArray1.Clone() as BitArray;
        result?.And(bitArray2);
        return result?.OfType<bool>().Any(b => b) == true;
    }

    private bool BitwiseAndResultIsZero(BitArray bitArray1, BitArray bitArray2)
    {
        BitArray result = bitArray1.Clone() as BitArray;
        result?.And(bitArray2);
        return result?.OfType<bool>().All(b => !b) ?? true;
    }

    private decimal totalPrice;
}
