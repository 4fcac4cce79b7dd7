/*
 * A friend entry that carries a long Score alongside FBUser's identity fields.
 */
using Facebook.Unity;
using Facebook.MiniJSON;
using UnityEngine;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    public class ScoredFBUser : FBUser
    {
        public long Score;
    }
}
