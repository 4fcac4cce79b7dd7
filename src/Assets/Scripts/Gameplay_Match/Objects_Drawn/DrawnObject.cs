using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Goals;

/// Base of everything that stands on the board (objects, Being, Monster, Enemy): its definition,
/// match state, cell, lock, label, loot bundle, progress bar, saving and destruction.
/// The static part keeps the lists of the live objects (by category, by definition, by GUID).
public class DrawnObject : MonoBehaviour
{
    #region Static lists and events

    public static Dictionary<CategoryID, List<DrawnObject>> CategoryObjects = new Dictionary<CategoryID, List<DrawnObject>>();
    public static Dictionary<MatchObjectDefinition, List<DrawnObject>> DrawnObjectLists = new Dictionary<MatchObjectDefinition, List<DrawnObject>>();
    public static Dictionary<ulong, DrawnObject> GuidMap = new Dictionary<ulong, DrawnObject>();
    public static List<DrawnObject> Harvestables = new List<DrawnObject>();
    public static List<DrawnObject> EnemyBreakables = new List<DrawnObject>();
    public static List<DrawnObject> LivingDragonBreakables = new List<DrawnObject>();
    public static ulong s_guidCounter = 1;
    public static int TotalDragonPower = 0;
    public static DragonPowerHeadlineStyleID DragonPowerHeadlineStyle = DragonPowerHeadlineStyleID.OverallDelta;

    public static event Action<DrawnObject> OnBecomeAlive;
    public static event Action<DrawnObject> OnMergeStart;
    public static event Action<DrawnObject> OnObjectDestroy;
    public static event Action<DrawnObject> OnObjectSpawn;

    #endregion

    #region Members

    public MatchObjectDefinition Definition;
    public MatchStateID State = MatchStateID.InLevel;
    public ulong GUID;
    public MetaCell m_metaCell;
    public GameObject m_root;
    public float Strength = 1f;
    public int HP = 1;
    public int m_tapsLeft;
    public int m_startingTaps;
    public int m_spawnChargesLeft;
    public bool m_userDirectedOnGridSwoop;
    public bool MakeImmuneToDeathOnCreation = true;
    public bool LoadedFromSave;
    public bool Selected;
    public bool Highlighted;
    public bool Killed;
    public string AssignedBundleID;
    public LootBundle CustomLootBundle;
    public AudioClip OnTapAudioOverride;
    public Component_ObjectContainer ObjContainer;
    public Component_TapVisualizer m_tapVisualizer;
    public Component_ProjectileLauncher m_projectileLauncher;
    public float m_originalHeightOffsetToTop;
    public Vector3 m_originalScale = Vector3.one;
    public Vector3 m_restingScale = Vector3.one;

    protected bool m_initialized;
    protected bool m_destroyedImmediately;
    protected bool m_isDying;
    protected bool m_isFlyingToUI;
    protected bool m_claimedByEnemy;
    protected bool m_isLocked;
    protected Component_ProgressMeter m_progressMeter;
    private GameObject m_localPositionAnimTarget;   // the prefab's own first child, not what is attached later (a meter, a carried object)
    protected string m_label;
    protected Vector2 m_dragTargetPosition;
    protected Vector2 m_swoopTarget;
    protected bool m_swoopTargetIsCell;
    protected readonly List<DrawnObject> m_users = new List<DrawnObject>();
    protected readonly List<DrawnObject> m_harvesters = new List<DrawnObject>();
    protected int m_dragonAttackers;

    private const float k_swoopSpeed = 12f;
    private const float k_flyToUISpeed = 20f;
    private GameObject m_flyTarget;
    private Action m_onFlyArrived;

    #endregion

    #region Accessors

    public GameObject Root { get { return m_root != null ? m_root : gameObject; } }
    public GameObject LocalPositionAnimTarget { get { return m_localPositionAnimTarget != null ? m_localPositionAnimTarget : Root; } }
    public Renderer Renderer { get { return Root.GetComponentInChildren<Renderer>(); } }
    public MatchStateID MatchState { get { return State; } set { State = value; } }

    public float X { get { return Root.transform.position.x; } }
    public float Y { get { return Root.transform.position.y; } }
    public float Z { get { return Root.transform.position.z; } }
    public Vector2 Position2D { get { return new Vector2( X, Y ); } }
    public Vector3 DrawnObjectPosition { get { return Root.transform.position; } }
    public float DrawnX { get { return DrawnCenter.x; } }
    public float DrawnY { get { return DrawnCenter.y; } }
    public Vector2 DrawnCenter
    {
        get
        {
            Renderer r = Renderer;
            return r != null ? (Vector2)r.bounds.center : Position2D;
        }
    }
    public Vector3 PositionTopCenter
    {
        get
        {
            Renderer r = Renderer;
            float top = r != null ? r.bounds.max.y : Y + m_originalHeightOffsetToTop;
            return new Vector3( DrawnCenter.x, top, Z );
        }
    }

    public string GUID_String { get { return GUID.ToString(); } }
    public bool IsIcon { get { return State == MatchStateID.Icon; } }
    public bool IsABeing { get { return this is Being; } }
    public bool IsAMonster { get { return this is Monster; } }
    public bool IsAnEnemy { get { return this is Enemy; } }
    public Monster AsMonster { get { return this as Monster; } }
    public Enemy AsEnemy { get { return this as Enemy; } }
    /// The object stands on dead land (some cell under it is dead).
    public bool Dead { get { return m_metaCell != null && m_metaCell.HasAnyDeadCells(); } }
    public bool HasCustomLoot { get { return CustomLootBundle != null; } }
    public bool IsLocked { get { return m_isLocked; } }
    public bool HasProgressMeter { get { return m_progressMeter != null; } }
    public bool HasTapsAvailable { get { return m_tapsLeft > 0; } }
    public bool HasUsers { get { return m_users.Count > 0; } }
    public bool HasDragonAttackers { get { return m_dragonAttackers > 0; } }
    public bool RequiresCellPlacement { get { return Definition != null && Definition.RequiresCellPlacement; } }
    public int SellValue { get { return Definition != null ? Definition.GetSellValue( Game.InAnEventArea ) : 0; } }
    public Component_MonsterHome Home { get { return GetComponent<Component_MonsterHome>(); } }
    public Component_Constructible Constructible { get { return GetComponent<Component_Constructible>(); } }
    public WorkableOn WorkableComponent { get { return GetComponent<WorkableOn>(); } }

