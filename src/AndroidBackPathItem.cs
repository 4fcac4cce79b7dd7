using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The Android back button's path: each time the player leaves a level or the camp for the world map or the camp,
/// the level left is pushed; the back button goes back to the last one still worth returning to, else from a level
/// to the world map. Levels that were just won or lost leave the path.
/// </summary>
public class AndroidBackPathItem
{
	public readonly string LevelID;

	static readonly List<AndroidBackPathItem> s_path = new List<AndroidBackPathItem>();

	public AndroidBackPathItem(string levelID)
	{
		LevelID = levelID;
	}

	public static int Count { get { return s_path.Count; } }

	public static void ResetAndInitStack()
	{
		s_path.Clear();
	}

	public static void AddLevel(string levelID)
	{
		if (string.IsNullOrEmpty(levelID))
		{
			return;
		}
		s_path.RemoveAll(item => item.LevelID == levelID);
		s_path.Add(new AndroidBackPathItem(levelID));
	}

	public static void LevelJustWonOrLost(string levelID)
	{
		s_path.RemoveAll(item => item.LevelID == levelID);
	}

	public static void AndroidBackButtonPressed()
	{
		Game game = Game.Instance;
		// a won level goes on through its tally and bring-home menu, which count the win (the menu takes the back key as Done)
		// a popup on screen (PopupManager marks it Component_NGUI_IsModal) takes the back key itself
		if (game == null || Component_NGUI_IsModal.AreAnyPopupsShowing() || (game.CurrentLevel != null && game.CurrentLevel.State == LevelStateID.Complete))
		{
			return;
		}

		string currentLevelID = game.CurrentLevel != null ? game.CurrentLevel.ID : null;
		while (s_path.Count > 0)
		{
			AndroidBackPathItem item = s_path[s_path.Count - 1];
			s_path.RemoveAt(s_path.Count - 1);
			if (item.LevelID != currentLevelID && LevelDataManager.LevelData.ContainsKey(item.LevelID))
			{
				game.LoadLevel(item.LevelID);
				return;
			}
		}

		if (Game.GameState == GameStateID.InLevel)
		{
			game.Request_LoadWorldMap();
		}
		else
		{
			Debug.Log("[AndroidBackPathItem] back pressed on the world map with nothing to go back to");
		}
	}
}
