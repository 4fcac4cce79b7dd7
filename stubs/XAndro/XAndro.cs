// Stand-in for XAndro, the Android store SDK through which Billing starts a purchase (XAndro.instance
// .onLanuchBillingFlow). No store app is opened: the flow is logged and hands the pay id straight back, so that
// Billing goes on to IStoreController.InitiatePurchase, where the Unity IAP stand-in decides paid or unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class XAndro
{
    public static readonly XAndro instance = new XAndro();

    public void onLanuchBillingFlow(string productId, string payId, Action<string> onFlowDone)
    {
        Debug.Log("[XAndro stand-in] billing flow for " + productId + " (" + payId + ")");
        if (onFlowDone != null) onFlowDone(payId);
    }
}
