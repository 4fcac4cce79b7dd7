using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram.RestApi
{
    /// <summary>
    /// Instogram: ask the player's own moderation state.
    /// </summary>
    public class UserStateRequest : GGRESTBaseRequest
    {
        public override bool Validate() => base.Validate();
    }
}
