/*
 * Two enums: the stages of a chat message's delivery, and three logistic roles for chat documents.
 */
namespace PRITENIX.HUB
{
    public enum ChatDeliveryState
    {
        Pending,
        Sending,
        Sent,
        Failed
    }

    public enum ChatDocumentLogisticRole
    {
        LOG_A,
        LOG_B,
        LOG_C
    }
}
