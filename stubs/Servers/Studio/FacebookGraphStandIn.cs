// Stand-in for Facebook's graph address that the game fetches profile pictures from (graph.facebook.com/<id>/picture):
// GET /<id>/picture answers a picture (a blank PNG of the asked width and height, 200 by default) for the users that
// the Facebook stand-in knows (the signed-in user set by FBStandIn.SetUser and that user's friends), else 404.
using Facebook.Unity;

namespace Stubs.Servers
{
    public sealed class FacebookGraphStandIn : IStudioService
    {
        public string Prefix { get { return "/graph"; } }
        public string BaseSuffix { get { return ""; } }

        public HttpResponseData Handle(HttpRequestData request, string path)
        {
            string[] parts = path.Trim('/').Split('/');
            FBStandIn.UserData user = FBStandIn.User;
            if (request.Method != "GET" || parts.Length != 2 || parts[1] != "picture" || user == null || (user.Id != parts[0] && !user.Friends.ContainsKey(parts[0])))
                return StudioRest.Error(404, 404, "NOT_FOUND");
            int width, height;
            if (!int.TryParse(request.QueryValue("width"), out width)) width = 200;
            if (!int.TryParse(request.QueryValue("height"), out height)) height = 200;
            return HttpResponseData.Bytes(200, new UnityEngine.Texture2D(width, height).EncodeToPNG(), "image/png");
        }
    }
}