    #endregion

    #region Lifecycle

    protected virtual void Awake()
    {
        if( GUID == 0 )
        {
            GUID = s_guidCounter++;
        }
        m_originalScale = transform.localScale;
        m_restingScale = transform.localScale;
        // A prefab that leaves its root unassigned is its own root (GGCamp moves a friend's objects by m_root).
        if( m_root == null )
        {
            m_root = gameObject;
        }
        m_localPositionAnimTarget = Root.transform.childCount > 0 ? Root.transform.GetChild( 0 ).gameObject : Root;
    }

    protected virtual void Start()
    {
        MainInitialization();
    }

    public virtual void MainInitialization()
    {
        if( m_initialized )
        {
            return;
        }
        m_initialized = true;
        if( Definition != null && m_tapsLeft == 0 && !LoadedFromSave && Definition.NumTaps != null )
        {
            m_tapsLeft = Definition.NumTaps.Random();
            m_startingTaps = m_tapsLeft;
        }
        if( Definition != null && Definition.TapBehavior != null && ( m_tapsLeft > 0 || Definition.InfiniteTaps ) && GetComponent<Component_OnTapBehavior>() == null )
        {
            gameObject.AddComponent<Component_OnTapBehavior>();
        }
        // an object of a definition that spawns things gets its charges and its spawner (Component_Spawner.Init)
        if( Definition != null && Definition.SpawnDefinition != null && !IsIcon && GetComponent<Component_Spawner>() == null )
        {
            if( !LoadedFromSave ) m_spawnChargesLeft = Definition.SpawnDefinition.SpawnCycleCharges;
            gameObject.AddComponent<Component_Spawner>().Init( this );
        }
        if( State == MatchStateID.InLevel || State == MatchStateID.Match )
        {
            Register();
            OnBecomeAlive?.Invoke( this );
        }
        // A progression dupe's glass case (on the board or on its way there) starts or picks up its offer's timer; a bought one cracks open.
        if( State == MatchStateID.DrawOnly || IsIcon || Definition == null ) return;
        if( Definition.PrefabName.StartsWith( "ProgressionDupe_Case_Purchased_" ) ) Singleton<GGProgressionDupeController>.Instance.OnProgressionDupeCasePurchasedCreation( this );
        else if( Definition.PrefabName.StartsWith( "ProgressionDupe_Case_" ) ) Singleton<GGProgressionDupeController>.Instance.OnProgressionDupeCaseCreation( this );
    }

    protected virtual void Update()
    {
        if( m_isFlyingToUI && m_flyTarget != null )
        {
            Update_FlyToUI();
            return;
        }
        if( State == MatchStateID.SwoopingToCell )
        {
            if( m_swoopTargetIsCell && m_metaCell != null ) m_swoopTarget = m_metaCell.Center;   // the cell it holds now (a jump may have moved it)
            MoveRootTowardAtSpeed( m_swoopTarget, k_swoopSpeed );
            if( ( Position2D - m_swoopTarget ).sqrMagnitude < 0.0001f )
            {
                State = MatchStateID.InLevel;
                m_userDirectedOnGridSwoop = false;
                UpdateZ();
            }
        }
    }

    protected virtual void OnDestroy()
    {
        Unregister();
    }

    #endregion

    #region Registration

    private bool m_registered;

    /// Enters the object in the live lists (once; on creation or at its first Start).
    void Register()
    {
        if( m_registered )
        {
            return;
        }
        m_registered = true;
        if( GUID == 0 )
        {
            GUID = s_guidCounter++;
        }
        GuidMap[GUID] = this;
        if( Definition == null )
        {
            return;
        }
        if( !DrawnObjectLists.TryGetValue( Definition, out List<DrawnObject> sameDef ) )
        {
            DrawnObjectLists[Definition] = sameDef = new List<DrawnObject>();
        }
        if( !sameDef.Contains( this ) ) sameDef.Add( this );
        foreach( CategoryID category in Definition.Categories ?? new List<CategoryID>() )
        {
            if( !CategoryObjects.TryGetValue( category, out List<DrawnObject> list ) )
            {
                CategoryObjects[category] = list = new List<DrawnObject>();
            }
            if( !list.Contains( this ) ) list.Add( this );
        }
        if( IsHarvestable && !Harvestables.Contains( this ) ) Harvestables.Add( this );
        if( !IsABeing && !Definition.IsFog && Definition.Matchable && !EnemyBreakables.Contains( this ) ) EnemyBreakables.Add( this );
        if( Definition.DragonBreakable && !LivingDragonBreakables.Contains( this ) ) LivingDragonBreakables.Add( this );
        if( IsAMonster && Definition is MonsterDefinition monsterDef )
        {
            TotalDragonPower += monsterDef.DragonPower;
            if( Game.GameState == GameStateID.InLevel ) GoalManager.DragonPowerChanged();     // fog and dragon power goals, at once
        }
        if( Game.Instance != null && Game.Instance.CurrentLevel != null && Definition.PrefabName == Game.Instance.CurrentLevel.Data.LevelCompletion_PrefabName ) GoalManager.CheckForLevelCompletion( sameDef );
        if( Game.Instance != null && Game.Instance.CurrentLevel != null ) GoalManager.HaveObjects( this );
    }

    void Unregister()
    {
        if( !m_registered )
        {
            return;
        }
        m_registered = false;
        if( GUID != 0 && GuidMap.TryGetValue( GUID, out DrawnObject mapped ) && mapped == this )
        {
            GuidMap.Remove( GUID );
            if( IsAMonster && Definition is MonsterDefinition monsterDef )
            {
                TotalDragonPower = Math.Max( 0, TotalDragonPower - monsterDef.DragonPower );
                if( Game.GameState == GameStateID.InLevel ) GoalManager.DragonPowerChanged();
            }
        }
        if( Definition != null && DrawnObjectLists.TryGetValue( Definition, out List<DrawnObject> sameDef ) )
        {
            sameDef.Remove( this );
        }
        foreach( List<DrawnObject> list in CategoryObjects.Values ) list.Remove( this );
        Harvestables.Remove( this );
        EnemyBreakables.Remove( this );
        LivingDragonBreakables.Remove( this );
        if( m_metaCell != null && Singleton<Board>.Exists ) m_metaCell.Vacate( this );
    }

