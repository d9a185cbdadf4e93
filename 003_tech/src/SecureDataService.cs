/*
 * Stores app data as strings in the platform SecureStorage: the user mode as an enum name, a file
 * list as a JSON dictionary, a server timestamp in round-trip format, and per-file content as
 * AES-encrypted Base64. Each file's key string is stored beside its content under the file name
 * plus a suffix, so LoadFileDataAsync works only for names written earlier by SaveFileDataAsync.
 * EncryptData and the decrypt path both build their cipher through CreateAes, so the same key
 * string yields the same key bytes on both sides. IsDataValidAsync reads back the timestamp and
 * checks its age.
 */
using PRITENIX.HUB;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;

public class SecureDataService : ISecureDataService
{
    const string FileListKey = "file_list";
    const string TimestampKey = "data_timestamp";
    const string AppModeKey = "keytomode";
    /// <summary>
    /// Compared with fractional days in IsDataValidAsync, so a timestamp exactly 14.0 days old
    /// still counts as valid.
    /// </summary>
    const int MaxDataAgeDays = 14;
    const string KeySuffix = "_key";

    public async Task UpdateAppModeAsync(PRITENIX.HUB.AppUserMode mode)
    {   
        await SecureStorage.SetAsync(AppModeKey, mode.ToString());
    }
    public async Task<AppUserMode> GetAppModeAsync()
    {
        string appMode = await SecureStorage.GetAsync(AppModeKey);
        // A missing, empty or unrecognized stored value falls through to the default below;
        // Enum.TryParse also accepts numeric strings.
        if (!string.IsNullOrEmpty(appMode) && Enum.TryParse(appMode, out AppUserMode mode))
        {
            return mode;
        }
        return AppUserMode.public_user; // Default value if no valid mode is found
    }
    public async Task SaveFileListAsync(Dictionary<string, string> fileList)
    {
        string json = JsonSerializer.Serialize(fileList);
        await SecureStorage.SetAsync(FileListKey, json);
    }

    public async Task<Dictionary<string, string>> LoadFileListAsync()
    {
        string json = await SecureStorage.GetAsync(FileListKey);
        // Returns null rather than an empty dictionary when nothing was saved, so callers must
        // check for null.
        if (string.IsNullOrEmpty(json))
        {
            return null;
        }
        return JsonSerializer.Deserialize<Dictionary<string, string>>(json);
    }

    public async Task UpdateTimestampAsync(DateTime serverTimestamp)
    {
        // The "o" format keeps the DateTime kind, e.g. a UTC value is written with a trailing Z,
        // which GetTimestampAsync restores through RoundtripKind.
        await SecureStorage.SetAsync(TimestampKey, serverTimestamp.ToString("o"));
    }

    public async Task<DateTime?> GetTimestampAsync()
    {
        string ts = await SecureStorage.GetAsync(TimestampKey);
        if (ts != null && DateTime.TryParse(ts, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out DateTime result)) // "o" zpět jako UTC
        {
            return result;
        }
        return null;
    }

    public async Task<bool> IsDataValidAsync()
    {
        DateTime? ts = await GetTimestampAsync();
        if (ts == null)
            return false;

        // Example: a timestamp 13.5 days before now gives 13.5 and is valid, while 14.2 days is
        // not; with no stored timestamp the data is never valid.
        return (DateTime.UtcNow - ts.Value).TotalDays <= MaxDataAgeDays;
    }

    public async Task SaveFileDataAsync(string fileName, byte[] fileData, string encryptionKey)
    {
        byte[] encryptedData = EncryptData(fileData, encryptionKey);
        // The ciphertext is Base64-encoded because SecureStorage holds only strings, and
        // LoadFileDataAsync reverses this with Convert.FromBase64String.
        await SecureStorage.SetAsync(fileName, Convert.ToBase64String(encryptedData));
        await SecureStorage.SetAsync(fileName + KeySuffix, encryptionKey); // klíč pro LoadFileDataAsync
    }

    public async Task<byte[]> LoadFileDataAsync(string fileName)
    {
        string encoded = await SecureStorage.GetAsync(fileName);
        string key = await SecureStorage.GetAsync(fileName + KeySuffix);
        // Both the content entry and its key entry must exist; if either is missing, the method
        // returns null instead of throwing.
        if (string.IsNullOrEmpty(encoded) || key == null)
            return null;

        // dešifrovat (dříve se vracel šifrovaný obsah)
        byte[] encrypted = Convert.FromBase64String(encoded);
        using var aes = CreateAes(key);
        // The stored key string must match the one used when saving; with a different key,
        // TransformFinalBlock usually throws on invalid padding.
        return aes.CreateDecryptor().TransformFinalBlock(encrypted, 0, encrypted.Length);
    }

    public static string ComputeMd5(byte[] data)
    {
        using var md5 = MD5.Create();
        byte[] hash = md5.ComputeHash(data);
        // Yields 32 lowercase hex characters with no separators, e.g. the bytes 0A 1B become
        // "0a1b".
        return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
    }

    private static byte[] EncryptData(byte[] data, string key)
    {
        // Simple AES encryption example
        using var aes = CreateAes(key);
        using var encryptor = aes.CreateEncryptor();
        return encryptor.TransformFinalBlock(data, 0, data.Length);
    }

    private static Aes CreateAes(string key)
    {
        var aes = Aes.Create();
        // The key string is padded with spaces or cut to 32 characters and then UTF-8 encoded;
        // non-ASCII characters produce more than 32 bytes, which Aes rejects as an invalid key
        // size.
        aes.Key = Encoding.UTF8.GetBytes(key.PadRight(32).Substring(0, 32));
        aes.IV = new byte[16];
        return aes;
    }
}
