// Stand-ins for the outside services that are not rebuilt here: they do no work beyond printing what
// they were asked, so the game's code runs without them.
//  - Tianti.AppLogger and TapDB: the two analytics SDKs.
//  - MoreMountains.NiceVibrations.MMVibrationManager: haptics.
//  - GJCNativeShare: the native plug-in that opens the app store's review sheet.
using UnityEngine;

namespace Tianti
{
    public static class AppLogger
    {
        public static void init(string appKey, string channel) { Debug.Log("[analytics] init " + channel); }
        public static void onEvent(string eventName, string label) { Debug.Log("[analytics] event " + eventName + " " + label); }
    }
}

namespace MoreMountains.NiceVibrations
{
    public static class MMVibrationManager
    {
        public static void iOSInitializeHaptics() { Debug.Log("[haptics] init"); }
    }
}

public static class TapDB
{
    public static void onStart(string appId, string channel, string version, bool requestIDFA) { Debug.Log("[tapdb] start " + channel); }
}

public class GJCNativeShare
{
    public static GJCNativeShare Instance { get; } = new GJCNativeShare();
    public void ShowAppStoreReview() { Debug.Log("[store] review sheet asked for"); }
}
