/*
 * Wraps one invoice record from FakturaItemJSON: it copies dates and amounts, marks the invoice
 * paid when the amount left to settle is below 1, and splits the record key into PDF file name,
 * key and MD5 parts. DnyPoSplatnosti and its text form are computed on each read from today's
 * date, so their values change from day to day without any setter being called.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PRITENIX.DATA;

public class FakturaItem : INotifyPropertyChanged
{
    public FakturaItem(FakturaItemJSON fakturaItemJSON)
    {
        Cislo = fakturaItemJSON.OUTPUT_POHODA_Cislo ?? "";
        DatumFakturace = U.GetDateTimeOrNull(fakturaItemJSON.OUTPUT_POHODA_Datum);
        DatumSplatnosti = U.GetDateTimeOrNull(fakturaItemJSON.OUTPUT_POHODA_DatSplat);
        DatumUhrady = U.GetDateTimeOrNull(fakturaItemJSON.OUTPUT_POHODA_DatLikv);

        HodnotaKLikvidaci = fakturaItemJSON.OUTPUT_POHODA_KcLikv;
        CelkemsDPH = fakturaItemJSON.OUTPUT_POHODA_TotalTax;
        CelkemBezDPH = fakturaItemJSON.OUTPUT_POHODA_TotalNoTax;
        const decimal paymentComparisonThreshold = 1m;

        // Paid only when the remaining amount exists and is under 1. Example: 0.40 gives true,
        // 1.00 gives false, and null gives false; negative amounts also count as paid.
        Uhrazeno =
            HodnotaKLikvidaci.HasValue &&
            HodnotaKLikvidaci.Value < paymentComparisonThreshold;
        // A null key becomes an empty string, which makes ProcessFileName return early and leaves
        // the three PDF_ properties empty.
        ProcessFileName(fakturaItemJSON.OUTPUT_POHODA_Key ?? "");
    }

    public string Cislo { get; set; }
    public DateTime? DatumFakturace { get; set; }
    public DateTime? DatumSplatnosti { get; set; }
    public DateTime? DatumUhrady { get; set; }
    public int? DnyPoSplatnosti
    {
        get
        {
            // No day count when the remaining amount is missing or not positive. An amount between
            // 0 and 1 still gets a count even though Uhrazeno is true, so callers check Uhrazeno
            // first.
            if (!HodnotaKLikvidaci.HasValue || HodnotaKLikvidaci.Value <= 0m)
            {
                return null;
            }

            if (!DatumSplatnosti.HasValue)
            {
                return null;
            }

            // Positive means the due date has passed. Example: a due date three days before today
            // gives 3, and one two days ahead gives -2. TimeSpan.Days truncates, so a due date
            // with a time of day counts fewer whole days.
            return (DateTime.Today - DatumSplatnosti.Value).Days;
        }
    }
    public string DnyPoSplatnostiText
    {
        get
        {
            if (!DnyPoSplatnosti.HasValue)
            {
                return string.Empty;
            }

            // The sign is dropped, so 3 days overdue and 3 days before due both show "3";
            // direction comes from DnyPoSplatnosti itself.
            return Math.Abs(DnyPoSplatnosti.Value).ToString();
        }
    }
    public decimal? HodnotaKLikvidaci { get; set; }
    public decimal? CelkemsDPH { get; set; }  
    public decimal? CelkemBezDPH { get; set; } 
    public bool Uhrazeno { get; set; } 
    public int Stav { get; set; }
    public string QRKod { get; set; }
    public int Dny { get; set; }

    // Generic Property Changed notifier.
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    public string PDF_File { get; set; } = string.Empty;
   public string PDF_Key { get; set; } = string.Empty;
    public string PDF_MD5 { get; set; } = string.Empty;

    /// <summary>
    /// Accepts only names with exactly three '_'-separated parts; any other count returns with the
    /// properties unchanged. Example: "A_B_C.pdf" gives PDF_File "A_C.pdf", PDF_Key "B" and PDF_MD5
    /// "C".
    /// </summary>
    public void ProcessFileName(string inputFileName)
    {
        if (string.IsNullOrWhiteSpace(inputFileName))
        {
            return;
        }

        // Split by '_'
        var parts = inputFileName.Split('_');
        if (parts.Length != 3)
        {
            return;
        }

        string part0 =  parts[0];
        string part1 = parts[1];
        string part2 = parts[2];
        // Only the last extension is stripped from the third part, so "C.x.pdf" leaves "C.x".
        string part2NoExt = Path.GetFileNameWithoutExtension(part2);

        // Build new file name from the parts.
        string updatedFileName = part0 + "_" + part2;

        // Assign the parts to the PDF_ properties.

        PDF_File = updatedFileName;
        PDF_Key = part1;
        PDF_MD5 = part2NoExt;
    }
}
