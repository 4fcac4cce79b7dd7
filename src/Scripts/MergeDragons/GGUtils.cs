/*
 * Static helpers for an on-screen frame-rate readout, app version comparison, opening the store
 * page, random player names and a gem-credit popup. Only the FPS helpers share state:
 * GetFramesPerSecond returns an empty string until CreateFPSCounter has built the counter object.
 */
using System;
using BrataRen.Framework.Core;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class GGUtils
    {
        static GameObject fpsCounterGO;
        static bool fpsCounterCreated;
        const string k_dragonNameBaseLocKey = "DragonName/Name_";
        const int k_maxDragonNameIndex = 277;

        /// <summary>
        /// Each call makes a new counter object and points the field at it; the earlier object is
        /// not removed.
        /// </summary>
        public static void CreateFPSCounter()
        {
            fpsCounterGO = new GameObject("_studio_fps_counter");
            fpsCounterGO.AddComponent<FPSCounterMB>();
            fpsCounterCreated = true;
        }

        public static string GetFramesPerSecond()
        {
            var fpsString = string.Empty;
            if (fpsCounterCreated && fpsCounterGO != null)
            {
                fpsString = fpsCounterGO.GetComponent<FPSCounterMB>().FramePerSecond;
            }
            return fpsString;
        }

        /// <summary>
        /// -1 means version A is older than version B,
        /// 0 means code A and B are equal,
        /// 1 means version A is newer than version B.
        /// </summary>
        public static int CompareAppVersions(string versionNumberA, string versionNumberB)
        {
            // A null or empty argument stands for the running app version; parsing uses
            // System.Version, so "1.10.0" versus "1.9.2" compares 10 with 9 numerically and
            // returns 1.
            Version versionA = string.IsNullOrEmpty(versionNumberA) ? new Version(AppSettings.version) : new Version(versionNumberA);
            Version versionB = string.IsNullOrEmpty(versionNumberB) ? new Version(AppSettings.version) : new Version(versionNumberB);
            return versionA.CompareTo(versionB);
        }

        public static void OpenMergeDragonsStorePage()
        {
            UnityEngine.Debug.Log("Opening app store page.");
            Application.OpenURL("market://details?id=com.brataren.mergedragons");
        }

        /// <summary>
        /// Takes a localized dragon name with quotes stripped, appends the first 8 hex characters
        /// of a new GUID and keeps at most 20 characters, so a 15-character name grows to 23 and is
        /// cut to 20.
        /// </summary>
        public static string GenerateRandomPlayerName()
        {
            var name = ScriptLocalization.Get($"{k_dragonNameBaseLocKey}{Globals.RandomInt(0, k_maxDragonNameIndex)}").Replace("\"", string.Empty);

            name += Guid.NewGuid().ToString().Substring(0, 8);

            if (name.Length > 20)
            {
                return name.Substring(0, 20);
            }

            return name;
        }

        public static void ShowGemsAwardedPopup(int gemAmount, int coinAmount, int stoneAmount, bool is30DayOffer)
        {
            // Header and body are filled in with the gem amount, and the 30-day flag picks which
            // body text is used.
            var popupBodyKey = is30DayOffer ? ScriptLocalization.Script.GemCredit_Friends_Body : ScriptLocalization.Script.GemCredit_Body;
            var locParamModalInfo = ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                string.Format(ScriptLocalization.Script.GemCredit_Header, gemAmount),
                string.Format(popupBodyKey, gemAmount),
                ScriptLocalization.Script.Button_Okay,
                true,
                () =>
                {
                    // After the button is pressed, a 30-day offer with a daily pass present opens
                    // the collect-daily-gems modal of whichever UI is active, world map or
                    // level/home; otherwise nothing happens.
                    if (is30DayOffer == true && DailyPass.Instance != null)
                    {
                        if (Game.InWorld)
                        {
                            Singleton<WorldMap_UIEventHandler>.Instance.Modal_CollectDailyGems.Show();
                        }
                        else if (Game.InLevelOrHome)
                        {
                            Singleton<InLevel_UIEventHandler>.Instance.Modal_CollectDailyGems.Show();
                        }
                    }
                },
                null);

            PopupManager.Show(locParamModalInfo, PopupAdditionMode.STACK);
        }
    }
}
