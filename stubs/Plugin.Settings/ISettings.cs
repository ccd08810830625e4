// Stand-in for Plugin.Settings.Abstractions.ISettings of Xam.Plugins.Settings (not the real package):
// only the overloads the app calls (string, int, bool).
namespace Plugin.Settings.Abstractions
{
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);

        int GetValueOrDefault(string key, int defaultValue);

        bool GetValueOrDefault(string key, bool defaultValue);

        bool AddOrUpdateValue(string key, string value);

        bool AddOrUpdateValue(string key, int value);

        bool AddOrUpdateValue(string key, bool value);
    }
}
