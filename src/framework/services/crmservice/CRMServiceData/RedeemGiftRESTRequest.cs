/*
 * Gift redemption request that carries only the base request fields.
 */
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.CRMService
{
    public class RedeemGiftRESTRequest : GGRESTBaseRequest
    {
       
    }
}
