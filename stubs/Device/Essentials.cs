/*
 * The phone's side of MAUI Essentials: preferences and secure storage kept in files of the
 * device's home folder, the network, the app's version and folders, the launcher and browser
 * (which print what they open), the file picker (which hands over the file the person named) and
 * the display. The device plugs each into its Essentials class by reflection.
 */
using System.Globalization;
using System.Reflection;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;
using Newtonsoft.Json;

namespace SOLDETRO.Device;

class FileStore
{
    readonly string path;
    readonly Dictionary<string, string> values;

    public FileStore(string path)
    {
        this.path = path;
        values = System.IO.File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(System.IO.File.ReadAllText(path)) : new();
    }

    public bool Contains(string key) { lock (values) return values.ContainsKey(key); }
    public string Get(string key) { lock (values) return values.TryGetValue(key, out var v) ? v : null; }
    public void Set(string key, string value) { lock (values) { values[key] = value; Save(); } }
    public bool Remove(string key) { lock (values) { bool r = values.Remove(key); Save(); return r; } }
    public void Clear() { lock (values) { values.Clear(); Save(); } }
    void Save() => System.IO.File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
}

class DevicePreferences : IPreferences
{
    readonly FileStore store;
    public DevicePreferences(string home) => store = new FileStore(Path.Combine(home, "preferences.json"));

    /// <summary>
    /// sharedName is ignored in this stub, so every key shares one preferences file, unlike MAUI,
    /// which keeps a separate store for each shared name.
    /// </summary>
    public bool ContainsKey(string key, string sharedName = null) => store.Contains(key);
    public void Remove(string key, string sharedName = null) => store.Remove(key);
    public void Clear(string sharedName = null) => store.Clear();

    public void Set<T>(string key, T value, string sharedName = null) =>
        store.Set(key, value is DateTime d ? d.ToString("o", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture));

    public T Get<T>(string key, T defaultValue, string sharedName = null)
    {
        string v = store.Get(key);
        if (v == null) return defaultValue;
        if (typeof(T) == typeof(DateTime)) return (T)(object)DateTime.Parse(v, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
        return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
    }
}

/// <summary>
/// Values are written to a plain JSON file in this stub, unlike MAUI, which encrypts them with the
/// platform's key store.
/// </summary>
class DeviceSecureStorage : ISecureStorage
{
    readonly FileStore store;
    public DeviceSecureStorage(string home) => store = new FileStore(Path.Combine(home, "securestorage.json"));
    public Task<string> GetAsync(string key) => Task.FromResult(store.Get(key));
    public Task SetAsync(string key, string value) { store.Set(key, value); return Task.CompletedTask; }
    public bool Remove(string key) => store.Remove(key);
    public void RemoveAll() => store.Clear();
}

class DeviceConnectivity : IConnectivity
{
    /// <summary>
    /// The network is fixed as Wi-Fi with internet access, and ConnectivityChanged never fires,
    /// unlike MAUI, which reports the device's real state.
    /// </summary>
    public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
    public NetworkAccess NetworkAccess => NetworkAccess.Internet;
    public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged { add { } remove { } }
}

class DeviceVersionTracking : IVersionTracking
{
    public const string Version = "1.0.0";
    /// <summary>
    /// Track does nothing and the answers below are fixed, so no launch ever counts as a first one,
    /// unlike MAUI, which records launches.
    /// </summary>
    public void Track() { }
    public bool IsFirstLaunchEver => false;
    public bool IsFirstLaunchForCurrentVersion => false;
    public bool IsFirstLaunchForCurrentBuild => false;
    public string CurrentVersion => Version;
    public string CurrentBuild => "1";
    public string PreviousVersion => null;
    public string PreviousBuild => null;
    public string FirstInstalledVersion => Version;
    public string FirstInstalledBuild => "1";
    public IReadOnlyList<string> VersionHistory => new[] { Version };
    public IReadOnlyList<string> BuildHistory => new[] { "1" };
    public bool IsFirstLaunchForVersion(string version) => false;
    public bool IsFirstLaunchForBuild(string build) => false;
}

class DeviceFileSystem : IFileSystem
{
    public DeviceFileSystem(string home)
    {
        AppDataDirectory = Directory.CreateDirectory(Path.Combine(home, "files")).FullName;
        CacheDirectory = Directory.CreateDirectory(Path.Combine(home, "cache")).FullName;
    }
    public string CacheDirectory { get; }
    public string AppDataDirectory { get; }
    /// <summary>
    /// Package files are opened as plain file system paths here, unlike MAUI, which reads them from
    /// the app package.
    /// </summary>
    public Task<Stream> OpenAppPackageFileAsync(string filename) => Task.FromResult<Stream>(System.IO.File.OpenRead(filename));
    public Task<bool> AppPackageFileExistsAsync(string filename) => Task.FromResult(System.IO.File.Exists(filename));
}

/// <summary>The launcher and the browser: what the app opens outside itself is printed and kept.</summary>
public class DeviceLauncher : ILauncher, IBrowser
{
    public static List<string> Opened { get; } = new();
    static Task<bool> Open(string what) { Opened.Add(what); Console.WriteLine($"[opened outside the app] {what}"); return Task.FromResult(true); }
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);
    public Task<bool> OpenAsync(Uri uri) => Open(uri.ToString());
    public Task<bool> OpenAsync(OpenFileRequest request) => Open(request.File.FullPath);
    public Task<bool> TryOpenAsync(Uri uri) => Open(uri.ToString());
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options) => Open(uri.ToString());
}

/// <summary>The file picker hands over the file that the person named with `file PATH`.</summary>
class DeviceFilePicker : IFilePicker
{
    public static string Next { get; set; }
    public Task<FileResult> PickAsync(PickOptions options = null)
    {
        var file = Next == null ? null : new FileResult(Path.GetFullPath(Next));
        Next = null;
        return Task.FromResult(file);
    }
    public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
    {
        var file = await PickAsync(options);
        return file == null ? Array.Empty<FileResult>() : new[] { file };
    }
}

class DeviceDisplayInfo : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }
    /// <summary>
    /// A fixed screen is always reported here, and KeepScreenOn has no effect, unlike MAUI, which
    /// reads the real display.
    /// </summary>
    public DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
    public event EventHandler<DisplayInfoChangedEventArgs> MainDisplayInfoChanged { add { } remove { } }
}

static class Essentials
{
    public static void Plug(string home)
    {
        Set(typeof(Preferences), new DevicePreferences(home));
        Set(typeof(SecureStorage), new DeviceSecureStorage(home));
        Set(typeof(Connectivity), new DeviceConnectivity());
        Set(typeof(VersionTracking), new DeviceVersionTracking());
        Set(typeof(FileSystem), new DeviceFileSystem(home));
        var launcher = new DeviceLauncher();
        Set(typeof(Launcher), launcher);
        Set(typeof(Browser), launcher);
        Set(typeof(FilePicker), new DeviceFilePicker());
        Set(typeof(DeviceDisplay), new DeviceDisplayInfo());
    }

    static void Set(Type essentials, object implementation)
    {
        var hook = essentials.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
            .First(m => (m.Name == "SetDefault" || m.Name == "SetCurrent") && m.GetParameters().Length == 1);
        hook.Invoke(null, new[] { implementation });
    }
}
