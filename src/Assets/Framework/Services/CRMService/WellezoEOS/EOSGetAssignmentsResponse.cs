using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS.Response
{
    /// <summary>
    /// Answer of the EOS "get assignments" call: one assignment per experiment asked for.
    /// </summary>
    public class EOSGetAssignmentsResponse
    {
        [JsonProperty(PropertyName = "data")]
        public List<Assignment> Data = new List<Assignment>();

        public class Assignment
        {
            [JsonProperty(PropertyName = "experiment")]
            public string Experiment;

            /// <summary>Variant the user is in ("holdout" and "control" mean no content).</summary>
            [JsonProperty(PropertyName = "variant")]
            public string Variant;

            [JsonProperty(PropertyName = "variables")]
            public AssignmentVariables Variables;

            [JsonProperty(PropertyName = "error")]
            public AssignmentError Error;
        }

        public class AssignmentVariables
        {
            /// <summary>The variant's content (an event key or the event's JSON).</summary>
            [JsonProperty(PropertyName = "data")]
            public string Data;
        }

        public class AssignmentError
        {
            [JsonProperty(PropertyName = "code")]
            public string Code;

            [JsonProperty(PropertyName = "message")]
            public string Message;
        }
    }
}
