namespace tech.pritenix.welrovel.portal.Shared.Filters
{
    /// <summary>
    /// Raw form record. FormaItem adds the bit position and mask.
    /// </summary>
    public class FormaItemJSON
    {
        public int Id { get; set; } // Primární klíč formy
        public string? Name { get; set; } // Volitelné - název formy

    }
}
