namespace PRITENIX.HUB
{
    /// <summary>
    /// LECTr zakázky
    /// </summary>
    public enum OrderStatus
    {
        /// <summary>
        /// Values are not declared in numeric order, so ordering by declaration does not match
        /// ordering by number.
        /// </summary>
        newOrder = 0,                                  // nová neschválená zakázka od logistika
        newOrderLogistik = 6,
        webServer = 1,                                  // web
        welrovelServer = 2,                                  // server
        pohodaready = 3,                                 // server

        /// <summary>
        /// The draco and Pohoda notes mark which side sets each state.
        /// </summary>
        HOTOVO = 12,   // draco / Pohoda
        PRIPRAVENO = 13,   // draco
        CHYBA = 14,   // draco / Pohoda
        DELETED = 15,

        confirmed = 5,
        rejected = 11,                                 // dřív 6 = newOrderLogistik, nešlo rozlišit
        stav_7 = 7,
        stav_8 = 8,
        stav_9 = 9,
        stav_10 = 10,
    }
}
