/*
 * Friend-feature helpers called from UI code: they turn gift ids into a loot orb dropped in the
 * camp, build the deferred block action, and decide whether the block-or-report modal may open.
 * Blocking goes through the friend service. On failure it falls back to a one-button error dialog
 * whose text depends on whether both the backend and the internet are reachable. The class holds
 * no state and every member is static.
 */
using System;
using System.Collections.Generic;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;
using Input = UnityEngine.Input;
using Object = UnityEngine.Object;

namespace BrataRen.MergeDragons.BrataRen.Friends {

    public class GGFriendUtils {
        /// <summary>
        /// Unknown gift ids only raise an error message and are skipped, so the orb holds just the
        /// ids that resolve. If none resolve, no orb is created and null is returned.
        /// </summary>
        public static DrawnObject DropGiftsInCamp(List<string> giftIds) {
            var giftIdsList = new List<SaveData_DrawnObject>();
            foreach (var giftId in giftIds) {
                if (MatchObjectDefinition.Definitions.TryGetValue(giftId, out var definition)) {
                    var saveDataObj = DrawnObject.Create_SaveData(definition);
                    giftIdsList.Add(saveDataObj);
                } else {
                    GuiManager.ErrorMessage("Tried to collect friend gift but definition does not exist: " + giftId);
                }
            }

            if (giftIdsList.Count > 0) {
                var orb = Level.CreateLevelLootOrb(giftIdsList);
                orb.SetLabel("Dialogs/Friend_Gift_Orb_Label");
                Level.DropLevelLootOrb(orb);
                return orb;
            }

            return null;
        }

        public static Action GetDefaultBlockAction(GGUserModel userModel) {
            // The returned action does nothing until it is invoked. The friend is flagged as
            // blocked locally before the request is sent, and the failure path only shows the
            // error dialog, so the flag stays set either way. The analytics event fires only on
            // success.
            return () => {
                if (userModel is GGUserModel.Friend friend) {
                    friend.IsBlocked = true;
                }
                GGServices.GetFriendService().BlockPlayer(userModel, () => {
                    GGAnalyticsHelper.SendFriendsEvent("block_friend", userModel.ServogramId, userModel.Tag);
                }, ShowGenericError);
            };
        }

        /// <summary>
        /// Displays Block or Report Modal if possible
        /// </summary>
        /// <param name="userModel">Friend/Player</param>
        /// <param name="onBlockAction">Action invoked on click FriendBlock</param>
        /// <returns>Returns true if Modal Dialog was displayed, false otherwise</returns>
        public static bool ShowBlockOrReportUserPopup(GGUserModel userModel, Action onBlockAction) {
            // A model that is not a Friend yields null here, which is not Bot, so it passes this
            // check and returns false at the type check below.
            var playerIsBot = (userModel as GGUserModel.Friend)?.ProfileType == GGUserModel.Friend.Type.Bot;
            if (!MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED || playerIsBot) {
                return false;
            }
            if (userModel is GGUserModel.Friend friend) {
                if (friend.IsBlocked)
                    return false;
                var modal = new ModalBlockOrReportDefinition(userModel, onBlockAction);
                PopupManager.Show(modal, PopupAdditionMode.STACK);
                return true;
            }
            return false;
        }

        private static void ShowGenericError() {
            // If the backend and the network are both reachable, the generic error text is shown;
            // otherwise the connection error text is shown.
            string body = IsConnectionActive()
                ? ScriptLocalization.Script.Friend_Generic_Error
                : ScriptLocalization.Dialogs.Friends_Connection_Error;
            var dialog = ModalGeneric1ButtonDefinition.Presets.Simple1Button(string.Empty, body);
            PopupManager.Show(dialog, PopupAdditionMode.STACK);
        }
        
        private static bool IsConnectionActive() {
            return GGServices.GetGameBackendService().IsAvailable && Application.internetReachability != NetworkReachability.NotReachable;
        }
    }
}
