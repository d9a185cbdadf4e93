/*
 * Two result shapes: one pairs an identifier string with a new boolean status, and the other pairs
 * a reference GUID with an order status and a document number.
 */
namespace PRITENIX.HUB;


public class RESULT_UNIVERSAL_STATE_JSON()
{
    ////////////////////////////////////    
    // CLIENT SERVER MESSAGE
    ////////////////////////////////////

    public string? POHODA_ID { get; set; }

    public bool New_Status { get; set; }
}


public class RESULT_UNIVERSAL_GUID_JSON()
{
    ////////////////////////////////////    
    // CLIENT SERVER MESSAGE
    ////////////////////////////////////

    public Guid _GUID_ReferenceNumber { get; set; }

    public OrderStatus Status { get; set; }

    public string DocumentNumber { get; set; }
}
