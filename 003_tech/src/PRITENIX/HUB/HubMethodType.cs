namespace PRITENIX.HUB
{
    /// <summary>
    /// Values are grouped by direction into separate numeric ranges: client to hub from 10, server
    /// to hub from 40, hub to server from 70, hub to client from 120. Add new members inside the
    /// matching range.
    /// </summary>
    public enum HubMethodType
    {
        ///INLINE BLOK AKCE z klienta na HUB 
        FROM_CLIENT__FOR_HUB__ConnectAsClient = 10,
        FROM_CLIENT__FOR_HUB__Activate = 11,
        FROM_CLIENT__FOR_HUB__Switch = 12,
        FROM_CLIENT__FOR_HUB__Inquiry = 13,
        FROM_CLIENT__FOR_HUB__Order = 14,
        FROM_CLIENT__FOR_HUB__ICO = 15,
        FROM_CLIENT__FOR_HUB__Inquiry_OZ_State = 16,
        FROM_CLIENT__FOR_HUB__Inquiry_Customer_State = 17,
        FROM_CLIENT__FOR_HUB__Order_OZ_State = 18,
        FROM_CLIENT__FOR_HUB__Order_LOGISTIK_State = 19,
        FROM_CLIENT__FOR_HUB__CompanyInternalNoteEdit = 20,
        FROM_CLIENT__FOR_HUB__ChatMessage = 21,
        FROM_CLIENT__FOR_HUB__ChatMessage_Delete = 22,
        FROM_CLIENT__FOR_HUB__Chat_GetActiveThreads = 23,
        FROM_CLIENT__FOR_HUB__Chat_SetThreadClosed = 24,
        FROM_CLIENT__FOR_HUB__Chat_MarkThreadRead = 25,
        FROM_CLIENT__FOR_HUB__WelrovelAiAsk = 26,

        ///INLINE BLOK AKCE z serveru na HUB 
        FROM_SERVER__FOR_HUB_ConnectAsServer = 40,
        FROM_SERVER__FOR_HUB_AKCE_SENDEMAIL_SendInvitation = 41,


        ///INLINE BLOK AKCE z HUB na server 
        FROM_HUB__FOR_SERVER_Allowed = 70,
        FROM_HUB__FOR_SERVER_Inquiry = 71,
        FROM_HUB__FOR_SERVER_Order = 72,
        FROM_HUB__FOR_SERVER_Activate = 73,
        FROM_HUB__FOR_SERVER_FileUpdatesChanged = 74,
        ///INLINE BLOK AKCE ČÁSTEČNĚ z HUB na client 
        FROM_HUB__FOR_CLIENT_POWERUSER_MESSAGE = 120,
        FROM_HUB__FOR_CLIENT_POWERUSER_CHATS = 121,
    }
}
