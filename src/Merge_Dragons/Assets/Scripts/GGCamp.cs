/*
 * Builds a look-only copy of another user's camp and then drives input and the camera each frame.
 * LoadCamp fills the profile labels and spawns ground tiles only where there is no fog. It links
 * each tile to its neighbours, places fog prefabs and spawns saved objects with all their
 * behaviours removed. It picks about twenty dragons by rarity and level and makes them wander and
 * fly over the tiles that are not fogged. Last it sets up the camera and enables the component.
 * Awake keeps LateUpdate off until that point. The invite and report buttons use the user stored
 * by LoadCamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.MergeDragons.BrataRen.Friends;
using BrataRen.MergeDragons.Goals;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;
using Random = System.Random;


namespace BrataRen.MergeDragons {
	
	public class GGCamp : MonoBehaviour {

		/// <summary>
		/// Maps a fog goal type to a fog prefab name. A fogged cell whose goal type is not listed
		/// throws KeyNotFoundException when LoadCamp looks it up.
		/// </summary>
		private static Dictionary<GameActionTypeID, string> fogPrefabMap = new Dictionary<GameActionTypeID, string>() {
			{ GameActionTypeID.PremiumLand, "Fog_Gold" }, { GameActionTypeID.PremiumLand2, "Fog_Gold" }, { GameActionTypeID.PremiumLand3, "Fog_Gold" }, { GameActionTypeID.DragonPower, "Fog_Purple" },
		};
		
		#region CONTROLS
		
		// Player-friend
		public Component_NGUI_CampProfilePic photoImage;
		public UILabel dragonPowerLabel; 
		public UILabel scoreLabel;
		public UILabel starsLabel;
		public UILabel nameLabel;
		public GameObject inviteButton;
		public GameObject inviteSent;
		public GameObject reportButton;
		#endregion
		
		
		public GGIsometric iso;
		public GGGrid<Cell> ground;

		/// <summary>
		/// Grid positions that got a spawned tile, which means positions without fog.
		/// GetDragonDestination draws wander targets from this list.
		/// </summary>
		private List<GGIndex> visibleIndices;
		/// <summary>
		/// Grid positions covered by fog, collected while the fog prefabs are placed.
		/// </summary>
		private List<GGIndex> foggedIndices;

		/// <summary>
		/// Starts disabled so LateUpdate does not drive input and the camera before LoadCamp has
		/// set the camera data and bounds. LoadCamp turns the component back on as its last setup
		/// step.
		/// </summary>
		private void Awake() {

			enabled = false;
		}
		
		// At the very end of the frame, DO stuff
       	private void LateUpdate() {

            // 1) Grab mouse position, detect mousedown, see what is being moused, what positions mouse has come into contact with, etc... ------------------------- 
            InputManager.LateUpdate_PlayingState();

            //  2) USE LAST FRAME'S data (pan, swipe, grab) to do following: move camera ---------------------------------------
            CameraManager.Instance.LateUpdate_Custom();

            //  3) USE THIS FRAME'S mouse/touch position data to keep track of what happened to this data --------------------------------
            InputManager.FinalUpdate();
        }

		/// <summary>
		/// Splits dragons by item level. Levels above 4 go to highLevels and the rest go to
		/// lowLevels.
		/// </summary>
		private struct DragonGroup {
			public List<SaveData_DrawnObject> lowLevels;
			public List<SaveData_DrawnObject> highLevels;
		}

		/// <summary>
		/// Event rarity goes to highRarity, Common goes to lowRarity and every other rarity goes to
		/// others.
		/// </summary>
		private struct DragonCatalog {
			public DragonGroup highRarity;
			public DragonGroup lowRarity;
			public DragonGroup others;
		}
		
		/// <summary>
		/// The order of steps matters. iso must be set before any position is computed. The ground
		/// grid must be complete before neighbours are linked. The camera bounds must be set before
		/// the zoom and bounds checks.
		/// </summary>
		public void LoadCamp( GGUserModel i_user, GGFriendCamp i_campData ) {

			user = i_user;

			friendCampData = i_campData;

			// The projection used by GetCenterPosition, GetBounds and GetDragonDestination, so it
			// is created before any of them runs.
			iso = new GGIsometric( 1.202107f,  -0.49975f, 0.261094f, 0.60745f );
			
			MapData mapData = i_campData.map;
			SaveData_Level level = i_campData.level;
			SaveData_OwnedMonsters monsters = i_campData.monsters;

			nameLabel.text = user.CampName;
			scoreLabel.text = user.Score.ToString();
			starsLabel.text = user.StarCount.ToString();
			dragonPowerLabel.text = user.DragonPower.ToString();
			
			photoImage.Init( user.ProfilePicUrl );

			// `is` binds tighter than `==`, so this reads as "user is not a Friend". Only users
			// who are not friends can be invited.
			bool showInvite = user is GGUserModel.Friend == false;
			inviteButton.SetActive(showInvite);
			inviteSent.SetActive( showInvite && GGServices.GetFriendService().HasInviteBeenSent( user ) );
			
			GGIndex dimensions = new GGIndex( mapData.m_widthInCells, mapData.m_heightInCells );
			
			SaveData_FogMap fogMap = level.m_boardData.m_fogMapData;
			
			GGGrid<bool> fogs = new GGGrid<bool>( dimensions );
			// A cell counts as fogged when its fog group is not NONE. The fog map is indexed
			// [x][y].
			fogs.Init( index => fogMap.m_fogGroupIDMap[ index.x ][ index.y ] != FogGroupID.NONE );
			
			List<SaveData_Cell> cellsData = level.m_boardData.m_cellsData;

			GGGrid<bool> deaths = new GGGrid<bool>( dimensions );
			GGGrid<SaveData_DeathComponent> deathComps = new GGGrid<SaveData_DeathComponent>( dimensions );

			// Records which cells were saved with a death component, keyed by their x and y, so
			// the ground pass below can restore it.
			foreach( SaveData_Cell cellData in cellsData ) {

				if( cellData.m_exists_deathComponent ) {

					GGIndex index = new GGIndex( cellData.m_xIndex, cellData.m_yIndex );
					deaths.Set( index, true );
					deathComps.Set( index, cellData.m_deathSaveData );
				}
			}
			
			visibleIndices = new List<GGIndex>();
			
			// Fogged positions get no tile and stay null in the grid. That keeps them out of
			// visibleIndices and out of the neighbour links.
			Cell[,] cells = LoadTiles( mapData.Ground, dimensions, index => fogs.Get( index ) == false );
			ground = new GGGrid<Cell>( cells );
			// Runs after the whole grid exists, because SetConnections reads the neighbouring
			// cells.
			ground.Enumerate( ( index, cell ) => {

				if( cell != null ) {

					SetConnections( ground, cell, index );

					cell.InitWallsAndTufts();
					
					if( deaths.Get( index ) ) {

						cell.gameObject.AddComponent<Component_FilledWithDeath>().InitFromSave( deathComps.Get( index ), cell.gameObject );
					}

					visibleIndices.Add( index );
				}
			} );

			foggedIndices = new List<GGIndex>();
			
			// Fog goals are always read from the home level's data, whatever the saved level is.
			LevelData levelData = LevelDataManager.LevelData[ "Level_Home" ];
			UberDictionary<FogGroupID, Goal> fogGoals = levelData.FogGoals;
			
			fogs.Enumerate( ( index, isFogged ) => {

				if( isFogged ) {
					
					FogGroupID fogID = fogMap.m_fogGroupIDMap[ index.x ][ index.y ];

					global::BrataRen.MergeDragons.Goals.GameActionTypeID goalTypeID = fogGoals[ fogID ].GoalType;
					
					GameObject fogPrefab = Globals.CreateFromPrefab( fogPrefabMap[ goalTypeID ] );
					
					DrawnObject drawnObject = fogPrefab.GetComponent<DrawnObject>();
					drawnObject.m_root.transform.position = GetCenterPosition( index );
					drawnObject.m_root.transform.SetParent(transform);
					
					drawnObject.DestroyComponent();
					
					foggedIndices.Add( index );
				}
			} );
			
			//### ADD NON-DRAGON OBJECTS TO WORLD (loot orbs, chests, alchemy stations, etc...)
			foreach( SaveData_DrawnObject drawnObjectData in level.m_drawnObjectsData ) {

				// Saved objects with this prefab name are never shown in the camp.
				if( drawnObjectData.m_prefabName.Equals( "Kala_Ship" ) ) continue;
				
				if( PrefabDB.PrefabExists( drawnObjectData.m_prefabName ) ) {

					// An asset that maps to a bundle that is not loaded is skipped. An asset with
					// no bundle info is spawned as usual.
					AssetMapBundle prefabBundle = GGServices.GetAssetBundleService().GetBundleInfoForAsset( drawnObjectData.m_prefabName );
					if( prefabBundle != null && GGServices.GetAssetBundleService().IsAssetBundleLoaded( prefabBundle.name ) == false ) {
						continue;
					}

					GameObject goNew = Globals.CreateFromPrefab( drawnObjectData.m_prefabName );
					DrawnObject drawnObject = goNew.GetComponentInChildren<DrawnObject>();

					if( drawnObjectData.m_prefabName.StartsWith( "Loot_Orb" ) ) {

						// An orb with no loot, or whose first loot prefab does not exist, is
						// destroyed at once and skipped. Otherwise the orb shows the sprite of its
						// first loot item.
						if( drawnObjectData.m_customLootData.m_lootPrefabNames.Count <= 0 ) {

							drawnObject.DestroyComponent();
							DestroyImmediate( goNew );

							continue;
						}

						string treasureName = drawnObjectData.m_customLootData.m_lootPrefabNames[ 0 ];

						if( PrefabDB.PrefabExists( treasureName ) == false ) {

							drawnObject.DestroyComponent();
							DestroyImmediate( goNew );

							continue;
						}

						GameObject goTreasure = PrefabDB.GetPrefab( treasureName );
						SpriteRenderer sr = goTreasure.GetComponentInChildren<DrawnObject>().GetComponent<SpriteRenderer>();
						
						LootOrb lootOrb = goNew.GetComponentInChildren<LootOrb>();
						lootOrb.SetTreasureSprite( sr );
					}

					drawnObject.m_root.transform.position = drawnObjectData.m_position;
					drawnObject.m_root.transform.SetParent( transform );

					drawnObject.DestroyComponent();

					if( drawnObjectData.m_wasDeadWhenSaved ) {

						goNew.AddComponent<Component_FilledWithDeath>().InitDeadLevel( 1, goNew, false );
					}

					// Removes every behaviour except DrawnObject so the camp cannot be interacted
					// with. Unity's Destroy takes effect at the end of the frame, so the chest
					// graphic swap gets its Init call before it is removed.
					foreach( MonoBehaviour component in goNew.GetComponentsInChildren<MonoBehaviour>() ) {

						System.Type componentType = component.GetType();

						if( componentType == typeof( LockedChestTestGraphicSwap ) ) {

							( (LockedChestTestGraphicSwap)component ).Init();
						}

						// Don't want any interaction with loaded items
						if( componentType != typeof( DrawnObject ) ) {

							Destroy( component );
						}
					}
				}
			}
			
			//### ADD DRAGONS OBJECTS TO WORLD
			var ownedDragons = Enumerable.Empty<SaveData_DrawnObject>();

			// If smaller or equal to 40, we show the first 20 dragons
			if( monsters.OwnedMonsters.Count <= 40 ) {

				ownedDragons = monsters.OwnedMonsters.Values.Take( 20 );
			} 
			else {

				// With 20 as the limit, the quotas come to 6 + 6 + 1 + 1 + 4 + 2 = 20. Take
				// returns fewer when a list is shorter than its quota.
				DragonCatalog catalog = CreateCatalog( monsters.OwnedMonsters.Values.ToArray() );

				var dragons = new List<SaveData_DrawnObject>();

				dragons.AddRange( catalog.highRarity.highLevels.Take( GetDragonCount( 30, 20 ) ) );
				dragons.AddRange( catalog.highRarity.lowLevels.Take( GetDragonCount( 30, 20 ) ) );

				dragons.AddRange( catalog.lowRarity.highLevels.Take( GetDragonCount( 5, 20 ) ) );
				dragons.AddRange( catalog.lowRarity.lowLevels.Take( GetDragonCount( 5, 20 ) ) );

				dragons.AddRange( catalog.others.highLevels.Take( GetDragonCount( 20, 20 ) ) );
				dragons.AddRange( catalog.others.lowLevels.Take( GetDragonCount( 10, 20 ) ) );

				// If for some reason we don't fill the quota, returning to the old algorithm
				if( dragons.Count < 20 ) {

					// Tops up any shortfall from the start of the full owned collection. For
					// example, 14 picked gives 6 more.
					dragons.AddRange( monsters.OwnedMonsters.Values.Take( 20 - dragons.Count ) );
				}

				ownedDragons = dragons;
			}

			// Each chosen dragon is spawned at its saved position under the camp and stripped of
			// its behaviours. It then gets wandering on its root, flying on its drawn object and a
			// rotator.
			foreach( SaveData_DrawnObject drawnObjectData in ownedDragons ) {

				GameObject go = Globals.CreateFromPrefab( drawnObjectData.m_prefabName );
				DrawnObject drawnObject = go.GetComponentInChildren<DrawnObject>();

				GameObject rootObject = drawnObject.m_root;
				GameObject doObject = drawnObject.gameObject;
				
				drawnObject.m_root.transform.position = drawnObjectData.m_position;
				drawnObject.m_root.transform.SetParent(transform);

				drawnObject.DestroyComponent();

				foreach( MonoBehaviour component in go.GetComponentsInChildren<MonoBehaviour>() ) {

					// Don't want any interaction with loaded items
					if( component.GetType() != typeof(DrawnObject) ) {

						Destroy( component );
					}
				}
				
				// Dragon wandering and flying

				GGWanderer wanderer = rootObject.AddComponent<GGWanderer>();
				// GetDragonDestination is the callback that chooses each new wander target.
				wanderer.Init( 2.00f, 0.65f, new RangeF( 2.5f, 5.5f ), GetDragonDestination );
				wanderer.StartWandering();
				
				GGFlying flying = doObject.AddComponent<GGFlying>();
				flying.Init( 0.55f * 0.4f, 2.00f, new RangeF( 0f, 1f ) );
				flying.StartFlying();

				doObject.AddComponent<GGRotator>();
			}

			//### SET CAMERA TO HOME CAMERA
			
			SaveData_Camera cameraData = new SaveData_Camera();
			
			// A fixed camera position and orthographic size that do not depend on the map loaded.
			cameraData.m_position = new Vector3( 7.10374f, 12.29979f, -10f );
			cameraData.m_orthographicSize = 4.52f + 3.584266f;
			
			InputManager.allowDrag = false;
			CameraManager.Instance.InitFromSaveData( cameraData );

			CameraManager.Instance.zoomMin = 1f;
			CameraManager.Instance.zoomMax = 12f;

			// The bounds are set before CheckForZoom and StayInBounds so both clamp to this camp's
			// map.
			CameraManager.Instance.bounds = GetBounds( dimensions );
			CameraManager.Instance.CheckForZoom();
			CameraManager.Instance.StayInBounds();

			enabled = true;

			// music
			MusicManager.Instance.StopTrack();
			// Invoke finds the method by its name as a string, so renaming StartMusic silently
			// stops the music from restarting.
			Invoke( "StartMusic", 2f );
			
			// SFX
			AudioManager.Instance.Play( AudioManager.Instance.SFX_Moon_RewardObtained, 1f );

			GGAnalyticsHelper.SendFriendsEvent( "visit", user.ServogramId, user.Tag );
		}
		
		/// <summary>
		/// Rounds the percentage of the limit up. For example, 5% of 20 is 1.0, giving 1, and 30%
		/// of 20 gives 6.
		/// </summary>
		private int GetDragonCount( int percentage, int limit ) {

			return Mathf.CeilToInt( limit * percentage / 100.0f );
		}

		/// <summary>
		/// Skips saves that have no monster data, are not at home, have no prefab or have no valid
		/// definition. It buckets the rest by rarity and level and shuffles each list, so the Take
		/// calls in LoadCamp pick a random subset.
		/// </summary>
		private DragonCatalog CreateCatalog( SaveData_DrawnObject[] dragons ) {

			var catalog = new DragonCatalog{
				highRarity = new DragonGroup {
					lowLevels  = new List<SaveData_DrawnObject>(),
					highLevels = new List<SaveData_DrawnObject>()
				},
				lowRarity  = new DragonGroup {
					lowLevels  = new List<SaveData_DrawnObject>(),
					highLevels = new List<SaveData_DrawnObject>()
				},
				others     = new DragonGroup {
					lowLevels  = new List<SaveData_DrawnObject>(),
					highLevels = new List<SaveData_DrawnObject>()
				},
			};

			foreach( SaveData_DrawnObject data in dragons ) {

				if( data.m_exists_monsterData == false ) continue;
				if( data.m_monsterData.IsAtHome == false ) continue;
				if( PrefabDB.PrefabExists( data.m_prefabName ) == false ) continue;

				MatchObjectDefinition def = data.GetDefIfValid();
				if( def == null ) continue;

				RarityID rareness = def.Rarity.Rareness;

				switch( rareness ) {
					case RarityID.Common:
						
						AddToGroup( catalog.lowRarity, data, def );
					
						break;
					case RarityID.Event:
						
						AddToGroup( catalog.highRarity, data, def );
						
						break;
					default:
						
						AddToGroup( catalog.others, data, def );
						
						break;
				}
			}			
			
			// Shuffling
			
			Random rand = new Random();
			
			rand.Shuffle( catalog.highRarity.highLevels );
			rand.Shuffle( catalog.highRarity.lowLevels );
			
			rand.Shuffle( catalog.lowRarity.highLevels );
			rand.Shuffle( catalog.lowRarity.lowLevels );
			
			rand.Shuffle( catalog.others.highLevels );
			rand.Shuffle( catalog.others.lowLevels );

			return catalog;
		}

		/// <summary>
		/// DragonGroup is passed by value, but its lists are references, so the additions land in
		/// the catalog's lists. A level of exactly 4 counts as low.
		/// </summary>
		private void AddToGroup( DragonGroup group, SaveData_DrawnObject save, MatchObjectDefinition def ) {

			if( def.ItemLevel > 4 ) {

				group.highLevels.Add( save );
			}
			else {

				group.lowLevels.Add( save );
			}
		}
		
		private void StartMusic() {
			
			MusicManager.Instance.StartTrack();
		}
		
		/// <summary>
		/// Asks the game to load home, then stops and restarts the music track.
		/// </summary>
		public void QuitCamp() {

			Game.Instance.Request_LoadHome( false );

			MusicManager.Instance.StopTrack();
			MusicManager.Instance.StartTrack();
		}


		public void OpenDragonBook() {
			
		}
		
		public void CloseDragonBook() {
			
		}
		
		/// <summary>
		/// Tiles are indexed [x][y], but the cell array is [y, x]. For example, dimensions 3×2 give
		/// Cell[2,3], and the tile at x=2, y=1 is stored in cells[1,2]. The predicate decides which
		/// positions get a tile.
		/// </summary>
		private Cell[,] LoadTiles( TiledTile[][] tiles, GGIndex dimensions, Func<GGIndex, bool> predicate ) {

			Cell[,] cells = new Cell[ dimensions.y, dimensions.x ];
			
			for( int i = 0; i < dimensions.x; i++ ) {
				
				for( int j = 0; j < dimensions.y; j++ ) {

					TiledTile tile = tiles[ i ][ j ];

					if( tile != null ) {

						GGIndex index = new GGIndex( i, j );

						if( predicate( index ) ) {

							cells[ j, i ] = LoadTile( tile, index );
						}
					}
				}
			}
			
			return cells;
		}
		
		private Cell LoadTile( TiledTile tile, GGIndex index ) {
			
			// Spawns the tile at the center of its grid square, parents it to the camp and returns
			// its Cell component.
			GameObject go = Globals.CreateFromPrefab( tile.PrefabName );
			
			go.transform.position = GetCenterPosition( index );
			go.transform.SetParent(transform);
			
			return go.GetComponent<Cell>();
		}
		
		/// <summary>
		/// Offsets the square's corner by half a unit before projecting. For example, index (2,3)
		/// becomes (2.5,3.5).
		/// </summary>
		private Vector3 GetCenterPosition( GGIndex index ) {

			Vector2 bottomLeftCorner = index.ToVector2();
			Vector2 pos2D = bottomLeftCorner + Vector2.one / 2f;
			Vector3 pos3D = iso.GetPosition3D( pos2D );
			
			return pos3D;
		}
		
		/// <summary>
		/// Links the four neighbours. Fogged positions were never given a tile, so no cell is
		/// stored for them.
		/// </summary>
		private void SetConnections( GGGrid<Cell> grid, Cell cell, GGIndex index ) {
			
			cell.m_right = grid.Get( index + new GGIndex (  1,  0 ) );
			cell.m_left  = grid.Get( index + new GGIndex ( -1,  0 ) );
			cell.m_down  = grid.Get( index + new GGIndex (  0, -1 ) );
			cell.m_up    = grid.Get( index + new GGIndex (  0,  1 ) );
		}
		
		/// <summary>
		/// Projects the map's corners to get the extremes: left from (0,h), right from (w,0), top
		/// from (w,h) and bottom from the origin. The very large z size means depth never limits
		/// the camera.
		/// </summary>
		private Bounds GetBounds( GGIndex dimensions ) {
			
			float left   = iso.GetPosition2D( new Vector2 ( 0               , dimensions.y ) ).x;
			float top    = iso.GetPosition2D( new Vector2 ( dimensions.x    , dimensions.y ) ).y;
			float right  = iso.GetPosition2D( new Vector2 ( dimensions.x    , 0            ) ).x;
			float bottom = iso.GetPosition2D( Vector2.zero                                  ).y;

			float width = right - left;
			float height = top - bottom;

			Vector3 center = new Vector3(left + width / 2, bottom + height / 2, 0);
			Vector3 size = new Vector3(width, height, 999999f);
			
			return new Bounds(center, size);
		}
		
		/// <summary>
		/// Targets the projected corner of a random visible tile rather than its center.
		/// </summary>
		private GGDestination GetDragonDestination() {

			GGIndex index = visibleIndices.Random();
			Vector3 position = iso.GetPosition3D( index.ToVector2() );

			return new GGDestination( position );
		}
		
		/// <summary>
		/// Swaps the buttons before the request returns. On success it plays a sound and logs the
		/// new friend.
		/// </summary>
		public void InviteFriendFromCamp() {
			inviteButton.SetActive( false );
			inviteSent.SetActive( true );

			GGServices.GetFriendService().InviteFriend(
				user,
				"INGAME",
				(response) => {
					AudioManager.Instance.Play(AudioManager.Instance.SFX_Friend_AddFriend, 1f);
					GGAnalyticsHelper.SendFriendsEvent("add_friend", user.ServogramId, user.Tag);
				},
				() => {
					// The error text depends on whether the backend is reachable.
					string errorDescription = GGServices.GetGameBackendService().IsAvailable
						? ScriptLocalization.Script.Friend_Generic_Error
						: ScriptLocalization.Dialogs.Friends_Connection_Error;

					PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(
						                  string.Empty,
						                  errorDescription,
						                  ScriptLocalization.Script.Button_Okay,
						                  true
					                  ), PopupAdditionMode.STACK);

					// Returning the button back
					bool showInvite = user is GGUserModel.Friend == false;
					inviteButton .SetActive( showInvite );
					inviteSent   .SetActive( showInvite && GGServices.GetFriendService().HasInviteBeenSent( user ) );
				}
			);
		}

		public void OnReportClicked() {

			// The ?. operator gives null for users who are not friends, so the comparison is false
			// and they count as non-developers.
			bool isFriendADevPlayer = (user as GGUserModel.Friend)?.ProfileType == GGFriendManager.GGFriendProfileType.Developer;

			// Does nothing when reporting is turned off in config or the camp belongs to a
			// developer profile.
			if( MergeDragonsAppConfig.FRIEND_REPORTING_ENABLED == false || isFriendADevPlayer ) {
				return;
			}

			GGFriendUtils.ShowBlockOrReportUserPopup( user, GGFriendUtils.GetDefaultBlockAction( user ) );
		}
		
		/// <summary>
		/// Set by LoadCamp and read by the invite and report handlers.
		/// </summary>
		private GGUserModel user;
		private GGFriendCamp friendCampData;
	}
}
