/*
 * Registers the CRM service context and checks that the entries the CRM code depends on are
 * present. Init creates "ctx/crmservice" with a default SDKVersion. Validate then checks that
 * SDKVersion, the shared validation value in "ctx/common" (read by the API adapter to check
 * response headers) and the "redeemcodeimpl" map exist. Validate keeps checking after a failure,
 * so one reason string can list several missing entries.
 */
using BrataRen.Framework.Context;
using BrataRen.Framework.Core;
using System;
using System.Collections.Generic;
using System.Text;

namespace BrataRen.Framework.Services.CRMService
{
    public class CRMServiceContextDef : ISubContextDef
    {
        #region ISubContextDef Implementation
        public void Init()
        {
            ContextBuilder.Create()
                //CRM SERVICE CONTEXT DEF
                .BeginContext("ctx/crmservice")
                .PutData("SDKVersion", "1.1.1", false)
                .EndContext();
        }

        /// <summary>
        /// Returns false with i_reason describing every missing entry. On success i_reason stays
        /// null.
        /// </summary>
        public bool Validate(out String i_reason)
        {
            UnityEngine.Debug.Log("===================================================================== 001");
            bool status = true;
            StringBuilder sb = new StringBuilder();
            i_reason = null;

            Context.Context context = Context.Context.GetInstance();
            if (!context.HasContext("ctx/crmservice"))
            {
                status = false;
                sb.Append("Context ").Append("ctx/crmservice").Append("is missing.");
            }
            else
            {
                sb.Append("Problem on context parameters : [").Append("ctx/crmservice").Append("]: ");
                if (!context.ContainsData("ctx/crmservice", "SDKVersion")
               || context.GetData("ctx/crmservice", "SDKVersion") == null
               || String.IsNullOrEmpty((string)context.GetData("ctx/crmservice", "SDKVersion")))
                {
                    status = false;
                    sb.Append("[Missing:").Append("SDKVersion").Append("],");
                }

                
                // The adapter reads this same entry in its constructor. An empty value here would
                // make every response validation string end without a shared part.
                if (!context.ContainsData("ctx/common", "shared_s")
               || context.GetData("ctx/common", "shared_s") == null
               || String.IsNullOrEmpty((string)context.GetData("ctx/common", "shared_s")))
                {
                    status = false;
                    sb.Append("[Missing:").Append("shared_s").Append("],");
                }

                // Must be exactly a Dictionary<String, ICRMServiceRedeemCodeImpl>, because
                // CRMService reads it with an "as" cast to that type and looks up implementations
                // by product.
                if (!context.ContainsData("ctx/crmservice", "redeemcodeimpl")
               || context.GetData("ctx/crmservice", "redeemcodeimpl") == null
               || context.GetData("ctx/crmservice", "redeemcodeimpl") == null
               || !(context.GetData("ctx/crmservice", "redeemcodeimpl") is Dictionary<String, ICRMServiceRedeemCodeImpl>))
                {
                    status = false;
                    sb.Append("[Missing:").Append("redeemcodeimpl").Append("],");
                }
            }

            // The buffer is non-empty even when every check passes, so the reason is filled in
            // only on failure.
            if (!status && sb.Length > 0)
            {
                i_reason = sb.ToString();
            }

            return status;
        }
        #endregion
    }
}
