/*
 * Request for server-side user attributes. It adds a free-form payload dictionary, serialized as
 * "payload".
 */
using BrataRen.Framework.Core;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace BrataRen.Framework.Services.CRMService
{
    public class GetUserAttributesRESTRequest : GGRESTBaseRequest
    {

        [JsonProperty(PropertyName = "payload")]
        public Dictionary<string, object> Payload;
    }
}
