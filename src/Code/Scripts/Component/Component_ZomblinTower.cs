using UnityEngine;

// This script controls the Zomblin map popup, and can be possibly used as a virtual base for additional behaviors/anims?
public class Component_ZomblinTower : MonoBehaviour {
	public string type;
	public int tapCount;
	public bool isActive;
	public GameObject arrow;

    public Component_ZomblinTower_Anim animation;

    public GameObject[] TapTexts;

    public void CycleTapText()
    {
        if (TapTexts != null && TapTexts.Length > 0)
        {
            // Cycles by tap count, e.g. 5 taps with 3 texts shows index 2; exactly one text is
            // active.
            int index = tapCount % TapTexts.Length;
            for (int i = 0; i < TapTexts.Length; ++i)
                TapTexts[i].SetActive(i == index);
        }
    }

    public void HideTapText()
    {
        for (int i = 0; i < TapTexts.Length; ++i)
            TapTexts[i].SetActive(false);
    }
}
