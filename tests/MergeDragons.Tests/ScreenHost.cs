using BrataRen.MergeDragons.UI;
using UnityEngine;

namespace MergeDragons.Tests
{
    /// <summary>What the game's screens rely on once the game has loaded (the booted game: TestGame): the UI panels
    /// and the popup manager, as the scene holds them. Made once; a test that opens popups calls Ensure and runs
    /// frames.</summary>
    internal static class ScreenHost
    {
        public static void Ensure()
        {
            TestGame.Boot(); // the asset map and the audio manager come with the boot
            if (!UIPanelManager.Exists)
                new GameObject("UI Root").AddComponent<UIPanelManager>();
            if (!PopupManager.Exists)
                new GameObject("PopupManager").AddComponent<PopupManager>();
        }
    }
}
