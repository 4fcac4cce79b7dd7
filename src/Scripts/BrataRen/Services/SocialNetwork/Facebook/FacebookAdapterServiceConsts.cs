/*
 * Holds the string key that names the detailed profile flag for the Facebook adapter.
 */
namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
	public static class FacebookAdapterServiceConsts
	{
		public const string FACEBOOK_DETAILED_PROFILE_FLAG = "FacebookDetailedProfileFlag";
	}
}
