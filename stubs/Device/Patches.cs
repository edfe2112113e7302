/*
 * What MAUI's reference assembly leaves unimplemented and has no hook for: permissions answer as a
 * person allowing them would. The device also hears of each page that the app puts on screen, so
 * that a page replaced within one command (the loading page) is still shown.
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
        harmony.Patch(AccessTools.PropertySetter(typeof(Application), nameof(Application.MainPage)),
            prefix: new HarmonyMethod(typeof(Patches), nameof(Leaving)));
    }

    static void Leaving(Application __instance, Page value)
    {
        if (__instance.MainPage is Page page && page != value)
            MainPageLeaving?.Invoke(page);
    }

    static bool Granted(ref Task<PermissionStatus> __result)
    {
        __result = Task.FromResult(PermissionStatus.Granted);
        return false;
    }
}
