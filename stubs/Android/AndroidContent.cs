// Stand-in for Mono.Android (Android.Content, .PM, .Res, Android.Database, Android.Provider): contexts, intents, receivers, the content provider.
using System.Globalization;
using System.Reflection;

namespace Android.Content
{
    /// <summary>
    /// What an application, activity or service can ask the system for. The system here is this
    /// process: services are created in it, broadcasts delivered in it, activities recorded.
    /// </summary>
    public abstract class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";
        public const string AlarmService = "alarm";
        public const string InputMethodService = "input_method";

        private static readonly object Gate = new();
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter)> Registered = new();
        private static readonly Dictionary<Type, Android.App.Service> Running = new();
        private static int lastStartId;

        public string PackageName => Android.App.Application.PackageNameValue;
        public ContentResolver ContentResolver => new ContentResolver();
        public PM.PackageManager PackageManager => new PM.PackageManager();
        public Res.AssetManager Assets => new Res.AssetManager();

        public Java.Lang.Object GetSystemService(string name) => name switch
        {
            NotificationService => new Android.App.NotificationManager(),
            AlarmService => new Android.App.AlarmManager(),
            InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
            _ => null,
        };

        /// <summary>Records the activity intent (an installer, the calendar, ...) as started.</summary>
        public void StartActivity(Intent intent)
        {
            // Only records the intent in Application.StartedActivities and launches nothing,
            // unlike Android, which starts the activity the intent resolves to.
            lock (Android.App.Application.StartedActivities)
                Android.App.Application.StartedActivities.Add(intent);
        }

        public ComponentName StartService(Intent intent) => StartServiceFor(intent);

        public ComponentName StartForegroundService(Intent intent) => StartServiceFor(intent);

        /// <summary>Creates the service named by the intent once (OnCreate), then hands it the intent (OnStartCommand).</summary>
        private static ComponentName StartServiceFor(Intent intent)
        {
            Type type = intent.ComponentType;
            if (type == null || !typeof(Android.App.Service).IsAssignableFrom(type) || type.IsAbstract)
                return null;
            Android.App.Service service;
            bool created = false;
            int startId;
            lock (Gate)
            {
                if (!Running.TryGetValue(type, out service))
                {
                    service = (Android.App.Service)Activator.CreateInstance(type);
                    Running[type] = service;
                    created = true;
                }
                startId = ++lastStartId;
            }
            // OnCreate and then OnStartCommand run synchronously on the caller's thread before
            // StartService returns. The flags argument is always 0. Android instead schedules
            // these callbacks on the app's main thread after the call returns.
            if (created)
                service.OnCreate();
            service.OnStartCommand(intent, 0, startId);
            return new ComponentName(type);
        }

        internal static void ServiceStopped(Android.App.Service service)
        {
            lock (Gate)
            {
                if (Running.TryGetValue(service.GetType(), out var s) && ReferenceEquals(s, service))
                    Running.Remove(service.GetType());
            }
        }

        internal static List<Android.App.Service> RunningServiceList()
        {
            lock (Gate) return Running.Values.ToList();
        }

        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (Gate) Registered.Add((receiver, filter));
            // Always returns null because this stub keeps no sticky broadcasts. Android returns
            // the most recent sticky intent that matches the filter, if there is one.
            return null;
        }

        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            // Removing a receiver that was never registered does nothing here, whereas Android
            // throws IllegalArgumentException.
            lock (Gate) Registered.RemoveAll(r => ReferenceEquals(r.Receiver, receiver));
        }

        /// <summary>
        /// Delivers the intent: to the receiver class it names, or else to the registered receivers
        /// whose filter has its action and to every receiver class whose [IntentFilter] names it.
        /// </summary>
        public void SendBroadcast(Intent intent)
        {
            var targets = new List<BroadcastReceiver>();
            if (intent.ComponentType != null)
            {
                if (typeof(BroadcastReceiver).IsAssignableFrom(intent.ComponentType) && !intent.ComponentType.IsAbstract)
                    targets.Add((BroadcastReceiver)Activator.CreateInstance(intent.ComponentType));
            }
            else if (intent.Action != null)
            {
                // Registered receivers are matched on the action alone, since IntentFilter here
                // holds only actions. Android also matches an intent's data and categories against
                // the filter.
                lock (Gate)
                    targets.AddRange(Registered.Where(r => r.Filter.Actions.Contains(intent.Action)).Select(r => r.Receiver));
                // Any enabled receiver class whose IntentFilter attribute lists the action gets
                // the broadcast, and Exported is ignored. Since Android 8.0, Android no longer
                // delivers most implicit broadcasts to manifest-declared receivers.
                foreach (Type type in ManifestReceivers(intent.Action))
                    targets.Add((BroadcastReceiver)Activator.CreateInstance(type));
            }
            // Each receiver's OnReceive runs synchronously on the caller's thread, in list order,
            // before SendBroadcast returns. Android delivers broadcasts asynchronously.
            foreach (var receiver in targets)
                receiver.OnReceive(this, intent);
        }

        private static IEnumerable<Type> ManifestReceivers(string action)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (Type type in types)
                {
                    if (type.IsAbstract || !typeof(BroadcastReceiver).IsAssignableFrom(type))
                        continue;
                    var declared = type.GetCustomAttribute<BroadcastReceiverAttribute>();
                    if (declared != null && !declared.Enabled)
                        continue;
                    if (type.GetCustomAttributes<Android.App.IntentFilterAttribute>().Any(f => f.Actions.Contains(action)))
                        yield return type;
                }
            }
        }
    }

    /// <summary>The component a started service answers with.</summary>
    public sealed class ComponentName : Java.Lang.Object
    {
        internal ComponentName(Type type) { ClassName = type.FullName; }
        public string ClassName { get; }
    }

    [Flags]
    public enum ActivityFlags
    {
        GrantReadUriPermission = 0x00000001,
        NewTask = 0x10000000,
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        private Android.OS.Bundle extras;

        public Intent(string action) { Action = action; }

        /// <summary>An explicit intent for the component class <paramref name="type"/> (a service, a receiver, an activity).</summary>
        public Intent(Context packageContext, Type type) { ComponentType = type; }

        public string Action { get; set; }
        public Android.Net.Uri Data { get; private set; }
        /// <summary>The MIME type of <see cref="Data"/>.</summary>
        public string Type { get; private set; }
        public ActivityFlags Flags { get; private set; }
        /// <summary>The component class the intent names, or null for an implicit intent.</summary>
        public Type ComponentType { get; }
        /// <summary>The extras, or null when none was put.</summary>
        public Android.OS.Bundle Extras => extras;

        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }
        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);

        private Intent Put(string name, object value)
        {
            (extras ??= new Android.OS.Bundle()).Values[name] = value;
            return this;
        }

        public string GetStringExtra(string name) => Get(name) as string;
        public int GetIntExtra(string name, int defaultValue) => Get(name) is int v ? v : defaultValue;
        public long GetLongExtra(string name, long defaultValue) => Get(name) is long v ? v : defaultValue;
        public bool GetBooleanExtra(string name, bool defaultValue) => Get(name) is bool v ? v : defaultValue;

        private object Get(string name) => extras != null && extras.Values.TryGetValue(name, out var v) ? v : null;

        public override string ToString() =>
            $"Intent {{ act={Action} dat={Data} typ={Type} flg={Flags} cmp={ComponentType?.FullName} }}";
    }

    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        public abstract void OnReceive(Context context, Intent intent);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        public bool Enabled { get; set; } = true;
        public bool Exported { get; set; }
        public string Label { get; set; }
    }

    /// <summary>The actions a receiver registered at run time listens to.</summary>
    public class IntentFilter : Java.Lang.Object
    {
        internal List<string> Actions { get; } = new();
        public IntentFilter(string action) { Actions.Add(action); }
        public void AddAction(string action) => Actions.Add(action);
    }

    public sealed class ContentValues : Java.Lang.Object
    {
        internal Dictionary<string, object> Values { get; } = new();
        public void Put(string key, string value) => Values[key] = value;
        public void Put(string key, int value) => Values[key] = value;
        public void Put(string key, long value) => Values[key] = value;
        /// <summary>Kept as 1 or 0, as the providers' integer columns keep a boolean.</summary>
        public void Put(string key, bool value) => Values[key] = value ? 1 : 0;
    }

    public static class ContentUris
    {
        /// <summary>The id in the last path segment, or -1 when the path is empty.</summary>
        public static long ParseId(Android.Net.Uri contentUri)
        {
            string last = contentUri.LastPathSegment;
            return last == null ? -1 : long.Parse(last, CultureInfo.InvariantCulture);
        }

        public static Android.Net.Uri WithAppendedId(Android.Net.Uri contentUri, long id) =>
            contentUri.BuildUpon().AppendPath(id.ToString(CultureInfo.InvariantCulture)).Build();

        public static Android.Net.Uri.Builder AppendId(Android.Net.Uri.Builder builder, long id) =>
            builder.AppendPath(id.ToString(CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The content providers: one in-memory table per content URI (without query and trailing id),
    /// rows with an "_id" given on insert. A trailing numeric segment selects that row.
    /// </summary>
    public sealed class ContentResolver : Java.Lang.Object
    {
        /// <summary>
        /// Every "provider" lives in this process-wide dictionary keyed by the URI text without its
        /// query or trailing id, and a table is created on first use. Android routes each call to
        /// the provider registered for the URI's authority.
        /// </summary>
        private static readonly Dictionary<string, Table> Tables = new();

        private sealed class Table
        {
            public long LastId;
            public readonly List<Dictionary<string, object>> Rows = new();
        }

        private static (Table Table, long? Id) Resolve(Android.Net.Uri uri)
        {
            string path = uri.WithoutQuery;
            long? id = null;
            string last = uri.LastPathSegment;
            if (last != null && long.TryParse(last, NumberStyles.None, CultureInfo.InvariantCulture, out long n))
            {
                id = n;
                path = path.Substring(0, path.LastIndexOf('/'));
            }
            lock (Tables)
            {
                if (!Tables.TryGetValue(path, out var table))
                    Tables[path] = table = new Table();
                return (table, id);
            }
        }

        public Android.Net.Uri Insert(Android.Net.Uri url, ContentValues values)
        {
            var (table, _) = Resolve(url);
            long id;
            lock (Tables)
            {
                id = ++table.LastId;
                var row = new Dictionary<string, object> { ["_id"] = id };
                foreach (var kv in values.Values)
                    if (kv.Key != "_id")
                        row[kv.Key] = kv.Value;
                table.Rows.Add(row);
            }
            return ContentUris.WithAppendedId(Android.Net.Uri.Parse(url.WithoutQuery), id);
        }

        public int Update(Android.Net.Uri uri, ContentValues values, string where, string[] selectionArgs)
        {
            var (table, id) = Resolve(uri);
            lock (Tables)
            {
                var rows = Match(table, id, where, selectionArgs);
                foreach (var row in rows)
                    foreach (var kv in values.Values)
                        if (kv.Key != "_id")
                            row[kv.Key] = kv.Value;
                return rows.Count;
            }
        }

        public int Delete(Android.Net.Uri url, string where, string[] selectionArgs)
        {
            var (table, id) = Resolve(url);
            lock (Tables)
            {
                var rows = Match(table, id, where, selectionArgs);
                table.Rows.RemoveAll(r => rows.Contains(r));
                return rows.Count;
            }
        }

        public Android.Database.ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var (table, id) = Resolve(uri);
            lock (Tables)
            {
                var rows = Match(table, id, selection, selectionArgs);
                if (!string.IsNullOrWhiteSpace(sortOrder))
                    rows = Sort(rows, sortOrder);
                string[] columns = projection ?? table.Rows.SelectMany(r => r.Keys).Distinct().ToArray();
                var data = rows.Select(r => columns.Select(c => r.TryGetValue(c, out var v) ? v : null).ToArray()).ToList();
                return new Android.Database.ListCursor(columns, data);
            }
        }

        /// <summary>Rows of the table that have the id (when the URI names one) and meet the selection.</summary>
        private static List<Dictionary<string, object>> Match(Table table, long? id, string selection, string[] args)
        {
            var conditions = ParseSelection(selection, args);
            if (id != null)
                conditions.Add(("_id", id.Value.ToString(CultureInfo.InvariantCulture)));
            return table.Rows.Where(r => conditions.All(c => r.TryGetValue(c.Column, out var v) && Text(v) == c.Value)).ToList();
        }

        /// <summary>Reads "col = ?" or "col = literal" terms joined by AND; '?' takes the next argument.</summary>
        private static List<(string Column, string Value)> ParseSelection(string selection, string[] args)
        {
            var conditions = new List<(string, string)>();
            if (string.IsNullOrWhiteSpace(selection))
                return conditions;
            int next = 0;
            foreach (string term in System.Text.RegularExpressions.Regex.Split(selection, @"\s+AND\s+", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
            {
                // A term with no '=' throws ArgumentException, and every other term becomes an
                // equality on text. Only "col = value" terms joined by AND work here, whereas
                // Android hands the selection to the provider, typically as an SQL WHERE clause.
                int eq = term.IndexOf('=');
                if (eq <= 0)
                    throw new ArgumentException("Unsupported selection: " + selection);
                string column = term.Substring(0, eq).Trim().Trim('(', ')');
                string operand = term.Substring(eq + 1).Trim().Trim('(', ')');
                string value;
                if (operand == "?")
                {
                    if (args == null || next >= args.Length)
                        throw new ArgumentException("Missing selection argument for " + column);
                    value = args[next++];
                }
                else
                    value = operand.Trim('\'');
                conditions.Add((column, value));
            }
            return conditions;
        }

        private static List<Dictionary<string, object>> Sort(List<Dictionary<string, object>> rows, string sortOrder)
        {
            string[] parts = sortOrder.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string column = parts[0];
            bool descending = parts.Length > 1 && parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase);
            Comparison<Dictionary<string, object>> compare = (a, b) =>
            {
                a.TryGetValue(column, out var x);
                b.TryGetValue(column, out var y);
                if (x != null && y != null && double.TryParse(Text(x), NumberStyles.Float, CultureInfo.InvariantCulture, out double dx)
                    && double.TryParse(Text(y), NumberStyles.Float, CultureInfo.InvariantCulture, out double dy))
                    return dx.CompareTo(dy);
                return string.CompareOrdinal(Text(x), Text(y));
            };
            var sorted = rows.ToList();
            sorted.Sort((a, b) => descending ? compare(b, a) : compare(a, b));
            return sorted;
        }

        internal static string Text(object value) => Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ForegroundService { TypeDataSync = 1 }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 0x80,
        ScreenLayout = 0x100,
        UiMode = 0x200,
        ScreenSize = 0x400,
        SmallestScreenSize = 0x800,
        Density = 0x1000,
    }

    public enum LaunchMode { Multiple = 0, SingleTop = 1, SingleTask = 2, SingleInstance = 3 }

    /// <summary>
    /// What the phone has: the features in <see cref="SystemFeatures"/>, and an activity for each
    /// action in <see cref="HandledActions"/> (tests may change both).
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        public const string FeatureMicrophone = "android.hardware.microphone";

        public static HashSet<string> SystemFeatures { get; } = new() { FeatureMicrophone, "android.hardware.camera" };

        public static HashSet<string> HandledActions { get; } = new()
        {
            Android.Content.Intent.ActionView,
            Android.Speech.RecognizerIntent.ActionRecognizeSpeech,
        };

        public bool HasSystemFeature(string featureName) => SystemFeatures.Contains(featureName);

        /// <summary>
        /// Resolution depends only on whether the intent's action is in HandledActions, so data,
        /// type, categories and the flags argument are ignored.
        /// </summary>
        public IList<ResolveInfo> QueryIntentActivities(Intent intent, int flags) =>
            intent.Action != null && HandledActions.Contains(intent.Action)
                ? new List<ResolveInfo> { new ResolveInfo() }
                : new List<ResolveInfo>();
    }

    public class ResolveInfo : Java.Lang.Object { }
}

namespace Android.Content.Res
{
    /// <summary>The packaged assets: the files under <see cref="Folder"/> (default: the app's base directory).</summary>
    public class AssetManager : Java.Lang.Object
    {
        public static string Folder { get; set; } = AppContext.BaseDirectory;

        public AssetFileDescriptor OpenFd(string fileName)
        {
            string path = System.IO.Path.Combine(Folder, fileName);
            if (!System.IO.File.Exists(path))
                throw new Java.IO.FileNotFoundException(fileName);
            // StartOffset is always 0 because each asset is a loose file. On Android an asset's
            // descriptor usually points into the APK, at the asset's offset.
            return new AssetFileDescriptor(new Java.IO.FileDescriptor(path), 0, new FileInfo(path).Length);
        }
    }

    public class AssetFileDescriptor : Java.Lang.Object
    {
        internal AssetFileDescriptor(Java.IO.FileDescriptor fd, long startOffset, long length)
        {
            FileDescriptor = fd;
            StartOffset = startOffset;
            Length = length;
        }
        public Java.IO.FileDescriptor FileDescriptor { get; }
        public long StartOffset { get; }
        public long Length { get; }
    }
}

namespace Android.Database
{
    public interface ICursor : IDisposable
    {
        int Count { get; }
        bool MoveToFirst();
        bool MoveToNext();
        int GetColumnIndex(string columnName);
        int GetInt(int columnIndex);
        long GetLong(int columnIndex);
        string GetString(int columnIndex);
        void Close();
    }

    /// <summary>A cursor over rows copied at query time; starts before the first row.</summary>
    internal sealed class ListCursor : Java.Lang.Object, ICursor
    {
        private readonly string[] columns;
        private readonly List<object[]> rows;
        private int position = -1;

        public ListCursor(string[] columns, List<object[]> rows)
        {
            this.columns = columns;
            this.rows = rows;
        }

        public int Count => rows.Count;
        public bool MoveToFirst() { position = 0; return rows.Count > 0; }
        public bool MoveToNext()
        {
            if (position < rows.Count) position++;
            return position < rows.Count;
        }
        public int GetColumnIndex(string columnName) => Array.IndexOf(columns, columnName);
        private object Value(int column)
        {
            if (position < 0 || position >= rows.Count)
                throw new InvalidOperationException("The cursor is not on a row.");
            return rows[position][column];
        }
        public int GetInt(int columnIndex) => Value(columnIndex) is { } v ? Convert.ToInt32(v, System.Globalization.CultureInfo.InvariantCulture) : 0;
        public long GetLong(int columnIndex) => Value(columnIndex) is { } v ? Convert.ToInt64(v, System.Globalization.CultureInfo.InvariantCulture) : 0;
        public string GetString(int columnIndex) => Android.Content.ContentResolver.Text(Value(columnIndex));
        public void Close() { }
    }
}

namespace Android.Provider
{
    public static class CalendarContract
    {
        public static Android.Net.Uri ContentUri => Android.Net.Uri.Parse("content://com.android.calendar");
    }
}
