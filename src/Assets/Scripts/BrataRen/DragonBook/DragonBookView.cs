/*
 * The modal view for the dragon book. InitFromDefinition creates a DragonBookController on first
 * use and calls Show on it each time. Public methods build tab and item views from prefabs under
 * their grids and return them so callers can fill them; they also set the stats and strip sprite
 * and move focus between tabs. Lookups by id, guid or index read the arrays those builders filled.
 * While enabled, the view counts as an Android back-button handler and keeps gyroscope reflections
 * running, and back or ESC closes it through its UI transition.
 */
using BrataRen.MergeDragons.Components;
using UnityEngine;
using UnityEngine.Assertions;

namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookView : MonoBehaviour, IModalDialog
    {


        private DragonBookTabView[] tabs;
        private DragonBookItemView[] items;

        [SerializeField] private GameObject tabPrefab;
        [SerializeField] private GameObject itemPrefab;
        [SerializeField] private GameObject tabContainer;       
        [SerializeField] private GameObject contentContainer;            
        [SerializeField] private UISprite stripSprite;
        [SerializeField] private UIGrid tabGrid;
        [SerializeField] private UIGrid contentGrid;
        [SerializeField] private UILabel titleLabel;
        [SerializeField] private UILabel discoveriesLabel;
        [SerializeField] private UILabel dragonPowerLabel;
        [SerializeField] private UIScrollView tabScrollView;
        [SerializeField] private UIScrollView contentScrollView;

        /// <summary>
        /// The tab currently in the Focused state; it is null until the first successful SwitchTab.
        /// </summary>
        private DragonBookTabView activeTab = null;

        /// <summary>
        /// Created once and reused, so reopening the dialog shows through the same controller.
        /// </summary>
        DragonBookController _controller = null;

        private void OnEnable()
        {
            Game.NumAndroidBackButtonHandlersShowing++;

            var gyroscopeController = gameObject.GetComponent<GyroReflectionOffsetController>();
            gyroscopeController.EnableGyroscope();
        }

        private void OnDisable()
        {
            // The count is clamped at zero: with a count of 0, Max(-1, 0) keeps it at 0 instead of
            // going negative.
            Game.NumAndroidBackButtonHandlersShowing = Mathf.Max(Game.NumAndroidBackButtonHandlersShowing - 1, 0);

            var gyroscopeController = gameObject.GetComponent<GyroReflectionOffsetController>();
            gyroscopeController.DisableGyroscope();
        }

        public void InitFromDefinition(ModalDialogDefinition definition)
        {
            if (_controller == null)
            {
                _controller = new DragonBookController(this);
            }
            _controller.Show();
        }

        private void Update()
        {
            if (Game.AndroidBackButtonOrESCPressed())
            {
                // The simulated back-press flag is cleared before the dialog hides.
                ConsoleCommands.TEST_SimulateAndroidBackButtonPress = false;

                this.GetComponent<Component_NGUI_UITransition>().Hide();
            }
        }

        public DragonBookTabView[] InitTabs(int tabCount)
        {
            return InstantiateTabs(tabCount);
        }

        /// <summary>
        /// The old items are destroyed before new ones are made, so each call replaces the whole
        /// list.
        /// </summary>
        public DragonBookItemView[] RefreshItems(int itemCount)
        {
            ClearItems();
            return InstantiateItems(itemCount);
        }

        public void SetStats(int dragonPower, int discovered)
        {
            dragonPowerLabel.text = I2.Loc.ScriptLocalization.Script.TotalDragonPower + ": " + dragonPower.ToString();
            discoveriesLabel.text = I2.Loc.ScriptLocalization.Script.DragonBook_Discoveries + ": " + discovered.ToString();
        }

        public void SetStrip(string name)
        {
            stripSprite.spriteName = name;
        }

        /// <summary>
        /// If the target is already active, or is in any state other than Unfocused, nothing
        /// changes and the current active tab is returned. Otherwise the old tab is unfocused
        /// before the new one is focused.
        /// </summary>
        public DragonBookTabView SwitchTab(DragonBookTabView tabView)
        {
            if (activeTab == tabView)
            {
                return activeTab;
            }
            if (tabView.state != DragonBookTabView.State.Unfocused)
            {
                return activeTab;
            }
            if(activeTab != null)
            {
                activeTab.SetState(DragonBookTabView.State.Unfocused);
            }
            activeTab = tabView;
            activeTab.SetState(DragonBookTabView.State.Focused);
            return activeTab;
        }

        public DragonBookItemView[] GetItems()
        {
            return items;
        }

        /// <summary>
        /// Linear search by guid that returns null when no item matches; items must already have
        /// been built by RefreshItems.
        /// </summary>
        public DragonBookItemView GetItem(ulong guid)
        {
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i].id == guid)
                {
                    return items[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The same linear search over tabs, matched by string id; it needs InitTabs to have run.
        /// </summary>
        public DragonBookTabView GetTab(string id)
        {
            for (int i = 0; i < tabs.Length; i++)
            {
                if (tabs[i].id == id)
                {
                    return tabs[i];
                }
            }
            return null;
        }

        /// <summary>
        /// The index must lie between 0 and the count passed to InitTabs, minus one.
        /// </summary>
        public DragonBookTabView GetTab(int index)
        {
            return tabs[index];
        }

        public DragonBookTabView[] GetTabs() {
            return tabs;
        }

        public DragonBookTabView GetActiveTab()
        {
            return activeTab;
        }

        /// <summary>
        /// Teardown is handed to the controller created in InitFromDefinition.
        /// </summary>
        private void OnDestroy()
        {
            _controller.Destroy();
        }
        public void OnClose()
        {
            this.GetComponent<Component_NGUI_UITransition>().Hide();
        }

        /// <summary>
        /// Only rare, epic and legendary breeds have a frame whose children are passed to the
        /// gyroscope controller; other rarities leave the textures alone.
        /// </summary>
        public void UpdateGyroTextures(DragonBookItemView view){

            GameObject goFrame = GetRarityFrameObject(view);
            SetFrameObjects(goFrame);


        }
            
        /// <summary>
        /// Rare maps to the silver frame, Epic and Legendary to the gold frame, and anything else
        /// to null.
        /// </summary>
        private static GameObject GetRarityFrameObject(DragonBookItemView view)
        {
            RarityID breedRarity = view.breedRarity;
            GameObject goFrame;

            switch (breedRarity)
            {
                case RarityID.Rare:
                    goFrame = view.frameSilver;
                    break;

                case RarityID.Epic:
                case RarityID.Legendary:
                    goFrame = view.frameGold;
                    break;

                default:
                    goFrame = null;
                    break;
            }

            return goFrame;
        }

        /// <summary>
        /// The parameter hides the component's own gameObject property, which is why the controller
        /// lookup uses this.gameObject. Only direct children of the frame are collected.
        /// </summary>
        private void SetFrameObjects(GameObject gameObject)
        {
            if (gameObject != null)
            {
                GameObject[] chidren = new GameObject[gameObject.transform.childCount];

                for (int i = 0; i < chidren.Length; i++)
                {
                    chidren[i] = gameObject.transform.GetChild(i).gameObject;
                }

                var gyroscopeController = this.gameObject.GetComponent<GyroReflectionOffsetController>();
                gyroscopeController.InitTextures(chidren);
            }
        }

        /// <summary>
        /// Destroy takes effect at the end of the frame, so each item is deactivated first to
        /// vanish at once. Clearing the array lets a repeated call do nothing.
        /// </summary>
        private void ClearItems()
        {
            if (items != null)
            {
                for (int i = 0; i < items.Length; i++)
                {
                    items[i].gameObject.SetActive(false);
                    UnityEngine.Object.Destroy(items[i].gameObject);
                }
                items = null;
            }
        }

        /// <summary>
        /// Each call makes a new array of count tabs.
        /// </summary>
        private DragonBookTabView[] InstantiateTabs(int count)
        {
            tabs = new DragonBookTabView[count];
            for (int i = 0; i < count; i++)
            {
                GameObject go = Instantiate(tabPrefab);
                go.transform.SetParent(tabContainer.transform);
                // SetParent keeps world scale by default, so the local scale is reset to one after
                // reparenting under the container.
                go.transform.localScale = Vector3.one;
                tabs[i] = go.GetComponent<DragonBookTabView>();
            }
            tabGrid.enabled = true;
            return tabs;
        }

        private DragonBookItemView[] InstantiateItems(int count)
        {
            items = new DragonBookItemView[count];
            for (int i = 0; i < items.Length; i++)
            {
                GameObject go = Instantiate(itemPrefab);
                go.transform.SetParent(contentContainer.transform);
                go.transform.localScale = Vector3.one;
                items[i] = go.GetComponent<DragonBookItemView>();
            }
            contentGrid.enabled = true;
            // The grid is laid out at once, and the scroll view is moved back to its start so a
            // rebuilt list opens at the top.
            contentGrid.Reposition();
            contentScrollView.SetDragAmount(0.0f, 0.0f, false);
            return items;
        }
    }
}
