/*
 * Interface with two key-based lookups, one returning a Guid and one returning a string.
 */
namespace PRITENIX.Preferences
{
    public interface IPreferencesService
    {
        Guid GetOrCreateGuid(string key);
        string GetOrCreateString(string key);
    }
}
