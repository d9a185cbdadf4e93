using PRITENIX.DATA;
using Microsoft.AspNetCore.Components;
using System;
using System.Linq;



namespace tech.pritenix.portal
{
    /// <summary>
    /// Funkce pro práci s položkami produktů.
    /// </summary>
    public class ProductFunctionsComponent_v2 : ConfirmDialogFunctionsComponent_v2
    {

        /// <summary>
        /// Transfer order to css class on row in order htm.
        /// </summary>
        public static string PoradiToCssClass(int poradi) => poradi switch
        {
            0 => "row-height0",
            1 => "row-height1",
            2 => "row-height2",
            3 => "row-height3",
            _ => "row-height4",
        };

        /// <summary>
        /// Aktualizuje hodnotu množství objednávky pro dodanou položku o zadané množství.
        /// </summary>
        /// <param name="product">Produkt (ProductItem)</param>
        /// <param name="amount">Zadané množství</param>
        public async Task ProductItem_Change_Objednat(ProductItem product, int amount)
        {
            // A null product is ignored. The sum is clamped at zero, with the same result as the
            // older if/else version.
            if (product == null) return;
            product.OBJEDNAVKAPOPTAVKA_Objednat = Math.Max(0, product.OBJEDNAVKAPOPTAVKA_Objednat + amount);
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Aktualizuje hodnotu množství nabídky pro dodanou položku o zadané množství.
        /// </summary>
        /// <param name="product">Produkt (ProductItem)</param>
        /// <param name="amount">Zadané množství</param>
        public async Task POPTAVKA_ChangeLine_Nabidnout(ProductItem product, int amount)
        {
            if (product == null) return;
            product.OBJEDNAVKAPOPTAVKA_Nabidnout = Math.Max(0, product.OBJEDNAVKAPOPTAVKA_Nabidnout + amount);
            await InvokeAsync(StateHasChanged);
        }

        /// <summary>
        /// Nastaví množství nabídky pro dodanou položku na konkrétní hodnotu.
        /// </summary>
        /// <param name="product">Produkt (ProductItem)</param>
        /// <param name="amount">Množství nabídky</param>
        public async Task POPTAVKA_SetLine_Nabidnout(ProductItem product, int amount)
        {
            // Null products and negative amounts are ignored, and there is no rerender when the
            // value is unchanged.
            if (product == null || amount < 0) return;

            if (product.OBJEDNAVKAPOPTAVKA_Nabidnout != amount)
            {
                product.OBJEDNAVKAPOPTAVKA_Nabidnout = amount;
                await InvokeAsync(StateHasChanged);
            }
        }

        /// <summary>
        /// Nastaví množství objednávky pro dodanou položku na konkrétní hodnotu.
        /// </summary>
        /// <param name="product">Produkt (ProductItem)</param>
        /// <param name="amount">Množství objednávky</param>
        public async Task OBJEDNAVKA_SetLine_Objednat(ProductItem product, int amount)
        {
            if (product == null || amount < 0) return;

            if (product.OBJEDNAVKAPOPTAVKA_Objednat != amount)
            {
                product.OBJEDNAVKAPOPTAVKA_Objednat = amount;
                await InvokeAsync(StateHasChanged);
            }
        }
    }
}
