using PRITENIX.DATA;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using System.Globalization;
using System.Text.Json;


using System;

namespace tech.pritenix.portal
{
    public class ProductFunctionsComponentWithUnitChange : ProductFunctionsComponent
    {
        /// <summary>
        /// Visibility flag for the unit dialog; cta holds the product whose unit is being changed.
        /// </summary>
        protected bool csz = false;
        protected PRITENIX.DATA.ProductItem cta;

        /// <summary>
        /// Shows only as many decimals as needed, up to three. Example: 5 gives "5", 2.5 gives
        /// "2.5", 1.234 gives "1.234". The grouping follows the current culture.
        /// </summary>
        protected static string Fmt3(decimal value)
        {
            if (decimal.Truncate(value) == value)
                return value.ToString("0", CultureInfo.CurrentCulture);
            if (decimal.Truncate(value * 100m) == value * 100m)
                return value.ToString("0.##", CultureInfo.CurrentCulture);

            return value.ToString("0.###", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Bezpečně získá velikost balení (PackToBase) jako decimal, nebo vrátí 1.
        /// </summary>
        protected static decimal GetPackSize(object count)
        {
            // A missing, unparsable, zero or negative pack size falls back to 1, which makes packs
            // equal base units.
            return (QtyHelpers.TryGetDecimal(count, out var v) && v > 0) ? v : 1m;
        }


        protected static decimal BaseToUnitsEx(
            decimal qtyBase, string baseUnit, string selected, decimal packToBase)
        {
            // For packs the base quantity is divided by the pack size. Example: 24 base units with
            // a pack of 6 gives 4.
            if (IsBaleni(selected))
                return packToBase > 0 ? qtyBase / packToBase : qtyBase;

            // With an unknown or non-positive factor the base quantity is returned unchanged.
            if (!C.TryGetFactor(baseUnit, selected, out var toSel) || toSel <= 0)
                return qtyBase; // fallback

            return qtyBase * toSel;
        }

        /// <summary>
        /// Převádí se množství (<paramref name="qtyInBase"/>) z jednotky (<paramref name="baseUnit"/>) na jednotku (<paramref name="selected"/>).
        /// </summary>
        /// <param name="qtyInBase">množství v základních jednotkách</param>
        /// <param name="baseUnit">Základní jednotka</param>
        /// <param name="selected">Vybraná jednotka</param>
        /// <returns>Množství ve vybrané jednotce</returns>
        public static decimal QtyInSelectedEx(decimal qtyInBase, string baseUnit, string selected, decimal? packToBase)
        {
            // Both units are normalised before the "bal" check and the factor lookup, unlike the
            // protected Ex variants, which use the raw strings.
            selected = C.NormalizeUnit(selected);
            baseUnit = C.NormalizeUnit(baseUnit);

            // Special case: "bal" (balení)
            if (selected.Equals("bal", StringComparison.OrdinalIgnoreCase))
                return packToBase > 0
                    ? qtyInBase / packToBase.Value
                    : qtyInBase; // fallback: 1 pack

            // Here a zero or negative factor is not rejected; it is applied as is.
            if (!C.TryGetFactor(baseUnit, selected, out var factor))
                return qtyInBase;

            return qtyInBase * factor;
        }

        protected static decimal UnitsToBaseEx(
            decimal qtySel, string baseUnit, string selected, decimal packToBase)
        {
            // Inverse of BaseToUnitsEx: 4 packs of 6 give 24 base units; other units divide by the
            // base-to-selected factor.
            if (IsBaleni(selected))
                return qtySel * (packToBase > 0 ? packToBase : 1m);

            if (!C.TryGetFactor(baseUnit, selected, out var toSel) || toSel <= 0)
                return qtySel; // fallback

            return qtySel / toSel;
        }

        /// <summary>
        /// Je "bal" -> (case-insensitive).
        /// </summary>
        protected static bool IsBaleni(string? u)
            => !string.IsNullOrWhiteSpace(u)
               && u.Equals("bal", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// PackToBase -> ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI.
        /// </summary>
        protected static decimal PackSizeBaseOf(PRITENIX.DATA.ProductItem? p)
        {
            // A positive PackToBase wins; otherwise ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI is used,
            // through GetPackSize's fallback to 1.
            if (p?.PackToBase is decimal ptb && ptb > 0) return ptb;
            return GetPackSize(p?.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI);
        }


        /// <summary>
        /// Převádí se cena za vybranou jednotku (<paramref name="pricePerBase"/> za základní jednotku) do vybrané jednotky (<paramref name="selected"/>).
        /// </summary>
        /// <param name="pricePerBase">Cena za základní jednotku</param>
        /// <param name="baseUnit">Základní jednotka</param>
        /// <param name="selected">Vybraná jednotka</param>
        public static decimal PricePerSelectedEx(decimal pricePerBase, string baseUnit, string selected, decimal? packToBase)
        {
            // Prices convert opposite to quantities: per pack they are multiplied by the pack size
            // (10 per unit with a pack of 6 gives 60), and otherwise they are divided by the
            // factor.
            selected = C.NormalizeUnit(selected);
            baseUnit = C.NormalizeUnit(baseUnit);

            // Special case: "bal" (balení)
            if (selected.Equals("bal", StringComparison.OrdinalIgnoreCase))
                return packToBase > 0
                    ? pricePerBase * packToBase.Value
                    : pricePerBase; // fallback: 1 pack

            // Division by factor throws DivideByZeroException if the lookup returns a factor of 0.
            if (!C.TryGetFactor(baseUnit, selected, out var factor))
                return pricePerBase;

            return pricePerBase / factor;
        }

        protected string GetSelectedUnit(ProductItem p)
        => p.SELECTED_Jednotka;


        /// <summary>
        /// Enter and Space open the dialog, the same as a click, so the trigger also works from the
        /// keyboard.
        /// </summary>
        protected Task OnUnitTriggerKeyDown(KeyboardEventArgs e, ProductItem p, bool canSwitch)
        {
            if (!canSwitch) return Task.CompletedTask;
            if (e.Key == "Enter" || e.Key == " ") OpenUnitDialog(p);
            return Task.CompletedTask;
        }

        protected void OpenUnitDialog(ProductItem p)
        {
            cta = p;
            csz = true;
        }

        protected Task OnUnitTriggerClick(ProductItem p, bool canSwitch)
        {
            if (canSwitch) OpenUnitDialog(p);
            return Task.CompletedTask;
        }

        protected IEnumerable<UnitOption> GetUnitOptions(ProductItem p)
        {
            // Duplicates are removed case-insensitively, keeping the first occurrence in this
            // order: base, default, alternatives.
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var list = new List<UnitOption>();

            var zak = p?.ZAKLADNI_Jednotka?.Trim() ?? "";
            if (!string.IsNullOrEmpty(zak) && seen.Add(zak))
                list.Add(new() { Code = zak, Text = UnitText(p, zak) });

            var vych = p?.VYCHOZI_Jednotka?.Trim();
            if (!string.IsNullOrEmpty(vych) && seen.Add(vych))
                list.Add(new() { Code = vych, Text = vych + " (výchozí)" });

            foreach (var alt in p?.AlternativniJednotky ?? Enumerable.Empty<string>())
            {
                // Null or blank alternative units are skipped.
                var u = (alt ?? "").Trim();
                if (u.Length == 0) continue;
                if (seen.Add(u))
                    list.Add(new() { Code = u, Text = u });
            }

            return list;
        }

        protected string UnitText(ProductItem p, string code)
        {
            if (string.Equals(code, "bal", StringComparison.OrdinalIgnoreCase))
            {
                // This ignores whether the size is positive, so a 0 here shows "bal (0 ks)" even
                // though conversions treat it as 1. The unit falls back to "ks" when the base unit
                // is null.
                decimal size = p?.PackToBase ?? p?.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI ?? 1m;
                string baseU = p?.ZAKLADNI_Jednotka ?? "ks";
                return size == 1m ? $"bal" : $"bal ({size:G29}\u00A0{baseU})";
            }
            return code; // pro kg, km a další zobrazujeme jen kód
        }

        #region Compuprebuji informace z itemů, zda se od sebe liší nebo nikoliv...

        /// <summary>
        /// Projede položky, a zjistí zda se hodnota liší. Pokud se liší, nastaví DisplaySameAsStock=true, v opačném případě ponechá první neprázdnou hodnotu.
        /// </summary>
        /// <param name="items">Položky k  vyhodnocení</param>
        protected IDictionary<string, (bool DisplaySameAsStock, string? value)> ComputeFieldInfos(
                                                                    IEnumerable<PouzitiItem>? items,
                                                                    params (string Key, Func<PouzitiItem, string?> Selector)[] fields)
        {
            // Every requested key is present in the result, even when items is null or empty, so
            // callers can index it directly.
            var fieldInfos = fields.ToDictionary(f => f.Key, f => (DisplaySameAsStock: false, ActualItem: (string?)null));

            if (items is null)
                return fieldInfos;

            // procházej všechny položky, ale jakmile je pole "rozhodnuté", už ho neřešíme
            foreach (var pouziti in items)
            {
                foreach (var (key, selector) in fields)
                {
                    var info = fieldInfos[key];

                    // už bylo pole vyhodnocené → nemění se
                    if (info.DisplaySameAsStock)
                        continue;

                    // Comparison is on the trimmed text and is ordinal and case-sensitive; blank
                    // values never count as a difference.
                    var val = selector(pouziti)?.Trim();
                    if (string.IsNullOrEmpty(val))
                        continue;

                    // první neprázdná hodnota → ulož
                    if (info.ActualItem is null)
                    {
                        fieldInfos[key] = (info.DisplaySameAsStock, val);
                        continue;
                    }

                    // pokud se liší od první neprázdné → rozhodnuto, zobrazit
                    if (info.ActualItem != val)
                    {
                        // When a value differs, the stored value is dropped, so the result carries
                        // either (false, single common value or null) or (true, null).
                        fieldInfos[key] = (true, null); // True a null
                                                        // "zmrazit" pole, aby se už neřešilo
                        continue;
                    }
                }

                // pokud máme všechna pole "rozhodnutá", nemusíme dál procházet
                if (fieldInfos.Values.All(v => v.DisplaySameAsStock))
                    break;
            }

            return fieldInfos;
        }

        #endregion

        protected sealed class UnitOption
        {
            public string Code { get; init; } = "";
            public string Text { get; init; } = "";
        }
    }
}
