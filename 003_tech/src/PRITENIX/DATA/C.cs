/*
 * Converts quantities and prices between units of measure for products kept in a base unit. Unit
 * codes first pass through NormalizeUnit, which maps aliases to canonical codes. UnitMap then
 * gives each known code a group and a multiplier to that group's base (g, ml or ks), and the
 * factor between two units of one group is the ratio of their multipliers. The pack unit "bal" is
 * not in UnitMap, so callers pass its size in base units as packToBase, and each conversion
 * handles it in its own branch before the factor lookup. TryConvertQtyToBase instead uses the
 * hard-coded pair table in TryUnitToUnitFactor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRITENIX.DATA
{
    public static class C
    {
        // základní jednotky:
        private static readonly Dictionary<string, (string Grp, string BaseUnit, decimal ToBase)> UnitMap
        = new(StringComparer.OrdinalIgnoreCase)
        {
            // hmotnost → báze g
            ["mg"] = ("mass", "g", 0.001m),
            ["g"] = ("mass", "g", 1m),
            ["kg"] = ("mass", "g", 1000m),
            ["t"] = ("mass", "g", 1000000m),   // metrická tuna
                                               // objem → báze ml
            ["ml"] = ("vol", "ml", 1m),
            ["l"] = ("vol", "ml", 1000m),
            // pokud někdy bude kusové zboží s mjCode = "ks"
            ["ks"] = ("count", "ks", 1m),
        };

        // Aliasy (CZ/EN) → kanonické kódy
        private static readonly Dictionary<string, string> UnitAliases
            = new(StringComparer.OrdinalIgnoreCase)
            {
                ["gram"] = "g",
                ["grams"] = "g",
                ["kilogram"] = "kg",
                ["kilograms"] = "kg",
                ["ton"] = "t",
                ["tona"] = "t",
                ["tuna"] = "t",
                ["milliliter"] = "ml",
                ["mililitr"] = "ml",
                ["liter"] = "l",
                ["litr"] = "l",
                ["kus"] = "ks",
                ["kusu"] = "ks",
                ["bal"] = "bal",
                ["baleni"] = "bal",
                ["balení"] = "bal",
                ["pack"] = "bal",
            };

        // Normalizace: null/"" → "" ; zkrať mezery; převod aliasů
        public static string NormalizeUnit(string u)
        {
            // Unknown codes come back trimmed but keep their case. UnitMap lookups ignore case,
            // but the == checks in TryUnitToUnitFactor and IsPackUnit do not.
            if (string.IsNullOrWhiteSpace(u)) return string.Empty;
            var t = u.Trim();
            return UnitAliases.TryGetValue(t, out var canon) ? canon : t;
        }

        // převod 1 u_from → u_to v rámci jedné skupiny. vrací false při různých skupinách
        public static bool TryGetFactor(string from, string to, out decimal factor)
        {
            factor = 1m;
            from = NormalizeUnit(from);
            to = NormalizeUnit(to);

            if (!UnitMap.TryGetValue(from, out var a) || !UnitMap.TryGetValue(to, out var b))
                return false;

            // Both codes must be in UnitMap and share a group; "bal" or any unlisted code returns
            // false with factor left at 1.
            if (a.Grp != b.Grp || a.BaseUnit != b.BaseUnit)
                return false;

            // 1 from = a.to_base / b.to_base to
            factor = a.ToBase / b.ToBase;
            // For example, kg→g gives 1000 / 1 = 1000 and ml→l gives 1 / 1000 = 0.001.
            return true;
        }

        // true = stejná fyzikální skupina (mass↔mass nebo vol↔vol atd.)
        public static bool SameGroup(string a, string b)
        {
            a = NormalizeUnit(a); b = NormalizeUnit(b);
            return UnitMap.TryGetValue(a, out var ua) && UnitMap.TryGetValue(b, out var ub)
                && ua.Grp == ub.Grp && ua.BaseUnit == ub.BaseUnit;
        }

        // jednotka je stejná nebo větší než základní (faktor ≤ 1; stejná skupina)
        public static bool IsSameOrBiggerThanBase(string baseUnit, string candidate)
        {
            if (!TryGetFactor(baseUnit, candidate, out var k)) return false;
            // The factor is candidate units per base unit, so it is at most 1 only when the
            // candidate is the base or larger. Base g with candidate kg gives 0.001 (true); base
            // kg with candidate g gives 1000 (false).
            return k <= 1m;
        }

        // bezpečný split CSV/mezerníků
        public static IEnumerable<string> SplitAltUnits(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) yield break;
            // Spaces are not separators. A whitespace-only piece survives RemoveEmptyEntries and
            // trims to an empty string, which GetAlternativniJednotky skips.
            var parts = s.Split(new[] { ',', ';', '|', '/', '\n', '\r', '\t' },
                                StringSplitOptions.RemoveEmptyEntries);
            foreach (var p in parts)
            {
                yield return p.Trim();
            }
        }

        public static bool TryComputePackToBaseGroup(
    string baseUnit,
    decimal? packQty,
    string packUnit,
    out decimal packToBase)
        {
            packToBase = 0m;
            if (packQty is null || packQty <= 0 || string.IsNullOrWhiteSpace(packUnit)) return false;

            baseUnit = NormalizeUnit(baseUnit);
            packUnit = NormalizeUnit(packUnit);

            if (!UnitMap.TryGetValue(baseUnit, out var baseDef)) return false;
            if (!UnitMap.TryGetValue(packUnit, out var packDef)) return false;

            if (baseDef.Grp != packDef.Grp || baseDef.BaseUnit != packDef.BaseUnit)
                return false; // jiná skupina → int. konverze není dostupná

            // packToBase v BASE jednotkách
            // např. base=kg, pack=1 t → 1 * (1000 / 1) = 1000
            packToBase = packQty.Value * (packDef.ToBase / baseDef.ToBase);
            // A pack unit smaller than the base also works: base kg with 500 g gives 500 * (1 /
            // 1000) = 0.5.
            return packToBase > 0m;
        }

        // Seznam všech POVOLENÝCH alternativ (bez Base) — fixní 'bal' + převody v rámci skupiny
        public static List<string> GetAlternativniJednotky(
            string jednotkaBase,
            string vychoziJednotka,
            string mdbAlternativni,
            decimal? baleniDL,
            string jednotkaDL)
        {
            // A code from the default unit or the alternatives is kept only when it is in the base
            // unit's group and is the base or larger. With base g, "kg, mg" keeps kg and drops mg,
            // and a listed base unit stays because its factor is 1. The set ignores case, so "KG"
            // and "kg" count once.
            var baseUnit = NormalizeUnit(jednotkaBase);
            var set = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            var sources = new List<string>();
            if (!string.IsNullOrWhiteSpace(vychoziJednotka)) sources.Add(vychoziJednotka);
            sources.AddRange(SplitAltUnits(mdbAlternativni));

            foreach (var u in sources)
            {
                var code = NormalizeUnit(u);
                if (code.Length == 0) continue;
                if (!SameGroup(baseUnit, code)) continue;
                if (!IsSameOrBiggerThanBase(baseUnit, code)) continue;
                set.Add(code);
            }

            // "bal" is added only when the pack size converts into the base group and is not
            // exactly 1 base unit.
            if (TryComputePackToBaseGroup(baseUnit, baleniDL, jednotkaDL, out var ptb) && ptb != 1m)
                set.Add("bal");

            var list = set.ToList();
            // Sort key is the base→unit factor; larger units have smaller factors, so ascending
            // order puts the largest unit first. "bal" gets the maximal key and sorts last.
            list.Sort((a, b) =>
            {
                // velikost v base jednotkách pro řazení (bal se řadí na konec)
                var va = TryGetFactor(baseUnit, a, out var fa) ? fa
                       : a.Equals("bal", StringComparison.OrdinalIgnoreCase) ? decimal.MaxValue : 1m;
                var vb = TryGetFactor(baseUnit, b, out var fb2) ? fb2
                       : b.Equals("bal", StringComparison.OrdinalIgnoreCase) ? decimal.MaxValue : 1m;
                // With base g and the set {g, kg, bal}, the keys are 1, 0.001 and
                // decimal.MaxValue, giving the order kg, g, bal.
                return va.CompareTo(vb); // největší první
            });

            return list;
        }

        // Kompatibilní varianta: počet v balení je udán v základní jednotce
        public static List<string> GetAlternativniJednotky(
     string jednotkaBase,
     string vychoziJednotka,
     string mdbAlternativni,
     decimal? pocetVBaleniJeVBase)
        {
            // The count is already in base units, so the base unit also serves as the pack unit
            // and ptb equals the count. With base kg, 25 adds "bal" and 1 does not. A blank base
            // becomes null and adds no "bal".
            var baseUnit = string.IsNullOrWhiteSpace(jednotkaBase) ? null : jednotkaBase;
            return GetAlternativniJednotky(jednotkaBase, vychoziJednotka, mdbAlternativni, pocetVBaleniJeVBase, baseUnit);
        }

        public static decimal BaseToUnitsEx(decimal qtyBase, string baseUnit, string selected, decimal packToBase)
        {
            selected = NormalizeUnit(selected); baseUnit = NormalizeUnit(baseUnit);
            // For example, 5000 g with packToBase 2500 gives 2 packs; a non-positive pack size
            // leaves the quantity as is.
            if (IsBaleni(selected))
                return packToBase > 0m ? qtyBase / packToBase : qtyBase;

            // Other units multiply by the base→selected factor: 2500 g shown in kg is 2500 * 0.001
            // = 2.5. An unknown or cross-group unit returns the base quantity unchanged.
            return TryGetFactor(baseUnit, selected, out var k) && k > 0m ? (qtyBase * k) : qtyBase;
        }

        public static string UnitDisplayText(
    string baseUnit,
    string unitCode,
    decimal? packToBase,
    bool includeBaleniWhenOne = false)
        {
            unitCode = NormalizeUnit(unitCode);
            baseUnit = NormalizeUnit(baseUnit);

            if (!IsBaleni(unitCode))
                return unitCode;

            // A null pack size shows as 0, e.g. "bal (0 g)", not the short form. G29 drops
            // trailing zeros (25.000 prints as 25), and the non-breaking space keeps number and
            // unit on one line.
            var factor = packToBase ?? 0m;

            // kratší výpis pokud factor je 1:
            if (!includeBaleniWhenOne && factor == 1m)
                return "bal";

            // „bal“ (pro kratší info uváděno “bal (25 kg)”)
            return "bal" + " (" + factor.ToString("G29")
                    + "\u00A0" + baseUnit + ")";
        }

        /// <summary>
        /// Matches only the exact code "bal", in any case, with no trimming or alias lookup, so
        /// callers normalize first when aliases matter.
        /// </summary>
        public static bool IsBaleni(string u) => !string.IsNullOrWhiteSpace(u) && u.Equals("bal", StringComparison.OrdinalIgnoreCase);

        public static decimal PackSizeBaseOf(ProductItem p)
        {
            // A stored pack-to-base size wins, then the per-pack base-unit count; a null product,
            // or neither value positive, gives 0.
            if ((p?.PackToBase ?? 0m) > 0m) return p!.PackToBase!.Value;

            if ((p?.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI ?? 0m) > 0m) return p!.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI!.Value;

            return 0m;

        }


        public static decimal PricePerSelectedEx(decimal pricePerBase, string baseUnit, string selected, decimal? packToBase)
        {
            selected = NormalizeUnit(selected); baseUnit = NormalizeUnit(baseUnit);

            // Price per pack is price per base unit times pack size: 0.2 per g with 2500 g packs
            // gives 500.
            if (IsBaleni(selected))
                return packToBase.GetValueOrDefault(0m) > 0m ? pricePerBase * packToBase!.Value : pricePerBase;

            return TryGetFactor(baseUnit, selected, out var factor)
                ? pricePerBase / factor   // g→kg = /1000
                : pricePerBase;
        }
        public static decimal QtyInSelectedEx(decimal qtyInBase, string baseUnit, string selected, decimal? packToBase)
        {
            selected = NormalizeUnit(selected); baseUnit = NormalizeUnit(baseUnit);

            if (IsBaleni(selected))
                return packToBase.GetValueOrDefault(0m) > 0m ? qtyInBase / packToBase!.Value : qtyInBase;

            return TryGetFactor(baseUnit, selected, out var factor)
                ? qtyInBase * factor
                : qtyInBase;
        }
        public static decimal UnitsToBaseEx(decimal qtySel, string baseUnit, string selected, decimal packToBase)
        {
            // The code is used as given here, so only "bal" itself, in any case, takes this
            // branch. A non-positive pack size is treated as 1.
            if (IsBaleni(selected))
            {
                // v UI 2.5 balení ⇒ base je 2.5 * packToBase
                return qtySel * (packToBase > 0m ? packToBase : 1m);
            }

            // base = ml a UI = l ? pak 2.5 ⇒ base = 2500 (ml)
            return TryGetFactor(baseUnit, selected, out var k) && k > 0m
                ? qtySel / k
                : qtySel;
        }

        private static bool IsMultipleOf(decimal value, decimal step)
        {
            if (step == 0m) return true;
            var r = value % step;
            if (r == 0m) return true;
            // The remainder takes the dividend's sign and lies just under step when value is
            // slightly below a multiple. For example, 4999.99999999 % 2500 is close to 2500, and
            // the second check accepts it.
            return Math.Abs(r) <= MultipleTolerance || Math.Abs(r - step) <= MultipleTolerance;
        }

        public static decimal NextValidIntegerSelectedQty(
            decimal qtyBase, string baseUnit, string selected, decimal packToBase)
        {
            // 1) dopočítat na celé číslo ve vybrané jednotce
            var next = decimal.Ceiling(QtyInSelectedEx(qtyBase, baseUnit, selected, packToBase));

            // Without a pack size, or when the unit is already packs, the rounded-up count is
            // final.
            if (packToBase <= 0m || IsBaleni(selected)) return next;

            // 2) zvyšovat, dokud převod na Base nesedí na násobek packToBase
            var packsNeeded = decimal.Ceiling(UnitsToBaseEx(next, baseUnit, selected, packToBase) / packToBase);
            // Jumps to whole packs when that is an integer in the selected unit. Example: base g,
            // pack 2500, kg selected, 3200 g gives next 4; 4000 / 2500 rounds up to 2 packs, i.e.
            // 5000 g = 5 kg, so next becomes 5.
            var jump = QtyInSelectedEx(packsNeeded * packToBase, baseUnit, selected, packToBase);
            if (jump >= next && jump == decimal.Ceiling(jump)) next = jump;
            int guard = 0;
            // Otherwise it counts up one unit at a time. With 300 g packs and kg selected, next 1
            // gives a jump of 1.2 kg, which is not whole; the loop then tests 1000, 2000 and 3000
            // g and returns 3. After 5000 steps it returns the last candidate.
            while (!IsMultipleOf(UnitsToBaseEx(next, baseUnit, selected, packToBase), packToBase))
            {
                next += 1m;
                if (++guard > 5000) break;
            }
            return next;
        }


        // Cena za 1 jednotku fromUnit převedená na 1 baseUnit
        public static bool TryConvertUnitPriceToBase(
    decimal sourceUnitPrice, string fromUnit, string baseUnit, decimal packUnitsInPackage, out decimal baseUnitPrice)
        {
            baseUnitPrice = sourceUnitPrice;
            // One fromUnit is converted to learn its size in base units; on failure, baseUnitPrice
            // stays equal to the source price.
            if (!TryConvertQtyToBase(1m, fromUnit, baseUnit, packUnitsInPackage, out var qtyBase))
                return false;
            // A zero size returns false instead of dividing. For example, 200 per kg with base g:
            // 1 kg = 1000 g, and 200 / 1000 = 0.2 per g.
            if (qtyBase == 0m) return false;
            baseUnitPrice = sourceUnitPrice / qtyBase; // N za 1 from → N za 1 base = sourceUnitPrice / (fromQty in base)
            return true;
        }

        public static bool TryConvertQtyToBase(
    decimal sourceQty, string fromUnit, string baseUnit, decimal packUnitsInPackage, out decimal baseQty)
        {
            baseQty = sourceQty;
            if (string.IsNullOrWhiteSpace(fromUnit)) return false;

            var from = NormalizeUnit(fromUnit);
            var toBase = NormalizeUnit(baseUnit);

            if (UnitEquals(from, toBase)) return true;

            // pack unit (bal)
            if (IsPackUnit(from))
            {
                // Základní jednotka v jedné pakovací jednotce je odvozená
                if (TryComputePackToBaseGroup(toBase, packUnitsInPackage, toBase, out var pp))
                {
                    // The base is passed as its own pack unit, so pp equals packUnitsInPackage
                    // when the base is in UnitMap and the count is positive: 3 packs of 25 give
                    // 75. For other bases, the positive count below is used directly.
                    baseQty = sourceQty * pp;
                    return true;
                }

                if (packUnitsInPackage > 0m) { baseQty = sourceQty * packUnitsInPackage; return true; }

                return false;
            }

            // regular unit-to-unit
            if (TryUnitToUnitFactor(from, toBase, out var factor))
            {
                // Only the pairs listed in TryUnitToUnitFactor convert here; any other pair
                // returns false with baseQty equal to sourceQty.
                baseQty = sourceQty * factor;
                return true;
            }

            return false;
        }

        // from→to same group only
        public static bool TryUnitToUnitFactor(string from, string to, out decimal factor)
        {
            factor = 1m;
            from = NormalizeUnit(from);
            to = NormalizeUnit(to);

            // After normalization the checks below are case-sensitive, so codes must already be
            // lower case to match. As in TryGetFactor, factor is to-units per one from-unit, e.g.
            // g→kg = 0.001.
            if (UnitEquals(from, to)) return true;

            // volume
            if (from == "ml" && to == "l") { factor = 0.001m; return true; }
            if (from == "l" && to == "ml") { factor = 1000m; return true; }

            // mass
            if (from == "g" && to == "kg") { factor = 0.001m; return true; }
            if (from == "kg" && to == "g") { factor = 1000m; return true; }
            if (from == "kg" && to == "t") { factor = 0.001m; return true; }
            if (from == "t" && to == "kg") { factor = 1000m; return true; }

            // length
            if (from == "mm" && to == "cm") { factor = 0.1m; return true; }
            // The length units mm, cm and m exist only here, not in UnitMap.
            if (from == "cm" && to == "mm") { factor = 10m; return true; }
            if (from == "cm" && to == "m") { factor = 0.01m; return true; }
            if (from == "m" && to == "cm") { factor = 100m; return true; }
            if (from == "mm" && to == "m") { factor = 0.001m; return true; }
            if (from == "m" && to == "mm") { factor = 1000m; return true; }

            return false;
        }
        public static bool IsPackUnit(string u)
        {
            u = NormalizeUnit(u);
            // Alias normalization already turns "balení", "baleni" and "pack" into "bal".
            return u == "bal" || u == "balení" || u == "baleni";
        }
        /// <summary>
        /// Two nulls count as equal; both sides are trimmed and case is ignored.
        /// </summary>
        private static bool UnitEquals(string a, string b)
            => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);

        public static readonly decimal MultipleTolerance = 0.0000001m;
    }

}
