/*
 * Answers two capability questions through the Android PackageManager: whether the device reports
 * the microphone feature, and whether any installed activity can handle a speech-recognition
 * intent. Both methods are static and use the application context, so no instance is needed.
 */
using Android.Content;
using Android.Content.PM;
using Android.Speech;

namespace SOLDETRO.Platforms.Android
{
    class SpeechAvailabilityService
    {
        public static bool HasMicrophone()
        {
            var context = global::Android.App.Application.Context;
            var packageManager = context.PackageManager;

            if (packageManager.HasSystemFeature(PackageManager.FeatureMicrophone))
            {
                return true;
            }
            return false;
        }
        public static bool HasSpeechRecognition()
        {
            var context = global::Android.App.Application.Context;
            var intent = new Intent(RecognizerIntent.ActionRecognizeSpeech);
            // Flags of 0 apply no filtering, and a null or empty result both count as unavailable.
            var activities = context.PackageManager.QueryIntentActivities(intent, 0);

            return activities != null && activities.Count > 0;
        }
    }
}
