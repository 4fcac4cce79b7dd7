/*
 * Enums describing bundle enabling rules, delivery actions, item and purchase types, bundle kinds
 * and status.
 */
namespace BrataRen.MergeDragons
{
	public enum BundleEnableRuleType
	{
		CAMP_STARS = 0,
		MANUALLY_TRIGGERED = 1
	}

	public enum BundleEnableAction
	{
		STATIC_ON_MAP = 0,
		FALL_FROM_SKY = 1
	}

	public enum BundleItemType
	{
		IN_GAME_ITEM = 0,
		COIN = 1,
		STONE = 2,
		GEM = 3,
		MONSTER = 4,
		DRAGON = 5,
		/// <summary>
		/// ITEM aliases IN_GAME_ITEM, and ENABLED below aliases ACTIVE, so each pair compares
		/// equal.
		/// </summary>
		ITEM = IN_GAME_ITEM
	}

	public enum BundlePurchaseType
	{
		FREE = 0,
		GEM = 1,
		IAP = 2
	}

	public enum BundleType
	{
		STARTER_BUNDLE = 0,
		ENABLE_BY_RULE = 1
	}

	public enum BundleStatus
	{
		DEACTIVE = 0,
		ACTIVE = 1,
		PURCHASED = 2,
		EXPIRED = 3,
		ENABLED = ACTIVE
	}
}
