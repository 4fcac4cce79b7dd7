using UnityEngine;
using I2.Loc;

/// <summary>
/// A reward item GUI which represents a single possible prize a player can win.
/// The first time the player witnesses them, they pop up in a box, much like
/// the "My Dragons" screen.
/// </summary>
public class Component_NGUI_CompetitionWelcomeRewardItem : MonoBehaviour
{
    public Component_NGUI_DrawnObjectIcon  rewardIcon;            /// Container for the visual item.
    public UILabel    rewardDescription;    /// Name of the item.
    public UILabel    itemCountText;        /// Number of items available.

    public UILabel HeaderLabel;             /// NEW - Header label showing the badge they achieved (only for event over)
    public UISprite HeaderSprite;           /// NEW - Header sprite showing the badge they achieved (only for event over)
    public UISprite HeaderArrow;            /// NEW - Header arrow point imagery to add for the badge label (only for event over)

    /// <summary>
    /// Renders the UI for the reward items once an event has concluded.
    /// </summary>
    /// <param name="rewardId">Identifier of the reward to display.</param>
    /// <param name="itemCount">Number of instances of the reward.</param>
    /// <param name="position">Position the player finished in.</param>
    /// <param name="level">Tier the player achieved, 0 being the highest.</param>
	public void InitForEventOver(string rewardId, int itemCount, int position, int level)
	{
        // Clamp the level to the valid range of the array
        level = Mathf.Clamp(level, 0, headerSpriteIds.Length - 1);

		// After the clamp, level is 0 to 4. Example: level 2 gives "LeaderboardTierLabelGold" and
		// "LeaderboardTierLabelGoldPoint".
		HeaderSprite.spriteName = "LeaderboardTierLabel" + headerSpriteIds[level];
		HeaderArrow.spriteName = "LeaderboardTierLabel" + headerSpriteIds[level]  + "Point" ;

		// Figure out what to display in the "Tier achieved" header
        // Assuming Bronze is always the default fallback for any level
		string achievedTierStr = string.Empty;
		// The cases follow the headerSpriteIds order, 0 being Diamond. After the clamp, the
		// default case cannot be reached.
		switch(level)
		{
			case 4:
				achievedTierStr = ScriptLocalization.Script.Competition_Dec_2017_Tier_Bronze;
				break;
			case 3:
				achievedTierStr = ScriptLocalization.Script.Competition_Dec_2017_Tier_Silver;
				break;
			case 2:
				achievedTierStr = ScriptLocalization.Script.Competition_Dec_2017_Tier_Gold;
				break;
			case 1:
				achievedTierStr = ScriptLocalization.Script.Competition_Dec_2017_Tier_Platinum;
				break;
			case 0:
				achievedTierStr = ScriptLocalization.Script.Competition_Dec_2017_Tier_Diamond;
				break;
			default:
				achievedTierStr = ScriptLocalization.Script.Competition_Dec_2017_Tier_Bronze;
				break;
		}
		HeaderLabel.text = achievedTierStr;


		DrawnObject.CreateIcon_ForNGUI(rewardId, rewardIcon, false, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
        // Enabling the icon lets its Update fit the drawn object just created.
        rewardIcon.enabled = true;

		// Display name and item count (make sure to name your prefabs things like
		// "Gem_Blue_50", so that you don't have to worry about loading a definition
		// and displaying some crazy quoted string.
        MatchObjectDefinition definition = MatchObjectDefinition.Definitions[rewardId];
        rewardDescription.text = definition.Name;
        // For example, 3 shows as "X3".
        itemCountText.text = string.Format("X{0}", itemCount);
    }

    /// <summary>
    /// Renders the UI for each reward item.
    /// </summary>
    /// <param name="rewardId">Identifier of the reward to display.</param>
    /// <param name="itemCount">Number of instances of the reward.</param>
    /// <param name="isHighlighted">If set to <c>true</c> is highlighted.</param>
    public void Init(string rewardId, int itemCount, bool isHighlighted)
    {
        // See comments, above, re:loading prefabs.
        DrawnObject.CreateIcon_ForNGUI(rewardId, rewardIcon, false, true, RenderQueueModifierID.FRONT, true, SortOrderTransferTypeID.CollapseToZ);
        rewardIcon.enabled = true;

        // Display name and item count
        MatchObjectDefinition definition = MatchObjectDefinition.Definitions[rewardId];
        rewardDescription.text = definition.Name;
        itemCountText.text = string.Format("X{0}", itemCount);
    }

    /// <summary>
    /// This order must match the tier switch in InitForEventOver, index 0 being the highest tier.
    /// </summary>
    string[] headerSpriteIds = new string[]{"Diamond", "Platinum", "Gold", "Silver", "Bronze"};
}