    public static List<DrawnObject> GetAllDrawnObjects()
    {
        return GuidMap.Values.Where( o => o != null ).ToList();
    }

    public static DrawnObject TryGetFromGuidMap( ulong guid )
    {
        GuidMap.TryGetValue( guid, out DrawnObject obj );
        return obj;
    }

    public bool HasCategory( CategoryID category )
    {
        return Definition != null && Definition.HasCategory( category );
    }

    public static int GetCampDragonPower()
    {
        return TotalDragonPower;
    }

    public static void CheatDragonPowerTo( int power )
    {
        TotalDragonPower = power;
    }

    public static List<DrawnObject> GetCanBringHomeList()
    {
        return GetAllDrawnObjects().Where( o => !o.IsIcon && o.CanBringHome() ).ToList();
    }

    public static bool IsTypeMergeableFromDragonBook( MatchObjectDefinition def )
    {
        return def != null && def.Matchable && def.HasChain && !def.IsFog;
    }

    public static int CountMergesForDragonBookPIP()
    {
        return GetAllDrawnObjects().Count( o => !o.IsIcon && o.IsMergeableFromDragonBookUI()
                                                && IsTypeMergeableFromDragonBook( o.Definition )
                                                && DrawnObjectLists[o.Definition].Count( p => !p.IsIcon ) >= 3 );
    }

    public static void SceneChangeCleanup()
    {
        CategoryObjects.Clear();
        DrawnObjectLists.Clear();
        GuidMap.Clear();
        Harvestables.Clear();
        EnemyBreakables.Clear();
        LivingDragonBreakables.Clear();
        TotalDragonPower = 0;
    }

    #endregion

    #region Creation

    public static bool CanCreateObjectPrefab( string prefabName )
    {
        return !string.IsNullOrEmpty( prefabName ) && PrefabDB.GetPrefab( prefabName ) != null;
    }

    public static DrawnObject Create( string prefabName, GameObject particlesPrefab = null, float zOffset = 0f )
    {
        GameObject go = Globals.CreateFromPrefab( prefabName );
        if( go == null )
        {
            GuiManager.ErrorMessage( "DrawnObject.Create could not create prefab: " + prefabName );
            return null;
        }
        DrawnObject obj = go.GetComponent<DrawnObject>();
        if( obj == null ) obj = go.AddComponent<DrawnObject>();
        if( obj.Definition == null && MatchObjectDefinition.Definitions.ContainsKey( prefabName ) )
        {
            obj.Definition = MatchObjectDefinition.Definitions[prefabName];
        }
        Vector3 p = go.transform.position;
        go.transform.position = new Vector3( p.x, p.y, p.z + zOffset );
        if( obj.State == MatchStateID.InLevel )
        {
            obj.Register();
        }
        if( particlesPrefab != null )
        {
            obj.AttachParticles( particlesPrefab, 1.5f );
        }
        OnObjectSpawn?.Invoke( obj );
        return obj;
    }

    public static DrawnObject CreateIcon_ForNGUI( string prefabName, Component_NGUI_DrawnObjectIcon icon, bool platform = false,
        bool isButtonState = false, RenderQueueModifierID renderOrder = RenderQueueModifierID.FRONT, bool dimOnDeactivate = false,
        SortOrderTransferTypeID sortOrderTransferType = SortOrderTransferTypeID.CollapseToZ, bool collider = true )
    {
        GameObject go = Globals.CreateFromPrefab( prefabName );
        if( go == null )
        {
            return null;
        }
        DrawnObject obj = go.GetComponent<DrawnObject>();
        if( obj == null ) obj = go.AddComponent<DrawnObject>();
        obj.State = MatchStateID.Icon;
        if( obj.Definition == null && MatchObjectDefinition.Definitions.ContainsKey( prefabName ) )
        {
            obj.Definition = MatchObjectDefinition.Definitions[prefabName];
        }
        if( !collider )
        {
            foreach( Collider c in go.GetComponentsInChildren<Collider>() ) c.enabled = false;
        }
        obj.TransferSortOrder( sortOrderTransferType );
        if( icon != null )
        {
            go.transform.SetParent( icon.transform, false );
            icon.AttachDrawnObject( obj, platform, renderOrder );
        }
        return obj;
    }

    /// Icons draw in NGUI's order, not the sprites' sorting orders: either fold the sprites' orders into small
    /// z steps (CollapseToZ) or shift them so the lowest is 1 (RemapTo1AsMinimum).
    void TransferSortOrder( SortOrderTransferTypeID transferType )
    {
        SpriteRenderer[] sprites = Root.GetComponentsInChildren<SpriteRenderer>( true );
        if( sprites.Length == 0 )
        {
            return;
        }
        int lowest = sprites.Min( r => r.sortingOrder );
        foreach( SpriteRenderer sprite in sprites )
        {
            if( transferType == SortOrderTransferTypeID.CollapseToZ )
            {
                Vector3 p = sprite.transform.localPosition;
                sprite.transform.localPosition = new Vector3( p.x, p.y, -0.001f * ( sprite.sortingOrder - lowest ) );
                sprite.sortingOrder = 0;
            }
            else
            {
                sprite.sortingOrder = sprite.sortingOrder - lowest + 1;
            }
        }
    }

    public static DrawnObject CreateInFreeCell( string prefabID, GameObject availablePrefab = null, bool parentParticles = true,
        bool shakeCameraVerticalImpact = true, bool useProvidedPosition = false, Vector3 position = default( Vector3 ),
        float zOffset = 0f, bool idIsFromDrop = true )
    {
        DrawnObject obj = Create( prefabID, null, zOffset );
        if( obj == null )
        {
            return null;
        }
        Vector3 start = ( useProvidedPosition || position != Vector3.zero )
            ? position
            : new Vector3( Board.Instance.CenterX, Board.Instance.CenterY, 0f );
        obj.SetRootPosition( start.x, start.y );
        return Globals.JumpDropToFreeMetaCell_OrShoveIntoOrb( obj, true, availablePrefab, parentParticles, shakeCameraVerticalImpact );
    }

