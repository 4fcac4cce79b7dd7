/*
 * A minimal user record holding the Graph id, display name and optional raw JSON. IsSelf compares
 * Id with the current access token's user id.
 */
using Facebook.Unity;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    public class FBUser
    {
        public string Name;
        public string Id;
        public string RawData;

        public bool IsSelf()
        {
            return Id == AccessToken.CurrentAccessToken.UserId;
        }
    }
}
