/*
 * Holds five string constants for offer stages: visible, click, purchase success, purchase failure
 * and expired.
 */
namespace BrataRen.MergeDragons {

	public class GGAnalyticsProgressionDupe {

		public const string VISIBLE = "visible";
		public const string CLICK = "click";
		public const string PURCHASE_SUCCESS = "purchase_success";
		public const string EXPIRED = "expired";
		public const string PURCHASE_FAIL = "purchase_fail";
	}
}
