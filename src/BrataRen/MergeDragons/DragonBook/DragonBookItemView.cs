/*
 * Drives one cell of the dragon book grid. Init stores the object's guid and the info, merge and
 * rename callbacks that the cell's buttons forward to. The setters fill the labels, the rarity
 * frame and the visibility of the containers. The icon is created once, when SetIcon gets a new
 * name and none exists yet. Update then shows it only while the cell's x position lies between
 * viewport edges measured once in Awake.
 */
using I2.Loc;
using UnityEngine;
using System;

namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookItemView : MonoBehaviour
    {
        /// <summary>
        /// Guid of the world object, used by the controller to look it up in DrawnObject.GuidMap
        /// and in the book.
        /// </summary>
        public ulong id { get; private set; }
        public RarityID breedRarity;
        public GameObject frameGold;
        public GameObject frameSilver;

        [SerializeField] private UILabel nameLabel;
        [SerializeField] private UILabel levelLabel;
        [SerializeField] private UILabel dragonPowerLabel;

        [SerializeField] private GameObject mergeButton;
        [SerializeField] private UILabel mergeButtonLabel;
        [SerializeField] private GameObject levelContainer;
        [SerializeField] private GameObject renameContainer;
        [SerializeField] private GameObject dragonPowerContainer;

        [SerializeField] private Component_NGUI_DrawnObjectIcon icon;

        private Action<DragonBookItemView> infoCallback;
        private Action<DragonBookItemView> mergeCallback;
        private Action<DragonBookItemView> renameCallback;

        /// <summary>
        /// Icon scales by visible level; see SetDragonScaleBasedOnLevel.
        /// </summary>
        private const float k_LEVEL_1_SCALE = 0.6f;
        private const float k_LEVEL_2_SCALE = 0.8f;
        private const float k_LEVEL_3_SCALE = 1f;
        private const float k_LEVEL_4_SCALE = 1.2f;

        private string iconName;
        private bool _iconLoaded;
        private float _leftEdge;
        private float _rightEdge;

        /// <summary>
        /// NGUI's GetWorldCorners returns bottom-left, top-left, top-right, bottom-right, so
        /// entries 0 and 2 give the left and right x edges. They are read once, so later camera
        /// moves are not reflected.
        /// </summary>
        private void Awake()
        {
            // NOTE: Icon image is not loaded until it gets scrolled to, game object containing this icon should start out inactive
            icon.gameObject.SetActive(false);

            // Get the viewport dimens
            var corners = UICamera.mainCamera.GetWorldCorners();
            _leftEdge = corners[0].x;
            _rightEdge = corners[2].x;
        }

        /// <summary>
        /// The icon is switched only on a change, to avoid calling SetActive every frame.
        /// </summary>
        private void Update()
        {
            var shouldBeVisible = _iconLoaded && IsInViewport();

            if (icon.gameObject.activeSelf != shouldBeVisible) icon.gameObject.SetActive(shouldBeVisible);
        }

        /// <summary>
        /// Tests only the cell's pivot x, with strict bounds; y is not checked.
        /// </summary>
        private bool IsInViewport()
        {
            return transform.position.x > _leftEdge && transform.position.x < _rightEdge;
        }
        
        /// <summary>
        /// Dropping the callbacks lets the controller's delegates go when the cell is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            infoCallback = null;
            mergeCallback = null;
            renameCallback = null;
        }

        public void Init(ulong id, Action<DragonBookItemView> infoCallback, Action<DragonBookItemView> mergeCallback, Action<DragonBookItemView> renameCallback)
        {
            this.id = id;
            this.infoCallback = infoCallback;
            this.mergeCallback = mergeCallback;
            this.renameCallback = renameCallback;
        }

        /// <summary>
        /// Premium and Event turn on the gold frame and Rare the silver one; Common and any other
        /// rarity hide both.
        /// </summary>
        public void SetRarityFrame(RarityID rarity)
        {
            switch (rarity)
            {
                case RarityID.Premium:
                case RarityID.Event:
                    frameGold.SetActive(true);
                    break;
                case RarityID.Rare:
                    frameSilver.SetActive(true);
                    break;
                default:
                    frameGold.SetActive(false);
                    frameSilver.SetActive(false);
                    break;
            }
        }

        /// <summary>
        /// Nothing happens unless the name changes, and no new icon is built once the icon already
        /// holds a drawn object.
        /// </summary>
        public void SetIcon(string name, DragonBookItem.Type type)
        {
            if (iconName != name)
            {
                iconName = name;
                if (ShouldLoadIcon())
                {
                    LoadIcon(iconName, type);
                }
            }
        }

        public void SetName(string name)
        {
            // A null or empty name shows the no-name flag from Modal_SetDragonName.
            nameLabel.text = !string.IsNullOrEmpty(name) ? name : Modal_SetDragonName.k_NO_NAME_FLAG;
        }

        public void SetTexts(string name, int level, int dragonPower, int mergeCount)
        {
            nameLabel.text = !string.IsNullOrEmpty(name) ? name : Modal_SetDragonName.k_NO_NAME_FLAG;
            // The level is passed to a localized format with a "{0}" placeholder.
            levelLabel.text = string.Format(ScriptLocalization.Script.ObjectLevelLabel_WithNumber, level);
            dragonPowerLabel.text = dragonPower.ToString();
            mergeButtonLabel.text = string.Format("Merge {0}!", mergeCount);
        }

        public void SetRenameVisibility(bool isVisible)
        {
            renameContainer.SetActive(isVisible);
        }

        public void SetLevelVisibility(bool isVisible)
        {
            levelContainer.SetActive(isVisible);
        }

        /// <summary>
        /// The merge button and the dragon power line are never shown together by this call.
        /// </summary>
        public void SetMergeButtonVisibility(bool isVisible)
        {
            dragonPowerContainer.SetActive(!isVisible);
            mergeButton.SetActive(isVisible);
        }

        public void SetDragonPowerVisibility(bool isVisible)
        {
            dragonPowerContainer.SetActive(isVisible);
        }

        private bool ShouldLoadIcon()
        {
            return !string.IsNullOrEmpty(iconName) && !icon.HasDrawnObject;
        }

        /// <summary>
        /// _iconLoaded is set before the icon is created; Update uses it to decide visibility.
        /// </summary>
        private void LoadIcon(string prefabName, DragonBookItem.Type type)
        {
            if (!string.IsNullOrEmpty(prefabName))
            {
                _iconLoaded = true;
                var isIconEgg = type == DragonBookItem.Type.Egg;
                var iconObj = DrawnObject.CreateIcon_ForNGUI(prefabName, icon, isIconEgg);
                SetDragonScaleBasedOnLevel(iconObj);
                RemoveShadows(iconObj);
            }
        }

        private void RemoveShadows(DrawnObject iconObj)
        {
            // Shadows are searched from the icon's grandparent, including inactive children, and
            // all of them are turned off.
            var shadows = iconObj.transform.parent.parent.gameObject.GetComponentsInChildren<ShadowCompanion>(true);
            foreach (var shadow in shadows)
            {
                shadow.TurnOffShadow();
            }
        }

        /// <summary>
        /// Levels 2 and 8 scale to 0.8, 3 and 9 to 1, 4 and 10 to 1.2, and any other level to 0.6;
        /// e.g. level 9 gives 1 and level 7 gives 0.6.
        /// </summary>
        private void SetDragonScaleBasedOnLevel(DrawnObject iconObj)
        {
            switch (iconObj.Definition.VisibleLevel)
            {
                case 2: case 8:
                    icon.SetIconScale(k_LEVEL_2_SCALE);
                    break;
                case 3: case 9:
                    icon.SetIconScale(k_LEVEL_3_SCALE);
                    break;
                case 4: case 10:
                    icon.SetIconScale(k_LEVEL_4_SCALE);
                    break;
                default:
                    icon.SetIconScale(k_LEVEL_1_SCALE);
                    break;
            }
        }

        /// <summary>
        /// Button handler; does nothing until Init has given a callback.
        /// </summary>
        public void OnInfo()
        {
            if (infoCallback != null) infoCallback(this);
        }

        public void OnMerge()
        {
            if (mergeCallback != null) mergeCallback(this);
        }
        
        public void OnRename()
        {
            if (renameCallback != null) renameCallback(this);
        }
    }
}
