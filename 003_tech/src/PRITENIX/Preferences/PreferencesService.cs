/*
 * Keeps string values under string keys in one JSON file in the app data directory. Each public
 * call reads the whole file, and a call that adds a key writes the whole file back, so nothing is
 * cached between calls. Both getters fill a missing key with a new GUID string and return what is
 * stored from then on.
 */
using PRITENIX.Paths;
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace PRITENIX.Preferences;

public class PreferencesService : IPreferencesService
{
    private readonly string _programDataPath;
    private readonly string _preferencesFile;

    public PreferencesService(IPathsService pathsService)
    {
        _programDataPath = pathsService.getAppDataDirectory();
       
        _preferencesFile = Path.Combine(_programDataPath, "preferences.json");
    }

    // Load preferences from file
    private PreferencesData LoadPreferences()
    {
        // Creating the directory here means the later save can write the file even on a first run.
        if (!Directory.Exists(_programDataPath))
        {
            Directory.CreateDirectory(_programDataPath);
        }

        if (File.Exists(_preferencesFile))
        {
            var jsonString = File.ReadAllText(_preferencesFile);
            // A file holding JSON null gives null from the deserializer, so this falls back to an
            // empty set.
            return JsonConvert.DeserializeObject<PreferencesData>(jsonString) ?? new PreferencesData();
        }
        return new PreferencesData();
    }

    // Save preferences to file
    private void SavePreferences(PreferencesData preferences)
    {
        var jsonString = JsonConvert.SerializeObject( preferences, Newtonsoft.Json.Formatting.Indented);
      
        File.WriteAllText(_preferencesFile, jsonString);
    }

    public Guid GetOrCreateGuid(string key)
    {
        var preferences = LoadPreferences();
        if (!preferences.Data.ContainsKey(key))
        {
            var newGuid = Guid.NewGuid();
            preferences.Data[key] = newGuid.ToString();
            SavePreferences(preferences);
            return newGuid;
        }
        else
        {
            // Guid.Parse throws if the stored text under this key is not a GUID.
            return Guid.Parse(preferences.Data[key]);
        }
    }


    public string GetOrCreateString(string key)
    {
        var preferences = LoadPreferences();
        if (!preferences.Data.ContainsKey(key))
        {
            // A missing key gets a GUID string, so a value made here can later be read by
            // GetOrCreateGuid too.
            var generated = Guid.NewGuid().ToString();
            preferences.Data[key] = generated;
            SavePreferences(preferences);
          
        }
        return preferences.Data[key];
    }

    // Nested class to store preferences
    private class PreferencesData
    {
        /// <summary>
        /// Starts empty, so a new file or JSON without a Data property still gives a usable
        /// dictionary.
        /// </summary>
        public Dictionary<string, string> Data { get; set; } = [];
    }
}
