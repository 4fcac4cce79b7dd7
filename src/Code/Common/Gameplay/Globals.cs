/*
 * Gathers game-wide helpers behind one singleton: tuning values loaded from a data table at
 * startup, prefab creation, bounds, layer and material changes across object hierarchies,
 * placement of dropped objects on the board, screen-point picking, string and number utilities,
 * random helpers, noise and crash reporting. Init must run before the static fields here, or the
 * other classes' statics it fills, are read. The static helpers share one random generator and a
 * lazily loaded material. Delayed actions, dragon power text and fireworks are instance methods
 * because they call StartCoroutine, so they need the singleton instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;
using BrataRen.MergeDragons;

/// <summary>
/// Functions that aren't related to a subject like classes are, go here as static functions
/// </summary>
public class Globals : Singleton<Globals>
{
	public static string k_defaultDialogTextColorRed = "[63020B]"; // Only the lowest value color components should be above 128

	public static string k_LEVEL_EGG = "LEVEL_EGG";
	public static string k_DEFAULT_EGG = "Dragon_Crimson_0";

	/// <summary>
	/// Bounds used by WideLevelBoundsCheck for definitions that may drop far outside the level: any
	/// coordinate outside -9999..9999 counts as broken and the position is replaced.
	/// </summary>
	public static RangeF k_CRAZY_FLOAT_POSITION_CHECK_RANGE = new RangeF(-9999f, 9999f);

	private static string k_HSV_BLACK_MaterialName = "Resource_Material_HSV_0-0-0";
	/// <summary>
	/// Cache behind HSV_BLACK_Material; stays null until that property is first read.
	/// </summary>
	private static Material s_HSV_BLACK_Material = null;

	/// <summary>
	/// Loads the material from Resources on first access and keeps it. If the load fails the cache
	/// stays null, so every later read tries the load again and returns null until it succeeds.
	/// </summary>
	public static Material HSV_BLACK_Material
	{
		get
		{
			if (s_HSV_BLACK_Material == null)
			{
				s_HSV_BLACK_Material = Resources.Load(k_HSV_BLACK_MaterialName, typeof(Material)) as Material;
			}
			return s_HSV_BLACK_Material;
		}
	}

	#region Initialization

        public const string k_homeLevelID = "Level_Home";

		private const string k_DataResourceFileName = "_Data_Globals";

        public const int k_minFreeLivingTiles = 2;
        public const int k_minFreeLivingTilesToInitiateHarvests = 3;
        public const int k_minFreeLivingTilesForBeingToCreateObjects = 5;

        public const float k_chanceOfTier2HomeEggProxyChest = 0.2f; // Applies to: Normal Home Egg Proxy Chests
		public const float k_FloatPrecision = 1e-08f; // Note: This is made so that 0.00001 is not near zero (which it was before)
        /// <summary>
        /// Filled by LoadGlobalVariables from the table; stays 0 until Init runs.
        /// </summary>
        public static float k_chanceToGetFreeItemOnLevelRecomplete;  // Remember, all things are from 0 -> 1

        /// <summary>
        /// These three are filled by LoadGlobalVariables from the table and keep their defaults
        /// until Init runs.
        /// </summary>
        public static bool DropBonusPoints_InHomeLevels;
        public static bool DropBonusPoints_InAwayLevels;
        public static int DropBonusPoints_MinStars;

        public static float k_rareEggChance             = 0f;

        /// <summary>
        /// Recomputed on every read as the product of two config values, so a change to either one
        /// shows up without reloading anything.
        /// </summary>
        public static float k_minDragonPowerMultiplierToDropT2ProxyChest 
        { 
            get
            {
                return MergeDragonsAppConfig.LOCKED_CHEST_TIER_CONST * MergeDragonsAppConfig.LOCKED_CHEST_APPEARANCE_MULTIPLIER;
            }
        }

        /// <summary>
        /// Maximum storage per currency. Five entries come from the table in LoadGlobalVariables,
        /// and the three booster entries are fixed at 99.
        /// </summary>
        public static UberDictionary<CurrencyID, int> CurrencyBaseStorageAmounts = new UberDictionary<CurrencyID, int>("CurrencyBaseStorageAmounts", "Globals.cs");

        public static float k_pickAndChoose_EliteNestChance = 0f;
        public static float k_pickAndChoose_ExaltedNestChance = 0f;
        public static float k_pickAndChoose_BasicEggIsFreeChance = 0f;
        public static float k_pickAndChoose_BasicEggIsFreeChance_VictoryChest = 0f;
        public static float k_pickAndChoose_ChanceOfBasicEggIfNotFree = 0f;

        /// <summary>
        /// Entry point for loading tuning data; it must run before any code reads the fields below
        /// or the other classes' statics that LoadGlobalVariables writes. Each call adds the same
        /// currency keys to CurrencyBaseStorageAmounts again, so a repeat call behaves however
        /// UberDictionary handles a duplicate key.
        /// </summary>
        public static void Init()
        {
			LoadGlobalVariables();
        }

		/// <summary>
		/// Reads the two-column data table (a name in Variable, its value in Value) and pushes each
		/// value into a static field here or on another gameplay class. Values pass through
		/// explicit casts on ExcelCell, so each row must hold data that converts to the target
		/// type: int, float, bool, string, RangeF or RangeI.
		/// </summary>
		private static void LoadGlobalVariables()
        {
            ExcelTextDatabase db = new ExcelTextDatabase(k_DataResourceFileName);
            UberDictionary<string, ExcelCell> globalTableContents = db.GetTwoColumnDictionary("Variable", "Value");

            // Row names are looked up by their exact text, so spaces, capitals and punctuation in
            // the table must match these keys.
            CurrencyBaseStorageAmounts.Add(CurrencyID.Emblems, (int)globalTableContents["Base Coin Storage"]);
            CurrencyBaseStorageAmounts.Add(CurrencyID.Stone, (int)globalTableContents["Base Stone Storage"]);
            CurrencyBaseStorageAmounts.Add(CurrencyID.Premium, (int)globalTableContents["Base Premium Storage"]);
            CurrencyBaseStorageAmounts.Add(CurrencyID.Energy, (int)globalTableContents["Base Energy Storage"]);
            CurrencyBaseStorageAmounts.Add(CurrencyID.Life, (int)globalTableContents["Base Life Storage"]);
            // Booster caps are fixed here rather than read from the table.
            CurrencyBaseStorageAmounts.Add(CurrencyID.Booster_Shovel, 99);
            CurrencyBaseStorageAmounts.Add(CurrencyID.Booster_Bomb, 99);
            CurrencyBaseStorageAmounts.Add(CurrencyID.Booster_Swapper, 99);

            k_chanceToGetFreeItemOnLevelRecomplete = (float)globalTableContents["Chance of Free Item on Level Recomplete"];

			Monster.s_baseNumConcurrentHarvesters = (int)globalTableContents["Max Concurrent Monsters Harvesting"];

			Level.s_speedBonusPointsMutliplierRange = (RangeF)globalTableContents["Speed Bonus Points Multiplier Range"];

			LevelData.k_goodTimeMultForDefaultBestTime = (float)globalTableContents["Multiplier of Level Good Time to get Default Best Time"];
			Level.s_winDeadTileRestorePointsMult = (float)globalTableContents["Dead Tile Revival Points Multiplier On Level Win"];
			Cell.k_pointMultiplierForHealingDeadTileByPullingObjectFromIt = (float)globalTableContents["Dead Tile Revival Points Multiplier On Pull Object Off"];

			Board.k_tilesLeftAtWhichToAddLevelDyingVFX = (int)globalTableContents["Tiles Left At Which To Add Level Dying VFX"];

			Currencies.k_energyCostInPremium = (int)globalTableContents["Premium Cost per Energy"];
            // The table holds minutes, so 5 minutes becomes 300 seconds before ChaliceTestManager
            // turns it into the refresh duration that is actually stored.
            Currencies.k_energyEveryNSeconds = ChaliceTestManager.GetChaliceRefreshDurationInSeconds(globalTableContents["Energy Every N Minutes"].Int32() * 60);

            DropBonusPoints_InHomeLevels = (bool)globalTableContents["DropBonusPoints_InHomeLevels"];
            DropBonusPoints_InAwayLevels = (bool)globalTableContents["DropBonusPoints_InAwayLevels"];
            DropBonusPoints_MinStars = (int)globalTableContents["DropBonusPoints_MinStars"];

            k_rareEggChance = (float)globalTableContents["Rare Egg Chance in Level Rewards"];

            k_pickAndChoose_EliteNestChance = (float)globalTableContents["Pick and Choose Rewards: Elite Nest Chance"];
            k_pickAndChoose_ExaltedNestChance = (float)globalTableContents["Pick and Choose Rewards: Exalted Nest Chance"];
            k_pickAndChoose_BasicEggIsFreeChance = (float)globalTableContents["Pick and Choose Rewards: Basic Egg Free Chance"];
            k_pickAndChoose_BasicEggIsFreeChance_VictoryChest = (float)globalTableContents["Pick and Choose Rewards: Basic Egg Free Chance - Victory Chests"];
            k_pickAndChoose_ChanceOfBasicEggIfNotFree = (float)globalTableContents["Pick and Choose Rewards: Chance of Basic Egg if Not Free"];

            LevelData.k_levelProgressReward2 = (string)globalTableContents["Level_Progress_Reward_2"];
            LevelData.k_levelProgressReward3 = (string)globalTableContents["Level_Progress_Reward_3"];

            LevelData.k_baseWinsToReward1 = (int)globalTableContents["Level_WinsToReward1"];
            LevelData.k_baseWinsToReward2 = (int)globalTableContents["Level_WinsToReward2"];
            LevelData.k_baseWinsToReward3 = (int)globalTableContents["Level_WinsToReward3"];
            LevelData.k_winRequirementIncrement = (int)globalTableContents["Level_WinsToReward_Inc"];
            LevelData.k_countRangePerNormalFreeItem = (RangeI)globalTableContents["BringHome_CountRangePerNormalFreeItem"];
            LevelData.k_chanceOfFreeEggChest = (float)globalTableContents["BringHome_ChanceOfFreeNestChest"];
            LevelData.k_chanceOfFreeEggVaultInsteadOfChest = (float)globalTableContents["BringHome_ChanceOfFreeVaultInsteadOfChest"];



			Currencies.k_lifeCostPerEachInPremium = (int)globalTableContents["Premium Cost per Life"];
			Currencies.k_lifeCostToRefill = (int)globalTableContents["Premium Cost to refill Life"];
            // Unlike energy, the life interval is the table's minutes times 60 with no further
            // adjustment, so 30 minutes gives 1800 seconds.
            Currencies.k_lifeEveryNSeconds = globalTableContents["Life Every N Minutes"].Int32() * 60;


			Currencies.k_Booster_Initial_Value_Shovel = (int)globalTableContents["Booster_Initial_Value_Shovel"];
			Currencies.k_Booster_Initial_Value_Bomb = (int)globalTableContents["Booster_Initial_Value_Bomb"];
			Currencies.k_Booster_Initial_Value_Swapper = (int)globalTableContents["Booster_Initial_Value_Swapper"];

			Currencies.k_PremiumCostShovel = (int)globalTableContents["Premium Cost per Shovel"];
			Currencies.k_PremiumCostBomb = (int)globalTableContents["Premium Cost per Bomb"];
			Currencies.k_PremiumCostSwapper = (int)globalTableContents["Premium Cost per Swapper"];

			Currencies.k_PremiumCostBundleShovel = (int)globalTableContents["Premium Cost per Many Shovel"];
			Currencies.k_PremiumCostBundleBomb = (int)globalTableContents["Premium Cost per Many Bomb"];
			Currencies.k_PremiumCostBundleSwapper = (int)globalTableContents["Premium Cost per Many Swapper"];

			Currencies.k_ShovelBundleSize = (int)globalTableContents["Shovel Bundle Size"];
			Currencies.k_BombBundleSize = (int)globalTableContents["Bomb Bundle Size"];
			Currencies.k_SwapperBundleSize = (int)globalTableContents["Swapper Bundle Size"];
        }

	#endregion

	#region Screenpace / Worldspace Stuff

		/// <summary>
		/// Converts the GUI's screen-space center into world space through the main camera. The z
		/// of the result follows from the z of the GUI manager's point, because ScreenToWorldPoint
		/// reads z as a distance from the camera.
		/// </summary>
		public static Vector3 GetScreenCenter_WorldSpace()
		{
			Vector3 vec;
			vec = CameraManager.Camera.ScreenToWorldPoint( GuiManager.GetScreenCenterInScreenSpace() );
			return vec;
		}
		public static Vector3 GetScreenCenter_Screenpace()
		{
			Vector3 vec;
			vec = GuiManager.GetScreenCenterInScreenSpace();
			return vec;
		}

	#endregion


	#region Game Objects Stuff

	/// <summary>
	/// Returns only direct children, in transform order. It returns null rather than an empty array
	/// both when parent is null and when parent has no children, so callers must null-check.
	/// </summary>
	public static GameObject[] GetChildren(GameObject parent)
	{
		if (parent == null)
			return null;

		int numChildren = parent.transform.childCount;
		if (numChildren == 0)
			return null;

		GameObject[] result = new GameObject[numChildren];

		for (int i = 0; i < numChildren; i++)
		{
			result[i] = parent.transform.GetChild(i).gameObject;
		}

		return result;
	}

		/// <summary>
		/// Forces a full collection and logs how long it took; the log only appears under
		/// LogUnityMessage's conditions.
		/// </summary>
		public static void GarbageCollect()
		{
			System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
			timer.Start();

			System.GC.Collect();

			LogUnityMessage("Garbage Collected. Elapsed milliseconds: " + timer.ElapsedMilliseconds);
		}

        /// <summary>
        /// Measures only the x/y distance, so two objects at the same x and y but different depths
        /// are 0 apart.
        /// </summary>
        public static float DistanceBetween(GameObject obj1, GameObject obj2)
        {
            Vector2 first = new Vector2(obj1.transform.position.x, obj1.transform.position.y);	// the z is depth, we don't care about that
            Vector2 second = new Vector2(obj2.transform.position.x, obj2.transform.position.y);
            return Vector2.Distance(first, second);
        }

		/// <summary>
		/// Unions the bounds of every sprite and mesh renderer on active objects under obj, obj
		/// included. An inactive obj yields a unit box at the origin. An obj with no renderers logs
		/// an error and returns an empty Bounds at the origin.
		/// </summary>
		public static Bounds GetTotalBounds(GameObject obj)
		{
            if (!obj.activeSelf)
            {
                return new Bounds(Vector3.zero, Vector3.one);
            }


            SpriteRenderer[] renderers = obj.GetComponentsInChildren<SpriteRenderer>();
            MeshRenderer[] meshRenderers = obj.GetComponentsInChildren<MeshRenderer>();

			if (renderers.Length == 0 && meshRenderers.Length == 0)
			{
				GuiManager.ErrorMessage("Trying to get the bounds of something with no sprite or mesh renderers: " + obj.name);
				return new Bounds();
			}

			// Seeds the union with a real renderer's bounds rather than a default Bounds, which
			// would pull the origin into the result.
			Bounds result = renderers.Length == 0 ? meshRenderers[0].bounds : renderers[0].bounds;

			if (renderers.Length > 0)
			{
				for (int i = 1; i < renderers.Length; i++)
				{
					result.Encapsulate(renderers[i].bounds);
				}
			}

			// Skips meshRenderers[0] only when it seeded the union. With 0 sprites and 3 meshes,
			// meshes 1 and 2 are added; with 2 sprites and 3 meshes, all three meshes are added.
			int firstMeshI = renderers.Length == 0 ? 1 : 0;
			if (meshRenderers.Length > 0)
			{
				for (int i = firstMeshI; i < meshRenderers.Length; i++)
				{
					result.Encapsulate(meshRenderers[i].bounds);
				}
			}

			return result;
		}

        /// <summary>
        /// Works like GetTotalBounds, but over BoxCollider2D and CircleCollider2D bounds on active
        /// objects; an inactive obj gives a unit box at the origin.
        /// </summary>
        public static Bounds GetTotalColliderBounds(GameObject obj)
        {
            if (!obj.activeSelf)
            {
                return new Bounds(Vector3.zero, Vector3.one);
            }

            BoxCollider2D[] colliders = obj.GetComponentsInChildren<BoxCollider2D>();
            CircleCollider2D[] circleColliders = obj.GetComponentsInChildren<CircleCollider2D>();

            if (colliders.Length == 0 && circleColliders.Length == 0)
            {
                GuiManager.ErrorMessage("Trying to get the bounds of something with no sprite or mesh renderers: " + obj.name);
                return new Bounds();
            }

            Bounds result = colliders.Length == 0 ? circleColliders[0].bounds : colliders[0].bounds;

            if (colliders.Length > 0)
            {
                for (int i = 1; i < colliders.Length; i++)
                {
                    result.Encapsulate(colliders[i].bounds);
                }
            }

            // Skips circleColliders[0] only when it seeded the union.
            int firstMeshI = colliders.Length == 0 ? 1 : 0;
            if (circleColliders.Length > 0)
            {
                for (int i = firstMeshI; i < circleColliders.Length; i++)
                {
                    result.Encapsulate(circleColliders[i].bounds);
                }
            }

            return result;
        }

    /// <summary>
    /// Any value other than Visible hides. Only sprite renderers on active objects are touched, and
    /// enabled is written only when it differs.
    /// </summary>
    static public void SetVisibility(GameObject obj, VisibilityID visibility)
    {
        bool show = visibility == VisibilityID.Visible;
        SpriteRenderer[] renderers = obj.GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < renderers.Length; i++)
        {
            if (renderers[i].enabled != show)
                renderers[i].enabled = show;
        }
    }

    /// <summary>
    /// Includes obj itself and its inactive descendants, since GetComponentsInChildren with true
    /// returns every Transform in the hierarchy.
    /// </summary>
    static public void SetLayerOnAll(GameObject obj, int layer)
    {
        Transform[] objects = obj.GetComponentsInChildren<Transform>(true);
        foreach (Transform o in objects)
        {
            o.gameObject.layer = layer;
        }
    }

	/// <summary>
	/// Moves every sprite renderer under root, inactive ones included, onto the named sorting layer
	/// and adjusts orders by the remap type. RemapTo1AsMinimum shifts all orders so the lowest
	/// becomes 1. CollapseToZ turns each order into a z offset and sets the order to 0. Any other
	/// type leaves the orders as they are.
	/// </summary>
	public static void SetSortingLayerOnAll(GameObject root, string sortingLayerName, SortOrderTransferTypeID sortOrderRemapType)
    {
		SpriteRenderer[] childrenRenderers = root.GetComponentsInChildren<SpriteRenderer>(true);

		// Find the minimum first
		int minSortingOrder = int.MaxValue;
		int minIsWhatWeSubtract = 0;
		// With no renderers, minSortingOrder stays int.MaxValue and no shift is applied.
		if (sortOrderRemapType == SortOrderTransferTypeID.RemapTo1AsMinimum)
		{
			for (int i = 0; i < childrenRenderers.Length; i++)
			{
				if (childrenRenderers[i].sortingOrder < minSortingOrder)
					minSortingOrder = childrenRenderers[i].sortingOrder;
			}

			// Orders already at 1 or above are not shifted. Orders -1, 0 and 5 get a shift of 2
			// and become 1, 2 and 7.
			if (minSortingOrder < 1)
			{
				minIsWhatWeSubtract = 1 - minSortingOrder;	// If min is 0, then we have to get +1 more, if min is -1, then we have to get +2 more
			}
		}

        foreach (SpriteRenderer renderer in childrenRenderers)
        {
        	renderer.sortingLayerName = sortingLayerName;

			if (sortOrderRemapType != SortOrderTransferTypeID.RemapTo1AsMinimum)
			{
				if (sortOrderRemapType == SortOrderTransferTypeID.CollapseToZ)
				{
					// Uses half a z unit per sorting step, so order 4 moves the object 2 units
					// toward negative z and its order becomes 0. Because the renderer's game
					// object itself moves, a child renderer's world z gets its parent's offset
					// plus its own.
					float zDepth = renderer.sortingOrder;
					zDepth *= 0.5f;
					renderer.sortingOrder = 0;

					Vector3 currentPosition = renderer.gameObject.transform.position;
					renderer.gameObject.transform.position = new Vector3(currentPosition.x, currentPosition.y, currentPosition.z - zDepth);

				}
			}
			else
			{
				renderer.sortingOrder += minIsWhatWeSubtract;
			}
        }
    }

		/// <returns>The renderer's starting material</returns>
		public static Material SetMaterialOnAll(GameObject replaceOn, Material targetMaterial, MaterialTypeID materialTypeToReturn = MaterialTypeID.InstancedMaterial, MaterialTypeID materialTypeToSet = MaterialTypeID.InstancedMaterial)
		{
			// Replaces the material on every sprite renderer under replaceOn, inactive ones
			// included, and returns the first renderer's material as it was before the swap, or
			// null if there are no renderers. Reading or writing material gives a renderer its own
			// instance, while sharedMaterial reads or writes the asset shared with other
			// renderers.
			SpriteRenderer[] childrenRenderers = replaceOn.GetComponentsInChildren<SpriteRenderer>(true);

            Material resultMaterial = null;
			foreach (SpriteRenderer renderer in childrenRenderers)
			{
                if (resultMaterial == null)
                {
                    // Captured before the first assignment below, so it holds the original
                    // material; later renderers don't change it.
                    resultMaterial = materialTypeToReturn == MaterialTypeID.InstancedMaterial ? renderer.material : renderer.sharedMaterial;
                }

                if ( materialTypeToSet == MaterialTypeID.InstancedMaterial )
                {
					renderer.material = targetMaterial;
				}
				else
                {
					renderer.sharedMaterial = targetMaterial;
                }
			}

            return resultMaterial;
		}
	#endregion

    /// <summary>
    /// π/180 and 180/π as floats.
    /// </summary>
    public const float k_DegreesToRadians = 0.017453292f;
    public const float k_RadiansToDegrees = 57.29578f;

    public static Vector3 Vec3(Vector2 vector)
    {
        return new Vector3(vector.x, vector.y, 0);
    }

    public static Vector2 Vec2(Vector3 vector)
    {
        return new Vector2(vector.x, vector.y);
    }

		#region Optimize Object Drop Placement

        /// <summary>
        /// This and the Jump wrapper return the object that ended up on the board, which is a new
        /// loot orb when the board was too full. Callers must keep working with the returned
        /// object.
        /// </summary>
        public static DrawnObject SwoopDropToFreeMetaCell_OrShoveIntoOrb(DrawnObject obj, bool wasObjectCreatedThisFrame)
        {
            return MoveDropToFreeMetaCell_OrShoveIntoOrb(obj, wasObjectCreatedThisFrame, ObjectPlacementMoveTypeID.Swoop);
        }

		/// <summary>
		/// After a jump the object already sits at its final position, so the particles spawn
		/// there, 0.5 toward negative z. With parentParticles they share the result's parent.
		/// </summary>
		public static DrawnObject JumpDropToFreeMetaCell_OrShoveIntoOrb(DrawnObject obj, bool wasObjectCreatedThisFrame, GameObject particlesPrefab, bool parentParticles = false, bool shakeCameraVerticalImpact = false)
		{
			DrawnObject result = MoveDropToFreeMetaCell_OrShoveIntoOrb(obj, wasObjectCreatedThisFrame, ObjectPlacementMoveTypeID.Jump);

			if (particlesPrefab != null)
			{
				GameObject particles = CreateFromPrefabAt(particlesPrefab, new Vector3(result.transform.position.x, result.transform.position.y, result.transform.position.z - 0.5f));
                if (parentParticles) { particles.transform.parent = result.transform.parent; }
			}

            if (shakeCameraVerticalImpact)
            {
                Tween.ShakeCamera_VerticalImpact();
            }

			return result;
		}

		/// <summary>
		/// If the board has no room for obj's definition, obj is wrapped in a loot orb, the orb is
		/// moved, and obj is destroyed: at once when it was created this frame, through the normal
		/// path otherwise. If there is room, obj itself is moved.
		/// </summary>
		private static DrawnObject MoveDropToFreeMetaCell_OrShoveIntoOrb(DrawnObject obj, bool wasObjectCreatedThisFrame, ObjectPlacementMoveTypeID moveType)
        {
            if (Singleton<Board>.Instance.BoardTooFullFor(obj.Definition))
            {
                if (wasObjectCreatedThisFrame)
                {
                    // An object created this frame is initialized here, before the orb is built
                    // from it.
                    obj.MainInitialization();
                }

                DrawnObject createdOrb = LootOrb.CreateFromInstance(obj);
                MoveDropToFreeMetaCell(createdOrb, moveType);

                if (wasObjectCreatedThisFrame)
                {
                    obj.DestroyDrawnObject_Immediate();
                    return createdOrb;
                }
                else
                {
                    obj.DestroyDrawnObject();
                    return createdOrb;
                }
            }
            else
            {
                MoveDropToFreeMetaCell(obj, moveType);
                return obj;
            }
        }

        public static void SwoopDropToFreeMetaCell(DrawnObject obj)
        {
            MoveDropToFreeMetaCell(obj, ObjectPlacementMoveTypeID.Swoop);
        }

        public static void JumpDropToFreeMetaCell(DrawnObject obj)
        {
            MoveDropToFreeMetaCell(obj, ObjectPlacementMoveTypeID.Jump);
        }

        /// <summary>
        /// KeepAtBirthPoint objects stay put. Cell-based objects claim a free meta cell near their
        /// position, sized to their tile footprint. Jump snaps the root to the cell center; Swoop
        /// leaves the position alone and switches to swooping toward the occupied cell. Off-grid
        /// objects get an empty world point nearby and either snap or swoop there.
        /// </summary>
        public static void MoveDropToFreeMetaCell(DrawnObject obj, ObjectPlacementMoveTypeID moveType, bool allowStickyCells = true)
        {
            // If the object is being dropped onto a spot that it should remain, let's not relocate it.
            if (obj.Definition.KeepAtBirthPoint)
            {
                return;
            }

            MetaCell cell = null;
            Vector2 endingPos = obj.Position2D;
            
            if (obj.RequiresCellPlacement)
            {
                cell = Singleton<Board>.Instance.GetEmptyMetaCellNear(obj.Position2D, 1, 1, true, -1, obj.Definition.WidthInTiles, obj.Definition.HeightInTiles, CellProximitySearchTypeID.PreferCloser, CellAdjacencySearchTypeID.AllowAll, false, allowStickyCells);

                // With no free cell, the method logs and leaves the object where it is, unmoved
                // and without a cell.
                if (cell == null)
                {
                    GuiManager.ErrorMessage("Globals::SwoopDropToFreeCell failed to find a free cell, but Board.BoardTooFull returned false and thus said there were some : (.");
                    return;
                }

                obj.OccupyMetaCell(cell);

                if (moveType == ObjectPlacementMoveTypeID.Jump)
                {
                    obj.SetRootPosition(cell.Center);
                }
                else
                {
                    obj.TrySwitchToSwooping();
                }
            }
            else // not cell-based, so no need to reposition to be on a cell
            {
                endingPos = Singleton<Board>.Instance.GetEmptyWorldPointNear(obj.Position2D, -1, CellProximitySearchTypeID.PreferCloser, false);

                if (moveType == ObjectPlacementMoveTypeID.Jump)
                {
                    obj.SetRootPosition(endingPos.x, endingPos.y);
                }
                else
                {
                    obj.SwoopOffGridTo(endingPos.x, endingPos.y, false);
                }
            }
        }

        /// <summary>
        /// Puts obj at startingPosition first so the swoop starts from there. Cell-based objects
        /// then claim target and swoop to it; others swoop off-grid to the cell's X and Y.
        /// </summary>
        public static void SwoopDropToMetaCell(DrawnObject obj, MetaCell target, Vector2 startingPosition)
        {
            // If the object is being dropped onto a spot that it should remain, let's not relocate it.
            if (!obj.Definition.KeepAtBirthPoint)
            {
                obj.SetRootPosition(startingPosition.x, startingPosition.y);
                if (obj.Definition.RequiresCellPlacement)
                {
                    obj.OccupyMetaCell(target);
                    obj.TrySwitchToSwooping();
                }
                else
                {
                    obj.SwoopOffGridTo((float)target.X, (float)target.Y, false);
                }
            }
        }


		#endregion


		#region ParticleSystems

        /// <summary>
        /// Copies the widget's layer onto the particles so they render with that UI, and parents
        /// them at the parent's origin. It then adds a render queue modifier set to FRONT so they
        /// draw in front of the widget.
        /// </summary>
        public static GameObject CreateParticlesOverUI(string particlesPrefabName, UIWidget uiToCreateParticlesOver, GameObject parentParticlesTo)
        {
            GameObject particles = CreateFromPrefab(particlesPrefabName);
            SetLayerOnAll(particles, uiToCreateParticlesOver.gameObject.layer);

            particles.transform.parent = parentParticlesTo.transform;
            particles.transform.localPosition = Vector3.zero;

            particles.AddComponent<Component_RenderQueueModifier>().Init(uiToCreateParticlesOver, RenderQueueModifierID.FRONT);

            return particles;
        }


        public static GameObject CreateNewRoot()
        {
            GameObject result = Globals.CreateFromPrefab("Root");
            return result;
        }

		/// <summary>
		/// Spawns the particles at the GUI element's world position and adds a follower component
		/// so they track the element afterwards.
		/// </summary>
		public static GameObject CreateUIParticles(string particlePrefabName, GameObject uiToAttachTo)
		{
			Vector3 particleWorldSpacePos = GuiManager.GetUIParticleWorldSpacePositionOfGUI(uiToAttachTo);
            GameObject particles = CreateFromPrefabAt(particlePrefabName, particleWorldSpacePos);
            particles.AddComponent<Component_FollowUITarget>().Init(particles, uiToAttachTo);
            return particles;
		}

		/// <summary>
		/// Destroys each particle system's whole game object, inactive ones included, so any
		/// children and other components on those objects go too. If obj itself has a particle
		/// system, obj is destroyed. Destroy takes effect at the end of the frame.
		/// </summary>
		public static void RemoveAllParticleSystemsFrom(GameObject obj)
		{
			ParticleSystem[] effects = obj.GetComponentsInChildren<ParticleSystem>(true);
			foreach (ParticleSystem effect in effects)
			{
				UnityEngine.Object.Destroy(effect.gameObject);
			}
		}

		#endregion

        /// <summary>
        /// Turns off every ShadowCompanion under obj's Root, inactive ones included.
        /// </summary>
        public static void RemoveShadows(DrawnObject obj)
        {
            ShadowCompanion[] shadowCompanions = obj.Root.GetComponentsInChildren<ShadowCompanion>(true);
            foreach (ShadowCompanion shadowCompanion in shadowCompanions) {
                shadowCompanion.TurnOffShadow();
            }
        }

        #region Prefab Creation
		
		/// <summary>
		/// Looks the prefab up by name in PrefabDB. A missing prefab reaches CreateFromGameObject
		/// as null and comes back as null after an error message.
		/// </summary>
		public static GameObject CreateFromPrefab(string prefabName)
		{
			return CreateFromGameObject(PrefabDB.GetPrefab(prefabName));
		}

		public static GameObject CreateFromGameObject(GameObject go)
		{
			if (go == null)
			{
				GuiManager.ErrorMessage("Trying to create from a prefab that is null! Oh Noes! (Yes, you are passing in NULL to a Globals::Create call)");
				return null;
			}

            // Instantiates at the world origin with the prefab's own rotation.
            return MonoBehaviour.Instantiate(go, Vector3.zero, go.transform.rotation) as GameObject;
		}

		public static GameObject CreateFromPrefabAt(GameObject prefab, Vector3 position)
		{
			if (prefab == null)
			{
				GuiManager.ErrorMessage("Trying to create from a prefab that is null! Oh Noes! (Yes, you are passing in NULL to a Globals::Create call)");
				return null;
			}

            return MonoBehaviour.Instantiate(prefab, position, prefab.transform.rotation) as GameObject;
		}

		/// <summary>
		/// Instantiates at the origin through CreateFromPrefab, then moves the new object to
		/// position.
		/// </summary>
		public static GameObject CreateFromPrefabAt(string prefabName, Vector3 position)
		{
			GameObject result = CreateFromPrefab(prefabName);

			result.transform.position = position;

			return result;
		}

		/// <summary>
		/// An empty name gives null; any other name goes to LootTable, which may create the table.
		/// </summary>
		public static LootTable TryGetLoot(string lootName)
		{
			if (lootName == string.Empty)
			{
				return null;
			}

			return LootTable.GetLoot_CreateIfNecessary(lootName);
		}

        #endregion

        /// <summary>
        /// Converts the screen point to world space and casts a zero-length 2D ray there, which
        /// returns the collider under that point. A hit without a DrawnObject returns null. If the
        /// hit DrawnObject's Root has a parent, it is swapped for the first DrawnObject in the same
        /// hierarchy whose Root has none. With no hit, in a level or home, the occupant of the
        /// board cell under the point is returned, which may itself be null.
        /// </summary>
        static public DrawnObject GetObjectUnderScreenPoint(int screenX, int screenY)
        {
            Vector3 initialVector = new Vector3((float)screenX, (float)screenY, 0);
            Vector3 finalVector = CameraManager.Camera.ScreenToWorldPoint(initialVector);

            RaycastHit2D result = Physics2D.Raycast(finalVector, Vector2.zero);	// must do this to work in all cameras

            if (result)
            {
                if (DEBUG.PrintClickedObjects)
                {
                    GuiManager.Message("Object clicked: " + result.collider.gameObject.name);
                }

                DrawnObject drawnObject = (DrawnObject)result.collider.gameObject.GetComponent(typeof(DrawnObject));
                if (drawnObject == null)
                    return null;

                if (drawnObject.Root.transform.parent != null)
                {
                    // If none of these has an unparented Root, the object that was hit is
                    // returned.
                    DrawnObject[] drawnObjs = drawnObject.transform.root.GetComponentsInChildren<DrawnObject>();
                    foreach (DrawnObject o in drawnObjs)
                    {
                        if (o.Root.transform.parent == null)
                            return o;
                    }
                }

                return drawnObject;
            }

            if (Game.InLevelOrHome)
            {
                Cell tile = Singleton<Board>.Instance.GetCell(finalVector.x, finalVector.y, false, false);
                if (tile != null) { return tile.Occupant; }
            }

            return null;
        }

        /// <summary>
        /// Uses the same zero-length raycast as GetObjectUnderScreenPoint but returns the raw game
        /// object and has no board-cell fallback. It returns null when there is no camera.
        /// </summary>
        static public GameObject GetGameObjectUnderScreenPoint(int screenX, int screenY)
        {
            if (CameraManager.Camera == null)
            {
                return null;
            }

            Vector3 initialVector = new Vector3(screenX, screenY, 0);

            RaycastHit2D result = Physics2D.Raycast(CameraManager.Camera.ScreenToWorldPoint(initialVector), Vector2.zero);	// must do this to work in all cameras

            if (result)
            {
                return result.collider.gameObject;
            }

            return null;
        }

		/// <summary>
		/// NOTE: There might not be any DrawnObjects there, or any overlapping ones.
		/// </summary>
		static public List<DrawnObject> GetObjectsUnderWorldPoint(float worldX, float worldY)
		{
			// Takes every collider at the point and skips those without a DrawnObject, so the list
			// can be empty. Its order follows RaycastAll.
			RaycastHit2D[] results = Physics2D.RaycastAll(new Vector2(worldX, worldY), Vector2.zero);

			List<DrawnObject> returning = new List<DrawnObject>();

			foreach (RaycastHit2D result in results)
			{
				DrawnObject drawnObject = result.collider.gameObject.GetComponent(typeof(DrawnObject)) as DrawnObject;

				if (drawnObject != null)
				{
					returning.Add(drawnObject);
				}
			}

			return returning;
		}

        /// <summary>
        /// Scales x and y by one ratio so the renderer's larger side equals the target, keeping the
        /// aspect ratio and z scale. Renderer bounds are in world space and already include the
        /// current scale, so multiplying the scale by the ratio lands on the target. Bounds of 2 by
        /// 4 with target 1 give ratio 0.25, turning a scale of (1, 1) into (0.25, 0.25). If either
        /// side is 0 the scale resets to one.
        /// </summary>
        static public void SetLocalScaleToXOnLargestSide(GameObject obj, float largestSideTargetSize)
        {
            Renderer renderer = obj.GetComponent<Renderer>();

            if (renderer.bounds.size.x != 0)
            {
                if (renderer.bounds.size.y != 0)
                {
                    float resultToLargestSideRatio = largestSideTargetSize / (renderer.bounds.size.x > renderer.bounds.size.y ? renderer.bounds.size.x : renderer.bounds.size.y);

                    float x = obj.transform.localScale.x * resultToLargestSideRatio;
                    float y = obj.transform.localScale.y * resultToLargestSideRatio;

                    Vector3 newScale = new Vector3(x, y, obj.transform.localScale.z);
                    newScale = InfinityAndNaNCheck(newScale);

                    obj.transform.localScale = newScale;
                    return;
                }
            }

            obj.transform.localScale = Vector3.one;
        }

        /// <summary>
        /// This is FIXING (not just checking) a position, so it may return a different position than passed in.
        /// We should use these if there is an issue with a bad position.
        /// </summary>
        public static Vector3 InfinityAndNaNCheck(Vector3 vec)
        {
            // Replaces each NaN or infinite component with 0 on its own and keeps the rest. (NaN,
            // 2, 3) becomes (0, 2, 3), and one error is logged with the original vector.
            float x = vec.x;
            float y = vec.y;
            float z = vec.z;

            bool gotError = false;

            if (float.IsNaN(x) || float.IsInfinity(x))
            {
                x = 0f;
                gotError = true;
            }

            if (float.IsNaN(y) || float.IsInfinity(y))
            {
                y = 0f;
                gotError = true;
            }

            if (float.IsNaN(z) || float.IsInfinity(z))
            {
                z = 0f;
                gotError = true;
            }

            if (gotError)
            {
                GuiManager.ErrorMessage("Found vector with NaN or Infinity:" + vec);
                vec = new Vector3(x, y, z);
            }

            return vec;
        }

        /// <summary>
        /// Leaves positions alone outside a level or home. Definitions that can drop far out of
        /// bounds are checked only against ±9999 per axis; all others must lie inside the board's
        /// wide world-space bounds. A failing position is replaced by a random internal grid joint
        /// with z 0.
        /// </summary>
        public static Vector3 WideLevelBoundsCheck(MatchObjectDefinition definition, Vector3 vec)
        {
            if (!Game.InLevelOrHome)
            {
                return vec;
            }

            bool gotError = false;

            if (definition.CanDropFarOutOfBounds)
            {
                if (!k_CRAZY_FLOAT_POSITION_CHECK_RANGE.Contains(vec.x) || !k_CRAZY_FLOAT_POSITION_CHECK_RANGE.Contains(vec.y) || !k_CRAZY_FLOAT_POSITION_CHECK_RANGE.Contains(vec.z) )
                {
                    Debug.LogError("Fixing a position that seems crazy for " + definition.PrefabName + " with position: " + vec );
                    gotError = true;
                }
            }
            else
            {
                if (!Singleton<Board>.Instance.InWideBounds_WorldSpace(vec))
                {
                    Debug.LogError("Fixing a position that is out of level bounds for " + definition.PrefabName + " with position: " + vec );
                    gotError = true;
                }
            }

            if (gotError)
            {
                Vector2 correctedLocation = Singleton<Board>.Instance.GetRandomPointOnInternalGridJoint();
                vec = new Vector3(correctedLocation.x, correctedLocation.y, 0f);
            }

            return vec;
        }

        /// <summary>
        /// Two-component form of the Vector3 check, with the same replace-with-0 and log behavior.
        /// </summary>
        public static Vector2 InfinityAndNaNCheck(Vector2 vec)
        {
            float x = vec.x;
            float y = vec.y;

            bool gotError = false;

            if (float.IsNaN(x) || float.IsInfinity(x))
            {
                x = 0f;
                gotError = true;
            }

            if (float.IsNaN(y) || float.IsInfinity(y))
            {
                y = 0f;
                gotError = true;
            }

            if (gotError)
            {
                GuiManager.ErrorMessage("Found vector with NaN or Infinity:" + vec);
                vec = new Vector2(x, y);
            }

            return vec;
        }

        /// <summary>
        /// Drops a leftover currency amount as an object near startLocation; with no room, the
        /// amount is logged and lost. The created object must be of remainderPrefab, and then it
        /// carries the amount as Strength and as a label, so 2.5 shows "x2.5". Anything else, such
        /// as a loot orb, is destroyed at once with an Error reason.
        /// </summary>
        public static void HandleCurrencyRemainderCreation(Vector3 startLocation, string remainderPrefab, float remainder)
        {
            if (Singleton<Board>.Instance.BoardTooFullFor(remainderPrefab))
            {
                LogUnityMessage("Lost currency because board was too full to drop remainder! [ "+remainderPrefab+", "+remainder+"]");
                return;
            }
            DrawnObject outDrawnObj = DrawnObject.CreateAtPointAndSwoopToFreeCell(remainderPrefab, new Vector2(startLocation.x, startLocation.y));
            if(outDrawnObj == null)
            {
                GuiManager.ErrorMessage("Tried to create: " + remainderPrefab + " but got null back.");
                return;
            }

            if (outDrawnObj.Definition.PrefabName == remainderPrefab)
            {
                outDrawnObj.Strength = remainder;
                outDrawnObj.SetLabel("x" + remainder);
            }
            else
            {
                if (outDrawnObj.HasCategory(CategoryID.LootOrbs))
                {
                    GuiManager.ErrorMessage(remainderPrefab + " Currency collection had a remainder, but when creating a remainder object, got a loot orb when we already checked for not having enough room, and tried to skip this case from happening.");
                    outDrawnObj.DestroyDrawnObject_Immediate(DeathReasonID.Error);
                }
                else
                {
                    GuiManager.ErrorMessage(remainderPrefab + " collection had a remainder, but when creating a remainder object, got an unexpected type: " + outDrawnObj.Definition.PrefabName);
                    outDrawnObj.DestroyDrawnObject_Immediate(DeathReasonID.Error);
                }
            }
        }


        #region Feedback


        /// <summary>
        /// Opens the platform's mail handler with a mailto link. Subject and body pass through
        /// BetterEscapeURL so spaces reach the mail client as spaces.
        /// </summary>
        public static void SendFeedbackEmail_General(string emailSubject)
        {
            string email = "feedback@support.example";
            string subject = Globals.BetterEscapeURL(emailSubject);
            string body = Globals.BetterEscapeURL("Hi! I have some feedback about Merge Dragons:     ");

            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }

        /// <summary>
        /// Same mailto route, with a fixed subject and a negative-feedback body.
        /// </summary>
        public static void SendFeedbackEmail_Negative()
        {
            string email = "feedback@support.example";
            string subject = Globals.BetterEscapeURL("Feedback for Merge Dragons");
            string body = Globals.BetterEscapeURL("Merge Dragons could be better. I wish that...    ");

            Application.OpenURL("mailto:" + email + "?subject=" + subject + "&body=" + body);
        }


        #endregion


        #region Dirty String Tools

        public static string BetterEscapeURL(string url)
        {
            return WWW.EscapeURL(url).Replace("+", "%20");
        }

		/// <summary>
		/// Uses the current culture's group separator, so 1234567 gives "1,234,567" under a culture
		/// that groups with commas.
		/// </summary>
		public static string FormatWithCommas(int number)
		{
			return string.Format("{0:n0}", number);	// The "0" indicates zero decimal points.
		}


		/// <summary>
		/// Does not strip the period, so is like Path or extension
		/// </summary>
		public static string StripPathToFilename(string filepath)
		{
			// For doing the big string split... won't work if the file is : Textures/NoiseTexture
			if (filepath.IndexOf('/') == -1)
			{
				return filepath;
			}

			// A path ending in '/' has no file name, so it is logged and returned unchanged.
			if (filepath.LastIndexOf('/') == (filepath.Length - 1))
			{
				GuiManager.ErrorMessage("Trying to use StripPathToFilename() on a string where the last character is a '/', which is awkward. I choose not to make this string a part of my reality: " + filepath);
				return filepath;
			}
	
			// Keeps everything after the last '/', so "Sero/Spiky.png" gives "Spiky.png".
			return filepath.Substring(filepath.LastIndexOf('/') + 1);
		}

		/// <summary>
		/// Doesn't strip the path, so is like : Spiky.png. Append a period to get : Spiky.
		/// </summary>
		public static string StripExtensionFromFilename(string filename)
		{
			// Cuts at the last period, so "a.b.png" becomes "a.b"; a name without a period comes
			// back unchanged.
			if (filename.IndexOf('.') == -1)
			{
				return filename;
			}

			return filename.Substring(0, filename.LastIndexOf('.'));
		}

		/// <summary>
		/// This is commonly used and just silly aliases to shorten the calling code. Input is like : "Sero/Spiky.png". Output: "Spiky".
		/// </summary>
		public static string StripPathAndFileExtension(string filepath)
		{
			// The path is stripped first, so periods in folder names don't affect where the
			// extension is cut.
			return StripExtensionFromFilename( StripPathToFilename(filepath) );
		}

        /// <summary>
        /// This just truncates the string, not mathematically rounds it (which would require turning it into a float and then back into string).
        /// </summary>
        public static string TruncateFloatString(string f, int truncateToNumDecimals)
        {
            // Only the last period counts, and a string without one is treated as ending in ".0".
            // The result is then padded or cut: "3" with 2 gives "3.00", "3.14159" with 2 gives
            // "3.14", and with 0 it gives "3.", keeping the period.
            int foundAtIndex = f.LastIndexOf('.');
            if (foundAtIndex < 0)
            {
                f += ".0";
                foundAtIndex = f.LastIndexOf('.');
            }

            int currentDecimalPlaces = f.Length - foundAtIndex - 1;
            if (currentDecimalPlaces == truncateToNumDecimals)
            {
                return f;
            }
            else if (truncateToNumDecimals > currentDecimalPlaces)
            {
                int numZeroesToAdd = truncateToNumDecimals - currentDecimalPlaces;
                for (int i = 0; i < numZeroesToAdd; i++)
                {
                    f += "0";
                }

                return f;
            }
            else
            {
                return f.Substring(0, foundAtIndex + truncateToNumDecimals + 1);
            }
        }


		#endregion

		#region Logging and Exceptions

		/// <summary>
		/// Prints only in debug builds and only when DEBUG.PrintDebugLogMessages is set, so release
		/// builds skip the message entirely. print is MonoBehaviour's static logging call.
		/// </summary>
		public static void LogUnityMessage(string message)
		{
            if (!UnityEngine.Debug.isDebugBuild)
            {
                return;
            }

			if (DEBUG.PrintDebugLogMessages)
			{
				print(message);
			}
		}

        /// <summary>
        /// Logs to the Unity console and reports the exception's type name, message and stack to
        /// Crashlytics as a custom exception.
        /// </summary>
        public static void RecordException(System.Exception e)
        {
            Debug.LogException(e);
            Fabric.Crashlytics.Crashlytics.RecordCustomException(e.GetType().Name, e.Message, e.StackTrace);
        }


        /// <summary>
        /// Sends the keys as Crashlytics key-value pairs before recording the report. The stack
        /// comes from GetStackTrace, since there is no exception object here.
        /// </summary>
        public static void RecordException(string exceptionName, string message, Dictionary<string, string> keys = null)
        {
            Debug.LogError(exceptionName + " : " + message);
            
            if (keys != null)
            {
                foreach (var keyPair in keys)
                {
                    Fabric.Crashlytics.Crashlytics.SetKeyValue(keyPair.Key, keyPair.Value);
                }
            }
            
            Fabric.Crashlytics.Crashlytics.RecordCustomException(exceptionName, message, Globals.GetStackTrace());
        }

		/// <summary>
		/// Writes a warning to the console and adds the message to Crashlytics' log.
		/// </summary>
		public static void RecordLog(string message)
		{
            Debug.LogWarning(message);
            Fabric.Crashlytics.Crashlytics.Log(message);
		}

		public static void RecordKey(string keyName, string keyValue)
		{
			Fabric.Crashlytics.Crashlytics.SetKeyValue(keyName, keyValue);
		}

		/// <summary>
		/// Substrings that mark helper frames; GetStackTrace skips lines containing them at the top
		/// of the trace.
		/// </summary>
		private static string[] IgnoreStackTrace = 
		{
			"Globals.",
			"GuiManager."
		};

		/// <summary>
		/// Takes the current stack as text and always drops its first two lines. It then skips
		/// further leading lines that contain "Globals." or "GuiManager." and returns the rest
		/// joined by newlines. The search stops at the first line without those markers, so
		/// matching lines deeper in the trace are kept. If every line matches, the trace starts at
		/// line index 2.
		/// </summary>
		public static string GetStackTrace()
		{
			string detailedStack = System.Environment.StackTrace;
			int startLine = 2;

			string[] stackLines = detailedStack.Split(System.Environment.NewLine.ToCharArray());

			for (int i = startLine; i < stackLines.Length; i++)
			{
				bool found = false;

				foreach (string s in IgnoreStackTrace)
				{
					if (stackLines[i].Contains(s))
					{
						found = true;
						break;
					}
				}

				if (!found)
				{
					startLine = i;
					break;
				}
			}

			string finalStack = string.Join(System.Environment.NewLine, stackLines.Skip(startLine).ToArray());

			return finalStack;
		}


		/// <summary>
		/// This one was created to target logs like "14.83456248f" to become "14.83000"
		/// </summary>
		public static float Truncate(float f, int decimalPlaces)
		{
			// Scales up, drops the fraction with an int cast, and scales back: 14.83456248 with 2
			// places becomes 1483.456, then 1483, then 14.83. The cast cuts toward zero, so -1.239
			// gives -1.23, and the scaled value must fit in an int.
			int powerOfTen = (int)(Mathf.Pow(10, decimalPlaces));
			f *= powerOfTen;
			f = (int)f;
			f /= powerOfTen;
			return f;
		}

		/// <summary>
		/// Builds the string by repeated concatenation; a count of zero or less gives an empty
		/// string.
		/// </summary>
		public static string GetRepeatedCharacterString(char c, int timesToRepeat)
		{
			string retVal = string.Empty;

			for (int i = 0; i < timesToRepeat; i++)
			{
				retVal += c.ToString();
			}

			return retVal;
		}

		#endregion

		#region Numbers

		public static bool IsEven(int num)
		{
			return (num % 2) == 0;
		}

		public static bool IsOdd(int num)
		{
			// C#'s % keeps the sign of the dividend, so -3 % 2 is -1. Testing != 0 rather than ==
			// 1 makes negative odd numbers count as odd.
			return (num % 2) != 0;
		}

		public static float GetRemainder(float f)
		{
			// Takes the absolute value first, so the result is in [0, 1) for both signs: 2.75 and
			// -2.75 both give 0.75.
			f = Math.Abs(f);
			return (f - Mathf.Floor(f));
		}

		#endregion

		#region Math

		public static bool IsFloatNearZero(float f)
		{
			// The interval is open, so exactly ±1e-08 is not near zero.
			return (f < k_FloatPrecision) && (f > -k_FloatPrecision);
		}

		#endregion

		#region Calculations

		/// <summary>
		/// 50% chance of success
		/// </summary>
		public static bool CoinFlip()
		{
			// Random(0, 1) is in [0, 1), so this is true for draws above 0.5, about half the
			// range.
			return (Globals.Random(0, 1) > 0.5f);
		}

		public static float RandomSignFlip(float f)
		{
			return CoinFlip() ? f : -f;
		}

		/// <summary>
		/// Shared by every random helper here. It is seeded from the clock's ticks cast to int, so
		/// sequences differ between runs and can't be replayed.
		/// </summary>
		private static System.Random s_randomNumberGenerator = new System.Random((int)System.DateTime.Now.Ticks);

            /// <summary>
            /// Get a random float in this range (not inclusive) - [min, max)
            /// </summary>
            public static float Random(float min, float max)
			{
				// Scales NextDouble's [0, 1) onto the range. If min exceeds max, the range is
				// negative and results fall in (max, min].
				float range = max - min;

				return (((float)s_randomNumberGenerator.NextDouble() * range) + min);
			}

			/// <summary>
			/// Get a random float value [0,max)
			/// </summary>
			public static float Random(float max)
			{
				return Random(0f, max);
			}

			/// <summary>
			/// Flips a biased coin and returns if it succeeded or not.
			/// </summary>
			public static bool Chance(float chanceOfSuccess)
			{
				// RandomFloat is in [0, 1), so a chance of 1 or more always succeeds and a
				// negative chance never does.
				return (chanceOfSuccess >= RandomFloat());
			}

			/// <summary>
			/// Get a random float value between 0 and 1
			/// </summary>
			public static float RandomFloat()
			{
				return (float)s_randomNumberGenerator.NextDouble();
			}

            /// <summary>
            /// (int)Random(0, X + 0.9999f) will return values between 0 and X inclusive, with each whole number integer having an equal amount of chance. (like for a percent test, there would be like, 0 to 99, and if the return value seems to exceed the max, then just go with max.
            /// </summary>
            public static int RandomInt(int min, int max)
			{
                // Widening max by 0.9999 before truncating lets max itself be drawn. RandomInt(0,
                // 9) draws from [0, 9.9999) and truncates to 0..9: each value below max gets a
                // slice of width 1, and max gets a slice 0.9999 wide. The check below clamps
                // anything above max.
                int result = (int)Random(min, max + 0.9999f);
                if(result > max)
                {
                    GuiManager.ErrorMessage("Error in RandomInt()");
                    result = max;
                }

				return result;
			}

			/// <summary>
			/// Int max is exclusive
			/// </summary>
			public static float RandomDEBUG(float min, float max, int originalMin, int originalMax)
			{
				// Draws the same way as Random(min, max), but logs the bounds and reports an error
				// when the truncated result exceeds originalMax.
				float range = max - min;

				LogUnityMessage(string.Format("Random between: ({0},{1}). Range = {2}", min, max, range));

				float result = (((float)s_randomNumberGenerator.NextDouble() * range) + min);

				if ((int)result > originalMax)
				{
					GuiManager.ErrorMessage("Big error in Random. Result is greater than max bound.");
				}

				return result;
			}

			/// <summary>
			/// Returns default(T) if list is null or has 0 elements
			/// </summary>
            public static T RandomElement<T>(IList<T> list)
			{
				if ((list == null) || (list.Count == 0))
				{
					return default(T);
				}

				// RandomInt(0, Count - 1) includes the last index, so every element can be picked.
				return list[RandomInt(0, list.Count - 1)];
			}

        /// <summary>
        /// Removes the picked element from the list itself, so the caller's list shrinks by one.
        /// Null or empty gives default(T).
        /// </summary>
        public static T RemoveRandomElement<T>(List<T> list)
        {
            if ((list == null) || (list.Count == 0))
            {
                return default(T);
            }

            int randomIndex = RandomInt(0, list.Count - 1);

            T result = list[randomIndex];
            list.RemoveAt(randomIndex);

            return result;
        }

        /// <summary>
        /// Picks a key with probability proportional to its weight. It sums the weights, draws a
        /// point in [0, sum), and walks the keys adding weights until the running total reaches the
        /// point. With A=1 and B=3 the sum is 4; a draw of 2.5 passes A at 1 and stops at B at 4,
        /// so B wins 3 times in 4. The dictionary's iteration order decides which key a given draw
        /// hits, but not the odds.
        /// </summary>
        public static T RandomElementWeighted<T>(Dictionary<T, float> weightedList)
        {
            if (weightedList == null || weightedList.Count == 0)
            {
                return default(T);
            }

            float maxVal = 0;
            foreach (float i in weightedList.Values)
                maxVal += i;

            float finalWeight = Globals.Random(maxVal);

            float currentIndex = 0;
            T returnVal = default(T);

            foreach (T e in weightedList.Keys)
            {
                returnVal = e;
                currentIndex += weightedList[e];
                if (currentIndex >= finalWeight)
                {
                    return e;
                }
            }

            GuiManager.ErrorMessage("Didn't randomly pick any items in Dictionary in Globals::RandomElementWeighted(). This should be impossible.");
            return returnVal;
        }
			
		/// <summary>
		/// Keeps only the entries whose IsAMonster is true, picks one at random and casts it to
		/// Monster. Null or empty input, or a list with no monsters, gives null.
		/// </summary>
		public static Monster GetRandomMonsterFromList(List<DrawnObject> list)
		{
			if ( (list == null) || (list.Count == 0))
			{
				return null;
			}

			List<DrawnObject> allMonsters = new List<DrawnObject>();
			foreach (DrawnObject obj in list)
			{
				if ( obj.IsAMonster ) { allMonsters.Add(obj); }
			}

			if (allMonsters.Count == 0)
			{
				return null;
			}

			return RandomElement(allMonsters) as Monster;						
		}

		/// <summary>
		/// Returns a copy of the list being passed in, but with the elements in a random order.
		/// </summary>
		public static List<T> RandomizedListCopy<T>(List<T> list)
		{
            // Work on a copy so the source list keeps its elements.
            List<T> safeList = new List<T>(list);
            
            // Draws without replacement: each pass moves a random remaining element into result,
            // so every element appears exactly once. A null list throws from the List constructor.
            List<T> result = new List<T>();
			while (safeList.Count > 0)
			{
				int randomIndex = RandomInt(0, safeList.Count - 1);
				result.Add(safeList[randomIndex]);
				safeList.RemoveAt(randomIndex);
			}

			return result;
		}

		#endregion

		#region Dragon Power

		/// <summary>
		/// An instance method because it starts a coroutine on the Globals singleton. Text is shown
		/// only when the owner passes Verify, the headline style is OverallDelta and the game is in
		/// a home area. The owner's current position is saved as a fallback in case the object is
		/// gone after the delay.
		/// </summary>
		public void Specific_ThrowDragonPowerFloatingText(DrawnObject dragonPowerOwnerToShowOver, int deltaToShow)
		{
			if (dragonPowerOwnerToShowOver == null || dragonPowerOwnerToShowOver.gameObject == null || dragonPowerOwnerToShowOver.Verify() == false)
			{
                return;
			}

			Vector3 backupLocationToShow = dragonPowerOwnerToShowOver.transform.position;

			if (DrawnObject.DragonPowerHeadlineStyle == DragonPowerHeadlineStyleID.OverallDelta)
			{
                if (Game.InAHomeArea)
                {
                    StartCoroutine(Co_Specific_ThrowDragonPowerFloatingText(dragonPowerOwnerToShowOver, deltaToShow, backupLocationToShow));
                }
			}
		}

		/// <summary>
		/// Waits 4 seconds for beings and 2 for anything else. It then shows the text at the
		/// owner's position if the owner still verifies, or at the saved position otherwise. The
		/// home-area check is repeated because the player may have left during the wait.
		/// </summary>
		public System.Collections.IEnumerator Co_Specific_ThrowDragonPowerFloatingText(DrawnObject dragonPowerOwnerToShowOver, int deltaToShow, Vector3 backupLocationToShow)
		{
			float delay = dragonPowerOwnerToShowOver.IsABeing ? 4 : 2;

			yield return new WaitForSeconds(delay);

			Vector3 showWhere = (dragonPowerOwnerToShowOver != null && dragonPowerOwnerToShowOver.gameObject != null && dragonPowerOwnerToShowOver.Verify() == true)	? dragonPowerOwnerToShowOver.transform.position : backupLocationToShow;

            if (Game.InAHomeArea)
            {
                FloatingText.CreateDragonPowerUpAtLocation(showWhere, deltaToShow);
            }
		}
	#endregion


		#region GGDate Functions

		public static bool IsToday(DateTime dateTime)
		{
			// Compares day of year and year against GGDate's current UTC date. The input's Kind is
			// not converted, so a local time near midnight can fall on a different day than it
			// would in UTC.
			return ((dateTime.DayOfYear == BrataRen.MergeDragons.GGDate.UtcNow().Date.DayOfYear) && (dateTime.Year == BrataRen.MergeDragons.GGDate.UtcNow().Date.Year));
		}

		public static int DaysAgo(DateTime dateInPast)
		{
			// TimeSpan.Days drops partial days, so a date 1 day and 23 hours ago gives 1, and a
			// future date gives zero or a negative count.
			return BrataRen.MergeDragons.GGDate.UtcNow().Subtract(dateInPast).Days;
		}

		/// <summary>
		/// Runs actionOnComplete after the delay through a coroutine on the Globals object. With
		/// abortIfSceneChanges, the action is dropped if the scene changed while waiting. The
		/// coroutine stops if that object is disabled or destroyed.
		/// </summary>
		public void WaitThenDo(float seconds, Action actionOnComplete, bool abortIfSceneChanges = true)
		{
            StartCoroutine(Co_WaitThenDo(seconds, actionOnComplete, abortIfSceneChanges));
		}

		private IEnumerator Co_WaitThenDo(float seconds, Action actionOnComplete, bool abortIfSceneChanges)
		{
			// The scene is captured before the wait so it can be compared afterwards.
			SceneID scene = Game.Instance.m_currentScene;
			yield return new WaitForSeconds(seconds);

			if (abortIfSceneChanges == false || scene == Game.Instance.m_currentScene)
			{
				actionOnComplete();
			}
		}

		#endregion

        public static T GetEnumValue<T>(string enumValue)
        {
            // Logs and throws NotSupportedException when T is not an enum. Parse failures are
            // logged and give default(T), the value 0 as that enum, so a bad string can't be told
            // apart from a real 0 member. Enum.Parse is case-sensitive here and also accepts
            // numeric strings.
            if (!typeof(T).IsEnum)
            {
                GuiManager.ErrorMessage("Globals failed to find an enum value" + enumValue + " in the enum " + typeof(T).ToString());
                throw new NotSupportedException("You need to use this generic with an Enum type.");
            }

            try
            {
                return (T)Enum.Parse(typeof(T), enumValue);
            }
            catch (Exception ex)
            {
                GuiManager.ErrorMessage(ex, "Error when trying to parse enum value from string [" + enumValue + "] with enum type [" + typeof(T).ToString() + "]");

                return default(T);
            }

        }

		public static bool IsKindOf<T>(object obj)
		{
			// True for T itself or any class derived from it. Interfaces that T's instances
			// implement don't count, since IsSubclassOf follows only the class chain. A null obj
			// throws at GetType.
			System.Type t = obj.GetType();

			if (t.IsSubclassOf(typeof(T)) || t == typeof(T))
			{
				return true;
			}

			return false;
		}

        #region Perlin noise

        public static float IntegerNoise(int seed)
        {
            // Hashes an int to a float in (-1, 1]. The shift-xor mixes high bits into low ones,
            // and the polynomial wraps on int overflow in C#'s default unchecked context. The mask
            // keeps the lower 31 bits so the value is non-negative; dividing by 2^30 gives [0, 2),
            // and subtracting from 1 gives (-1, 1]. The same seed always gives the same value.
            seed = (seed >> 13) ^ seed;
            int result = (seed * (seed * seed * 60493 + 19990303) + 1376312589) & 0x7fffffff;

            return 1f - (result / 1073741824.0f);
        }

		public static float CoherentNoise(float seed)
		{
			// Produces smooth 1D noise by blending the hashes of the two integers around seed with
			// a quintic weight, so the curve passes through IntegerNoise at whole numbers. Seed
			// 2.25 blends IntegerNoise(2) and IntegerNoise(3) with weight SCurve_Quintic(0.25) ≈
			// 0.1035, staying close to the first. Floor handles negative seeds: -0.5 uses -1 and 0
			// with a remainder of 0.5.
			int intPart = (int)Math.Floor(seed);
			float first = IntegerNoise(intPart);
			float second = IntegerNoise(intPart + 1);
			float remainder = seed - (float)Math.Floor(seed);
			return Globals.Lerp(first, second, Globals.SCurve_Quintic(remainder));
		}

        public static float Lerp(float a, float b, float weight)
        {
            // The weight is not clamped: 0 gives a, 1 gives b, 0.5 gives the midpoint, and values
            // outside [0, 1] extrapolate.
            return ( a * (1f - weight) ) + (b * (weight));
        }

        public static double LerpDouble(double a, double b, double weight)
        {
            return (a * (1 - weight)) + (b * (weight));
        }

        public static float SCurve_Cubic(float x)
        {
            // Maps 0 to 0, 1 to 1 and 0.5 to 0.5, with zero slope at both ends; 0.25 gives
            // 0.15625.
            return (-2 * (x * x * x) + 3 * (x * x));
        }

        public static float SCurve_Quintic(float x)
        {
            // Like SCurve_Cubic, but its second derivative is also zero at 0 and 1. CoherentNoise
            // segments joined at whole numbers therefore meet smoothly in both slope and
            // curvature; 0.25 gives about 0.1035.
            return (6 * (x * x * x * x * x) - 15 * (x * x * x * x) + 10 * (x * x * x));
        }


        #endregion



        #region Fireworks

        public void PlayFireworks(int amount = 1)
        {
            // Starts at the screen's horizontal center, takes the top edge of the world-space
            // screen rect as y, and runs the firework sequence from there.
            Vector2 worldPosition = GuiManager.GetScreenCenterInWorldSpace();
            worldPosition = new Vector2(worldPosition.x, GuiManager.GetWorldSpaceRectOfScreenByRatio(0f, 0f, 1f, 1f).yMax);

            StartCoroutine(Co_PlayFireworksAt(amount, worldPosition));
        }

        public void PlayFireworksAt(int amount, Vector2 worldPosition)
        {
            StartCoroutine(Co_PlayFireworksAt(amount, worldPosition));            
        }

        /// <summary>
        /// The first firework always plays at worldPosition, even when amount is 0 or less. The
        /// remaining amount - 1 play at random spots, each after a wait of 0.2 to 0.4 seconds. The
        /// sequence stops early if the scene changes.
        /// </summary>
        private IEnumerator Co_PlayFireworksAt(int amount, Vector2 worldPosition)
        {
            PlaySingleFireworkAt(false, worldPosition);

			SceneID currentScene = Game.Instance.m_currentScene;
            for ( int i = 1; i < amount; i++ )
            {
                yield return new WaitForSeconds(Globals.Random(0.2f, 0.4f));
				if (currentScene != Game.Instance.m_currentScene)
					break;

                PlaySingleFireworkAt(true, worldPosition);
            }
        }

        /// <summary>
        /// Spawns the effect at z -5, either at worldPosition or at a random point inside the
        /// screen rectangle built from ratios 0.1 to 0.9 and 0.5 to 1. Each call plays a random
        /// clip from the fireworks sound bundle.
        /// </summary>
        private void PlaySingleFireworkAt(bool scatterAroundScreen, Vector2 worldPosition)
        {
            GameObject effect = CreateFromPrefab("FireworksFX");

            if (scatterAroundScreen)
            {
                Rect percentScreenRect = GuiManager.GetWorldSpaceRectOfScreenByRatio(0.1f, 0.5f, 0.9f, 1f);

                float x = Globals.Random(percentScreenRect.xMin, percentScreenRect.xMax);
                float y = Globals.Random(percentScreenRect.yMin, percentScreenRect.yMax);

                effect.transform.position = new Vector3(x, y, -5f);
            }
            else
            {
                effect.transform.position = new Vector3(worldPosition.x, worldPosition.y, -5f);
            }

            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Bundle_EzraAppear_Fireworks, BundlePlayTypeID.Random);
        }


        #endregion
    }