    public static DrawnObject CreateAtPointAndSwoopToFreeCell( string prefabName, Vector2 point, string customLootPrefab = null,
        GameObject particlesPrefab = null, bool shakeCameraVerticalImpact = false, float zOffset = 0f )
    {
        DrawnObject obj = Create( prefabName, particlesPrefab, zOffset );
        if( obj == null )
        {
            return null;
        }
        obj.SetRootPosition( point.x, point.y );
        if( customLootPrefab != null )
        {
            obj.CustomLootBundle = new LootBundle();
            obj.CustomLootBundle.AddLoot( customLootPrefab );
        }
        if( shakeCameraVerticalImpact )
        {
            return Globals.JumpDropToFreeMetaCell_OrShoveIntoOrb( obj, true, null, false, true );
        }
        return Globals.SwoopDropToFreeMetaCell_OrShoveIntoOrb( obj, true );
    }

    public static DrawnObject CreateAndSwoopAndSetCustomLootBundle( string prefabName, Vector2 point, string lootPrefab,
        GameObject particlesPrefab, bool shakeCameraVerticalImpact, float zOffset )
    {
        return CreateAtPointAndSwoopToFreeCell( prefabName, point, lootPrefab, particlesPrefab, shakeCameraVerticalImpact, zOffset );
    }

    public DrawnObject DestroyAndReplaceWith( MatchObjectDefinition def, bool punchReplacement = true )
    {
        Vector2 pos = Position2D;
        DestroyDrawnObject_Immediate( DeathReasonID.PurposeFulfilled );
        DrawnObject replacement = Create( def.PrefabName );
        if( replacement == null )
        {
            return null;
        }
        replacement.SetRootPosition( pos.x, pos.y );
        replacement.CustomLootBundle = new LootBundle();    // for what its replacer puts in it (a bought dupe case)
        if( replacement.RequiresCellPlacement )
        {
            MetaCell cell = Board.Instance.GetMetaCell_CenteredOn( pos.x, pos.y, def.WidthInTiles, def.HeightInTiles, false );
            if( cell != null ) replacement.OccupyMetaCell( cell );
        }
        if( punchReplacement )
        {
            Tween.PunchScale( replacement.gameObject, "ReplacePunch" );
        }
        return replacement;
    }

    public void InitAsDrawOnly()
    {
        State = MatchStateID.DrawOnly;
        Unregister();
    }

    #endregion

    #region Saving

    public static SaveData_DrawnObject Create_SaveData( MatchObjectDefinition def )
    {
        SaveData_DrawnObject data = new SaveData_DrawnObject();
        data.m_prefabName = def.PrefabName;
        data.m_tapsLeft = def.NumTaps != null ? def.NumTaps.Max : 0;
        data.m_startingTaps = data.m_tapsLeft;
        return data;
    }

    public virtual SaveData_DrawnObject GetSaveDataObject()
    {
        SaveData_DrawnObject data = Create_SaveData( Definition );
        data.m_guid = GUID;
        data.m_position = Root.transform.position;
        data.m_tapsLeft = m_tapsLeft;
        data.m_startingTaps = m_startingTaps;
        data.m_spawnChargesLeft = m_spawnChargesLeft;
        data.m_dynamicStrength = (int)Strength;
        data.m_hitpoints = HP;
        data.m_wasDeadWhenSaved = Dead;
        data.m_exists_customLootBundle = CustomLootBundle != null;
        if( data.m_exists_customLootBundle )
        {
            data.m_customLootData = CustomLootBundle.GetSaveDataObject();
        }
        data.m_exists_monsterData = this is Monster;
        if( data.m_exists_monsterData ) data.m_monsterData = ( (Monster)this ).GetMonsterSaveDataObject();
        data.m_exists_monsterHome = Home != null;
        if( data.m_exists_monsterHome ) data.m_monsterHomeComponent = Home.GetSaveDataObject();
        return data;
    }

    public static List<SaveData_DrawnObject> GetSaveDataForAllDrawnObjects()
    {
        return GetAllDrawnObjects().Where( o => !o.IsIcon && o.State != MatchStateID.DrawOnly && !o.m_isDying && o.ShouldSave() )
                                   .OrderBy( o => o.Home == null ) // homes load before the dragons asleep in them
                                   .Select( o => o.GetSaveDataObject() ).ToList();
    }

    public static DrawnObject LoadFromSave_Entity( SaveData_DrawnObject data, bool swoopToFreeCell = true )
    {
        if( data == null || !CanCreateObjectPrefab( data.m_prefabName ) )
        {
            return null;
        }
        // Already loaded: a dragon is saved with its level's objects and with the owned monsters that the board loads too.
        if( data.m_guid != 0 && GuidMap.TryGetValue( data.m_guid, out DrawnObject loaded ) && loaded != null && !loaded.m_isDying )
        {
            return null;
        }
        DrawnObject obj = Create( data.m_prefabName );
        if( obj == null )
        {
            return null;
        }
        obj.LoadedFromSave = true;
        if( data.m_guid != 0 && !GuidMap.ContainsKey( data.m_guid ) )
        {
            GuidMap.Remove( obj.GUID );
            obj.GUID = data.m_guid;
            GuidMap[obj.GUID] = obj;
            if( data.m_guid >= s_guidCounter ) s_guidCounter = data.m_guid + 1;
        }
        obj.m_tapsLeft = data.m_tapsLeft;
        obj.m_startingTaps = data.m_startingTaps;
        obj.m_spawnChargesLeft = data.m_spawnChargesLeft;
        if( data.m_dynamicStrength > 0 ) obj.Strength = data.m_dynamicStrength;
        if( data.m_hitpoints > 0 ) obj.HP = data.m_hitpoints;
        obj.SetRootPosition( data.m_position );
        // a saved Zomblin comes back as it came out of its nexus
        if( obj.IsAnEnemy ) obj.AsEnemy.SpawnInit();
        if( data.m_exists_customLootBundle && data.m_customLootData != null )
        {
            obj.CustomLootBundle = new LootBundle( data.m_customLootData );
        }
        if( data.m_exists_monsterHome && obj.Home != null ) obj.Home.InitFromSaveData( data.m_monsterHomeComponent );
        if( data.m_exists_monsterData && obj is Monster monster ) monster.InitMonsterFromSaveData( data.m_monsterData );
        if( obj.RequiresCellPlacement )
        {
            MetaCell cell = Board.Instance.GetMetaCell_CenteredOn( data.m_position.x, data.m_position.y,
                                                                  obj.Definition.WidthInTiles, obj.Definition.HeightInTiles, false );
            if( cell != null && cell.CanBeOccupiedBy( obj ) )
            {
                obj.OccupyMetaCell( cell );
            }
            else if( swoopToFreeCell )
            {
                Globals.SwoopDropToFreeMetaCell( obj );
            }
        }
        return obj;
    }

