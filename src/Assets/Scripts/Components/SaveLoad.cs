using BrataRen.MergeDragons;
using UnityEngine;

// The older save entry points that the game still calls; each one works through GGSaveLoad (the save facade over
// GGSyncManager and the local binary files).
public static class SaveLoad
{
    // Set (by a test or the developer console) to keep the game from writing its saves.
    public static bool SAVE_DISABLED = false;

    // Puts a reward in the "bring home" list: it appears in the camp when the player next goes home.
    public static void AddItemToSavedBringHomeRewards(string prefabName)
    {
        MatchObjectDefinition def;
        if (string.IsNullOrEmpty(prefabName) || !MatchObjectDefinition.Definitions.TryGetValue(prefabName, out def))
        {
            GuiManager.ErrorMessage("AddItemToSavedBringHomeRewards: no object definition for " + prefabName);
            return;
        }
        SaveData_DrawnObject data = DrawnObject.Create_SaveData(def);
        data.m_onTapCostPaid = true;
        AddItemToSavedBringHomeRewards(data);
    }

    public static void AddItemToSavedBringHomeRewards(SaveData_DrawnObject data)
    {
        if (data == null || SAVE_DISABLED) return;
        SaveData_BringHome bringHome = GGSaveLoad.LoadBringHomeData() ?? new SaveData_BringHome();
        if (bringHome.m_drawnObjectsData == null) bringHome.m_drawnObjectsData = new System.Collections.Generic.List<SaveData_DrawnObject>();
        bringHome.m_drawnObjectsData.Add(data);
        GGSaveLoad.SaveBringHomeData(bringHome);
        Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount = bringHome.m_drawnObjectsData.Count;
    }

    // An object taken home from a level is no longer that level's reward: it is saved as a plain object.
    public static void ProcessRewardObjectForSave(DrawnObject obj)
    {
        if (obj != null && obj.CustomLootBundle != null) obj.CustomLootBundle.IsLevelReward = false;
    }

    // Developer cheat: deletes every save (sync state, binary files, preferences).
    public static void DELETE_ALL_SAVES()
    {
        if (GGSyncManager.Instance != null) GGSyncManager.Instance.ClearAllData();
        if (GGSaveLoad.localManager != null) GGSaveLoad.localManager.DeleteAllBinaryFiles();
        PlayerPrefs.DeleteAll();
        PlayerPrefs.Save();
    }
}
