/*
 * Maps a FakturaItem to display values. GetStatus picks one FakturaVisualStatus from Uhrazeno and
 * DnyPoSplatnosti, and the text, CSS class and icon methods each translate that status, so
 * changing the status rules changes all three together. Filtering and the due-date phrase use the
 * same two inputs. Dates and amounts are formatted with the cs-CZ culture and show a dash for
 * null.
 */
using System.Globalization;

namespace PRITENIX.DATA;

public static class FakturaPresentation
{
    private static readonly CultureInfo CzechCulture = CultureInfo.GetCultureInfo("cs-CZ");

    /// <summary>
    /// The checks run in a fixed order: a null item is Unpaid, Uhrazeno wins over any day count, a
    /// missing day count is Unpaid, then the sign of the day count decides. Example: an unpaid item
    /// with DnyPoSplatnosti -5 is BeforeDue.
    /// </summary>
    public static FakturaVisualStatus GetStatus(FakturaItem item)
    {
        if (item is null)
        {
            return FakturaVisualStatus.Unpaid;
        }

        if (item.Uhrazeno)
        {
            return FakturaVisualStatus.Paid;
        }

        if (!item.DnyPoSplatnosti.HasValue)
        {
            return FakturaVisualStatus.Unpaid;
        }

        return item.DnyPoSplatnosti.Value switch
        {
            var value when value > 0 => FakturaVisualStatus.Overdue,
            var value when value == 0 => FakturaVisualStatus.DueToday,
            _ => FakturaVisualStatus.BeforeDue
        };
    }

    public static bool MatchesFilter(FakturaItem item, FakturaStatusFilter filter)
    {
        // The Unpaid filter matches every item that is not Uhrazeno, including overdue and
        // due-today ones. Unpaid and Paid read item.Uhrazeno directly, so they need a non-null
        // item, unlike GetStatus. Any other filter value matches everything.
        return filter switch
        {
            FakturaStatusFilter.Unpaid => !item.Uhrazeno,
            FakturaStatusFilter.Overdue => GetStatus(item) == FakturaVisualStatus.Overdue,
            FakturaStatusFilter.Paid => item.Uhrazeno,
            _ => true
        };
    }

    public static string GetStatusText(FakturaItem item)
    {
        return GetStatus(item) switch
        {
            FakturaVisualStatus.Paid => "Uhrazeno",
            FakturaVisualStatus.Overdue => "Po splatnosti",
            FakturaVisualStatus.DueToday => "Splatnost dnes",
            FakturaVisualStatus.BeforeDue => "Před splatností",
            _ => "Neuhrazeno"
        };
    }

    public static string GetStatusCss(FakturaItem item)
    {
        return GetStatus(item) switch
        {
            FakturaVisualStatus.Paid => "is-paid",
            FakturaVisualStatus.Overdue => "is-overdue",
            FakturaVisualStatus.DueToday => "is-due-today",
            FakturaVisualStatus.BeforeDue => "is-before-due",
            _ => "is-unpaid"
        };
    }

    public static string GetStatusIcon(FakturaItem item)
    {
        // DueToday and BeforeDue share the clock icon, so only the text and CSS class tell them
        // apart.
        return GetStatus(item) switch
        {
            FakturaVisualStatus.Paid => "fas fa-check-circle",
            FakturaVisualStatus.Overdue => "fas fa-exclamation-triangle",
            FakturaVisualStatus.DueToday => "fas fa-clock",
            FakturaVisualStatus.BeforeDue => "fas fa-clock",
            _ => "fas fa-circle"
        };
    }

    public static string GetDueContext(FakturaItem item)
    {
        if (item is null || item.Uhrazeno || !item.DnyPoSplatnosti.HasValue)
        {
            return string.Empty;
        }

        var days = item.DnyPoSplatnosti.Value;
        // Example: days 3 becomes "3 dny po splatnosti", days -5 becomes "za 5 dní", and 0 becomes
        // "splatnost dnes".
        var formattedDays = FormatDays(Math.Abs(days));

        return days switch
        {
            > 0 => $"{formattedDays} po splatnosti",
            < 0 => $"za {formattedDays}",
            _ => "splatnost dnes"
        };
    }

    public static string FormatDate(DateTime? value)
    {
        // A fixed day.month.year pattern is used rather than the culture's default short date.
        return value?.ToString("dd.MM.yyyy", CzechCulture) ?? "—";
    }

    public static string FormatCurrency(decimal? value)
    {
        // The "C" format takes the currency symbol, separators and decimals from the cs-CZ
        // culture.
        return value is null ? "—" : value.Value.ToString("C", CzechCulture);
    }

    public static bool IsPdfAvailable(FakturaItem item)
    {
        // Needs both file and key; ProcessFileName sets them together only for a three-part key.
        return item is not null
            && !string.IsNullOrWhiteSpace(item.PDF_File)
            && !string.IsNullOrWhiteSpace(item.PDF_Key);
    }

    private static string FormatDays(int days)
    {
        // Only the exact values 1 and 2 to 4 get their own words. Example: 1 gives "1 den", 3
        // gives "3 dny", and 5, 22 or 0 give "dní".
        var unit = days switch
        {
            1 => "den",
            >= 2 and <= 4 => "dny",
            _ => "dní"
        };

        return $"{days} {unit}";
    }
}
