// Stand-in for Facebook.Unity.AccessToken of the Facebook SDK for Unity: the token of the signed-in user
// (CurrentAccessToken is null while nobody is signed in).
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
        {
            TokenString = tokenString;
            UserId = userId;
            Permissions = new List<string>(permissions ?? new string[0]);
        }

        public string TokenString { get; private set; }
        public string UserId { get; private set; }
        public IEnumerable<string> Permissions { get; private set; }

        public override string ToString() { return "AccessToken(" + UserId + ", " + string.Join(",", Permissions) + ")"; }
    }
}