    public virtual bool ShouldSave()
    {
        return Definition != null;
    }

    #endregion

    #region Position

    public void SetRootPosition( float x, float y )
    {
        SetRootPosition( x, y, Z );
    }

    public void SetRootPosition( float x, float y, float z )
    {
        Root.transform.position = new Vector3( x, y, z );
    }

    public void SetRootPosition( Vector2 pos )
    {
        SetRootPosition( pos.x, pos.y );
    }

    public void SetRootPosition( Vector3 pos )
    {
        Root.transform.position = pos;
    }

    public void SetLocalRootPosition( float x, float y, float z )
    {
        Root.transform.localPosition = new Vector3( x, y, z );
    }

    public void SetDrawnPosition( Vector3 pos )
    {
        Vector2 offset = DrawnCenter - Position2D;
        SetRootPosition( pos.x - offset.x, pos.y - offset.y );
    }

    public float GetProperZDepth()
    {
        // lower objects draw in front
        return Y * 0.01f;
    }

    public void UpdateZ( bool force = false )
    {
        if( force || State != MatchStateID.Icon )
        {
            SetRootPosition( X, Y, GetProperZDepth() );
        }
    }

    public void MoveRootTowardAtSpeed( Vector2 target, float speed )
    {
        Vector2 next = Vector2.MoveTowards( Position2D, target, speed * Time.deltaTime );
        SetRootPosition( next.x, next.y );
    }

    public void MoveRootToward_WithRubberBand( Vector2 target, float tolerance, float maxSpeed )
    {
        float distance = ( target - Position2D ).magnitude;
        if( distance <= tolerance )
        {
            return;
        }
        MoveRootTowardAtSpeed( target, Mathf.Min( maxSpeed, distance * 2f ) );
    }

    public void MoveRootPositionAtSpeedInDirection( Vector2 direction, float speed )
    {
        Vector2 next = Position2D + direction.normalized * speed * Time.deltaTime;
        SetRootPosition( next.x, next.y );
    }

    public void MoveOffGridObjInBoundsIfNeeded()
    {
        if( RequiresCellPlacement )
        {
            return;
        }
        Bounds b = Board.Instance.m_boundsWideForOffGridObjects;
        if( b.size == Vector3.zero )
        {
            return;
        }
        SetRootPosition( Mathf.Clamp( X, b.min.x, b.max.x ), Mathf.Clamp( Y, b.min.y, b.max.y ) );
    }

    public void OccupyMetaCell( MetaCell cell )
    {
        if( m_metaCell != null )
        {
            m_metaCell.Vacate( this );
        }
        m_metaCell = cell;
        cell.Occupy( this );
        // Caught and put on the land: the wind carries it no more.
        Component_WindCarried wind = GetComponent<Component_WindCarried>();
        if( wind != null ) Destroy( wind );
    }

    public void TrySwitchToSwooping()
    {
        if( m_metaCell == null )
        {
            return;
        }
        m_swoopTarget = m_metaCell.Center;
        m_swoopTargetIsCell = true;
        State = MatchStateID.SwoopingToCell;
    }

    public void SwoopOffGridTo( float x, float y, bool userDirected, bool fromDrag = false )
    {
        m_swoopTarget = new Vector2( x, y );
        m_swoopTargetIsCell = false;
        m_userDirectedOnGridSwoop = userDirected;
        State = MatchStateID.SwoopingToCell;
    }

    public void UpdateDragOrClickTargetCell( MetaCell metaCell, bool swoopNow = false )
    {
        if( metaCell == null )
        {
            return;
        }
        m_dragTargetPosition = metaCell.Center;
        if( swoopNow )
        {
            OccupyMetaCell( metaCell );
            TrySwitchToSwooping();
        }
    }

    public bool ShouldCheckForSpriteFlip()
    {
        return State != MatchStateID.Icon && State != MatchStateID.DrawOnly && !Selected;
    }

    #endregion

    #region Scale

    public void RestoreLocalScale()
    {
        Root.transform.localScale = m_restingScale;
    }

    public void ScaleRestingScale( float factor )
    {
        m_restingScale *= factor;
        Root.transform.localScale = m_restingScale;
    }

    public void RefreshShrinkScaleFromTapOrHarvest()
    {
        if( m_startingTaps <= 0 )
        {
            return;
        }
        float ratio = Mathf.Clamp01( 0.5f + 0.5f * m_tapsLeft / (float)m_startingTaps );
        m_restingScale = m_originalScale * ratio;
        Root.transform.localScale = m_restingScale;
    }

    #endregion

    #region State queries

    // IsNotNull() and IsNull() are the UnityObjectExtensions ones: callers ask them of fields that may hold no object.

    public bool Verify()
    {
        return this.IsNotNull() && !m_destroyedImmediately;
    }

    public bool Idle()
    {
        return State == MatchStateID.InLevel && !Selected && !m_isDying;
    }

    public bool IsDying()
    {
        return m_isDying;
    }

    public bool IsFlyingToUI()
    {
        return m_isFlyingToUI;
    }

    public bool IsInAKillableState()
    {
        return !m_isDying && !Killed && ( State == MatchStateID.InLevel || State == MatchStateID.SwoopingToCell );
    }

    public bool IsInASelectableState()
    {
        return !m_isDying && !m_isFlyingToUI && ( State == MatchStateID.InLevel || State == MatchStateID.SwoopingToCell );
    }

    public bool IsInADraggableState()
    {
        return IsInASelectableState() && !m_isLocked && !m_claimedByEnemy;
    }

    public bool IsInASellableState( bool showErrors )
    {
        bool sellable = IsInASelectableState() && !m_isLocked && Definition != null && Definition.GetIsSellable( Game.InAnEventArea );
        if( !sellable && showErrors )
        {
            GuiManager.ErrorMessage( "Object can't be sold right now: " + name );
        }
        return sellable;
    }

    public bool Dragging_CanBeMovedMOM()
    {
        return Definition == null || !Definition.KeepAtBirthPoint;
    }

    public bool AvailableForGeneralUse()
    {
        return IsInAKillableState() && !HasUsers && !m_claimedByEnemy;
    }

    public bool EnemeyCanTargetForUse()
    {
        return AvailableForGeneralUse() && !Selected;
    }

