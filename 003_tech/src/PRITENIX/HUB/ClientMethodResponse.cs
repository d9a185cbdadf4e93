/*
 * Response shape that pairs an optional correlation id with untyped result data.
 */
namespace PRITENIX.HUB;

public class ClientMethodResponse()
{
    public string? CorrelationId { get; set; }

    public object? Data { get; set; }
}
