/*
 * Defines two enums of numeric codes that classify how economy currency is earned and how it is
 * spent.
 */
namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Each member has an explicit value, so its number stays fixed no matter how the members are
	/// ordered.
	/// </summary>
	public enum EnumEconEarnType
	{
		COLLECT					= 0,
		SELL					= 1,
		IAP						= 2,
		DAILY					= 3,
		TIME_PASS				= 4,
		BUY_ENERGY				= 5,
		BUY_STONE				= 6,
		BUY_COIN				= 7,
		CRM_CODE_REDEEM			= 8,
		CRM_GIFT_REDEEM			= 8,
		REWARDED				= 9,
		CRM_OFFER				= 10,
	}

	/// <summary>
	/// Several members share names with the earn enum and have matching values, such as BUY_ENERGY,
	/// BUY_STONE and BUY_COIN at 5 to 7.
	/// </summary>
	public enum EnumEconSpendType
	{
		SPEEDUP					= 0,
		UNLOCK					= 2,
		LEVEL_REWARD			= 3,
		WAKE_UP					= 4,
		BUY_ENERGY				= 5,
		BUY_STONE				= 6,
		BUY_COIN				= 7,
		BUY_ITEM				= 8,
		PLAY_LEVEL				= 9,
		BUY_GACHA				= 10,
		BUY_TIME				= 11,
		DOUBLE_REWARD			= 12,
		DUPLICATE				= 13,
		SPIN					= 14,
		RESPIN					= 15,
		EVENT_FINAL_ITEM		= 16,
		BUY_HEART				= 17,
		PLAY_SCORE_ATTACK		= 18,
		BOOSTER_PURCHASE		= 19,
		SPINNER_STANDARD		= 20,
		SPINNER_PREMIUM			= 21,
		BUY_BUNDLE				= 22,
		BUY_ITEM_KALA			= 23,
		UPGRADE_ZEN_TEMPLE		= 24,
		EGG_BANK				= 25,
		CODE_RETURN				= 26,
		SKIP_GOAL				= 27,
	}
}
