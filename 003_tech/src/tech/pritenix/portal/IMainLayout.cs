namespace tech.pritenix.portal;

/// <summary>
/// Awaitable so a caller can wait until the file refresh has finished.
/// </summary>
public interface IMainLayout
{
	Task UpdateFilesAsync();
}
