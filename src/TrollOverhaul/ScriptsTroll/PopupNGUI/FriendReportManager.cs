using BrataRen.Framework.Services.Instogram;
using I2.Loc;

namespace BrataRen.MergeDragons
{
	/// <summary>
	/// Texts of the report feature: the localization key of a report reason ("Report_Reason_&lt;id&gt;") and the
	/// localized reason of the report / ban the player received.
	/// </summary>
	public class FriendReportManager
	{
		private const string REASON_KEY_PREFIX = "Report_Reason_";

		private static FriendReportManager _instance;

		public static FriendReportManager Instance
		{
			get { return _instance ?? (_instance = new FriendReportManager()); }
		}

		public string GetReasonLocalizationKey(ReportReason i_reason)
		{
			return REASON_KEY_PREFIX + (i_reason == null || string.IsNullOrEmpty(i_reason.id) ? "other" : i_reason.id);
		}

		public string GetReportReason(UserStateData i_userState)
		{
			string key = GetReasonLocalizationKey(new ReportReason(i_userState?.reason, i_userState?.reason));
			string text = ScriptLocalization.Get(key);
			return string.IsNullOrEmpty(text) ? i_userState?.reason ?? string.Empty : text;
		}
	}
}
