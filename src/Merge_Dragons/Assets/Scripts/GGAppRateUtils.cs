/*
 * Reports whether in-app review is supported; the check always returns false.
 */
namespace BrataRen.MergeDragons {

	public class GGAppRateUtils {

		public static bool SupportsInsideAppReview() {
			return false;
		}
	}
}
