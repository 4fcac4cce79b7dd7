using System;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MergeDragons.Tests
{
    /// <summary>The NGUI modals of survey 1 as PopupManager opens them from their definitions, and their buttons.</summary>
    public class PopupModalsTests : IDisposable
    {
        /// <summary>Takes down every popup left on the scene's popup root, shown or stacked, as leaving the scene would.</summary>
        internal static void CloseAll()
        {
            PopupManager.SceneExitCleanup();
            foreach (Transform popup in UIPanelManager.Instance.ModalPanel.transform) Object.DestroyImmediate(popup.gameObject);
        }

        internal static T Open<T>(ModalDialogDefinition def) where T : Component
        {
            if (def != null) PopupManager.Show(def);
            // a frame first: a dialog that a cleanup took down goes at the frame's end, the one asked for comes in its Update
            FrameDriver.Run(1);
            FrameDriver.RunUntil(() => Object.FindObjectOfType<T>() != null, 10);
            return Object.FindObjectOfType<T>();
        }

        public PopupModalsTests()
        {
            TestGame.Boot();
            CloseAll();
        }

        public void Dispose()
        {
            CloseAll();
        }

        [Fact]
        public void TwoButtonDialogShowsItsTextsAndEachButtonCallsItsOwnCallback()
        {
            int confirmed = 0, declined = 0, closed = 0;
            var dialog = Open<Component_NGUI_ModalDialog2ButtonPlain>(ModalGeneric2ButtonDefinition.Presets.Simple2Button(
                "Leave?", "Progress is saved.", "Leave", "Stay", () => confirmed++, () => declined++, () => closed++));
            Assert.Equal("Leave?", dialog.Header.text);
            Assert.Equal("Progress is saved.", dialog.Body.text);
            Assert.Equal("Leave", dialog.ButtonActionLabel.text);
            Assert.Equal("Stay", dialog.Button.text);

            LevelPlayTests.Click(dialog, "RedButton");
            FrameDriver.RunUntil(() => dialog == null, 60);
            Assert.True(dialog == null);
            Assert.Equal(new[] { 0, 1, 1 }, new[] { confirmed, declined, closed });

            dialog = Open<Component_NGUI_ModalDialog2ButtonPlain>(ModalGeneric2ButtonDefinition.Presets.Simple2Button(
                "Leave?", "Progress is saved.", "Leave", "Stay", () => confirmed++, () => declined++, () => closed++));
            LevelPlayTests.Click(dialog, "ActionButton");
            FrameDriver.RunUntil(() => dialog == null, 60);
            Assert.Equal(new[] { 1, 1, 2 }, new[] { confirmed, declined, closed });
        }

        [Fact]
        public void OneButtonDialogCallsItsConfirmCallbackOnce()
        {
            int confirmed = 0;
            var dialog = Open<Component_NGUI_ModalDialog1ButtonPlain>(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                "Title", "Body", "OK", true, null, true, null, () => confirmed++));
            Assert.Equal("OK", dialog.Button.text);
            LevelPlayTests.Click(dialog, "MainButton");
            FrameDriver.RunUntil(() => dialog == null, 60);
            Assert.True(dialog == null);
            Assert.Equal(1, confirmed);
        }

        [Fact]
        public void PurchaseConfirmationCallsBackOnlyWhenThePlayerCanAfford()
        {
            Currencies.CurrencyIconPrefabs[CurrencyID.Stone] = "Stone_1_Root";
            bool hadStone = Currencies.CurrencyAmounts.TryGetValue(CurrencyID.Stone, out int stone);
            Currencies.CurrencyAmounts[CurrencyID.Stone] = 40;
            int confirmed = 0, cancelled = 0;
            var dialog = Open<Component_NGUI_ModalConfirmPurchase>(ModalDialogDefinition.Presets.PurchaseConfirmation(
                "Buy?", "A chest", CurrencyID.Stone, 1500, true, () => confirmed++, () => cancelled++));
            Assert.Equal("Buy?", dialog.m_header.text);
            Assert.Equal("A chest", dialog.m_body_tall.text);
            Assert.Equal(string.Format("{0:n0}", 1500), dialog.m_costLabel.text);
            Assert.False(dialog.m_confirmButton.enabled);
            dialog.ConfirmButtonPressed();
            Assert.Equal(0, confirmed);
            FrameDriver.RunUntil(() => dialog == null, 60);

            Currencies.CurrencyAmounts[CurrencyID.Stone] = 2000;
            dialog = Open<Component_NGUI_ModalConfirmPurchase>(ModalDialogDefinition.Presets.PurchaseConfirmation(
                "Buy?", "A chest", CurrencyID.Stone, 1500, true, () => confirmed++, () => cancelled++));
            Assert.True(dialog.m_confirmButton.enabled);
            LevelPlayTests.Click(dialog, "m_confirmButton");
            Assert.Equal(1, confirmed);
            FrameDriver.RunUntil(() => dialog == null, 60);

            dialog = Open<Component_NGUI_ModalConfirmPurchase>(ModalDialogDefinition.Presets.PurchaseConfirmation(
                "Buy?", "A chest", CurrencyID.Stone, 1500, true, () => confirmed++, () => cancelled++));
            LevelPlayTests.Click(dialog, "CloseBox");
            Assert.Equal(new[] { 1, 1 }, new[] { confirmed, cancelled });
            Currencies.CurrencyAmounts.Remove(CurrencyID.Stone);
            if (hadStone) Currencies.CurrencyAmounts[CurrencyID.Stone] = stone;
        }

        static GGCloudSaveMismatch Mismatch(int localStars, int localPower, int cloudStars, int cloudPower, string cloudVersion)
        {
            return new GGCloudSaveMismatch
            {
                localMetadata = new GGSaveMetaData { stars = localStars, dragonPower = localPower, appVersion = BrataRen.Framework.Core.App.GGApp.AppVersion },
                remoteMetadata = new GGSaveMetaData { stars = cloudStars, dragonPower = cloudPower, appVersion = cloudVersion, date = new DateTime(2026, 3, 4, 17, 5, 0) },
            };
        }

        [Fact]
        public void CloudSaveFoundComparesProgressAndKeepingLocalOffersTheUploadChoice()
        {
            var found = Open<Modal_CloudSaveFound>(new CloudSaveMismatchPopupDefinition(CloudSaveMismatchPopupDefinition.Type.CLOUD_FOUND, Mismatch(10, 100, 25, 300, "0.0.1")));
            Assert.Equal("Stars: 25", found.m_label_starProgress_cloud.text);
            Assert.Equal("Stars: 10", found.m_label_starProgress_local.text);
            Assert.Contains("04/03/2026", found.m_label_dateTime.text);
            Assert.Equal("Cloud Save Most Progress", found.m_label_save_cloudHeader.text);
            Assert.Equal("Current Game", found.m_label_save_localHeader.text);
            Assert.True(found.m_cloudSaveArea_normal.activeSelf);
            Assert.False(found.m_cloudSaveArea_incompatible.activeSelf);

            found.Event_ButtonPress_KeepLocalSave();
            var choice = Open<Modal_CloudSaveUploadChoice>(null);
            Assert.NotNull(choice);

            // Upload asks for a confirmation first.
            choice.Event_ButtonPress_Upload();
            var confirm = Open<Component_NGUI_ModalDialog2ButtonPlain>(null);
            Assert.Equal("Upload Now", confirm.ButtonActionLabel.text);
        }

        [Fact]
        public void CloudSaveFromANewerAppVersionShowsTheIncompatibleSection()
        {
            var found = Open<Modal_CloudSaveFound>(new CloudSaveMismatchPopupDefinition(CloudSaveMismatchPopupDefinition.Type.CLOUD_FOUND, Mismatch(30, 300, 5, 10, "99.0.0")));
            Assert.Equal("Current Game Most Progress", found.m_label_save_localHeader.text);
            Assert.False(found.m_cloudSaveArea_normal.activeSelf);
            Assert.True(found.m_cloudSaveArea_incompatible.activeSelf);
            Assert.True(found.m_subheader_incompatible.activeSelf);
        }

        [Fact]
        public void StarterPackConfirmationConfirmsOnceAndReportsTheClose()
        {
            int confirmed = 0, closed = 0;
            var dialog = Open<Component_NGUI_ModalConfirmStarterPackPurchase>(ModalDialogDefinition.Presets.StarterPackPurchaseConfirmation(
                "Starter Pack", "Gems and a dragon", "$4.99", false, null, false, () => confirmed++, () => closed++));
            Assert.Equal("Starter Pack", dialog.m_header.text);
            Assert.Equal("$4.99", dialog.m_costLabel.text);
            Assert.Equal("Gems and a dragon", dialog.m_body_short.text);
            FrameDriver.Frame();
            Assert.False(dialog.m_screenBackdrop.gameObject.activeSelf);

            LevelPlayTests.Click(dialog, "ConfirmButton");
            dialog.ConfirmButtonPressed();
            FrameDriver.RunUntil(() => dialog == null, 60);
            Assert.Equal(new[] { 1, 1 }, new[] { confirmed, closed });
        }

        [Fact]
        public void InChildModePurchasesOpenTheNoPurchaseDialogInstead()
        {
            bool childMode = MergeDragonsAppConfig.CHILD_MODE_ON;
            MergeDragonsAppConfig.CHILD_MODE_ON = true;
            try
            {
                Assert.IsType<ModalGeneric1ButtonDefinition>(ModalDialogDefinition.Presets.PurchaseConfirmation(
                    "Buy?", "Gems", CurrencyID.Premium, 10, true, () => { }));
                Assert.IsType<ModalGeneric1ButtonDefinition>(ModalDialogDefinition.Presets.StarterPackPurchaseConfirmation(
                    "Starter Pack", "Gems", "$4.99", true, null, false, () => { }, null));
                // Spending stones needs no real money: still a purchase confirmation.
                Assert.IsType<ModalConfirmPurchaseDefinition>(ModalDialogDefinition.Presets.PurchaseConfirmation(
                    "Buy?", "Chest", CurrencyID.Stone, 10, true, () => { }));
            }
            finally
            {
                MergeDragonsAppConfig.CHILD_MODE_ON = childMode;
            }
        }

        sealed class NoLineDefinition : ModalDialogDefinition { public NoLineDefinition() : base("NoSuchPopupPrefab") { } }

        [Fact]
        public void APopupWithoutAPrefabGivesWayToTheNext()
        {
            TestGame.Boot();
            try
            {
                PopupManager.Show(new NoLineDefinition());
                FrameDriver.Run(2);
                var dialog = Open<Component_NGUI_ModalDialog2ButtonPlain>(ModalGeneric2ButtonDefinition.Presets.Simple2Button("Next", "", "Yes", "No", () => { }, () => { }, () => { }));
                Assert.NotNull(dialog);
                Assert.Equal("Next", dialog.Header.text);
            }
            finally
            {
                PopupManager.SceneExitCleanup();
                FrameDriver.Run(2);
            }
        }
    }
}
