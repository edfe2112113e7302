/*
 * Sends usage events and one user property to Firebase Analytics through the Plugin.Firebase
 * cross-platform instance. Each method builds a parameter dictionary, calls
 * CrossFirebaseAnalytics.Current and swallows every exception, so a failing or unconfigured
 * analytics backend never reaches the calling page. The class keeps no state, so instances are
 * interchangeable and the calls need no particular order.
 */
using Plugin.Firebase.Analytics;

namespace SOLDETRO.Helpers
{
    public class AnalyticsHelper
    {
        public void LogScreenView(string screenName, string? screenClass = null)
        {
            try
            {
                // screen_class falls back to the screen name, so LogScreenView("Notes") sends
                // "Notes" as both screen_name and screen_class.
                CrossFirebaseAnalytics.Current.LogEvent("screen_view", new Dictionary<string, object>
                {
                    { "screen_name", screenName },
                    { "screen_class", screenClass ?? screenName }
                });
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The user property is set before the event is logged, and both share one try block, so if
        /// SetUserProperty throws, the event is skipped too.
        /// </summary>
        public void LogArchCPU(string cpuAbi)
        {
            try
            {
                // Définir une propriété utilisateur persistante
                CrossFirebaseAnalytics.Current.SetUserProperty("cpu_arch", cpuAbi);

                // Envoyer aussi un événement
                CrossFirebaseAnalytics.Current.LogEvent("cpu_architecture", new Dictionary<string, object>
                {
                    { "arch", cpuAbi }
                });
            }
            catch (Exception) { }
        }
        public void LogLogin(string method = "username_password")
        {
            try
            {
                CrossFirebaseAnalytics.Current.LogEvent("login", new Dictionary<string, object>
                {
                    { "method", method }
                });
            }
            catch (Exception) { }
        }

        public void LogSelectContent(string itemId, string itemName, string contentType = "default")
        {
            try
            {
                CrossFirebaseAnalytics.Current.LogEvent("select_content", new Dictionary<string, object>
                {
                    { "item_id", itemId },
                    { "item_name", itemName },
                    { "content_type", contentType }
                });
            }
            catch (Exception) { }
        }
        public void LogCustomEvent(string eventName, Dictionary<string, object>? parameters = null)
        {
            try
            {
                // A null dictionary selects the parameterless LogEvent overload instead of passing
                // null on.
                if (parameters == null)
                {
                    CrossFirebaseAnalytics.Current.LogEvent(eventName);
                }
                else
                {
                    CrossFirebaseAnalytics.Current.LogEvent(eventName, parameters);
                }
            }
            catch (Exception) { } // jamais crasher l’app si analytics plante
        }
    }
}
