namespace PRITENIX.HUB
{
    /// <summary>
    /// Stav filtru zakázky v panelu pro draco.
    ///
    /// NotSupported — Pohoda objednávka tohoto typu zákazníka filtrování nepodporuje (NIKDY INVISIBLE)
    /// Hidden       — Pohoda filtrování podporuje, ale je právě vypnutý (INVISIBLE lze zobrazit)
    /// Default      — Pohoda filtrování podporuje a je právě zapnutý (INVISIBLE, lze schovat)
    /// </summary>
    public enum FilterState
    {
        /// <summary>
        /// Numeric values are explicit, so code that compares or stores them depends on 0, 1 and 2
        /// staying fixed.
        /// </summary>
        NotSupported = 0,  // NIKDY INVISIBLE
        Hidden = 1,  // INVISIBLE, lze zobrazit
        Default = 2,  // INVISIBLE, lze schovat
    }
}
