/*
 * Carries the id and optional name that RozhodnutiItem copies at construction.
 */
namespace tech.pritenix.welrovel.portal.Shared.Filters
{
    public class RozhodnutiItemJSON
    {
        public int Id { get; set; }
        public string? Name { get; set; }

    }
}
