/*
 * Rewrites the label every frame with the gacha manager's countdown text.
 */
using BrataRen.MergeDragons;
using UnityEngine;

public class Component_NGUI_GachaCountdown : MonoBehaviour
{
    public UILabel CountdownText;

    private void Update()
    {
        CountdownText.text = GGGachaManager.GetGachaCountdownText();
    }
}
