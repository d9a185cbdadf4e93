/*
 * Converts product quantities between the decimals shown in the UI and the integers stored
 * internally. Values are scaled by a per-product power of ten that is large enough for the pack
 * size's decimals. GetEffectiveScale drives each conversion. PackUi reads the pack size through
 * TryGetDecimal, which accepts numbers, numeric strings and other convertible values, and
 * QuantizeToPack snaps a UI quantity to whole packs.
 */
using System;
using System.Globalization;

namespace PRITENIX.DATA
{
    public static class QtyHelpers
    {
        public enum PackRounding { Floor, Ceil, Round }

        // 10^n bezpečně, pro n ≤ 0 vrací 1
        public static int Pow10(int n)
            => n <= 0 ? 1 : (int)Math.Pow(10, n);

        // Pokud někde nemáš QtyScale, tohle dopočítá škálu tak, aby
        // sane fit: scale >= max(defaultScale, 10^decimals(PackQty))
        public static int GetEffectiveScale(ProductItem p, int defaultScale = 1)
        {
            // 1) explicitní scale
            int scale = (p.QtyScale.HasValue && p.QtyScale.Value > 0) ? p.QtyScale.Value : defaultScale;

            // 2) minimální nutná díky packovacímu množství
            if (QtyHelpers.TryGetDecimal(p.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI, out var packUi) && packUi > 0m)
            {
                // DecimalPlaces reads the decimal's stored scale, so 2.5 needs 10 and 2.50 needs
                // 100; a larger explicit QtyScale is kept.
                var decs = DecimalPlaces(packUi);
                var need = Pow10(decs);
                if (need > scale) scale = need;
            }

            return scale;
        }

        // Počet desítkových míst používaných v UI
        public static int Decimals(ProductItem p, int defaultScale = 1)
            => (int)Math.Round(Math.Log10(GetEffectiveScale(p, defaultScale)));

        // Převody UI<-> interní (ukládáme interně jako int)
        public static decimal ToUi(ProductItem p, int internalQty, int defaultScale = 1)
            => (decimal)internalQty / GetEffectiveScale(p, defaultScale);

        /// <summary>
        /// With scale 10, UI 2.35 gives 23.5, which rounds away from zero to 24.
        /// </summary>
        public static int ToInternal(ProductItem p, decimal uiQty, int defaultScale = 1)
            => (int)Math.Round(uiQty * GetEffectiveScale(p, defaultScale), MidpointRounding.AwayFromZero);

        // Pack UI
        public static decimal PackUi(ProductItem p)
            => TryGetDecimal(p.ZAKLADNICH_JEDNOTEK_v_JEDNOM_BALENI, out var ui) ? ui : 0m;

        public static int PackInternal(ProductItem p, int defaultScale = 1)
        {
            var ui = PackUi(p);
            // A missing or non-positive pack size gives 0; pack 2.5 at scale 10 is stored as 25.
            if (ui <= 0m) return 0;
            int scale = GetEffectiveScale(p, defaultScale);
            return (int)Math.Round(ui * scale, MidpointRounding.AwayFromZero);
        }

        // Zaokrouhlování na celé balení
        public static decimal QuantizeToPack(ProductItem p, decimal uiQty, PackRounding mode = PackRounding.Floor)
        {
            var pack = PackUi(p);
            // Without a positive pack size, the quantity is returned unchanged.
            if (pack <= 0m) return uiQty;

            var packs = uiQty / pack;
            // Pack 2.5 with 6 in the UI gives 2.4 packs: Floor returns 5, Ceil 7.5 and Round 5.
            var packsR = mode switch
            {
                PackRounding.Ceil => Math.Ceiling(packs),
                PackRounding.Round => Math.Round(packs, MidpointRounding.AwayFromZero),
                _ => Math.Floor(packs) // default
            };
            return packsR * pack;
        }

        // Pomocné: přesnost za tečkou (0..28)
        public static int DecimalPlaces(decimal value)
            => (decimal.GetBits(value)[3] >> 16) & 0x7F;


        public static bool TryGetDecimal(object? value, out decimal result)
        {
            switch (value)
            {
                case decimal dec:
                    result = dec;
                    return true;
                case double dbl:
                    result = Convert.ToDecimal(dbl);
                    return true;
                case float flt:
                    result = Convert.ToDecimal(flt);
                    return true;
                case int i:
                    result = i;
                    return true;
                case long l:
                    result = l;
                    return true;
                case short s:
                    result = s;
                    return true;
                case string str:
                    // Current culture is tried first, so a string valid in both cultures takes the
                    // current culture's meaning; invariant parsing is the fallback.
                    if (decimal.TryParse(str, NumberStyles.Number, CultureInfo.CurrentCulture, out result))
                        return true;
                    return decimal.TryParse(str, NumberStyles.Number, CultureInfo.InvariantCulture, out result);
                case null:
                    result = 0m;
                    return false;
                default:
                    // Other types go through Convert.ToDecimal; any exception turns into false
                    // with result 0.
                    try
                    {
                        result = Convert.ToDecimal(value, CultureInfo.InvariantCulture);
                        return true;
                    }
                    catch
                    {
                        result = 0m;
                        return false;
                    }
            }
        }
    }
}
