/*
 * Request and error message shapes: a request pairs an optional correlation id with a hub method
 * type and untyped data, and an error carries only a message.
 */
namespace PRITENIX.HUB;

public class ClientMethodRequest()
{
    public string? CorrelationId { get; set; }

    public HubMethodType MethodType { get; set; }

    public object? Data { get; set; }
}

public class ErrorResponse()
{
    public string Message { get; set; } = null!;
}
