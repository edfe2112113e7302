// Stand-in for Mono.Android (Android.OS, .Net, .Icu.Util, .Graphics, .Media, .Speech, .Text, .Views, .Manifest, .InputMethodServices).
using System.Globalization;
using System.Text.RegularExpressions;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        N = 24,
        O = 26,
        Tiramisu = 33,
        UpsideDownCake = 34,
    }

    public static class Build
    {
        /// <summary>The phone's ABIs: a 64-bit x86 emulator.</summary>
        public static IList<string> SupportedAbis { get; } = new List<string> { "x86_64" }.AsReadOnly();

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
            public static string Release => "14";
        }
    }

    /// <summary>A bag of named values (an intent's extras, an activity's saved state).</summary>
    public sealed class Bundle : Java.Lang.Object
    {
        internal Dictionary<string, object> Values { get; } = new();
    }

    public interface IBinder { }

    internal sealed class Binder : Java.Lang.Object, IBinder { }
}

namespace Android.Net
{
    /// <summary>A URI kept as its text: scheme://authority/path?query.</summary>
    public class Uri : Java.Lang.Object
    {
        private readonly string text;

        private Uri(string text) { this.text = text; }

        public static Uri Parse(string uriString) => new(uriString);

        public static Uri FromFile(Java.IO.File file) => new("file://" + file.CanonicalPath);

        /// <summary>The URI without its query part.</summary>
        internal string WithoutQuery
        {
            get
            {
                int q = text.IndexOf('?');
                return q < 0 ? text : text.Substring(0, q);
            }
        }

        private string PathPart
        {
            get
            {
                string s = WithoutQuery;
                int scheme = s.IndexOf("://", StringComparison.Ordinal);
                if (scheme < 0) return s;
                int slash = s.IndexOf('/', scheme + 3);
                return slash < 0 ? "" : s.Substring(slash);
            }
        }

        public string LastPathSegment
        {
            get
            {
                string[] segments = PathPart.Split('/', StringSplitOptions.RemoveEmptyEntries);
                return segments.Length == 0 ? null : System.Uri.UnescapeDataString(segments[^1]);
            }
        }

        public Builder BuildUpon() => new(text);

        public override string ToString() => text;

        public sealed class Builder : Java.Lang.Object
        {
            private string path;
            private string query;

            internal Builder(string text)
            {
                int q = text.IndexOf('?');
                path = q < 0 ? text : text.Substring(0, q);
                query = q < 0 ? "" : text.Substring(q + 1);
            }

            public Builder AppendPath(string newSegment)
            {
                path = path.TrimEnd('/') + "/" + System.Uri.EscapeDataString(newSegment);
                return this;
            }

            public Builder AppendQueryParameter(string key, string value)
            {
                string pair = System.Uri.EscapeDataString(key) + "=" + System.Uri.EscapeDataString(value ?? "");
                query = query.Length == 0 ? pair : query + "&" + pair;
                return this;
            }

            public Uri Build() => new(query.Length == 0 ? path : path + "?" + query);
        }
    }
}

namespace Android.Icu.Util
{
    public class TimeZone : Java.Lang.Object
    {
        internal TimeZoneInfo Info { get; }

        private TimeZone(string id, TimeZoneInfo info)
        {
            ID = id;
            Info = info;
        }

        public string ID { get; }

        public static TimeZone Default => new(TimeZoneInfo.Local.Id, TimeZoneInfo.Local);

        /// <summary>
        /// The zone of a system id, or of a custom id "GMT+hh:mm" / "GMT-hhmm" / "GMT+h"; an id that
        /// is neither is the unknown zone, which runs on GMT.
        /// </summary>
        public static TimeZone GetTimeZone(string id)
        {
            if (id != null)
            {
                var custom = Regex.Match(id, @"^GMT([+-])(\d{1,2})(?::?(\d{2}))?$");
                if (custom.Success)
                {
                    int hours = int.Parse(custom.Groups[2].Value, CultureInfo.InvariantCulture);
                    int minutes = custom.Groups[3].Success ? int.Parse(custom.Groups[3].Value, CultureInfo.InvariantCulture) : 0;
                    var offset = new TimeSpan(hours, minutes, 0);
                    if (custom.Groups[1].Value == "-") offset = -offset;
                    return new TimeZone(id, TimeZoneInfo.CreateCustomTimeZone(id, offset, id, id));
                }
                if (TimeZoneInfo.TryFindSystemTimeZoneById(id, out var info))
                    return new TimeZone(id, info);
            }
            return new TimeZone("Etc/Unknown", TimeZoneInfo.Utc);
        }
    }

    /// <summary>A point in time read and set through the date fields of its zone (months from 0).</summary>
    public class Calendar : Java.Lang.Object
    {
        private readonly TimeZoneInfo zone;

