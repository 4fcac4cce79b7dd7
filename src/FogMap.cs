/*
 * Stores a grid of fog group IDs, one per board cell. The grid is either loaded from save data and
 * reconciled with the current level's fog layer, or built from the level's starting fog layer.
 * FinishInitialization then spawns a fog object for each fogged cell, randomly animating at most
 * 30. It groups those objects into one Component_FogArea per group, then locks each area's
 * position and links neighboring areas. Queries and Set read and write the same grid that
 * GetSaveDataObject hands out. Board.Instance must already have its dimensions and map data before
 * construction.
 */
using System.Collections.Generic;
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Goals;
using Sirenix.OdinInspector;

public class FogMap
{
    FogGroupID[][] m_fogMap;
    /// <summary>
    /// Returns the live column for xIndex, so map[x][y] reads a cell directly from the grid.
    /// </summary>
    public FogGroupID[] this[int xIndex]
    {
        get
        {
            return m_fogMap[xIndex];
        }
    }

    /// <summary>
    /// One area per fog group, created lazily as fog objects are added.
    /// </summary>
    public UberDictionary<FogGroupID, Component_FogArea> FogAreas = new UberDictionary<FogGroupID, Component_FogArea>("FogAreas", "FogMap");

	/// <summary>
	/// Count that the init paths build. CreateAllFog uses it to set the animation chance.
	/// </summary>
	int m_totalFog;
	Level m_levelOwner;

    /// <summary>
    /// Saved level data, when present, takes priority over startingFogLayer. No fog objects exist
    /// until FinishInitialization runs.
    /// </summary>
    public FogMap(TiledTile[][] startingFogLayer, TiledTile[][] groundLayer, Level levelOwner, bool[][] cellsThatHadSaveDataWithLastLoad)
	{
		m_levelOwner = levelOwner;
		
		if(SaveData_Level.CurrentLoadedData != null)
		{
			Init_FromSavedFogMapData(SaveData_Level.CurrentLoadedData.m_boardData.m_fogMapData, cellsThatHadSaveDataWithLastLoad);
		}
		else
		{
			Init_LoadFromBaseData(startingFogLayer);
		}
	}
	
	public Component_FogArea GetFogAreaAt(int tileX, int tileY)
	{
		// Returns null for out-of-range cells and for groups that have no area.
		if(tileX < 0 || tileY < 0 || tileX >= m_fogMap.Length || tileY >= m_fogMap[tileX].Length)
		{
			return null;
		}
		FogGroupID fogID = m_fogMap[tileX][tileY];
		if(FogAreas.ContainsKey(fogID) == false)
		{
			return null;
		}
		return FogAreas[fogID];
	}

    /// <summary>
    /// Every area must exist before positions are locked and neighbors are searched, which is why
    /// this order is kept.
    /// </summary>
    public void FinishInitialization()
    {
        CreateAllFog();
        LockInAllFogAreaPositions();
    }
	
	void Init_FromSavedFogMapData(SaveData_FogMap saveData, bool[][] cellsThatHadSaveDataWithLastLoad)
	{
		// The saved array becomes the grid itself, and is then reconciled against the current
		// level's fog layer.
		m_fogMap = saveData.m_fogGroupIDMap;
		VerifyLoadedFogMapData_RemoveOutdatedFog();
		VerifyLoadedFogMapData_AddNewFog(cellsThatHadSaveDataWithLastLoad);
	}

	
	void VerifyLoadedFogMapData_RemoveOutdatedFog()
	{
		//go through each cell and adjust the save data it just loaded so that it matches the level information that we currently have
		//so if we just messed with the level data, then the placements should be based on what we now have, not what the old save data was checked against..
		for(int x = 0; x < Board.Instance.m_widthInCells; x++)
		{
			for(int y = 0; y < Board.Instance.m_heightInCells; y++)
			{
				if(m_fogMap[x][y] != FogGroupID.NONE)
					m_totalFog++;

				TiledTile fogCell = Board.Instance.m_mapData.Fog[x][y];
				if(fogCell == null || fogCell.FogGroup == FogGroupID.NONE)
				{
					if(m_fogMap[x][y] != FogGroupID.NONE)
					{
						m_fogMap[x][y] = FogGroupID.NONE;
						m_totalFog--;
					}
				}
			}
		}
	}
	
