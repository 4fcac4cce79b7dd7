// Stand-in for the result types and callback delegates of the Facebook SDK for Unity (Facebook.Unity): what a
// login, graph call, app request or app invite hands back to its callback.
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public enum HttpMethod { GET = 0, POST = 1, DELETE = 2 }

    public interface IResult
    {
        string Error { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
        IEnumerable<string> To { get; }
    }

    public interface IAppInviteResult : IResult
    {
    }

    /// <summary>One result class behind every result interface.</summary>
    internal class FBResult : ILoginResult, IGraphResult, IAppRequestResult, IAppInviteResult
    {
        public string Error { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public IEnumerable<string> To { get; set; }

        public static FBResult Cancel() { return new FBResult { Cancelled = true, RawResult = "{\"cancelled\":true}" }; }
        public static FBResult Fail(string error) { return new FBResult { Error = error, RawResult = Json.Serialize(new Dictionary<string, object> { { "error", error } }) }; }
        public static FBResult Ok(object data) { return new FBResult { RawResult = Json.Serialize(data) }; }
    }
}
