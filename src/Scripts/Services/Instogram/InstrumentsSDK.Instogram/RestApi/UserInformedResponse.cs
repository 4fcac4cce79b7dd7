using System.Text;
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram.RestApi
{
    /// <summary>
    /// Answer of the user-informed call.
    /// </summary>
    public class UserInformedResponse : GGRESTBaseResponse
    {
        public override string CreateValidationString(string i_sharedS)
        {
            return new StringBuilder().Append(ResponseTimestamp).Append("-").Append(i_sharedS).ToString();
        }
    }
}
