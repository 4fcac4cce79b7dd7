using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The definition of an object that can stand on a board (eggs, dragons, chests, coins, trees, ...), one per prefab,
// read from the sheet "_Data_Object Definitions" (one row per prefab; monsters and enemies add their own sheets).
// Columns (an empty cell keeps the default):
//   Prefab, Key - Name, Key - Action, English Name, Key - Name Plural, Key - Description, Key - Chain Name, English Chain Name,
//   Chain Position, Level, Visible Level, Rarity, Categories (comma list of CategoryID), Width, Height,
//   Requires Cell Placement, Draggable, Matchable, Taps (range), Infinite Taps?, Tap Gem Cost, Take Home Cost,
//   Timed Unlock Seconds, Dragon Power, Strength, Harvest Seconds, Harvest Is Exhaustible?, Upgrade Cost,
//   Stars To Unlock, Sell Value, Event Sell Value, Sellable?, Dupe Chance, Event Dupe Chance, Dupe Cost Gems,
//   Event Dupe Cost Gems, Win Proxy Prefab, Transform On Level Win Loot, Keep At Birth Point?, Dragon Breakable?,
//   Decay Object?, Can Drop Far Out Of Bounds?, Force Into Take Home List?, Track Creation In Home Levels?,
//   Spawn At Spawners Root?, Can Spawn Directly?, Is Egg?, Float Register 1..3, Min Dragon Power,
//   Attack Distance Range, Immune To Death?, Tap: ... (OnTapBehaviorDefinition), Spawn: ... (SpawnBehaviorDefinition).
public class MatchObjectDefinition
{
    public const string k_DataResourceFileName = "_Data_Object Definitions";
    private const int k_rowsToLoadPerFrame = 200;

    public static UberDictionary<string, MatchObjectDefinition> Definitions = new UberDictionary<string, MatchObjectDefinition>("Definitions", "MatchObjectDefinition.cs");

    // Prefabs whose tap arrow (the "tap me" hint) the player has already used; saved with the object states.
    public static List<string> TapArrow_EverTappedList = new List<string>();

    public MatchObjectDefinitionTypeID Type = MatchObjectDefinitionTypeID.Object;
    public string PrefabName = string.Empty;
    public string EnglishName = string.Empty;
    public string EnglishChainName = string.Empty;
    public string ChainLocID = string.Empty;
    public int ChainPosition;
    public int ItemLevel;
    public int VisibleLevel;
    public Rarity Rarity = Rarity.Get(RarityID.None);
    public List<CategoryID> Categories;
    public int WidthInTiles = 1;
    public int HeightInTiles = 1;
    public bool RequiresCellPlacement = true;
    public bool Draggable = true;
    public bool Matchable = true;
    public RangeI NumTaps = new RangeI(0, 0);
    public bool InfiniteTaps;
    public int OnTapGemCost;
    public int TakeHomeCost;
    public int TimedUnlockSeconds = -1;
    public int DragonPower;
    public float Strength;
    public float HarvestSeconds;
    public bool HarvestIsExhaustible;
    public int UpgradeCost;
    public int StarsToUnlock;
    public GameObject WinProxyPrefab;
    public LootTable TransformOnLevelWinLootTable;
    public bool KeepAtBirthPoint;
    public bool DragonBreakable;
    public bool IsDecayObject;
    public bool IsFog;
    public bool CanDropFarOutOfBounds;
    public bool ForceIntoTakeHomeList;
    public bool TrackCreationInHomeLevels;
    public bool SpawnAtSpawnersRoot;
    public bool CanSpawnDirectly = true;
    public bool IsEgg;
    public float FloatRegister1;
    public float FloatRegister2;
    public float FloatRegister3;
    public int LEVEL_EGG_Proxy_MinDragonPower;
    public RangeF AttackDistanceRange;
    public bool ImmuneToDeathComponent;
    public OnTapBehaviorDefinition TapBehavior;
    public SpawnBehaviorDefinition SpawnDefinition;
    public bool EverTapped;
    public DiscoveryItemStateID m_discoveryState = DiscoveryItemStateID.Undiscovered;

