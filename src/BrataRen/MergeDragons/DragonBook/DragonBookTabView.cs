/*
 * Drives one breed tab in the dragon book. Init stores the breed id and a tap callback that OnTap
 * forwards to. The setters fill the badges, sprites and labels, and SetState switches between the
 * focused, unfocused and undiscovered layouts. The icon is created only when a name is set, the
 * tab is not Undiscovered and the tab is active in the hierarchy; SetIcon, SetState and OnEnable
 * each retry this.
 */
using System;
using UnityEngine;

namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookTabView : MonoBehaviour
    {
        public string id { get; private set; }
        /// <summary>
        /// Changed only through SetState; until then it holds the enum default, Focused.
        /// </summary>
        public State state { get; private set; }

        [SerializeField] private GameObject activeContainer;
        [SerializeField] private GameObject inactiveContainer;
        [SerializeField] private GameObject undiscoveredContainer;

        [SerializeField] private GameObject newBadge;
        [SerializeField] private GameObject eventBadge;

        [SerializeField] private GameObject dpContainer;
        [SerializeField] private GameObject mergeIndicator;

        [SerializeField] private UISprite border;
        [SerializeField] private UISprite background;

        [SerializeField] private Component_NGUI_DrawnObjectIcon icon;

        [SerializeField] private UILabel breedName;
        [SerializeField] private UILabel dpAmount;
        [SerializeField] private UILabel itemCount;

        private string iconName;

        private Action<DragonBookTabView> tapCallback;
        /// <summary>
        /// Dark green for the power text on the focused tab and light green on the others.
        /// </summary>
        private static Color focusedDPColor = new Color(0, 0.41f, 0);
        private static Color unfocusedDPColor = new Color(0.56f, 0.92f, 0.59f);

        public enum State
        {
            Focused,
            Unfocused,
            Undiscovered
        }

        private void Awake()
        {
            // NOTE: Icon image is not loaded until it gets scrolled to, and it can't start out inactive if initialize is called before OnEnable/Awake, which it usually is...
            // ReSharper disable once RedundantCast
            ((Component)icon).gameObject.SetActive(false);
        }

        /// <summary>
        /// Retries the icon load for tabs that were set up while inactive.
        /// </summary>
        private void OnEnable()
        {
            if (ShouldLoadIcon())
            {
                if (!icon.HasDrawnObject) LoadIcon(iconName);
            }
        }

        private void OnDestroy()
        {
            tapCallback = null;
        }

        public void Init(string id, Action<DragonBookTabView> tapCallback)
        {
            this.id = id;
            this.tapCallback = tapCallback;
        }

        public void SetNewBadge(bool hasNew)
        {
            newBadge.SetActive(hasNew);
        }

        public void SetEventBadge(bool isEvent)
        {
            eventBadge.SetActive(isEvent);
        }

        public void SetBorder(string name)
        {
            border.spriteName = name;
            background.spriteName = name;
        }

        public void SetBreed(string localizedBreed, Color color)
        {
            breedName.text = localizedBreed;
            breedName.color = color;
        }

        /// <summary>
        /// Shows the count with an "x" prefix, e.g. 5 gives "x5".
        /// </summary>
        public void SetItemCount(int numberOfItemsInTab)
        {
            itemCount.text = "x" + numberOfItemsInTab;
        }

        public void SetDragonPower(int dragonPower)
        {
            dpAmount.text = dragonPower.ToString();
        }

        /// <summary>
        /// The power and the breed name are hidden for Undiscovered tabs, and the item count shows
        /// only when Unfocused.
        /// </summary>
        public void SetState(State state)
        {
            this.state = state;

            activeContainer.SetActive(state == State.Focused);
            inactiveContainer.SetActive(state == State.Unfocused);
            undiscoveredContainer.SetActive(state == State.Undiscovered);
            dpContainer.SetActive(state != State.Undiscovered);
            dpAmount.color = state == State.Focused ? focusedDPColor : unfocusedDPColor;
            breedName.gameObject.SetActive(state != State.Undiscovered);
            itemCount.gameObject.SetActive(state == State.Unfocused);

            // When loading is allowed, the icon is made active and built; otherwise it is hidden,
            // so Undiscovered tabs never show an icon.
            if (ShouldLoadIcon())
            {
                LoadIcon(iconName);
                return;
            }

            icon.gameObject.SetActive(false);
        }

        /// <summary>
        /// Nothing happens unless the name changes; the load itself is gated by ShouldLoadIcon.
        /// </summary>
        public void SetIcon(string name)
        {
            if (iconName != name)
            {
                iconName = name;
                if (ShouldLoadIcon())
                {
                    LoadIcon(iconName);
                }
            }
        }

        public void SetIsMergeable(bool value)
        {
            mergeIndicator.SetActive(value);
        }

        public void OnTap()
        {
            if (tapCallback != null) tapCallback(this);
        }
        
        private bool ShouldLoadIcon()
        {
            return !string.IsNullOrEmpty(iconName) && state != State.Undiscovered && gameObject.activeInHierarchy;
        }

        /// <summary>
        /// Activates the icon object before creating the icon, and always passes true as the third
        /// argument.
        /// </summary>
        private void LoadIcon(string prefabName)
        {
            if (!string.IsNullOrEmpty(prefabName))
            {
                if (!((Component)icon).gameObject.activeSelf)
                {
                    // ReSharper disable once RedundantCast
                    ((Component)icon).gameObject.SetActive(true);
                }
                DrawnObject.CreateIcon_ForNGUI(prefabName, icon, true);
            }
        }
    }
}
