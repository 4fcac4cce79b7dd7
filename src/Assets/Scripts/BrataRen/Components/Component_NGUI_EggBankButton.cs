/*
 * Drives the HUD egg bank button. It is hidden from Awake until OnLevelReady runs, and then shown
 * only when the egg bank feature is active outside away levels. Once shown, it subscribes to
 * GGEggBankManager.Updated, so each update re-reads the collected count, toggles the unopened-eggs
 * indicator and rewrites the label; OnDestroy removes that handler. ShowFullStatus swaps in a full
 * message and tip, and a delayed call restores the normal label after FullStatusShowTime seconds.
 */
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using UnityEngine;

namespace BrataRen.MergeDragons.Components
{
    public class Component_NGUI_EggBankButton : MonoBehaviour
    {
        public UILabel StatusLabel;
        public GameObject UnopenedEggsIndicator;
        public GameObject BounceOffMarker;
        public GameObject TapToOpenTip;
        public float FullStatusShowTime = 3f;

        private void Awake()
        {
            // deactive first, then update when data ready
            gameObject.SetActive(false);
        }

        public void OnLevelReady()
        {
            // This early return comes before the subscription, so in this case no Updated handler
            // is added.
            if (!GGEggBankManager.IsFeatureActive() || Game.InAwayLevel)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);

            GGEggBankManager.Updated += OnEggBankUpdated;
            OnEggBankUpdated();
        }

        private void OnEggBankUpdated()
        {
            int filled = GGEggBankManager.GetCollectedEggsCount();
            // The button stays hidden while the count is 0, even after OnLevelReady has shown it.
            gameObject.SetActive(filled > 0 && GGEggBankManager.IsFeatureActive());

            UnopenedEggsIndicator.SetActive(GGEggBankManager.HasUnopenedEggs());

            UpdateStatusLabel();
        }

        private void UpdateStatusLabel()
        {
            if (GGEggBankManager.IsFull())
            {
                StatusLabel.text = I2.Loc.ScriptLocalization.Script.EggBank_HUD_Ready;
            }
            else
            {
                int filled = GGEggBankManager.GetCollectedEggsCount();
                StatusLabel.text = $"{filled}/{6}"; // "0/6" "1/6" "2/6" ...
            }
        }

        void OnDestroy() {
            GGEggBankManager.Updated -= OnEggBankUpdated;
        }

        public void ShowFullStatus() {
            StatusLabel.text = I2.Loc.ScriptLocalization.Script.EggBank_HUD_Full;
            TapToOpenTip.SetActive(true);
            // HideFullStatus rebuilds the label from current data rather than restoring the old
            // text.
            LeanTween.delayedCall(FullStatusShowTime, HideFullStatus);
        }

        private void HideFullStatus() {
            UpdateStatusLabel();
            TapToOpenTip.SetActive(false);
        }
    }
}
