/*
 * What MAUI's reference assembly leaves unimplemented and has no hook for: permissions answer as a
 * person allowing them would; a picked file opens from its path, whatever file types are asked. The
 * device also hears of each page that the app puts on screen, so that a page replaced within one
 * command (the loading page) is still shown.
 */
using HarmonyLib;

namespace SOLDETRO.Device;

static class Patches
{
    static bool applied;
    public static Action<Page> MainPageLeaving { get; set; }

    public static void Apply()
    {
        if (applied) return;
        applied = true;
        var harmony = new Harmony("soldetro.device");
        var granted = new HarmonyMethod(typeof(Patches), nameof(Granted));
        foreach (var name in new[] { "CheckStatusAsync", "RequestAsync" })
            harmony.Patch(AccessTools.Method(typeof(Permissions.BasePlatformPermission), name), prefix: granted);
        harmony.Patch(AccessTools.Method(typeof(FileBase), "PlatformOpenReadAsync"), prefix: new HarmonyMethod(typeof(Patches), nameof(OpenRead)));
        foreach (var name in new[] { "PlatformImageFileType", "PlatformPngFileType", "PlatformJpegFileType", "PlatformVideoFileType", "PlatformPdfFileType" })
            harmony.Patch(AccessTools.Method(typeof(FilePickerFileType), name), prefix: new HarmonyMethod(typeof(Patches), nameof(AnyFile)));
        harmony.Patch(AccessTools.PropertySetter(typeof(Application), nameof(Application.MainPage)),
            prefix: new HarmonyMethod(typeof(Patches), nameof(Leaving)));
    }

    static void Leaving(Application __instance, Page value)
    {
        if (__instance.MainPage is Page page && page != value)
            MainPageLeaving?.Invoke(page);
    }

    /// <summary>A picked file is read from its path.</summary>
    static bool OpenRead(FileBase __instance, ref Task<Stream> __result)
    {
        __result = Task.FromResult<Stream>(System.IO.File.OpenRead(__instance.FullPath));
        return false;
    }

    static bool AnyFile(ref FilePickerFileType __result)
    {
        __result = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>> { [DevicePlatform.Android] = new[] { "*/*" } });
        return false;
    }

    static bool Granted(ref Task<PermissionStatus> __result)
    {
        __result = Task.FromResult(PermissionStatus.Granted);
        return false;
    }
}