	void VerifyLoadedFogMapData_AddNewFog(bool[][] cellsThatHadSaveDataWithLastLoad)
	{
		//cells that had no save data take their fog from the current level data
		for(int x = 0; x < Board.Instance.m_widthInCells; x++)
		{
			for(int y = 0; y < Board.Instance.m_heightInCells; y++)
			{
				// Cells that had saved data keep it. Other cells with ground take the level's fog
				// group, or NONE when they have no fog tile.
				if(cellsThatHadSaveDataWithLastLoad[x][y] == false)
				{
					//only bother messing with cells that are valid
					if(Board.Instance.m_mapData.Ground[x][y] != null)
                    {
						TiledTile fogData = Board.Instance.m_mapData.Fog[x][y];
						if(fogData == null)
						{
							m_fogMap[x][y] = FogGroupID.NONE;
						}
						else if(m_fogMap[x][y] != fogData.FogGroup)
						{
							m_fogMap[x][y] = fogData.FogGroup;
							m_totalFog ++;
						}
					}
				}
			}
		}
		
		//collect the fog groups that are still present
		HashSet<FogGroupID> fogGoalIds = new HashSet<FogGroupID>();
		// Groups still on the grid after the first pass. Only these may spread onto groundless
		// cells below.
		for(int x = 0; x < Board.Instance.m_widthInCells; x++)
		{
			for( int y = 0; y < Board.Instance.m_heightInCells; y++ )
			{
				if(m_fogMap[x][y] != FogGroupID.NONE)
				{
					fogGoalIds.Add(m_fogMap[x][y]);
				}
			}
		}
		
		//now run through it again, adding fog to cells without ground when their fog group is still present
		for(int x = 0; x < Board.Instance.m_widthInCells; x++)
		{
			for(int y = 0; y < Board.Instance.m_heightInCells; y++)
			{
				// A groundless cell gets its level fog only if that group survives on some other
				// cell. For example, a cleared group absent from the grid adds nothing back.
				if(cellsThatHadSaveDataWithLastLoad[x][y] == false)
				{
					//only cells without ground
					if(Board.Instance.m_mapData.Ground[x][y] == null)
                    {
						TiledTile fogData = Board.Instance.m_mapData.Fog[x][y];
						if(fogData != null && fogData.FogGroup != FogGroupID.NONE)
						{
							if(m_fogMap[x][y] != fogData.FogGroup)
							{
								if(fogGoalIds.Contains(fogData.FogGroup))
								{
									if(m_fogMap[x][y] == FogGroupID.NONE)
									{
										m_totalFog ++;
									}
									m_fogMap[x][y] = fogData.FogGroup;
								}
							}
						}
					}
				}
			}
		}
	}
	
	void Init_LoadFromBaseData(TiledTile[][] startingFogLayer)
	{
		// Allocates width by height from the board. On this path m_totalFog grows for every cell,
		// including NONE cells.
		m_fogMap = new FogGroupID[Board.Instance.m_widthInCells][];
		for(int x = 0; x < Board.Instance.m_widthInCells; x++)
		{
			m_fogMap[x] = new FogGroupID[Board.Instance.m_heightInCells];
			for(int y = 0; y < Board.Instance.m_heightInCells; y++)
			{
				TiledTile tile = startingFogLayer[x][y];
				m_fogMap[x][y] = (tile != null) ? tile.FogGroup : FogGroupID.NONE;
				m_totalFog ++;
			}
		}
	}

