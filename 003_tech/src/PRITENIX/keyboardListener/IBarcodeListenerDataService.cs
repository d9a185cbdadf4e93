/*
 * Settable last scanned barcode, plus a dictionary mapping each barcode string to an int.
 */
namespace PRITENIX.keyboardListener
{
    public interface IBarcodeListenerDataService
    {
        string ScannedBarcode { get; set; }
        Dictionary<string, int> Barcodes { get; set; }
    }
}
