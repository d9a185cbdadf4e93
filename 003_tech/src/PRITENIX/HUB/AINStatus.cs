/*
 * Holds a status value, an access level, a timestamp and a string-keyed map of data keys that
 * starts empty rather than null.
 */
namespace PRITENIX.HUB;

public class AINStatus()
{
    public ASINStatusType Status { get; set; }

    public ASINAccessLevel AccessLevel { get; set; }

    public DateTime TimeStamp { get; set; }

    public Dictionary<string, string> DataKeys { get; set; } = new();
}
