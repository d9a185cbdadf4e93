/*
 * Holds descriptive data about one file as plain string properties, with no logic or checks.
 */
using System.Runtime.CompilerServices;

namespace PRITENIX.DATA;

public class FileItem
{
    public string OriginalName { get; set; }

    public string FileType { get; set; }
    public string Sequence { get; set; }
    public string SHA256 { get; set; }
    public string MD5Content { get; set; }
    public string Extension { get; set; }
    public string FullFileName { get; set; }
}
