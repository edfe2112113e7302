/*
 * Stores string values by key in SecureStorage; when it throws, the value is not kept, not even in
 * PreferenceHelper. Reads try SecureStorage first, and removal clears both stores.
 */
using System.Threading.Tasks;


namespace SOLDETRO;
public static class SecureStorageHelper
{
    public static async Task SaveAsync(string key, string value)
    {
        try
        {
            await SecureStorage.SetAsync(key, value);
        }
        catch (Exception)
        {
            // A secret must not land in plain preferences: it is not kept, and an older plain copy goes
            SOLDETRO.Helpers.PreferenceHelper.Remove(key);
        }
    }

    public static async Task<string> GetAsync(string key)
    {
        try
        {
            var value = await SecureStorage.GetAsync(key);
            // Null or empty secure values also fall through to PreferenceHelper, which is read
            // with an empty-string default.
            if (!string.IsNullOrEmpty(value))
                return value;
        }
        catch (Exception)
        {
            // Fall back to preferences if secure storage fails
        }

        return SOLDETRO.Helpers.PreferenceHelper.Get(key, string.Empty);
    }

    public static void Remove(string key)
    {
        // Swallowing SecureStorage errors lets the preference removal always run.
        try { SecureStorage.Remove(key); } catch { }
        SOLDETRO.Helpers.PreferenceHelper.Remove(key);
    }
}
