/*
 * Holds a single file key; ProductItemJSON collects these in its OUTPUT_HDD_FileKeys list.
 */
namespace tech.pritenix.welrovel.contracts;

public class FileItemJSON
{
    public string OUTPUT_HDD_FileKey { get; set; }
}
