namespace PRITENIX.HUB
{
    /// <summary>
    /// Skupining produktů dle číselníků povolených pro objednávání
    /// </summary>
    public enum WELROVEL_ProductGroup
    {
        /// <summary>
        /// 0 means no group has been assigned yet. Real groups start at 1.
        /// </summary>
        undecided = 0,

        // A
        LOG_A = 1,    //FROM LSASO7L02 +
        //                                            //  Obec
        //                                            //  Policie
        //                                            //  Hasici
        //                                            //  Záchranka

        // B
        LOG_B = 2,    //FROM LSASO7L02 +
                      //                                            //  Státní Správa
                      //                                            //  Veteriáři

        // C
        LOG_C = 3,    //FROM LSASO7L02 +
                      //                                            //  Zemědělci
                      //                                            //  Zemědělské asociace/spojení
                      //                                            //  Eshopy / Prodejny Zemědělců
    }
}
