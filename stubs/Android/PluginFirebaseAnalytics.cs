// Stand-in for Plugin.Firebase.Analytics: events and user properties are kept instead of sent.
namespace Plugin.Firebase.Analytics
{
    public interface IFirebaseAnalytics
    {
        void LogEvent(string eventName, IDictionary<string, object> parameters);
        void LogEvent(string eventName, params (string Key, object Value)[] parameters);
        void SetUserProperty(string name, string value);
    }

    /// <summary>An event as Analytics received it.</summary>
    public sealed record AnalyticsEvent(string Name, IReadOnlyDictionary<string, object> Parameters);

    /// <summary>
    /// The shared Analytics instance. Every logged event goes to <see cref="Events"/> in order;
    /// user properties to <see cref="UserProperties"/>.
    /// </summary>
    public static class CrossFirebaseAnalytics
    {
        public static List<AnalyticsEvent> Events { get; } = new();

        public static Dictionary<string, string> UserProperties { get; } = new();

        public static IFirebaseAnalytics Current { get; } = new Recorder();

        private sealed class Recorder : IFirebaseAnalytics
        {
            public void LogEvent(string eventName, IDictionary<string, object> parameters)
            {
                var copy = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>());
                lock (Events) Events.Add(new AnalyticsEvent(eventName, copy));
            }

            public void LogEvent(string eventName, params (string Key, object Value)[] parameters) =>
                LogEvent(eventName, parameters.ToDictionary(p => p.Key, p => p.Value));

            public void SetUserProperty(string name, string value)
            {
                lock (UserProperties) UserProperties[name] = value;
            }
        }
    }
}