	const int k_maxFogToAnimate = 30;
	void CreateAllFog()
	{
        if (m_totalFog <= 0)
            return;
		// Example: 120 counted cells give each fogged cell a 0.25 chance to animate. No more than
		// 30 fog objects animate however the chances fall.
		float chanceToAnimate = ((float) k_maxFogToAnimate)/m_totalFog;
		bool animate = false;
		int currFogAnim = 0;
		for(int x = 0; x < Board.Instance.m_widthInCells; x++)
		{
			for(int y = 0; y < Board.Instance.m_heightInCells; y++)
			{
				if(m_fogMap[x][y] != FogGroupID.NONE)
				{
					animate = (currFogAnim < k_maxFogToAnimate) && Globals.Chance(chanceToAnimate);
					CreateFogObjectAtIndex(x, y, animate);
					if(animate)
						currFogAnim ++;
				}
			}
		}
	}
	
	void AddToFogAreas(int xIndex, int yIndex, DrawnObject fog)
	{
		// NONE cells join no area.
		FogGroupID fogId = GetFogGroupId(xIndex, yIndex);
		if(fogId == FogGroupID.NONE)
			return;
		
		bool gotIntoDictionary = false;
		if(FogAreas.ContainsKey(fogId) == false)
		{
			// Creates an area the first time a group appears. Without a Component_FogArea, the fog
			// object is left ungrouped. If Init returns false, nothing is stored, so the next cell
			// of that group tries again.
			Component_FogArea newFogArea = DrawnObject.Create(GetFogAreaPrefab(fogId), null, -0.5f).GetComponent<Component_FogArea>();
			if(newFogArea == null)
			{
				return;
			}
			
			gotIntoDictionary = newFogArea.Init(fogId, m_levelOwner);
			if(gotIntoDictionary)
			{
				FogAreas.Add(fogId, newFogArea);
			}
		}
		else
		{
			gotIntoDictionary = true;
		}
		
		if(gotIntoDictionary)
		{
			FogAreas[fogId].Add(fog);
		}
	}

	string GetFogAreaPrefab(FogGroupID fogId)
	{
		if (CloudDungeon.IsCloudDungeonFogId(fogId))
		{
			return "FloatingTextPro_CloudDungeon_Fog_Goal";
		}

		return "FloatingTextPro_Fog_Goal";
	}

	void LockInAllFogAreaPositions()
	{
		// Runs after every fog object is grouped, so the neighbor search sees all areas.
		foreach(Component_FogArea ft in FogAreas.Values)
		{
			ft.LockInFinalPosition();
			ft.FindNeighborFogAreas();
		}
	}

	public void SetVisibilityOfFogUI()
	{
		foreach(Component_FogArea ft in FogAreas.Values)
		{
			// Cloud dungeon areas are unfogged once their keyhole cell is unlocked. Every area
			// then sets its visibility from its neighbors.
			if (CloudDungeon.IsCloudDungeonFogId(ft.m_fogGroup))
			{
				var fogCell = CloudDungeon.FindKeyholeCellForFogId(ft.m_fogGroup);
				if (fogCell != null && fogCell.IsUnlocked)
				{
					ft.Unfog();
				}
			}
			ft.SetVisibilityBasedOnNeighbors();
		}
	}

	void CreateFogObjectAtIndex(int xIndex, int yIndex, bool animate)
	{
		FogGroupID fogId = GetFogGroupId(xIndex, yIndex);
		GameActionTypeID fogGoal = GetFogGoalId(fogId);
		var fog = DrawnObject.Create(GetFogPrefabName(fogGoal), null, -0.5f);
		fog.Definition.IsFog = true;
		// Places the fog at the center of its cell.
		fog.SetRootPosition(Board.MapGridToWorld(xIndex + 0.5f, yIndex + 0.5f));
		// Only cells chosen by CreateAllFog enable their child tween.
		if(animate)
		{
			Component_BaseAnimTween component = fog.GetComponentInChildren<Component_BaseAnimTween>();
			if(component != null)
				component.enabled = true;
		}
		AddToFogAreas(xIndex, yIndex, fog);
	}
	