    private string m_locKey_name = string.Empty;
    private string m_locKey_namePlural = string.Empty;
    private string m_locKey_description = string.Empty;
    private string m_locKey_action = string.Empty;
    private int m_sellValue;
    private int m_eventSellValue = -1;
    private bool m_sellable = true;
    private float m_dupeChance;
    private float m_eventDupeChance = -1f;
    private int m_dupeCostGems;
    private int m_eventDupeCostGems = -1;

    #region Loading

    static ExcelTextDatabase s_dbForLoad;
    static int s_currentLoadRow;

    // Loads the sheet a part per call (the loader calls again while MoreDataToLoad); then builds the discovery chains.
    public static void LoadMatchObjectDefs(out DataLoadStateID loadState, out float progress)
    {
        if (s_dbForLoad == null)
        {
            s_dbForLoad = new ExcelTextDatabase(k_DataResourceFileName);
            s_currentLoadRow = 0;
        }

        int end = Math.Min(s_currentLoadRow + k_rowsToLoadPerFrame, s_dbForLoad.Rows.Count);
        for (; s_currentLoadRow < end; s_currentLoadRow++)
        {
            ExcelRow row = s_dbForLoad.Rows[s_currentLoadRow];
            if (!row["Prefab"].HasValue) continue;
            var def = new MatchObjectDefinition();
            def.LoadRowBaseData(row);
            AddDefinitionToDictionary(def);
        }

        int total = s_dbForLoad.Rows.Count;
        progress = total == 0 ? 1f : (float)s_currentLoadRow / total;
        if (s_currentLoadRow < total)
        {
            loadState = DataLoadStateID.MoreDataToLoad;
            return;
        }

        BuildDiscoveryChains();
        loadState = DataLoadStateID.AllDataLoaded;
    }

    public static void CleanUpAfterLoad()
    {
        s_dbForLoad = null;
        s_currentLoadRow = 0;
    }

    protected static void BuildDiscoveryChains()
    {
        DiscoveryChain.DiscoveryChains.Clear();
        foreach (MatchObjectDefinition def in Definitions.Values.Where(d => d.HasChain).OrderBy(d => d.ChainPosition))
        {
            if (def.ChainPosition == 1 || DiscoveryChain.DiscoveryChains.ContainsKey(def.EnglishChainName))
                DiscoveryChain.AddToChain(def);
            else
                UnityEngine.Debug.LogError("Object " + def.PrefabName + " is in chain " + def.EnglishChainName + " which has no first object");
        }
    }

    // A later sheet (monsters, enemies) replaces the plain definition of the same prefab.
    protected static void AddDefinitionToDictionary(MatchObjectDefinition def)
    {
        if (string.IsNullOrEmpty(def.PrefabName)) return;
        Definitions[def.PrefabName] = def;
    }

