using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram.RestApi
{
    /// <summary>
    /// Instogram: the player has seen the notice of this incident.
    /// </summary>
    public class UserInformedRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "incidentTag")]
        public string IncidentTag;

        public override bool Validate() => base.Validate();
    }
}