	public bool VerifyIndex(int xIndex, int yIndex)
	{
		// Treats the grid as rectangular and checks y against the length of column 0.
		if(xIndex < 0 || xIndex >= m_fogMap.Length)
		{	
			GuiManager.ErrorMessage("Fog Map x index out of bounds: " + xIndex);
			return false;
		}
		if(yIndex < 0 || yIndex >= m_fogMap[0].Length)
		{	
			GuiManager.ErrorMessage("Fog Map y index out of bounds: " + yIndex);
			return false;
		}
		return true;
	}
	
	public bool FoggedAt(int xIndex, int yIndex)
	{
		// Out-of-range indices log an error and count as clear: FoggedAt returns false and
		// IsClearAt returns true.
		if(!VerifyIndex(xIndex, yIndex))
			return false;
		return m_fogMap[xIndex][yIndex] != FogGroupID.NONE;
	}
	
	public bool IsClearAt(int xIndex, int yIndex)
	{
		if(!VerifyIndex(xIndex, yIndex))
			return true;
		return m_fogMap[xIndex][yIndex] == FogGroupID.NONE;
	}

	public void Set(int xIndex, int yIndex, FogGroupID fogGroup)
	{
		if(!VerifyIndex(xIndex, yIndex))
			return;
		// Changes only the grid. Fog objects and areas are left as they are.
		m_fogMap[xIndex][yIndex] = fogGroup;
	}

	FogGroupID GetFogGroupId(int x, int y)
	{
		return m_fogMap[x][y];
	}
	
	GameActionTypeID GetFogGoalId(FogGroupID fogGroup)
	{
		// Cloud dungeon groups map straight to their goal type. All other groups are looked up in
		// the owning level's FogGoals.
		if (CloudDungeon.IsCloudDungeonFogId(fogGroup))
		{
			return GameActionTypeID.CloudDungeon;
		}
		return m_levelOwner.FogGoals[fogGroup].GoalType;
	}
	
	/// <summary>
	/// Only these goal types have fog prefabs. Any other type makes GetFogPrefabName throw
	/// KeyNotFoundException.
	/// </summary>
	static Dictionary<GameActionTypeID, string> fogPrefabMap = new Dictionary<GameActionTypeID, string>()
	{
		{GameActionTypeID.PremiumLand, 		"Fog_Gold"},
		{GameActionTypeID.PremiumLand2, 	"Fog_Gold"},
        {GameActionTypeID.PremiumLand3, "Fog_Gold"},
        { GameActionTypeID.DragonPower, 	"Fog_Purple"},
		{GameActionTypeID.CloudDungeon,		"Fog_Cloud_Dungeon" }
	};
	string GetFogPrefabName(GameActionTypeID fogGoal)
	{
		return fogPrefabMap[fogGoal];
	}
	
	public Component_FogArea GetPremiumFogArea()
	{
		// Returns the first area whose goal type matches, or null when none does. The two variants
		// below work the same way for the other premium types.
		foreach(Component_FogArea fogArea in FogAreas.Values)
		{
			if(fogArea.m_fogGoal.GoalType == GameActionTypeID.PremiumLand)
			{
				return fogArea;
			}
		}
		return null;
	}
	
	public Component_FogArea GetPremiumFogArea2()
	{
		foreach(Component_FogArea fogArea in FogAreas.Values)
		{
			if(fogArea.m_fogGoal.GoalType == GameActionTypeID.PremiumLand2)
			{
				return fogArea;
			}
		}
		return null;
	}

    public Component_FogArea GetPremiumFogArea3()
    {
        foreach (Component_FogArea fogArea in FogAreas.Values)
        {
            if (fogArea.m_fogGoal.GoalType == GameActionTypeID.PremiumLand3)
            {
                return fogArea;
            }
        }
        return null;
    }

    public SaveData_FogMap GetSaveDataObject()
	{
		SaveData_FogMap saveData = new SaveData_FogMap();
		// The save object holds the grid array itself, so later Set calls also change what it
		// holds.
		saveData.m_fogGroupIDMap = m_fogMap;
		return saveData;
	}
}
