namespace BrataRen.Framework.Services.CRMService
{
    /// <summary>
    /// Game-side handler of a redeemed promo code for one product type (registered in ctx/crmservice redeemcodeimpl).
    /// </summary>
    public interface ICRMServiceRedeemCodeImpl
    {
        string GetProductType();

        /// <returns>true when the code's product was credited</returns>
        bool CompleteRedeem(RedeemedCodeData i_redeemedCodeData);
    }
}
