/*
 * Declares async storage for the app mode, a string-to-string file list, a server timestamp with a
 * validity check, and per-file byte data saved with a key. The ledger load and save have default
 * bodies that return null and do nothing, so implementers need not supply them.
 */
using PRITENIX.HUB;



namespace tech.pritenix.welrovel.portal;

public interface ISecureDataService
{
    private const string FileListKey = "file_list";
    private const string TimestampKey = "data_timestamp";
    private const string AppModeKey = "keytomode";
    private const int MaxDataAgeDays = 14;

    Task UpdateAppModeAsync(AppUserMode mode);

    Task<AppUserMode> GetAppModeAsync();

    Task SaveFileListAsync(Dictionary<string, string> fileList);

    Task<Dictionary<string, string>> LoadFileListAsync();

    Task UpdateTimestampAsync(DateTime serverTimestamp);

    Task<DateTime?> GetTimestampAsync();

    Task<bool> IsDataValidAsync();

    Task SaveFileDataAsync(string fileName, byte[] fileData, string encryptionKey);

    Task<byte[]?> LoadFileDataAsync(string fileName);

    public Task<string?> LoadTransportV2OperationLedgerAsync(CancellationToken cancellationToken = default)
    {
        return Task.FromResult<string?>(null);
    }

    public Task SaveTransportV2OperationLedgerAsync(string json, CancellationToken cancellationToken = default)
    {
        return Task.CompletedTask;
    }
}