        private Calendar(TimeZone timeZone)
        {
            zone = timeZone.Info;
            TimeInMillis = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static Calendar Instance => new(TimeZone.Default);

        public static Calendar GetInstance(TimeZone zone) => new(zone);

        public long TimeInMillis { get; set; }

        public Java.Util.Date Time => new(TimeInMillis);

        private DateTime Local => TimeZoneInfo.ConvertTime(DateTimeOffset.FromUnixTimeMilliseconds(TimeInMillis), zone).DateTime;

        private void SetLocal(DateTime local) =>
            TimeInMillis = new DateTimeOffset(local, zone.GetUtcOffset(local)).ToUnixTimeMilliseconds();

        /// <summary>Sets year, month (0-11) and day, keeping the time of day; out-of-range fields roll over.</summary>
        public void Set(int year, int month, int date)
        {
            DateTime l = Local;
            SetLocal(year, y => y.AddMonths(month).AddDays(date - 1).Add(l.TimeOfDay));
        }

        /// <summary>Sets year, month (0-11), day, hour and minute, keeping the seconds.</summary>
        public void Set(int year, int month, int date, int hourOfDay, int minute)
        {
            DateTime l = Local;
            SetLocal(year, y => y.AddMonths(month).AddDays(date - 1)
                .AddHours(hourOfDay).AddMinutes(minute).AddSeconds(l.Second).AddMilliseconds(l.Millisecond));
        }

        /// <summary>From the 1st of January of a year; a year before 1 (which DateTime can't hold) is taken 400-year cycles later, then moved back.</summary>
        private void SetLocal(int year, Func<DateTime, DateTime> fromNewYear)
        {
            int cycles = year < 1 ? (400 - year) / 400 : 0;
            SetLocal(fromNewYear(new DateTime(year + 400 * cycles, 1, 1)));
            TimeInMillis -= cycles * 146097L * 86_400_000;
        }
    }
}

namespace Android.Graphics
{
    /// <summary>An ARGB colour; cast to int for its packed value.</summary>
    public readonly struct Color
    {
        private readonly int argb;

        private Color(int argb) { this.argb = argb; }

        public static Color Blue => new(unchecked((int)0xFF0000FF));

        public static explicit operator int(Color color) => color.argb;

        /// <summary>The colour of hue (0-360), saturation and value (0-1), with the given alpha (0-255).</summary>
        public static Color HSVToColor(int alpha, float[] hsv)
        {
            float h = ((hsv[0] % 360) + 360) % 360, s = Math.Clamp(hsv[1], 0, 1), v = Math.Clamp(hsv[2], 0, 1);
            float c = v * s, x = c * (1 - Math.Abs(h / 60 % 2 - 1)), m = v - c;
            (float r, float g, float b) = (int)(h / 60) switch
            {
                0 => (c, x, 0f),
                1 => (x, c, 0f),
                2 => (0f, c, x),
                3 => (0f, x, c),
                4 => (x, 0f, c),
                _ => (c, 0f, x),
            };
            int Byte(float f) => (int)MathF.Round((f + m) * 255);
            return new Color((Math.Clamp(alpha, 0, 255) << 24) | (Byte(r) << 16) | (Byte(g) << 8) | Byte(b));
        }
    }
}

namespace Android.Media
{
    public enum AudioUsageKind { Notification = 5 }

    public enum AudioContentType { Sonification = 4 }

    public class AudioAttributes : Java.Lang.Object
    {
        public AudioUsageKind Usage { get; private set; }
        public AudioContentType ContentType { get; private set; }

        public class Builder : Java.Lang.Object
        {
            private readonly AudioAttributes attributes = new();
            public Builder SetUsage(AudioUsageKind usage) { attributes.Usage = usage; return this; }
            public Builder SetContentType(AudioContentType contentType) { attributes.ContentType = contentType; return this; }
            public AudioAttributes Build() => attributes;
        }
    }

    /// <summary>Plays a sound: a headless phone has no speaker, so each start is recorded in <see cref="Played"/>.</summary>
    public class MediaPlayer : Java.Lang.Object
    {
        private string source;

        /// <summary>The file of every sound started, in order.</summary>
        public static List<string> Played { get; } = new();

        public event EventHandler Prepared;

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length) => source = fd.PathName;

        public void Prepare()
        {
            if (source == null)
                throw new InvalidOperationException("No data source.");
            Prepared?.Invoke(this, EventArgs.Empty);
        }

        public void Start()
        {
            lock (Played) Played.Add(source);
        }
    }
}

namespace Android.Speech
{
    public static class RecognizerIntent
    {
        public const string ActionRecognizeSpeech = "android.speech.action.RECOGNIZE_SPEECH";
    }
}

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        ClassNumber = 0x2,
        NumberFlagSigned = 0x1000,
        NumberFlagDecimal = 0x2000,
    }

    public interface IKeyListener { }
}

namespace Android.Text.Method
{
    /// <summary>A key listener that lets through only the given characters.</summary>
    public class DigitsKeyListener : Java.Lang.Object, Android.Text.IKeyListener
    {
        private readonly string accepted;
        private DigitsKeyListener(string accepted) { this.accepted = accepted; }
        public static DigitsKeyListener GetInstance(string accepted) => new(accepted);
        public override string ToString() => "DigitsKeyListener[" + accepted + "]";
    }
}

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View(Android.Content.Context context) { }
        public Android.OS.IBinder WindowToken { get; } = new Android.OS.Binder();
    }
}

namespace Android.Views.InputMethods
{
    public enum HideSoftInputFlags { None = 0 }

    /// <summary>The soft keyboard; a headless phone shows none, so hiding it always succeeds.</summary>
    public class InputMethodManager : Java.Lang.Object
    {
        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags) => windowToken != null;
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string PostNotifications = "android.permission.POST_NOTIFICATIONS";
        }
    }
}

namespace Android.InputMethodServices
{
    /// <summary>Base of keyboard services (none here; the namespace is imported by the numeric-input handler).</summary>
    public abstract class InputMethodService : Android.App.Service { }
}
