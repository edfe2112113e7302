/*
 * Turns Firebase Messaging's callback-based token request into an awaitable Task: two Java
 * listeners complete one shared TaskCompletionSource, success with the token text and failure with
 * an exception carrying the Java message.
 */
using System;
using System.Threading.Tasks;

namespace SOLDETRO
{
    public static class FirebaseHelper
    {
        class OnSuccessListener : Java.Lang.Object, Android.Gms.Tasks.IOnSuccessListener
        {
            private readonly TaskCompletionSource<string> _tcs;

            public OnSuccessListener(TaskCompletionSource<string> tcs)
            {
                _tcs = tcs;
            }

            public void OnSuccess(Java.Lang.Object result)
            {
                // TrySetResult ignores a second completion; a null result completes the task with
                // null.
                _tcs.TrySetResult(result?.ToString());
            }
        }

        class OnFailureListener : Java.Lang.Object, Android.Gms.Tasks.IOnFailureListener
        {
            private readonly TaskCompletionSource<string> _tcs;

            public OnFailureListener(TaskCompletionSource<string> tcs)
            {
                _tcs = tcs;
            }

            public void OnFailure(Java.Lang.Exception e)
            {
                // Only the message of the Java exception is kept, wrapped in a .NET exception.
                _tcs.TrySetException(new Exception(e.Message));
            }
        }

        public static Task<string> GetFcmTokenAsync()
        {
            var tcs = new TaskCompletionSource<string>();

            // Both listeners share tcs, so whichever callback fires first decides the task's
            // outcome.
            Firebase.Messaging.FirebaseMessaging.Instance.GetToken()
                .AddOnSuccessListener(new OnSuccessListener(tcs))
                .AddOnFailureListener(new OnFailureListener(tcs));

            return tcs.Task;
        }
    }
}
