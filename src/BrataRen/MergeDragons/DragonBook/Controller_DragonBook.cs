/*
 * Keeps a dragon book model and its view in step with the game world. The constructor loads the
 * saved book, or builds and saves a first one, then builds the model, creates one tab view per
 * breed and subscribes to static DrawnObject events. Those events add and remove objects as they
 * spawn, come alive, start merging or are destroyed, and that subscription lasts until Destroy is
 * called. Show fills the stats, the active tab's item grid and the tab states, then sends an
 * analytics event. A merge starts at an item's button, passes through a confirm popup, and ends in
 * MergeConfirmed, which gathers partners and starts the match.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.Saving;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;

namespace BrataRen.MergeDragons.DragonBook
{
    public class DragonBookController
    {
        private DragonBook book;
        private DragonBookView view;

        /// <summary>
        /// Edge-strip sprite per rarity, shown for the active breed. Premium and Event share the
        /// gold sprite; only these four rarities are keys, so looking up any other value throws
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<RarityID, string> stripSpriteRarity = new Dictionary<RarityID, string>
        {
            [RarityID.Common] = "DragonBookTabBronzeEdge",
            [RarityID.Premium] = "DragonBookTabGoldEdge",
            [RarityID.Event] = "DragonBookTabGoldEdge",
            [RarityID.Rare] = "DragonBookTabSilverEdge"
        };

        /// <summary>
        /// Tab sprite per rarity; SetBorder puts the same name on both the border and the
        /// background sprite.
        /// </summary>
        private readonly Dictionary<RarityID, string> tabSpriteRarity = new Dictionary<RarityID, string>
        {
            [RarityID.Common] = "DragonBookTabBronze",
            [RarityID.Premium] = "DragonBookTabGold",
            [RarityID.Event] = "DragonBookTabGold",
            [RarityID.Rare] = "DragonBookTabSilver"
        };

        /// <summary>
        /// Common breed names are drawn in white and every other rarity in dark gray.
        /// </summary>
        private readonly Dictionary<RarityID, Color> breedNameColorRarity = new Dictionary<RarityID, Color>
        {
            [RarityID.Common] = Color.white,
            [RarityID.Premium] = new Color(0.2f, 0.2f, 0.2f),
            [RarityID.Event] = new Color(0.2f, 0.2f, 0.2f),
            [RarityID.Rare] = new Color(0.2f, 0.2f, 0.2f)
        };

        /// <summary>
        /// view is assigned before UpdateTabViews runs because that method reads the active tab
        /// from it.
        /// </summary>
        public DragonBookController(DragonBookView view)
        {
            // Full setup
            var saveObj = GGSaveLoad.LoadDragonBook();
            // A null save means there is no book yet: a first save is built from the objects now
            // in the world and written before the model is built.
            if (saveObj == null)
            {
                saveObj = PersistDragonBookFirstTime();
            }

            book = DragonBookBuilder.BuildBook(saveObj);
            this.view = view;

            // Init breed tabs
            var tabs = book.GetBreeds();
            // InitTabs is given breedCount, and UpdateTabViews pairs tab views and breeds by
            // index, so GetBreeds must return at least as many entries as there are tab views.
            var tabViews = this.view.InitTabs(book.breedCount);
            UpdateTabViews(tabViews, tabs);

            // Spawn and become-alive events both go through OnObjSpawn; the handlers stay attached
            // to these static events until Destroy removes them.
            DrawnObject.OnBecomeAlive += OnObjBecomeAlive;
            DrawnObject.OnObjectDestroy += OnObjDestroy;
            DrawnObject.OnObjectSpawn += OnObjSpawn;
            DrawnObject.OnMergeStart += OnMergeStart;
        }

        /// <summary>
        /// Must be called when the controller is dropped, or the static events keep calling it and
        /// keep changing the book.
        /// </summary>
        public void Destroy()
        {
            DrawnObject.OnBecomeAlive -= OnObjBecomeAlive;
            DrawnObject.OnObjectDestroy -= OnObjDestroy;
            DrawnObject.OnObjectSpawn -= OnObjSpawn;
            DrawnObject.OnMergeStart -= OnMergeStart;
        }

        public void Show()
        {
            view.SetStats(DrawnObject.TotalDragonPower, Monster.GetTotalDragonsDiscovered());

            if (view.GetActiveTab() == null)
            {
                // Showing tab for the first time this session
                // See if there's any tab that has contents
                var firstTab = view.GetTabs().FirstOrDefault(tv => tv.state == DragonBookTabView.State.Unfocused);
                if (firstTab != null) OnSwitchTab(firstTab); // Switch to it
            }

            // Populate active tab items
            var activeTab = view.GetActiveTab();
            if (activeTab != null)
            {
                // Items are rebuilt on every Show, so changes made while the book was closed
                // appear.
                var items = book.GetItems(activeTab.id);
                var itemViews = view.RefreshItems(items.Count);
                UpdateItemViews(items, itemViews);
            }

            UpdateTabViews(view.GetTabs(), book.GetBreeds()); // This pass to gray out if all items are undiscovered

            // Keys are the text after the last "/", e.g. "breeds/fire" gives "fire"; with no slash
            // LastIndexOf gives -1 and the whole id is used. Two breeds with the same key make
            // ToDictionary throw.
            var breedPerLevelCollection = book.GetBreeds().ToDictionary(e => e.breedId.Substring(e.breedId.LastIndexOf("/")+1), e => book.GetCountPerLevel(e.breedId));
            GGAnalyticsHelper.SendDragonBookEvent(breedPerLevelCollection);
        }

        /// <summary>
        /// Items and views are paired by index; callers size the views with items.Count so the
        /// arrays line up.
        /// </summary>
        private void UpdateItemViews(List<DragonBookItem> items, DragonBookItemView[] views)
        {
            // Clearing first makes GetMergeInfo compute fresh results for the world as it is now.
            book.ClearMergeInfoCache();

            for (var grid = 0; grid < views.Length; grid++)
            {
                var iv = views[grid];
                var item = items[grid];

                // OnMerge and MergeConfirmed read this value later to choose between 3 and 5.
                item.merge = book.GetMergeInfo(item.prefab);  // Temporarily stored into item where grid order is known

                var breedRarity = book.GetBreed(item.breedId).rarity;
                iv.breedRarity = breedRarity;
                iv.SetRarityFrame(iv.breedRarity);

                iv.Init(item.guid, OnInfo, OnMerge, OnRename);
                iv.SetIcon(item.prefab, item.type);
                // Merge3 gives 3 and any other value gives 5; for None the label is hidden anyway
                // by the next lines.
                iv.SetTexts(item.name, item.level, item.dragonPower, (item.merge == DragonBookItem.MergeInfo.Merge3) ? 3 : 5);
                iv.SetLevelVisibility(item.type == DragonBookItem.Type.Dragon);
                // SetMergeButtonVisibility also toggles the power container, so the power line
                // below must come after it to have the final say.
                iv.SetMergeButtonVisibility(item.merge != DragonBookItem.MergeInfo.None);
                iv.SetRenameVisibility(item.type == DragonBookItem.Type.Dragon);
                iv.SetDragonPowerVisibility(item.type == DragonBookItem.Type.Dragon && item.merge == DragonBookItem.MergeInfo.None);

                // Gyro textures are set up from the first grid cell only, and only on devices with
                // a gyroscope.
                if (grid == 0)
                {
                    if (SystemInfo.supportsGyroscope)
                    {
                        view.UpdateGyroTextures(views[grid]);
                    }
                }
            }
        }

        /// <summary>
        /// Resets every tab from its breed: id and tap callback, icon, rarity sprites, badges,
        /// count, total dragon power and the merge hint. The active tab stays Focused; every other
        /// tab gets its state from discovery.
        /// </summary>
        private void UpdateTabViews(DragonBookTabView[] tabs, DragonBookTab[] breeds)
        {
            var activeTab = view.GetActiveTab();

            // CanMerge calls GetMergeInfo for each item below, so the cache is cleared to avoid
            // stale results.
            book.ClearMergeInfoCache();
            for (var b = 0; b < tabs.Length; b++)
            {
                var breed = breeds[b];
                var tab = tabs[b];
                var items = book.GetItems(breed.breedId);

                tab.Init(breed.breedId, OnSwitchTab);
                tab.SetIcon(breed.prefab);
                tab.SetBorder(GetBorderSpriteName(breed.rarity));
                tab.SetEventBadge(breed.rarity == RarityID.Event);
                // The New badge shows for a breed that has been discovered but not yet opened.
                tab.SetNewBadge(!breed.isSeen && breed.isDiscovered);
                tab.SetBreed(breed.breedName, breedNameColorRarity[breed.rarity]);
                tab.SetItemCount(items.Count);
                tab.SetDragonPower(items.Sum(e => e.dragonPower));
                tab.SetIsMergeable(items.Any(CanMerge));
                tab.SetState(tab != activeTab ? GetTabState(breed) : DragonBookTabView.State.Focused);
            }
        }

        /// <summary>
        /// Without the Merge5 preference, either Merge3 or Merge5 marks the item as mergeable.
        /// </summary>
        private bool CanMerge(DragonBookItem value)
        {
            var mergeValue = book.GetMergeInfo(value.prefab);

            // If the player prefers merging five, highlight only five mergeable dragons
            if(Game.PreferDragonMerge5)
            {
                return mergeValue == DragonBookItem.MergeInfo.Merge5;
            }

            return mergeValue != DragonBookItem.MergeInfo.None;
        }

        private string GetStripSpriteName(RarityID rarity)
        {
            return stripSpriteRarity[rarity];
        }

        private string GetBorderSpriteName(RarityID rarity)
        {
            return tabSpriteRarity[rarity];
        }

        /// <summary>
        /// Tabs of undiscovered breeds are drawn as Undiscovered; all others are Unfocused.
        /// </summary>
        private DragonBookTabView.State GetTabState(DragonBookTab breed)
        {
            if (!breed.isDiscovered) return DragonBookTabView.State.Undiscovered;
            return DragonBookTabView.State.Unfocused;
        }

        private void OnSwitchTab(DragonBookTabView tab)
        {
            if (tab == view.GetActiveTab()) return; // Currently showing, do nothing.

            var old = view.SwitchTab(tab);

            // Items, strip and seen flag are updated only when SwitchTab returns the tab that was
            // passed in.
            if (old == tab)
            {
                var items = book.GetItems(tab.id);
                var itemViews = view.RefreshItems(items.Count);
                var breed = book.GetBreed(old.id);
                view.SetStrip(GetStripSpriteName(breed.rarity));
                // Opening a breed for the first time marks it seen, clears its badge and writes
                // the book's save object straight away.
                if (!breed.isSeen)
                {
                    book.SetSeen(breed.breedId);
                    old.SetNewBadge(false);
                    PersistDragonBook();
                }
                UpdateItemViews(items, itemViews);
            }
        }

        /// <summary>
        /// Opens the name popup for a verified monster; non-monsters and objects that fail Verify
        /// are ignored. A null or empty name from the popup leaves the book item and its label
        /// unchanged.
        /// </summary>
        private void OnRename(DragonBookItemView obj)
        {
            var monster = DrawnObject.GuidMap[obj.id].AsMonster;
            if (monster == null || !monster.Verify()) return;
            PopupManager.Show(new SetDragonNamePopupDefinition(false, monster, delegate(string name)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    book.GetItem(obj.id).name = name;
                    obj.SetName(name);
                }
            }), PopupAdditionMode.STACK);
        }

        /// <summary>
        /// Builds the confirm popup from localized text: "{N}" becomes 3 or 5 from data.merge and
        /// "{PLURAL}" becomes the definition's plural name. Only the confirm button runs
        /// MergeConfirmed with the captured item.
        /// </summary>
        private void OnMerge(DragonBookItemView obj)
        {
            GGAnalyticsHelper.SendUIEvent("InGame", "Merge");
            var data = book.GetItem(obj.id);

            string merges = (data.merge == DragonBookItem.MergeInfo.Merge5) ? "5" : "3";
            string title = ScriptLocalization.Script.MergeN.Replace("{N}", merges);

            string body = ScriptLocalization.Script.Dialog_ConfirmMerge_Body;
            body = body.Replace("{N}", merges);
            body = body.Replace("{PLURAL}", MatchObjectDefinition.Definitions[data.prefab].NamePlural);

            string ok = ScriptLocalization.Script.Button_Merge;

            PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(
                    title, body, ok, ScriptLocalization.Script.Button_Cancel,
                    delegate { MergeConfirmed(data); }, null, null, true, true, MatchObjectDefinition.Definitions[data.prefab]),
                PopupAdditionMode.STACK);
        }

        /// <summary>
        /// Closes the book popup, then takes the anchor object plus other objects of the same
        /// definition that pass IsMergeableFromDragonBookUI, in list order, until the count reaches
        /// 3 or 5. For example, Merge3 with four eligible others takes the anchor and the first
        /// two. Each partner is also appended to the anchor's MatchPartners.
        /// </summary>
        private void MergeConfirmed(DragonBookItem data)
        {
            PopupManager.RemoveFromQueue("ModalDragonBook_v2");

            var anchor = DrawnObject.GuidMap[data.guid];
            var mergeValue = data.merge == DragonBookItem.MergeInfo.Merge5 ? 5 : 3;
            var matchObjs = new List<DrawnObject> {anchor};

            var def = MatchObjectDefinition.Definitions[data.prefab];
            foreach (var drawnObj in DrawnObject.DrawnObjectLists[def])
            {
                if (drawnObj == anchor) continue;
                if (!drawnObj.IsMergeableFromDragonBookUI()) continue;

                matchObjs.Add(drawnObj);
                if (anchor.MatchPartners == null) anchor.MatchPartners = new List<DrawnObject>();
                anchor.MatchPartners.Add(drawnObj);

                if (matchObjs.Count == mergeValue) break;
            }

            // When too few partners are found, an error message is shown and the method returns
            // before the book or the world is changed.
            if (matchObjs.Count != mergeValue)
            {
                GuiManager.ErrorMessage("List of dragons to match is not the right size: " + matchObjs.Count + " of expected " + mergeValue);
                return;
            }

            // Objects leave the book before the grid refresh so they are no longer listed.
            foreach (var obj in matchObjs)
            {
                book.RemoveObj(obj);
            }

            // The grid is rebuilt only while the view's game object is active.
            if (view.gameObject.activeSelf)
            {
                var tab = view.GetActiveTab();
                if (tab != null)
                {
                    var items = book.GetItems(tab.id);
                    var itemViews = view.RefreshItems(items.Count);
                    UpdateItemViews(items, itemViews);
                }
            }

            foreach (var obj in matchObjs)
            {
                if (obj is Monster)
                {
                    obj.AsMonster.TryEjectFromHome();
                }
            }

            // Runs last, after MatchPartners has been filled and the monsters have left their
            // homes.
            anchor.TryActivateMatch();
        }

        /// <summary>
        /// Shows an info popup for the item. For a monster definition the body lists level, chain
        /// name, dragon power and work capacity; otherwise it is the short description. The title
        /// is the monster's first name, or the definition name for anything else.
        /// </summary>
        private void OnInfo(DragonBookItemView obj)
        {
            var target = DrawnObject.GuidMap[obj.id];
            var def = target.Definition;
            if (!target.Verify()) return;

            var body = string.Empty;
            if (def.IsAMonsterDef)
            {
                // Each label is wrapped in NGUI color tags; the level text's "{0}" placeholder is
                // filled on the next line with VisibleLevel.
                body += "[5959b5]" + ScriptLocalization.Script.ObjectLevelLabel_WithNumber + "[-] (" + def.ChainName + ")\n";
                body = body.Replace("{0}", target.Definition.VisibleLevel.ToString());
                body += ScriptLocalization.Script.DragonPower + ": [008040]" + def.AsMonsterDef.DragonPower + "[-]\n";
                body += ScriptLocalization.Script.CampActionsLabel + ": [b02e36]" + def.AsMonsterDef.WorkCapacity + "[-]";
            }
            else
            {
                body = def.DescriptionShort_Base;
            }

            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
                    target.IsAMonster ? target.AsMonster.FirstName : target.Definition.Name, body,
                    ScriptLocalization.Script.Button_Okay, true, def, false), PopupAdditionMode.STACK);
        }

        /// <summary>
        /// On the first run, discovered breeds are the distinct chain ids of all objects from the
        /// builder. Seen breeds are those DiscoveryChain already counts as discovered, so those
        /// tabs start without a New badge.
        /// </summary>
        private Saving.SaveData_DragonBook PersistDragonBookFirstTime()
        {
            var discovered = DragonBookBuilder.GetAllObjs().Select(obj => obj.Definition.ChainLocID).Distinct();

            var result = new Saving.SaveData_DragonBook
            {
                seenBreeds = GameData.breeds.Where(b => DiscoveryChain.IsDiscoveredBreed(b.id))
                    .Select(b => b.id).ToList(),
                discoveredBreeds = discovered.ToList()
            };

            GGSaveLoad.SaveDragonBook(result);

            return result;
        }

        private void PersistDragonBook()
        {
            GGSaveLoad.SaveDragonBook(book.GetSaveObj());
        }

        /// <summary>
        /// An object that comes alive is handled the same way as a new spawn.
        /// </summary>
        private void OnObjBecomeAlive(DrawnObject obj)
        {
            OnObjSpawn(obj);
        }

        /// <summary>
        /// Objects leave the book when their merge starts, but only if the book counts them as
        /// valid.
        /// </summary>
        private void OnMergeStart(DrawnObject obj)
        {
            if (book.IsValidObj(obj))
            {
                book.RemoveObj(obj);
            }
        }

        /// <summary>
        /// Ignores objects whose breed is not in the book. isDiscovered is read before and after
        /// AddObj on the same breed object; a false-to-true change marks a newly found breed. Its
        /// tab then gets a New badge and the Unfocused state, all tabs are refreshed, and the book
        /// is saved.
        /// </summary>
        private void OnObjSpawn(DrawnObject obj)
        {
            var breedId = DragonBook.GetBreedId(obj);
            var breed = book.GetBreed(breedId);
            if (breed == null) return;

            var isBreedDiscovered = breed.isDiscovered;
            if (book.AddObj(obj, true) != null) // Non-null means that this obj is valid and got added
            {
                var isNewlyDiscovered = breed.isDiscovered;

                if (!isBreedDiscovered && isNewlyDiscovered)
                {
                    var tabView = view.GetTab(breed.breedId);
                    tabView.SetNewBadge(true);
                    tabView.SetState(DragonBookTabView.State.Unfocused);
                    UpdateTabViews(view.GetTabs(), book.GetBreeds());
                    PersistDragonBook();
                }
            }
        }

        /// <summary>
        /// Every destroyed object is passed to RemoveObj.
        /// </summary>
        private void OnObjDestroy(DrawnObject obj)
        {
            book.RemoveObj(obj);
        }
    }
}