    protected void LoadRowBaseData(ExcelRow row)
    {
        PrefabName = row["Prefab"].String();
        m_locKey_name = row["Key - Name"].String();
        EnglishName = row["English Name"].HasValue ? row["English Name"].String() : PrefabName;
        m_locKey_namePlural = row["Key - Name Plural"].String();
        m_locKey_description = row["Key - Description"].String();
        m_locKey_action = row["Key - Action"].String();
        ChainLocID = row["Key - Chain Name"].String();
        EnglishChainName = row["English Chain Name"].String();
        ChainPosition = row["Chain Position"];
        ItemLevel = row["Level"];
        VisibleLevel = row["Visible Level"].HasValue ? (int)row["Visible Level"] : ItemLevel;
        if (row["Rarity"].HasValue) Rarity = Rarity.Get(row["Rarity"].Enum<RarityID>());
        if (row["Categories"].HasValue)
            Categories = ((string[])row["Categories"]).Select(c => (CategoryID)Enum.Parse(typeof(CategoryID), c, true)).ToList();
        if (row["Width"].HasValue) WidthInTiles = row["Width"];
        if (row["Height"].HasValue) HeightInTiles = row["Height"];
        if (row["Requires Cell Placement"].HasValue) RequiresCellPlacement = row["Requires Cell Placement"];
        if (row["Draggable"].HasValue) Draggable = row["Draggable"];
        if (row["Matchable"].HasValue) Matchable = row["Matchable"];
        if (row["Taps"].HasValue) NumTaps = row["Taps"];
        InfiniteTaps = row["Infinite Taps?"];
        OnTapGemCost = row["Tap Gem Cost"];
        TakeHomeCost = row["Take Home Cost"];
        if (row["Timed Unlock Seconds"].HasValue) TimedUnlockSeconds = row["Timed Unlock Seconds"];
        DragonPower = row["Dragon Power"];
        Strength = row["Strength"];
        HarvestSeconds = row["Harvest Seconds"];
        HarvestIsExhaustible = row["Harvest Is Exhaustible?"];
        UpgradeCost = row["Upgrade Cost"];
        StarsToUnlock = row["Stars To Unlock"];
        m_sellValue = row["Sell Value"];
        if (row["Event Sell Value"].HasValue) m_eventSellValue = row["Event Sell Value"];
        if (row["Sellable?"].HasValue) m_sellable = row["Sellable?"];
        m_dupeChance = row["Dupe Chance"];
        if (row["Event Dupe Chance"].HasValue) m_eventDupeChance = row["Event Dupe Chance"];
        m_dupeCostGems = row["Dupe Cost Gems"];
        if (row["Event Dupe Cost Gems"].HasValue) m_eventDupeCostGems = row["Event Dupe Cost Gems"];
        if (row["Win Proxy Prefab"].HasValue) WinProxyPrefab = PrefabDB.GetPrefab(row["Win Proxy Prefab"].String());
        TransformOnLevelWinLootTable = Globals.TryGetLoot(row["Transform On Level Win Loot"].String());
        KeepAtBirthPoint = row["Keep At Birth Point?"];
        DragonBreakable = row["Dragon Breakable?"];
        IsDecayObject = row["Decay Object?"];
        CanDropFarOutOfBounds = row["Can Drop Far Out Of Bounds?"];
        ForceIntoTakeHomeList = row["Force Into Take Home List?"];
        TrackCreationInHomeLevels = row["Track Creation In Home Levels?"];
        SpawnAtSpawnersRoot = row["Spawn At Spawners Root?"];
        if (row["Can Spawn Directly?"].HasValue) CanSpawnDirectly = row["Can Spawn Directly?"];
        IsEgg = row["Is Egg?"];
        FloatRegister1 = row["Float Register 1"];
        FloatRegister2 = row["Float Register 2"];
        FloatRegister3 = row["Float Register 3"];
        LEVEL_EGG_Proxy_MinDragonPower = row["Min Dragon Power"];
        if (row["Attack Distance Range"].HasValue) AttackDistanceRange = row["Attack Distance Range"];
        ImmuneToDeathComponent = row["Immune To Death?"];
        TapBehavior = OnTapBehaviorDefinition.FromRow(row);
        SpawnDefinition = SpawnBehaviorDefinition.FromRow(row);
    }

    #endregion

    #region Queries

    // Definitions having any of the named categories (names of CategoryID, case and blanks ignored).
    public static List<MatchObjectDefinition> GetDefinitionsForCategories(string[] categoryNames)
    {
        var wanted = new HashSet<CategoryID>();
        foreach (string name in categoryNames)
        {
            CategoryID id;
            if (name != null && Enum.TryParse(name.Trim(), true, out id)) wanted.Add(id);
        }
        return Definitions.Values.Where(d => d.Categories != null && d.Categories.Any(wanted.Contains)).ToList();
    }

