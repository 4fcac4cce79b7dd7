/*
 * Map button that opens the premium currency menu. It hides itself at wake until 30 level stars
 * are earned, and if its icon is empty it draws the large premium pack.
 */
using BrataRen.MergeDragons;

public class Component_NGUI_WorldPremiumShortcut : UnityEngine.MonoBehaviour
{
    static int k_LEVEL_STARS_TO_UNLOCK = 30;
    public Component_NGUI_DrawnObjectIcon m_mainIcon;
    private void Awake()
    {
        if(LevelDataManager.TotalLevelStarsEarned < k_LEVEL_STARS_TO_UNLOCK) {
            gameObject.SetActive(false);
        }
    }

    private void Start()
    {
        if(!m_mainIcon.HasDrawnObject) {
            DrawnObject.CreateIcon_ForNGUI("PremiumPack_Large", m_mainIcon);
        }
    }

    public void Event_Tapped()
    {
        GGAnalyticsHelper.SendUIEvent("World", "PremiumShortcut");
        Component_NGUI_PremiumCurrencyMenu.TriggerMenu(false, false);
    }
}