    public bool CanSpawnObjectsRightNow()
    {
        return IsInAKillableState() && !Selected && !m_isLocked;
    }

    public virtual bool IsMergeableFromDragonBookUI()
    {
        return IsInASelectableState();
    }

    #endregion

    #region Actions on this object

    public bool Build_IsAvailable()
    {
        Component_Constructible constructible = Constructible;
        return constructible != null && !constructible.Done && !HasUsers;
    }

    public bool TryReserveForBuild( DrawnObject builder )
    {
        if( !Build_IsAvailable() )
        {
            return false;
        }
        m_users.Add( builder );
        return true;
    }

    public bool WorkOnIsAvailable()
    {
        WorkableOn workable = WorkableComponent;
        return workable != null && !workable.Done;
    }

    public bool Harvest_IsAvailable( AutonomyLevelID autonomy )
    {
        return IsHarvestable && IsInAKillableState()
               && m_harvesters.Count == 0
               && ( autonomy == AutonomyLevelID.UserDirected || !Selected );
    }

    public bool TryReserveForHarvest( DrawnObject harvester, AutonomyLevelID autonomy )
    {
        if( !Harvest_IsAvailable( autonomy ) )
        {
            return false;
        }
        m_harvesters.Add( harvester );
        return true;
    }

    public void ReleaseFromHarvestReservation( DrawnObject harvester )
    {
        m_harvesters.Remove( harvester );
    }

    public void ReleaseFromUse( DrawnObject user )
    {
        m_users.Remove( user );
    }

    public bool HasActionsAvailable( AutonomyLevelID autonomy )
    {
        return Build_IsAvailable() || WorkOnIsAvailable() || Harvest_IsAvailable( autonomy );
    }

    /// Objects with a harvest time and something to give (their tap loot) can be harvested by dragons.
    public bool IsHarvestable
    {
        get
        {
            return Definition != null && Definition.HarvestSeconds > 0f && Definition.TapBehavior != null
                   && Definition.TapBehavior.CreateOnTap != null;
        }
    }

    /// Harvests one unit from this object and returns what it gives (created at this object, for the
    /// harvester to carry), or null.
    public DrawnObject Harvest()
    {
        if( !IsHarvestable )
        {
            return null;
        }
        DrawnObject loot = Create( Definition.TapBehavior.CreateOnTap.DropPrefab() );
        if( loot != null )
        {
            loot.SetRootPosition( X, Y );
        }
        if( Definition.HarvestIsExhaustible )
        {
            m_tapsLeft = Math.Max( 0, m_tapsLeft - 1 );
            RefreshShrinkScaleFromTapOrHarvest();
            if( m_tapsLeft == 0 )
            {
                TrySetToSetToDying( DeathReasonID.PurposeFulfilled );
            }
        }
        return loot;
    }

    public void Attackers_DragonStartedAttacking()
    {
        m_dragonAttackers++;
    }

    public void Attackers_DragonFinishedAttacking()
    {
        m_dragonAttackers = Math.Max( 0, m_dragonAttackers - 1 );
    }

    public bool TryClaimForEnemyAction()
    {
        if( m_claimedByEnemy || !EnemeyCanTargetForUse() )
        {
            return false;
        }
        m_claimedByEnemy = true;
        return true;
    }

    public void UnclaimByEnemy()
    {
        m_claimedByEnemy = false;
    }

    public virtual bool TryClaimForMatch( DrawnObject requesterToIgnore )
    {
        if( !IsInAKillableState() || ( HasUsers && !m_users.Contains( requesterToIgnore ) ) )
        {
            return false;
        }
        State = MatchStateID.ReservedForMatch;
        return true;
    }

    public bool TrySwapObjectWith_OrMatchOverlap( DrawnObject other )
    {
        if( other == null || other == this || m_metaCell == null || other.m_metaCell == null
            || !other.IsInADraggableState() || other.Definition.WidthInTiles != Definition.WidthInTiles
            || other.Definition.HeightInTiles != Definition.HeightInTiles )
        {
            return false;
        }
        MetaCell mine = m_metaCell;
        MetaCell theirs = other.m_metaCell;
        mine.Vacate( this );
        theirs.Vacate( other );
        OccupyMetaCell( theirs );
        other.OccupyMetaCell( mine );
        TrySwitchToSwooping();
        other.TrySwitchToSwooping();
        return true;
    }

    public void TriggerTapBehavior()
    {
        Tapped();
    }

    public virtual void Tapped()
    {
        if( m_tapsLeft > 0 )
        {
            m_tapsLeft--;
            if( m_tapVisualizer != null ) m_tapVisualizer.TapAmountChanged();
        }
        Component_OnTapBehavior tap = GetComponent<Component_OnTapBehavior>();
        if( tap != null ) tap.Tap();
    }

    public virtual void DoubleTapped()
    {
        Tapped();
    }

    public bool TrySell( bool showErrors, bool skipConfirmation )
    {
        if( !IsInASellableState( showErrors ) )
        {
            return false;
        }
        Currencies.Credit( CurrencyID.Emblems, SellValue );
        DestroyDrawnObject( DeathReasonID.PurposeFulfilled );
        return true;
    }

    public bool TryRemoveLock( bool unlockedByPurchase )
    {
        if( !m_isLocked )
        {
            return false;
        }
        m_isLocked = false;
        ClearLabel();
        return true;
    }

    public bool TryAddDoubleTapArrow()
    {
        if( !HasTapsAvailable || IsIcon || m_isLocked )
        {
            return false;
        }
        GameObject arrow = Globals.CreateFromPrefab( "HelpArrow_" + HelpArrowTypeID.TomeTipPointer );
        if( arrow == null )
        {
            return false;
        }
        arrow.transform.parent = Root.transform;
        arrow.transform.position = PositionTopCenter;
        return true;
    }

    public void ShowConfirmationPopup()
    {
        SetLabel( Definition != null ? Definition.Name : name );
    }

    public void PlayMatchCreatedSound()
    {
        if( Singleton<AudioManager>.Instance != null )
        {
            AudioClip clip = Definition != null && Definition.ItemLevel >= 5 ? Singleton<AudioManager>.Instance.SFX_CreateHighLevelMatch : Singleton<AudioManager>.Instance.SFX_MakeWinMatch;
            Singleton<AudioManager>.Instance.PlayAt( clip, Root.transform.position, 1f );
        }
    }

