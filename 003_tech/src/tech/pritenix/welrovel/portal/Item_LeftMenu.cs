/*
 * Describes one left menu entry: text, target URL, icon, a BitArray with a single bit marking the
 * entry, five filter states and a target audience, all set by the constructor.
 */
using System.Collections;
using PRITENIX.HUB;

namespace tech.pritenix.welrovel.portal;

public class Item_LeftMenu
{
    public BitArray BitMaskUnlimited { get; private set; }

    public string Text { get; set; } = string.Empty;
    public string Url { get; set; } = string.Empty;
    public string Icon { get; set; } = string.Empty;
    public Dictionary<string, string> UrlParams { get; set; }

    /// <summary>
    /// Rejects a position outside 0..bitCount-1 with ArgumentOutOfRangeException; bitCount 8 with
    /// position 3 yields eight bits with only index 3 set.
    /// </summary>
    public Item_LeftMenu(int bitCount, int bitPosition, string text, string url, string icon, TargetAudience audience, FilterState filterState01, FilterState filterState02, FilterState filterState03, FilterState filterState04, FilterState filterState05)
    {
        BitMaskUnlimited = new BitArray(bitCount);

        // Set the bit in the correct array
        if (bitPosition >= 0 && bitPosition < bitCount) BitMaskUnlimited.Set(bitPosition, true);
        else throw new ArgumentOutOfRangeException(nameof(bitPosition), "Bit position must be within the range of bit count.");

        Text = text;
        Url = url;
        Icon = icon;
        // The same position goes into the URL parameters under "bit", so position 3 gives bit=3.
        UrlParams = new Dictionary<string, string> { { "bit", bitPosition.ToString() } };
        FilterState01 = filterState01;
        FilterState02 = filterState02;
        FilterState03 = filterState03;
        FilterState04 = filterState04;
        FilterState05 = filterState05;
        TargetAudience = audience;
    }

    public FilterState FilterState01 { get; set; }
    public FilterState FilterState02 { get; set; }
    public FilterState FilterState03 { get; set; }
    public FilterState FilterState04 { get; set; }
    public FilterState FilterState05 { get; set; }

    public TargetAudience TargetAudience { get; set; }
}
