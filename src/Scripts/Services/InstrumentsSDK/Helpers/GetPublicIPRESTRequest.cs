/*
 * Request with no fields of its own; everything serialized comes from its base class.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.InstrumentsSDK
{
    public class GetPublicIPRESTRequest : BrataRen.Framework.Core.GGRESTBaseRequest
    {
        public GetPublicIPRESTRequest()
        {
            
        }
    }
}
