/*
 * Each frame, shows the free-gacha container only while the gacha manager reports a free gacha.
 */
using BrataRen.MergeDragons;
using UnityEngine;

public class Component_NGUI_GachaFree : MonoBehaviour
{
    public GameObject GachaFreeUIContainer;

    private void Update()
    {
        GachaFreeUIContainer.SetActive(GGGachaManager.IsGachaFree());
    }
}