    public void TriggerObjSpawnEvent()
    {
        OnObjectSpawn?.Invoke( this );
    }

    #endregion

    #region Carry, drag, select

    public void YouAreBeingCarried( DrawnObject carrier )
    {
        if( m_metaCell != null )
        {
            m_metaCell.Vacate( this );
            m_metaCell = null;
        }
        Root.transform.SetParent( carrier.LocalPositionAnimTarget.transform, true );
        State = MatchStateID.DrawOnly;
    }

    public void BeDroppedFromCarry( MetaCell target )
    {
        Root.transform.SetParent( null, true );
        State = MatchStateID.InLevel;
        if( target != null && RequiresCellPlacement )
        {
            OccupyMetaCell( target );
            TrySwitchToSwooping();
        }
        else
        {
            Globals.SwoopDropToFreeMetaCell( this );
        }
    }

    public void YouAreGoingToBeDroppedIntoLootOrbFromCarry()
    {
        Root.transform.SetParent( null, true );
        State = MatchStateID.InLevel;
    }

    public virtual void Select()
    {
        Selected = true;
        Singleton<Component_ObjectInfoBar>.Instance.ShowFor( this );
    }

    public virtual void Deselect()
    {
        Selected = false;
        Singleton<Component_ObjectInfoBar>.Instance.ObjectDeselected( this );
        MasterObjectMover.Instance.DeselectIfActiveObject( this, true );
    }

    public void StartingDrag()
    {
        if( m_metaCell != null )
        {
            m_metaCell.Vacate( this );
        }
    }

    /// The mover has set the root under the pointer: the object it is held over shows what a drop there would do.
    public void OnDrag( Vector2 delta )
    {
        Cell under = Board.Instance.GetCell( X, Y );
        if( under == null || !under.Occupied || under.Occupant == this || !UpdateDragTargetFeedback( under.Occupant ) )
        {
            HideDropTargetHighlightAndInfo();
        }
    }

    public void PlayerDroppedFromDrag()
    {
        MetaCell under = Board.Instance.GetMetaCell_CenteredOn( X, Y, 1, 1, false );
        if( under != null && under.HasCell && under.Anchor.Occupied && under.Anchor.Occupant != this )
        {
            DroppedOnPotentialActionObject( under.Anchor.Occupant, true );
        }
        if( under != null && RequiresCellPlacement && under.MeetsRequirements( false, false, false ) )
        {
            OccupyMetaCell( under );
        }
        if( m_metaCell != null && RequiresCellPlacement )
        {
            OccupyMetaCell( m_metaCell );
            TrySwitchToSwooping();
        }
        else
        {
            Globals.SwoopDropToFreeMetaCell( this );
        }
        HideDropTargetHighlightAndInfo();
        TryMatchWithNeighbors();
    }

    /// Three or more alike standing side by side, this one among them, merge (TryActivateMatch).
    public bool TryMatchWithNeighbors()
    {
        if( DEBUG.DisableMatching || m_metaCell == null || Definition == null || !Definition.Matchable )
        {
            return false;
        }
        var group = new List<DrawnObject> { this };
        var open = new Queue<Cell>( m_metaCell.Cells );
        var seen = new HashSet<Cell>( open );
        while( open.Count > 0 )
        {
            Cell cell = open.Dequeue();
            foreach( Cell next in new[] { cell.m_left, cell.m_right, cell.m_up, cell.m_down } )
            {
                if( next == null || !next.Occupied || next.Occupant.Definition != Definition || !seen.Add( next ) ) continue;
                if( !group.Contains( next.Occupant ) ) group.Add( next.Occupant );
                open.Enqueue( next );
            }
        }
        MatchPartners = group.Count >= 3 ? group.GetRange( 1, group.Count - 1 ) : null;
        return TryActivateMatch();
    }

    protected virtual void DroppedOnPotentialActionObject( DrawnObject potentialTarget, bool showFeedbackTextIfAvailable )
    {
    }

    protected virtual bool UpdateDragTargetFeedback( DrawnObject dropTarget )
    {
        return false;
    }

    protected void ShowDropTargetHighlight( DrawnObject dropTarget, string feedbackKey )
    {
        dropTarget.Highlighted = true;
        dropTarget.SetLabel( I2.Loc.ScriptLocalization.Get( feedbackKey ) );
    }

    protected void HideDropTargetHighlightAndInfo()
    {
        foreach( DrawnObject obj in GuidMap.Values )
        {
            if( obj != null && obj.Highlighted )
            {
                obj.Highlighted = false;
                obj.ClearLabel();
            }
        }
    }

    protected virtual bool CanBringHome()
    {
        return Definition != null && !m_isLocked;
    }

    protected virtual void WakeUp( bool stayAwakeOnIdle )
    {
    }

    protected virtual void Sleep()
    {
    }

    public virtual string GetDescriptionForInfoBar()
    {
        return Definition != null ? Definition.Name : name;
    }

    #endregion

    #region Label, particles, progress bar

    public void SetLabel( string text )
    {
        m_label = text;
        Component_ObjectLabel label = GetComponent<Component_ObjectLabel>();
        if( label != null ) label.SetLabel( text );
        else if( !string.IsNullOrEmpty( text ) ) Component_ObjectLabel.Create( this, text );
    }

    public void ClearLabel()
    {
        SetLabel( string.Empty );
    }

    public void AttachParticles( GameObject particlesPrefab, float zOffset )
    {
        GameObject particles = Globals.CreateFromPrefabAt( particlesPrefab, new Vector3( X, Y, Z - zOffset ) );
        if( particles != null )
        {
            particles.transform.parent = Root.transform;
        }
    }

    /// Puts a progress meter (an in-world NGUI meter prefab) over the object, or yOffset above attachTo.
    public Component_ProgressMeter AttachProgressBar( string prefabName, bool showImmediately = true, float yOffset = 0f, GameObject attachTo = null )
    {
        DetachProgressBar();
        GameObject go = Globals.CreateFromPrefab( prefabName );
        if( go == null )
        {
            return null;
        }
        Transform parent = attachTo != null ? attachTo.transform : Root.transform;
        go.transform.parent = parent;
        go.transform.position = attachTo != null ? parent.position + new Vector3( 0f, yOffset, 0f )
                                                 : PositionTopCenter + new Vector3( 0f, yOffset, 0f );
        go.SetActive( showImmediately );
        m_progressMeter = go.GetComponent<Component_ProgressMeter>();
        if( m_progressMeter == null ) m_progressMeter = go.AddComponent<Component_ProgressMeter>();
        return m_progressMeter;
    }

