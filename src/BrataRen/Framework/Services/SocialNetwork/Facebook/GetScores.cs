/*
 * Requests the app's scores from the Graph API, up to 1000 entries, and builds a dictionary from
 * each entry's user id to its score. On a Graph error, only the failure callback runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Facebook.MiniJSON;

namespace BrataRen.Framework.Services.SocialNetwork.Facebook
{
    internal class GetScores
    {
        private readonly Action _failureCallback;
        private readonly Action<Dictionary<string, long>> _successCallback;

        public GetScores(Action<Dictionary<string, long>> successCallback, Action failureCallback)
        {
            _successCallback = successCallback;
            _failureCallback = failureCallback;
            FB.API(FB.AppId + "/scores?fields=score,user&limit=1000", HttpMethod.GET, Callback);
        }

        private void Callback(IGraphResult fbResult)
        {
            // Built before the error check, but delivered only on success.
            Dictionary<string, long> scores = new Dictionary<string, long>();
            if (fbResult.Error == null)
            {
                IDictionary rawResult = (IDictionary)Json.Deserialize(fbResult.RawResult);
                IList scoresRaw = (IList)rawResult["data"];
                for (int i = 0; i < scoresRaw.Count; i++)
                {
                    IDictionary scoreEntry = (IDictionary)scoresRaw[i];
                    IDictionary user = (IDictionary)scoreEntry["user"];
                    // Dictionary.Add throws on a repeated user id. The unboxing cast needs the
                    // score to come out of MiniJSON as an integer long.
                    scores.Add((string)user["id"], (long)scoreEntry["score"]);
                }
                _successCallback(scores);
                return;
            }
            _failureCallback();
        }
    }
}
