using UnityEngine;

/// <summary>
/// A currency bar of the level HUD (coins, stone, gems, energy): its icon is where collected currency flies to.
/// </summary>
public class Component_NGUI_CurrencyBar : MonoBehaviour
{
	public UISprite m_iconSprite;
}
