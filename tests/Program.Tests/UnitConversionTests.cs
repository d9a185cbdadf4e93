using PRITENIX.DATA;

namespace Program.Tests;

public class UnitConversionTests
{
    /// <summary>
    /// Worked cases: 2 t = 2000 kg; 3 packs of 25 kg = 75 kg. When a conversion fails, the result
    /// is still the input quantity.
    /// </summary>
    [Theory]
    [InlineData(2, "t", "kg", 0, true, 2000)]
    [InlineData(500, "ml", "l", 0, true, 0.5)]
    [InlineData(3, "balení", "kg", 25, true, 75)]
    [InlineData(4, "kus", "ks", 0, true, 4)]
    [InlineData(1, "kg", "l", 0, false, 1)]
    [InlineData(1, "", "kg", 0, false, 1)]
    public void QuantityConvertsToBaseUnit(decimal qty, string from, string baseUnit, decimal pack, bool ok, decimal expected)
    {
        Assert.Equal(ok, C.TryConvertQtyToBase(qty, from, baseUnit, pack, out var result));
        Assert.Equal(expected, result);
    }

    [Theory]
    [InlineData(450, "l", "ml", 0, 0.45)]
    [InlineData(100, "bal", "kg", 25, 4)]
    public void UnitPriceConvertsToBaseUnit(decimal price, string from, string baseUnit, decimal pack, decimal expected)
    {
        Assert.True(C.TryConvertUnitPriceToBase(price, from, baseUnit, pack, out var result));
        Assert.Equal(expected, result);
    }

    [Fact]
    public void AlternativeUnitsListLargestFirstAndPackLast() =>
        Assert.Equal(new[] { "t", "kg", "bal" }, C.GetAlternativniJednotky("kg", "kg", "t; mg", 25m));

    [Theory]
    [InlineData(13000, "g", "kg", 25000, 25)]
    [InlineData(13000, "g", "bal", 25000, 1)]
    [InlineData(13000, "g", "g", 25000, 25000)]
    public void NextOrderableQuantityIsWholeInSelectedUnitAndPacks(decimal qtyBase, string baseUnit, string selected, decimal pack, decimal expected) =>
        Assert.Equal(expected, C.NextValidIntegerSelectedQty(qtyBase, baseUnit, selected, pack));
}
