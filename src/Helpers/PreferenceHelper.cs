/*
 * Wraps MAUI Preferences with a typed read that never throws, plus guarded removal and a full
 * clear. Get switches on T to pick the matching typed Preferences.Get overload. It returns the
 * caller's default when the key is missing, when the type is unsupported, or when the read fails.
 */
namespace SOLDETRO.Helpers
{
    public static class PreferenceHelper
    {
        public static T Get<T>(string key, T defaultValue = default)
        {
            // Checking for the key first means a missing key returns defaultValue without any
            // conversion being attempted.
            if (!Preferences.ContainsKey(key))
            {
                return defaultValue;
            }

            try
            {
                return typeof(T) switch
                {
                    Type t when t == typeof(string) => (T)(object)Preferences.Get(key, (string)(object)defaultValue),
                    Type t when t == typeof(int) => (T)(object)Preferences.Get(key, Convert.ToInt32(defaultValue)),
                    Type t when t == typeof(bool) => (T)(object)Preferences.Get(key, Convert.ToBoolean(defaultValue)),
                    Type t when t == typeof(double) => (T)(object)Preferences.Get(key, Convert.ToDouble(defaultValue)),
                    Type t when t == typeof(float) => (T)(object)Preferences.Get(key, Convert.ToSingle(defaultValue)),
                    Type t when t == typeof(long) => (T)(object)Preferences.Get(key, Convert.ToInt64(defaultValue)),
                    Type t when t == typeof(DateTime) => (T)(object)Preferences.Get(key, Convert.ToDateTime(defaultValue)),
                    _ => throw new NotSupportedException($"Type {typeof(T)} non supporté pour Preferences.Get")
                };
            }
            catch
            {
                // This catch also absorbs the NotSupportedException thrown by the switch, so
                // Get<decimal>("k", 1m) returns 1m instead of failing.
                return defaultValue;
            }
        }

        public static void Set<T>(string key, T value)
        {
            switch (value)
            {
                case string v: Preferences.Set(key, v); break;
                case int v: Preferences.Set(key, v); break;
                case bool v: Preferences.Set(key, v); break;
                case double v: Preferences.Set(key, v); break;
                case float v: Preferences.Set(key, v); break;
                case long v: Preferences.Set(key, v); break;
                case DateTime v: Preferences.Set(key, v); break;
                default: throw new NotSupportedException($"Type {typeof(T)} non supporté pour Preferences.Set");
            }
        }

        public static void Remove(string key)
        {
            if (Preferences.ContainsKey(key))
            {
                Preferences.Remove(key);
            }
        }

        public static void Clear()
        {
            // Wipes every key in the default preference store, not only the keys read through this
            // helper.
            Preferences.Clear();
        }


    }


}
