using BrataRen.Framework.Services.AssetBundles;
using BrataRen.MergeDragons.UI;
using UnityEngine;

namespace MergeDragons.Tests
{
    /// <summary>What the game's screens rely on once the game has loaded: the asset map (which PrefabDB asks
    /// first, loaded as Game's load steps do, from the CDN stand-in), the audio manager (from its prefab, as Game
    /// loads it), the UI panels and the popup manager, as the scene holds them. Made once; a test that opens
    /// popups calls Ensure and runs frames. Needs the services (ServiceBoot).</summary>
    internal static class ScreenHost
    {
        public static void Ensure()
        {
            ServiceBoot.EnsureBooted();
            if (!AssetMap.IsLoaded())
            {
                AssetMap.Load();
                ServiceBoot.RunUntil(AssetMap.IsLoaded);
            }
            if (!AudioManager.Exists)
                Object.Instantiate(Resources.Load<GameObject>("AudioManager")).name = "AudioManager";
            if (!UIPanelManager.Exists)
                new GameObject("UI Root").AddComponent<UIPanelManager>();
            if (!PopupManager.Exists)
                new GameObject("PopupManager").AddComponent<PopupManager>();
        }
    }
}
