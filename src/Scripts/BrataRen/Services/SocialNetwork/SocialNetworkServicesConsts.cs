/*
 * Constants that name the social network service context and its SDK version string.
 */
namespace BrataRen.Framework.Services.SocialNetwork
{
	public static class SocialNetworkServicesConsts
	{
		public const string SDK_VERSION = "2.5.0";
		public const string CONTEXT_NAME = "SocialNetworkService";
	}
}
