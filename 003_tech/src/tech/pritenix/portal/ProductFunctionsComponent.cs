using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using static System.Net.WebRequestMethods;


using PRITENIX.DATA;
using PRITENIX.ReturnValues;

namespace tech.pritenix.portal;

/// <summary>
/// This base derives from ConfirmDialogFunctionsComponent rather than the _v2 variant.
/// </summary>
public class ProductFunctionsComponent : ConfirmDialogFunctionsComponent
{
    public string PoradiToCssClass(int Poradi)
    {
        // Values 0 to 3 map to their own class; every other value, negatives included, gets
        // row-height4.
        if (Poradi == 0)
            return "row-height0";
        if (Poradi == 1)
            return "row-height1";
        if (Poradi == 2)
            return "row-height2";
        if (Poradi == 3)
            return "row-height3";
        else
            return "row-height4";
    }

    /// <summary>
    /// Aktualizuje hodnotu množství objednávky pro dodanou položku o zadané množství.
    /// </summary>
    /// <param name="product">Produkt (ProductITEM)</param>
    /// <param name="amount">Zadané množství</param>
    public async Task ProductITEM_Change_Objednat(ProductItem product, int amount)
    {
        // Adding the delta is clamped at zero, so a large negative step gives 0 instead of a
        // negative quantity. Example: 2 + (-5) gives 0.
        if (product.OBJEDNAVKAPOPTAVKA_Objednat + amount > 0)
            product.OBJEDNAVKAPOPTAVKA_Objednat = product.OBJEDNAVKAPOPTAVKA_Objednat + amount;
        else
            product.OBJEDNAVKAPOPTAVKA_Objednat = 0;

        // InvokeAsync is used so the rerender runs on the renderer's dispatcher even when this is
        // called from another context.
        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Aktualizuje hodnotu množství nabídky pro dodanou položku o zadané množství.
    /// </summary>
    /// <param name="product">Produkt (ProductITEM)</param>
    /// <param name="amount">Zadané množství</param>
    public async Task POPTAVKA_ChangeLine_Nabidnout(ProductItem product, int amount)
    {
        if (product.OBJEDNAVKAPOPTAVKA_Nabidnout + amount > 0)
            product.OBJEDNAVKAPOPTAVKA_Nabidnout = product.OBJEDNAVKAPOPTAVKA_Nabidnout + amount;
        else
            product.OBJEDNAVKAPOPTAVKA_Nabidnout = 0;

        await InvokeAsync(StateHasChanged);
    }

    /// <summary>
    /// Nastaví množství nabídky pro dodanou položku na konkrétní hodnotu.
    /// </summary>
    /// <param name="product">Produkt (ProductITEM)</param>
    /// <param name="amount">Množství nabídky</param>
    public async Task POPTAVKA_SetLine_Nabidnout(ProductItem product, int amount)
    {
        // Negative values are ignored and the old value is kept; zero is accepted.
        if (amount < 0)
            return;

        // Rerendering only happens when the value actually changes.
        if (product.OBJEDNAVKAPOPTAVKA_Nabidnout != amount)
        {
            product.OBJEDNAVKAPOPTAVKA_Nabidnout = amount;
            await InvokeAsync(StateHasChanged);
        }
    }

    /// <summary>
    /// Nastaví množství objednávky pro dodanou položku na konkrétní hodnotu.
    /// </summary>
    /// <param name="product">Produkt (ProductITEM)</param>
    /// <param name="amount">Množství objednávky</param>
    public async Task OBJEDNAVKA_SetLine_Objednat(ProductItem product, int amount)
    {
        // Same rule as the offer setter: negatives are ignored, and there is no rerender when the
        // value is unchanged.
        if (amount < 0)
            return;

        if (product.OBJEDNAVKAPOPTAVKA_Objednat != amount)
        {
            product.OBJEDNAVKAPOPTAVKA_Objednat = amount;
            await InvokeAsync(StateHasChanged);
        }
    }
}