    public Component_ProgressMeter GetProgressBar()
    {
        return m_progressMeter;
    }

    public void DetachProgressBar()
    {
        if( m_progressMeter != null )
        {
            Destroy( m_progressMeter.gameObject );
            m_progressMeter = null;
        }
    }

    /// The object leaves the board and flies to a HUD element (coins, stone, ...); onArrived runs when it gets there.
    public bool TryFlyToUIAtScreenLocation( GameObject uiTarget, Action onArrived = null )
    {
        if( m_isFlyingToUI || m_isDying || uiTarget == null )
        {
            return false;
        }
        m_isFlyingToUI = true;
        if( m_metaCell != null )
        {
            m_metaCell.Vacate( this );
            m_metaCell = null;
        }
        m_flyTarget = uiTarget;
        m_onFlyArrived = onArrived;
        State = MatchStateID.DrawOnly;
        return true;
    }

    void Update_FlyToUI()
    {
        Vector3 target = GuiManager.GetWorldPositionOfGUI( m_flyTarget );
        MoveRootTowardAtSpeed( target, k_flyToUISpeed );
        if( ( Position2D - (Vector2)target ).sqrMagnitude > 0.01f )
        {
            return;
        }
        m_isFlyingToUI = false;
        Action arrived = m_onFlyArrived;
        m_onFlyArrived = null;
        if( arrived != null )
        {
            arrived();
        }
        if( !m_isDying )
        {
            DestroyDrawnObject( DeathReasonID.ReachedTarget );
        }
    }

    #endregion

    #region Merge

    /// Merges this object with its MatchPartners into the next object of its chain: three make one,
    /// five make two. The merged objects go; the results take this object's place and heal dead land under it.
    public bool TryActivateMatch()
    {
        if( MatchPartners == null || MatchPartners.Count < 2 || Definition == null )
        {
            return false;
        }
        // a recipe that names the merged objects makes its result, else the next of their chain
        MatchRecipe recipe = MatchRecipe.Recipes.FirstOrDefault( r => r.MadeFrom( MatchPartners.Select( p => p.Definition.PrefabName ).Concat( new[] { Definition.PrefabName } ) ) );
        DiscoveryChain chain = Definition.ChainObj;
        MatchObjectDefinition next = recipe != null ? MatchObjectDefinition.Definitions[recipe.Result] : chain != null ? chain.GetNextAfter( Definition ) : null;
        if( next == null )
        {
            return false;
        }

        int mergedCount = MatchPartners.Count + 1;
        int resultCount = ( mergedCount / 5 ) * 2 + ( mergedCount % 5 ) / 3;
        OnMergeStart?.Invoke( this );

        Vector2 at = Position2D;
        MetaCell place = m_metaCell;
        foreach( DrawnObject partner in MatchPartners )
        {
            if( partner != null && partner != this ) partner.DestroyDrawnObject_Immediate( DeathReasonID.PurposeFulfilled );
        }
        MatchPartners = null;
        DestroyDrawnObject_Immediate( DeathReasonID.PurposeFulfilled );

        if( place != null )
        {
            foreach( Cell cell in place.Cells )
            {
                if( cell != null && cell.Dead && cell.DeathComponent.Heal( mergedCount ) )
                {
                    LevelUtils.Stats.noOfTilesHealedByMerge++;
                }
            }
        }

        for( int i = 0; i < resultCount; i++ )
        {
            DrawnObject created = Create( next.PrefabName );
            if( created == null )
            {
                continue;
            }
            created.SetRootPosition( at.x, at.y );
            if( i == 0 && place != null && created.RequiresCellPlacement && place.CanBeOccupiedBy( created ) )
            {
                created.OccupyMetaCell( place );
            }
            else
            {
                Globals.SwoopDropToFreeMetaCell_OrShoveIntoOrb( created, true );
            }
            created.TriggerObjSpawnEvent();
            GameActionHandler.RegisterAction( GameActionTypeID.Create, created );
            if( i == 0 ) Singleton<GGProgressionDupeController>.Instance.CreateCase( created );
        }
        LevelUtils.Stats.mergeCount++;
        return true;
    }

    #endregion

    #region Battle

    /// The objects this one is being merged with (set while a match is pending).
    public List<DrawnObject> MatchPartners;

    public virtual bool BeingIsAttackable()
    {
        return IsInAKillableState() && HP > 0;
    }

    protected bool InRangeToAttack( DrawnObject target )
    {
        float range = Definition != null && Definition.AttackDistanceRange != null ? Definition.AttackDistanceRange.Max : 6f;
        return target != null && ( target.Position2D - Position2D ).magnitude <= range;
    }

    public void TakeDamage( int damage )
    {
        if( Killed || m_isDying )
        {
            return;
        }
        HP -= damage;
        if( HP <= 0 )
        {
            HP = 0;
            DieFromNoHP();
        }
    }

    #endregion

    #region Destruction

    protected virtual void DieFromNoHP()
    {
        Killed = true;
        TrySetToSetToDying( DeathReasonID.Tapped );
    }

    public bool TrySetToSetToDying( DeathReasonID deathReason, bool immediate = false )
    {
        if( m_isDying || IsIcon )
        {
            return false;
        }
        m_isDying = true;
        if( immediate )
        {
            DestroyDrawnObject_Immediate( deathReason );
        }
        else
        {
            DestroyDrawnObject( deathReason );
        }
        return true;
    }

    public virtual void DestroyDrawnObject( DeathReasonID deathReason = DeathReasonID.Error )
    {
        m_isDying = true;
        DetachProgressBar();
        Unregister();
        OnObjectDestroy?.Invoke( this );
        Destroy( Root );
        if( Root != gameObject )
        {
            Destroy( gameObject );
        }
    }

    public void DestroyDrawnObject_Immediate( DeathReasonID deathReason = DeathReasonID.Error )
    {
        m_destroyedImmediately = true;
        DestroyDrawnObject( deathReason );
    }

    public void DestroyDrawnObject_UI_Icon()
    {
        m_destroyedImmediately = true;
        Destroy( Root );
    }

    /// Removes only this component, leaving the drawn GameObject in place (as art).
    public void DestroyComponent()
    {
        Unregister();
        Destroy( this );
    }

    #endregion
}
