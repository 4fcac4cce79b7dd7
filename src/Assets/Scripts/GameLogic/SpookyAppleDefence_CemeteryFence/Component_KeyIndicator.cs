using UnityEngine;

// On a cloud dungeon keyhole object: tapping it explains the lock (the cloud dungeon lock info panel).
public class Component_KeyIndicator : MonoBehaviour {
	public void ShowInfoPopup() {
		if (InLevel_UIEventHandler.Exists) {
			Singleton<InLevel_UIEventHandler>.Instance.CloudDungeon_LockInfoPanel_Transitioner.Show();
		}
	}
}