    public bool HasCategory(CategoryID category)
    {
        if (category == CategoryID.ANY) return true;
        return Categories != null && Categories.Contains(category);
    }

    public bool HasChain { get { return !string.IsNullOrEmpty(EnglishChainName) && ChainPosition > 0; } }
    public DiscoveryChain ChainObj
    {
        get
        {
            DiscoveryChain chain;
            return HasChain && DiscoveryChain.DiscoveryChains.TryGetValue(EnglishChainName, out chain) ? chain : null;
        }
    }

    public bool HasVisibleLevel { get { return VisibleLevel > 0; } }
    public int AreaInTiles { get { return WidthInTiles * HeightInTiles; } }
    public bool IsAMonsterDef { get { return this is MonsterDefinition; } }
    public MonsterDefinition AsMonsterDef { get { return this as MonsterDefinition; } }
    public bool IsTimedBundle { get { return PrefabName.StartsWith("TimedBundle", StringComparison.OrdinalIgnoreCase); } }
    public GameObject Prefab { get { return PrefabDB.GetPrefab(PrefabName); } }

    static string Translate(string key, string fallback)
    {
        if (string.IsNullOrEmpty(key)) return fallback;
        string text = I2.Loc.LocalizationManager.GetTermTranslation(key);
        return string.IsNullOrEmpty(text) ? fallback : text;
    }

    public string Name { get { return Translate(m_locKey_name, EnglishName); } }
    public string NamePlural { get { return Translate(m_locKey_namePlural, Name); } }
    public string ChainName { get { return Translate(ChainLocID, EnglishChainName); } }
    public string DescriptionShort_Base { get { return Translate(m_locKey_description, string.Empty); } }
    // The label of the info bar's action button (empty: the object has no action).
    public string ActionText { get { return Translate(m_locKey_action, string.Empty); } }

    // The object's name with its level, as the info bar's headline shows it.
    public string InfoPanelHeadlineText
    {
        get { return HasVisibleLevel ? Name + " " + GetVisibleLevelTextShortParenthetical() : Name; }
    }

    public string GetVisibleLevelText()
    {
        return I2.Loc.ScriptLocalization.Script.ObjectLevelLabel + " " + VisibleLevel;
    }

    public string GetVisibleLevelTextShortParenthetical()
    {
        return HasVisibleLevel ? "(" + GetVisibleLevelText() + ")" : string.Empty;
    }

    public float GetStrength()
    {
        return Strength;
    }

    public int GetSellValue(bool inEventArea)
    {
        return inEventArea && m_eventSellValue >= 0 ? m_eventSellValue : m_sellValue;
    }

    public bool GetIsSellable(bool inEventArea)
    {
        return m_sellable && GetSellValue(inEventArea) > 0;
    }

    public float GetDupeChance(bool inEventArea)
    {
        return inEventArea && m_eventDupeChance >= 0f ? m_eventDupeChance : m_dupeChance;
    }

    public bool HasDupeChance(bool inEventArea)
    {
        return GetDupeChance(inEventArea) > 0f;
    }

    public int GetDupeCostGems(bool inEventArea)
    {
        return inEventArea && m_eventDupeCostGems >= 0 ? m_eventDupeCostGems : m_dupeCostGems;
    }

    #endregion

    // Creates this object and puts it in the given cells (or, for an off-grid object, at their place).
    public DrawnObject CreateInMetaCell(MetaCell metaCell, bool placeAtCells, bool occupyCells)
    {
        DrawnObject obj = DrawnObject.Create(PrefabName);
        if (obj == null || metaCell == null) return obj;
        if (placeAtCells) obj.SetRootPosition((float)metaCell.X, (float)metaCell.Y);
        if (occupyCells && RequiresCellPlacement) obj.OccupyMetaCell(metaCell);
        return obj;
    }

    public override string ToString() { return PrefabName; }
}
