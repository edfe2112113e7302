/*
 * What MAUI's reference assembly leaves unimplemented and has no hook for: permissions answer as a
 * person allowing them would; a picked file opens from its path; a scroll ends at once. The device
 * also hears of each page that the app puts on screen, so that a page replaced within one command
 * (the loading page) is still shown, and gives a page about to appear its handler, as the platform
 * has done before a page appears (an alert asked for by a page with none waits for ever).
 */
using HarmonyLib;

namespace SOLDETRO.Device;

static class Patches
{
    static bool applied;
    public static Action<Page> MainPageLeaving { get; set; }
    public static Action<Page> PageAppearing { get; set; }

    public static void Apply()
    {
        if (applied) return;
        applied = true;
        var harmony = new Harmony("soldetro.device");
        var granted = new HarmonyMethod(typeof(Patches), nameof(Granted));
        foreach (var name in new[] { "CheckStatusAsync", "RequestAsync" })
            harmony.Patch(AccessTools.Method(typeof(Permissions.BasePlatformPermission), name), prefix: granted);
        harmony.Patch(AccessTools.Method(typeof(FileBase), "PlatformOpenReadAsync"), prefix: new HarmonyMethod(typeof(Patches), nameof(OpenRead)));
        foreach (var kind in new[] { "Image", "Png", "Jpeg", "Video", "Pdf" })
            harmony.Patch(AccessTools.Method(typeof(FilePickerFileType), $"Platform{kind}FileType"), prefix: new HarmonyMethod(typeof(Patches), nameof(Images)));
        foreach (var scroll in typeof(ScrollView).GetMethods().Where(m => m.Name == nameof(ScrollView.ScrollToAsync)))
            harmony.Patch(scroll, postfix: new HarmonyMethod(typeof(Patches), nameof(Scrolled)));
        harmony.Patch(AccessTools.PropertySetter(typeof(Application), nameof(Application.MainPage)),
            prefix: new HarmonyMethod(typeof(Patches), nameof(Leaving)));
        harmony.Patch(AccessTools.Method(typeof(Page), nameof(Page.SendAppearing)), prefix: new HarmonyMethod(typeof(Patches), nameof(Appearing)));
    }

    static void Appearing(Page __instance) => PageAppearing?.Invoke(__instance);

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

    /// <summary>The picker's file types (the device hands over the file named, whatever its type).</summary>
    static bool Images(ref FilePickerFileType __result)
    {
        __result = new FilePickerFileType(new Dictionary<DevicePlatform, IEnumerable<string>> { [DevicePlatform.Android] = new[] { "image/*" } });
        return false;
    }

    /// <summary>A scroll the app asks for is over at once (the screen has no height to scroll through).</summary>
    static void Scrolled(ScrollView __instance) => ((IScrollView)__instance).ScrollFinished();

    static bool Granted(ref Task<PermissionStatus> __result)
    {
        __result = Task.FromResult(PermissionStatus.Granted);
        return false;
    }
}
