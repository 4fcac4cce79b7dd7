using UnityEngine;
using I2.Loc;

// This component exists because the Camp unlock system doesn't apply to every workspace.
// This component automates hiding/showing labels that remind players about how many levels until they unlock the camp.
public class Component_NGUI_ToUnlockCamp : MonoBehaviour
{
	public const string k_levelIDThatUnlocksCamp = "Level_Grasslands_2";

	public const int k_numLevelsToUnlockCamp = 6;

	// Used to prevent flashing labels before we presenet the final state, we don't want to show these labels til N levels are beaten.
	public const int k_numLevelsBeforeWhichDoNotShow = 2;

	public GameObject m_container;
	public UILabel m_label;

	private void Start()
	{
		// If the level is missing, only this component is destroyed. The object stays in its
		// authored state.
		if (!LevelDataManager.LevelData.ContainsKey(k_levelIDThatUnlocksCamp)) {
			GuiManager.ErrorMessage("Component_NGUI_ToUnlockCamp cannot find level that unlocks camp in level data: " + k_levelIDThatUnlocksCamp);
			Destroy(this);
			return;
		}
		
		int numGrasslandLevelsCompleted = LevelDataManager.GetNumLevelsWon();
		bool camHasBeenUnlocked = LevelDataManager.LevelData[k_levelIDThatUnlocksCamp].EverCompleted;

		// Either we've unlocked the camp already, or we haven't completed as many levels as we need to show the camp unlock countdown
		if(camHasBeenUnlocked || numGrasslandLevelsCompleted <= k_numLevelsBeforeWhichDoNotShow) {
			gameObject.SetActive(false);
			return;
		}

		// Update text, show container
		int numLevelsUntilCampUnlocks = k_numLevelsToUnlockCamp - numGrasslandLevelsCompleted;
		string text = ScriptLocalization.Script.ToUnlockCamp;
		text = text.Replace("{0}", numLevelsUntilCampUnlocks.ToString());

		// If only 1, replace "levels" with "level" for a bit of correctness.
		if(numLevelsUntilCampUnlocks == 1) text = text.Replace(ScriptLocalization.Script.GameLevel_Plural, ScriptLocalization.Script.GameLevel_Singular);

		m_label.text = text;
		m_container.SetActive(true);
	}
}
