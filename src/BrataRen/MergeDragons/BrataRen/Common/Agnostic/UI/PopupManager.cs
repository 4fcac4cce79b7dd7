/*
 * Runs modal popups from a static linked list of definitions, where the head is the popup shown or
 * about to be shown. Show inserts a definition according to the mode. The singleton's per-frame
 * Update does the display work. Once the current popup's transition stops showing, Update caches
 * or destroys that popup, hides the backdrop and drops the head if it is still current. It then
 * builds or reuses the next head, configures it and shows it with a backdrop and a sound.
 * SceneExitCleanup clears the list and cache and destroys the live popup when a scene ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.Components;
using SRF;
using UnityEngine;

namespace BrataRen.MergeDragons.UI
{
    /// <summary>
    /// Show matches single values only, so a combined flag value reaches no case and adds nothing.
    /// </summary>
    [Flags]
    public enum PopupAdditionMode
    {
        STACK = 1,
        REPLACE = 2,
        ENQUEUE = 4,
    }

    public class PopupManager : Singleton<PopupManager>
    {
        private static readonly LinkedList<ModalDialogDefinition> ModalDialogs = new LinkedList<ModalDialogDefinition>();
        private static Component_NGUI_UITransition _transition;
        private static ModalDialogDefinition _currentDefinition;
        private static GameObject _screenBackdrop;

        /// <summary>
        /// Maps a prefab name to a popup object kept alive because its definition had Persist set.
        /// GetPopupObject reactivates these objects instead of instantiating new ones.
        /// </summary>
        private static Dictionary<string, GameObject> CACHE = new Dictionary<string, GameObject>();
        public static void SceneExitCleanup()
        {
            ModalDialogs.Clear();
            if (_screenBackdrop != null)
            {
                _screenBackdrop.SetActive(false);
            }

            if (_transition != null)
            {
                NGUITools.Destroy(_transition.transform);
                _transition = null;
            }

            CACHE.Clear();
        }

        public static void Show(string prefabName, PopupAdditionMode mode = PopupAdditionMode.STACK)
        {
            Show(ModalDialogDefinition.Create(prefabName), mode);
        }

        public static void Show(ModalDialogDefinition modalDef, PopupAdditionMode mode = PopupAdditionMode.STACK)
        {
            switch (mode)
            {
                case PopupAdditionMode.ENQUEUE:
                    ModalDialogs.AddLast(modalDef);
                    break;
                case PopupAdditionMode.STACK:
                    // If current definition is showing, hide it. 
                    if (_transition != null)
                    {
                        // The popup being hidden stays in the list behind the new head. Update
                        // then leaves it queued, so it shows again after the new popup closes. If
                        // the popup was already hiding, it is removed here so it does not come
                        // back.
                        if (_transition.IsShowing)
                        {
                            _transition.Hide();
                        }
                        else if (_currentDefinition != null && ModalDialogs.Contains(_currentDefinition))
                        {
                            ModalDialogs.Remove(_currentDefinition);
                        }
                    }

                    ModalDialogs.AddFirst(modalDef);
                    break;
                case PopupAdditionMode.REPLACE:
                    // Remove Current definition. Add first. Hide Current.
                    ModalDialogs.Remove(_currentDefinition);
                    ModalDialogs.AddFirst(modalDef);
                    if (_transition != null)
                    {
                        _transition.Hide();
                    }

                    break;
            }
        }

        public void Update()
        {
            // Nothing runs until a modal panel exists, because popups and the backdrop are
            // parented to it.
            if (!UIPanelManager.Exists || UIPanelManager.Instance.ModalPanel == null)
            {
                return;
            }

            if (_transition != null)
            {
                // Only one popup is active at a time, and while it shows, the list is not
                // consumed.
                if (_transition.IsShowing && _transition.gameObject.activeSelf)
                {
                    return;
                }

                // _currentDefinition is always set together with _transition, so it describes the
                // popup that is closing.
                if (_currentDefinition.Persist)
                {
                    CACHE[_currentDefinition.PrefabName] = _transition.gameObject;
                }
                else
                {
                    NGUITools.Destroy(_transition.transform);
                }

                _screenBackdrop.SetActive(false);
                _transition = null;

                // The head is removed only if it is still the closing popup. A definition STACKed
                // in front keeps the closed one queued.
                if (ModalDialogs.Count > 0 && _currentDefinition == ModalDialogs.First.Value)
                {
                    ModalDialogs.Remove(_currentDefinition);
                }
            }

            if (ModalDialogs.Count == 0)
            {
                return;
            }

            var def = ModalDialogs.First.Value;
            var popupGo = GetPopupObject(def.PrefabName);

            // A prefab that fails to load is dropped, so it is not retried every frame.
            if (popupGo == null)
            {
                GuiManager.ErrorMessage($"Failed to add popup for definition:\n{JsonUtility.ToJson(def)}");
                ModalDialogs.Remove(def);
                return;
            }

            _currentDefinition = def;

            if (def.CloseWithExternalTap)
            {
                popupGo.GetComponentOrAdd<Component_NGUI_CloseWithExternalTap>();
            }
            else
            {
                popupGo.RemoveComponentsIfExists<Component_NGUI_CloseWithExternalTap>();
            }

            var modalDialogComponent = popupGo.GetComponent<IModalDialog>();
            modalDialogComponent?.InitFromDefinition(def);

            _transition = popupGo.GetComponentOrAdd<Component_NGUI_UITransition>();

            // A cached object may still have its transition marked as showing, so Show is called
            // only when it is not.
            if (!_transition.IsShowing)
            {
                _transition.Show();
            }

            // The backdrop is created once, on first use, and is then switched on or off per
            // definition by ObscureScreen.
            if (_screenBackdrop == null)
            {
                _screenBackdrop = NGUITools.AddChild(UIPanelManager.Instance.ModalPanel.gameObject, PrefabDB.GetPrefab("ScreenBackdrop"));
            }

            _screenBackdrop.SetActive(def.ObscureScreen);

            popupGo.GetComponentOrAdd<Component_NGUI_IsModal>();

            AudioManager.Instance.Play(
                AudioManager.Instance.SFX_Bundle_PageFlipSound,
                BundlePlayTypeID.Random);
        }

        private static GameObject GetPopupObject(string prefabName)
        {
            if (CACHE.TryGetValue(prefabName, out var potentialCache))
            {
                // A destroyed Unity object compares equal to null, so a stale cache entry is
                // removed and a fresh instance is created instead.
                if (potentialCache == null)
                {
                    CACHE.Remove(prefabName);
                }
                else
                {
                    CACHE[prefabName].SetActive(true);
                    return CACHE[prefabName];
                }
            }

            return NGUITools.AddChild(UIPanelManager.Instance.ModalPanel.gameObject, PrefabDB.GetPrefab(prefabName));
        }

        public static void RemoveFromQueue(string prefabName)
        {
            // Each pass removes the first match, and the loop repeats until no definition with
            // this prefab name remains.
            while (ModalDialogs.Any(e => e.PrefabName == prefabName))
            {
                RemoveFromQueue(ModalDialogs.First(e => e.PrefabName == prefabName));
            }
        }

        public static void RemoveFromQueue(ModalDialogDefinition def)
        {
            ModalDialogs.Remove(def);
        }
    }
}
