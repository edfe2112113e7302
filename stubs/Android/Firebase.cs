// Stand-in for Xamarin.Firebase (App, Messaging) and Xamarin.GooglePlayServices (Tasks, Basement): app start-up and the FCM token.
namespace Firebase
{
    public class FirebaseApp : Java.Lang.Object
    {
        private FirebaseApp(Android.Content.Context context) { ApplicationContext = context; }

        /// <summary>The default app once InitializeApp ran, else null.</summary>
        public static FirebaseApp Instance { get; private set; }

        public Android.Content.Context ApplicationContext { get; }

        public static FirebaseApp InitializeApp(Android.Content.Context context) => Instance ??= new FirebaseApp(context);
    }
}

namespace Firebase.Messaging
{
    public class FirebaseMessaging : Java.Lang.Object
    {
        /// <summary>
        /// A fresh random token is made at every process start, whereas Firebase keeps a phone's
        /// token across restarts.
        /// </summary>
        private static readonly string token = Guid.NewGuid().ToString("N") + ":APA91b" + Guid.NewGuid().ToString("N");

        public static FirebaseMessaging Instance { get; } = new();

        /// <summary>This phone's registration token, made once per process.</summary>
        public Android.Gms.Tasks.Task GetToken() => Android.Gms.Tasks.Task.FromResult(new Java.Lang.String(token));
    }
}

namespace Android.Gms.Tasks
{
    public interface IOnSuccessListener
    {
        void OnSuccess(Java.Lang.Object result);
    }

    public interface IOnFailureListener
    {
        void OnFailure(Java.Lang.Exception e);
    }

    /// <summary>A Play-services task; listeners added after completion are called at once.</summary>
    public class Task : Java.Lang.Object
    {
        private readonly Java.Lang.Object result;
        private readonly Java.Lang.Exception exception;

        private Task(Java.Lang.Object result, Java.Lang.Exception exception)
        {
            this.result = result;
            this.exception = exception;
        }

        internal static Task FromResult(Java.Lang.Object result) => new(result, null);

        public Task AddOnSuccessListener(IOnSuccessListener listener)
        {
            if (exception == null) listener.OnSuccess(result);
            return this;
        }

        public Task AddOnFailureListener(IOnFailureListener listener)
        {
            if (exception != null) listener.OnFailure(exception);
            return this;
        }
    }
}

namespace Android.Gms.Common
{
    public static class ConnectionResult
    {
        public const int Success = 0;
    }
}
