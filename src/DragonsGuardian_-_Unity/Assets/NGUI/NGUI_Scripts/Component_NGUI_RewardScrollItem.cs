/*
 * Fills one reward-list entry from a match-object definition and a reward tier. It shows the icon,
 * name, level, description and rarity, greys the text when the entry is disabled, and marks the
 * tier. SetInfo only switches marker objects on, never off, so the prefab's starting state decides
 * which of them stay hidden.
 */
using UnityEngine;

public class Component_NGUI_RewardScrollItem : MonoBehaviour 
{
	public UIButton 				  m_button;
	public Component_NGUI_DrawnObjectIcon m_drawnRewardItemIcon;
	public UILabel					  m_itemName;
	public UILabel					  m_itemLevel;
	public UILabel					  m_itemDesc;
	public UILabel					  m_rarity;
	public GameObject				  m_redX;
	public GameObject				  m_greenCheck;
	public UILabel					  m_eliteOnly;
	public UILabel 					  m_exaltedOnly;
	public GameObject				  m_eliteStars;
	public GameObject				  m_exaltedStars;

	public void SetInfo( MatchObjectDefinition def, RewardTierID tier, bool enabled )
	{
		m_button.isEnabled = enabled;

		// Enabled entries show the green check and disabled ones show the red X.
		if( enabled ) m_greenCheck.SetActive( true );
		else m_redX.SetActive( true );

		DrawnObject.CreateIcon_ForNGUI( def.PrefabName, m_drawnRewardItemIcon );

		m_itemName.text = def.Name;
		m_itemName.color = enabled ? def.Rarity.TextColor : Color.grey;
		// A disabled name loses its effect entirely, while an enabled name gets the rarity's
		// shadow color.
		if( !enabled )
			m_itemName.effectStyle = UILabel.Effect.None;
		else 
			m_itemName.effectColor = def.Rarity.TextShadowColor;

		m_itemLevel.text = ( !def.HasVisibleLevel ) ?
			string.Empty :
			I2.Loc.ScriptLocalization.Script.ObjectLevelLabel + " " + def.VisibleLevel.ToString();
		if( !enabled )
			m_itemLevel.color = Color.grey;

		m_itemDesc.text = def.DescriptionShort_Base;
		if( !enabled )
			m_itemDesc.color = Color.grey;

		def.Rarity.FormatRarityLabel( m_rarity, def.Rarity.Name );

		switch( tier )
		{
		case RewardTierID.Elite:
			m_eliteStars.SetActive( true );
			break;
		case RewardTierID.Exalted:
			m_exaltedStars.SetActive( true );
			break;
		}

		// The tier-only label appears only on disabled Elite or Exalted entries, explaining why
		// they can't be taken.
		if( tier == RewardTierID.Elite && !enabled )
			m_eliteOnly.gameObject.SetActive( true );
		else if( tier == RewardTierID.Exalted && !enabled )
			m_exaltedOnly.gameObject.SetActive( true );
	}
}
