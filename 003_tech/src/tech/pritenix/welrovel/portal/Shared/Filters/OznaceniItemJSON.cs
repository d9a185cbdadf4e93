using tech.pritenix.welrovel.contracts;

namespace tech.pritenix.welrovel.portal.Shared.Filters
{
    /// <summary>
    /// Represents the labelling data of a product (crops, restrictions, slopes, margins, bee protection).
    /// </summary>
    /// <remarks>All string properties may be null if the corresponding data is unavailable.</remarks>
    public class OznaceniItemJSON
    {
        /// <summary>
        /// CISLO_REGISTRACE
        /// </summary>
        public string? MDB_OZNACENI_KEYPRIPRAVEK { get; set; }
        /// <summary>
        /// Obchodní název produktu.
        /// </summary>
        public string? MDB_OZNACENI_NAZPRIPRU { get; set; }
        /// <summary>
        /// Obiljniny; Lilek;Hlavkovy salat ledovy;Hlavkovy salat maslovy;Hlavkovy salat polotucny;Rajce;Oves;Ampelografie - moderni;
        /// </summary>
        public string? MDB_OZNACENI_PLODINA { get; set; }
        /// <summary>
        /// bez omezení
        /// </summary>
        public string? MDB_OZNACENI_OP1 { get; set; }
        /// <summary>
        /// pouze venku
        /// </summary>
        public string? MDB_OZNACENI_OP2 { get; set; }
        /// <summary>
        /// Cílový povrch nebo substrát.
        /// </summary>
        public string? MDB_OZNACENI_POVRCH { get; set; }
        /// <summary>
        /// Nelze aplikovat na svazích nad 17%.
        /// </summary>
        public string? MDB_OZNACENI_SVAH1 { get; set; }
        /// <summary>
        /// Aplikujte pouze kolmo na vrstevnice
        /// </summary>
        public string? MDB_OZNACENI_SVAH2 { get; set; }
        /// <summary>
        /// The margin fields have no description; like the other fields, they may be null.
        /// </summary>
        public string? MDB_OZNACENI_OKRAJ1 { get; set; }
        public string? MDB_OZNACENI_OKRAJ2 { get; set; }
        /// <summary>
        /// Důležitá informace pro ochranu včel.
        /// </summary>
        public string? MDB_OZNACENI_VCELY { get; set; }
        /// <summary>
        /// Instrukce aplikace v polních kulturách.
        /// </summary>
        public string? MDB_OZNACENI_POZEMEK { get; set; }

    }
}
