/*
 * Holds string constants for four gacha tier labels and a plain key/value struct of two strings.
 */
namespace BrataRen.MergeDragons
{
	public static class GGEventConsts {
		public const string EVENT_GACHA_TIER_SMALL = "small";
		public const string EVENT_GACHA_TIER_MEDIUM = "medium";
		public const string EVENT_GACHA_TIER_LARGE = "large";
		public const string EVENT_GACHA_TIER_EXTRA_LARGE = "extra_large";
	}

	public struct GGKeyValuePair {
		public string key;
		public string value;
	}
}
