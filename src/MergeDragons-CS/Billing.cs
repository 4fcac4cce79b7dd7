/*
 * Wraps Unity IAP for the game's premium packs. Initialize builds a store configuration from the
 * loaded pack definitions and passes this object to UnityPurchasing, whose callbacks
 * (OnInitialized, OnInitializeFailed, ProcessPurchase, OnPurchaseFailed) drive everything after
 * that. State, the store controller and the extension provider are static, so every caller shares
 * one store session through Instance. A purchase runs TryMakePurchase, then the XAndro billing
 * flow callback, then InitiatePurchase, which checks the OFAC service before asking the controller
 * to buy. The store later calls ProcessPurchase, which grants content through postProcessPurchase
 * under a verification policy read from the settings context; failures at each stage send
 * analytics, clear any pending CRM offer and show a localized popup.
 */
using System;
using BrataRen.Framework.Context;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using I2.Loc;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Implements IStoreListener so the purchasing library can call back into it. The instance itself
/// holds no fields; all store state lives in the static members below.
/// </summary>
public class Billing : IStoreListener
{
    /// <summary>
    /// Shared listener created lazily by Initialize. TryMakePurchase and RestorePurchases are
    /// instance methods, so callers reach them through this field.
    /// </summary>
    public static Billing Instance;
    /// <summary>
    /// Assigned only in OnInitialized and null until then; RemoteStoreProducts, Initialized and the
    /// purchase path in TryMakePurchase and InitiatePurchase all read it.
    /// </summary>
    static IStoreController m_StoreController;
    static IExtensionProvider m_StoreExtensionProvider;
    /// <summary>
    /// Written here only by OnInitialized and OnInitializeFailed; TryMakePurchase refuses to buy
    /// while it is Error or NotPreparedYet.
    /// </summary>
    public static BillingStateID State;

    /// <summary>
    /// Returns null instead of throwing before the store is initialized, so callers have to check
    /// for null.
    /// </summary>
    public static ProductCollection RemoteStoreProducts
    {
        get
        {
            if (m_StoreController == null) { return null; }
            return m_StoreController.products;
        }
    }

    /// <summary>
    /// Reflects State only, while Initialized checks both store references; OnInitialized assigns
    /// both references before it sets State to Ready.
    /// </summary>
    public static bool Ready
    {
        get { return State == BillingStateID.Ready; }
    }

    public static bool Initialized
    {
        get { return m_StoreController != null && m_StoreExtensionProvider != null; }
    }

    /// <summary>
    /// Raised after UpdateWithRemoteStoreData has run, so subscribers read definitions that already
    /// carry the store's data.
    /// </summary>
    public static event Action OnReady;

    public static void Initialize()
    {
        // Repeated calls reuse the same instance. The guard in InitializeInstance only checks
        // Initialized, which stays false until OnInitialized runs.
        if (Instance == null) { Instance = new Billing(); }
        Instance.InitializeInstance();
    }

    void InitializeInstance()
    {
        if (Initialized) { return; }

        // Definitions have to be loaded before the loop, because every product registered with the
        // store comes from them.
        PremiumCurrencyPackDefinition.LoadDefinitions();
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        foreach (PremiumCurrencyPackDefinition def in PremiumCurrencyPackDefinition.Definitions)
        {
            ProductType productTypeIAP = ProductType.Consumable; // default to consumable
            // The definition's own ProductType always replaces the consumable default set on the
            // line above.
            productTypeIAP = def.ProductType;

            // Registers each pack under its UnityID with per-store IDs: Apple uses AppleProductID,
            // and both Google Play and Amazon use GooglePlayProductID.
            builder.AddProduct(def.UnityID, productTypeIAP,
            new IDs
            {
                { def.AppleProductID, AppleAppStore.Name },
                {def.GooglePlayProductID, GooglePlay.Name},
                {def.GooglePlayProductID, AmazonApps.Name}
            });
        }

        // Initialization is asynchronous. The outcome arrives later through OnInitialized or
        // OnInitializeFailed on Instance.
        UnityPurchasing.Initialize(Instance, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("Billing OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Only a complete pair of references makes billing Ready. A callback that delivers a
        // missing reference puts State into Error and reports it instead.
        if (m_StoreController != null && m_StoreExtensionProvider != null)
        {
            State = BillingStateID.Ready;

            // Runs before OnReady is raised so listeners see the refreshed definitions.
            PremiumCurrencyPackDefinition.UpdateWithRemoteStoreData();

            if (OnReady != null) { OnReady(); }
        }
        else
        {
            State = BillingStateID.Error;
            GuiManager.ErrorMessage("Error while initializing Billing.");
        }
    }


    /// <summary>
    /// Only logs and sets Error, with no popup. TryMakePurchase then shows the not-available dialog
    /// until a later OnInitialized changes State.
    /// </summary>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("BILLING ERROR - OnInitializeFailed with reason:" + error);
        State = BillingStateID.Error;
    }

    /// <summary>
    /// Entry point for buying a pack. Error and NotPreparedYet each show a popup, send a "fail"
    /// funnel event chosen by pack kind, and return. Otherwise the billing flow is launched. The
    /// kind checks form an if/else chain, so a pack with several flags is reported only under the
    /// first match; the alarm bonus check is separate and can add a second event.
    /// </summary>
    public void TryMakePurchase(PremiumCurrencyPackDefinition premiumPack)
    {
        if (State == BillingStateID.Error)
        {
            GuiManager.ErrorMessage("Billing could not be initialized. No purchases can be made this session. Try again soon!");
            // In the Error state the player gets both the error message and a localized modal.
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Purchase_Error, ScriptLocalization.Script.Dialog_Purcahase_NotAvailable_Body), PopupAdditionMode.STACK);

            if (premiumPack.IsPremiumLand)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land", "fail", premiumPack, "camp");
            }
            else if (premiumPack.IsPremiumLand2)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_2", "fail", premiumPack, "camp");
            }
            else if (premiumPack.IsStarterPack)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("starter_pack", "fail", premiumPack, "camp");

                // Starter packs read the fixed "starter_pack_bundle" timer, while timed bundles
                // read a timer keyed by the pack's lowercased UnityID.
                double starterPackRemainTime = GGServices.GetTimerService().GetTimer("starter_pack_bundle").RemainingTime;
                GGAnalyticsHelper.SendTimedBundleEvent("starter_pack", "purchase_fail", "starter_pack", starterPackRemainTime);
            }
            else if (premiumPack.IsTimedBundle)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("timedbundlechest", "fail", premiumPack, "camp");

                TimerData tdChest = GGServices.GetTimerService().GetTimer(premiumPack.UnityID.ToLower());
                GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "purchase_fail", premiumPack.UnityID, tdChest.RemainingTime);
            }
            else if (premiumPack.IsCRMOffer || premiumPack.IsCRMPremiumLandOffer)
            {
                // The pending CRM offer is reported with the fail event and then cleared, so a
                // later purchase is not attributed to it.
                MDCRMOffer offer = GGServices.GetCRMOfferService().GetPendingPurchaseOffer();
                GGAnalyticsHelper.SendCRMOfferEvent("fail", offer, null);
                GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "fail", premiumPack, (Game.GameState != GameStateID.WorldMap) ? "in_game" : "map");
            }
            else
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "fail", premiumPack, (Game.GameState != GameStateID.WorldMap) ? "in_game" : "map");
            }

            if (premiumPack.IsAlarmBonus)
            {
                GGAlarmClock alarmClock = GGAlarmClockManager.GetAlarmClockWithStoreId(premiumPack.UnityID);
                if (alarmClock != null)
                {
                    GGAnalyticsHelper.SendAlarmFunnelEvent("fail", alarmClock.id, alarmClock.attachedDrawnObjectGuid);
                }
            }

            return;
        }

        // Unlike the Error branch, this shows no error message, and CRM packs only clear the
        // pending offer without sending analytics.
        if (State == BillingStateID.NotPreparedYet)
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Purchase_Error, ScriptLocalization.Script.Dialog_Purcahase_NotInitialized_Body), PopupAdditionMode.STACK);

            if (premiumPack.IsPremiumLand)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land", "fail", premiumPack, "camp");
            }
            else if (premiumPack.IsPremiumLand2)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_2", "fail", premiumPack, "camp");
            }
            else if (premiumPack.IsStarterPack)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("starter_pack", "fail", premiumPack, "camp");

                double starterPackRemainTime = GGServices.GetTimerService().GetTimer("starter_pack_bundle").RemainingTime;
                GGAnalyticsHelper.SendTimedBundleEvent("starter_pack", "purchase_fail", "starter_pack", starterPackRemainTime);
            }
            else if (premiumPack.IsTimedBundle)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("timedbundlechest", "fail", premiumPack, "camp");

                TimerData tdChest = GGServices.GetTimerService().GetTimer(premiumPack.UnityID.ToLower());
                GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "purchase_fail", premiumPack.UnityID, tdChest.RemainingTime);
            }
            else if (premiumPack.IsCRMOffer || premiumPack.IsCRMPremiumLandOffer)
            {
                GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
            }
            else
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "fail", premiumPack, (Game.GameState != GameStateID.WorldMap) ? "in_game" : "map");
            }

            if (premiumPack.IsAlarmBonus)
            {
                GGAlarmClock alarmClock = GGAlarmClockManager.GetAlarmClockWithStoreId(premiumPack.UnityID);
                if (alarmClock != null)
                {
                    GGAnalyticsHelper.SendAlarmFunnelEvent("fail", alarmClock.id, alarmClock.attachedDrawnObjectGuid);
                }
            }

            return;
        }

        // An exception thrown while starting the flow lands in the catch below, which repeats the
        // failure analytics of the branches above.
        try
        {
            // The callback receives payID and looks it up in DefinitionMap. An unknown ID, or a
            // product the store does not offer as available, ends here with no popup and no
            // analytics.
            XAndro.instance.onLanuchBillingFlow(premiumPack.AppleProductID, premiumPack.UnityID, (payID) =>
            {
                PremiumCurrencyPackDefinition purchasedProduct = null;

                if (PremiumCurrencyPackDefinition.DefinitionMap.TryGetValue(payID, out purchasedProduct))
                {

                    // Relies on OnInitialized having set m_StoreController, which the State checks
                    // above stand for.
                    Product productToPurchase = m_StoreController.products.WithID(purchasedProduct.UnityID);

                    if (productToPurchase != null && productToPurchase.availableToPurchase)
                    {
                        InitiatePurchase(productToPurchase);
                    }
                }
            });
        }
        catch (Exception ex)
        {
            GuiManager.ErrorMessage(ex, "TryMakePurchase() failed in Billing.cs when trying to purchase pack: " + premiumPack.UnityID + "; " + ex.Message);

            if (premiumPack.IsPremiumLand)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land", "fail", premiumPack, "camp");
            }
            else if (premiumPack.IsPremiumLand2)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_2", "fail", premiumPack, "camp");
            }
            else if (premiumPack.IsStarterPack)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("starter_pack", "fail", premiumPack, "camp");

                // In this path the starter pack timer is looked up by the pack's lowercased
                // UnityID, and the timed event is skipped when no timer is found.
                TimerData starterPackTd = GGServices.GetTimerService().GetTimer(premiumPack.UnityID.ToLower());

                if (starterPackTd != null)
                {
                    GGAnalyticsHelper.SendTimedBundleEvent("starter_pack", "purchase_fail", "starter_pack", starterPackTd.RemainingTime);
                }
            }
            else if (premiumPack.IsTimedBundle)
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("timedbundlechest", "fail", premiumPack, "camp");

                TimerData tdChest = GGServices.GetTimerService().GetTimer(premiumPack.UnityID.ToLower());

                if (tdChest != null)
                {
                    GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "purchase_fail", premiumPack.UnityID, tdChest.RemainingTime);
                }
            }
            else if (premiumPack.IsCRMOffer || premiumPack.IsCRMPremiumLandOffer)
            {
                GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
            }
            else
            {
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "fail", premiumPack, (Game.GameState != GameStateID.WorldMap) ? "in_game" : "map");
            }

            if (premiumPack.IsAlarmBonus)
            {
                GGAlarmClock alarmClock = GGAlarmClockManager.GetAlarmClockWithStoreId(premiumPack.UnityID);
                if (alarmClock != null)
                {
                    GGAnalyticsHelper.SendAlarmFunnelEvent("fail", alarmClock.id, alarmClock.attachedDrawnObjectGuid);
                }
            }
        }
    }

    /// <summary>
    /// Asks the OFAC service for the client's status, and only "enabled" leads to a store purchase.
    /// "blocked" and "error" both show the incomplete-purchase popup and clear a pending CRM offer,
    /// while any other status string does nothing. The second lambda treats a failed status request
    /// like "error".
    /// </summary>
    void InitiatePurchase(Product product)
    {
        // OFAC. Make sure they aren't in a restricted country.
        BrataRen.MergeDragons.GGServices.GetOFACService().CheckStatusForClient(
            (string state) =>
            {
                if (state == "enabled")
                {
                    GGAnalyticsHelper.SendOfacEvent("iap_ok");

                    // This method enables the store to asychonously intiate a purchase. 
                    // We do not need to call VerifyPurchase here because it is automatically handled via the ProcessPurchase() method.
                    Debug.Log("[Billing] OFAC passed. Initiating purchase of product asynchronously: " + product.definition.id);
                    // The result of this purchase comes back later through ProcessPurchase or
                    // OnPurchaseFailed, not through this lambda.
                    m_StoreController.InitiatePurchase(product);
                }
                else if (state == "blocked")
                {
                    GGAnalyticsHelper.SendOfacEvent("iap_banned");
                    Debug.Log("[Billing] OFAC blocked");
                    // A missing definition skips only the CRM cleanup; the popup below is still
                    // shown.
                    PremiumCurrencyPackDefinition def = GetProductDefinition(product);
                    if (def != null)
                    {
                        // Clear pending fiat offer if sanctioned.
                        ClearPendingCrmOfferIfAny(def);
                    }
                    PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title, ScriptLocalization.Script.Dialog_Purcahse_ErrorUnknown_Body, ScriptLocalization.Script.Button_Okay), PopupAdditionMode.STACK);
                }
                else if (state == "error")
                {
                    GGAnalyticsHelper.SendOfacEvent("request_failed");

                    Debug.Log("[Billing] OFAC error");
                    PremiumCurrencyPackDefinition def = GetProductDefinition(product);
                    if (def != null)
                    {
                        ClearPendingCrmOfferIfAny(def);
                    }
                    PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title, ScriptLocalization.Script.Dialog_Purcahse_ErrorUnknown_Body, ScriptLocalization.Script.Button_Okay), PopupAdditionMode.STACK);
                }
            },
            () =>
            {
                GGAnalyticsHelper.SendOfacEvent("request_failed");

                Debug.Log("[Billing] OFAC error");
                PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title, ScriptLocalization.Script.Dialog_Purcahse_ErrorUnknown_Body, ScriptLocalization.Script.Button_Okay), PopupAdditionMode.STACK);
                PremiumCurrencyPackDefinition def1 = GetProductDefinition(product);
                if (def1 != null)
                {
                    ClearPendingCrmOfferIfAny(def1);
                }
            }
        );
    }

    /// <summary>
    /// Returns null when the product id has no definition, because TryGetValue leaves def at its
    /// default; callers check for that.
    /// </summary>
    PremiumCurrencyPackDefinition GetProductDefinition(Product product)
    {
        PremiumCurrencyPackDefinition def;

        PremiumCurrencyPackDefinition.DefinitionMap.TryGetValue(product.definition.id, out def);

        return def;
    }

    /// <summary>
    /// Only the two CRM kinds touch the offer service; other packs are left as they are.
    /// </summary>
    void ClearPendingCrmOfferIfAny(PremiumCurrencyPackDefinition def)
    {
        // Clear pending fiat offer if sanctioned.
        if (def.IsCRMOffer || def.IsCRMPremiumLandOffer)
        {
            GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
        }
    }

    /// <summary>
    /// Store callback for a completed transaction. Policy 0 grants content without verification.
    /// Policy 1 grants it only through the verifier's success callback, and a failure is routed to
    /// OnPurchaseFailed. Policy 2, and any other value, starts verification with the async
    /// callbacks and grants the content at once, so the verifier only records revenue, spend or a
    /// failure flag afterwards.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // The unboxing cast requires the stored value to be a boxed int; any other type throws
        // InvalidCastException, and null throws NullReferenceException.
        int iapVerificationPolicy = (int) Context.GetInstance().GetData("mdsettingsctx", "sttg/iapvpolicy");
        Debug.LogFormat(">>>>>> ProcessPurchase policy:{0}", iapVerificationPolicy);

        switch (iapVerificationPolicy)
        {
            case 0:
                onVerifyPurchaseSuccessSync(string.Empty, args);
                break;

            case 1:
                verifyPurchase(args, onVerifyPurchaseSuccessSync, onVerifyPurchaseFailedSync);
                break;

            case 2:
                verifyPurchase(args, onVerifyPurchaseSuccessAsync, onVerifyPurchaseFailedAsync);
                // The grant follows straight after verification is started, so under this policy
                // the content does not wait for the verification outcome.
                onVerifyPurchaseSuccessSync(string.Empty, args);
                break;

            default:
                verifyPurchase(args, onVerifyPurchaseSuccessAsync, onVerifyPurchaseFailedAsync);
                onVerifyPurchaseSuccessSync(string.Empty, args);
                break;
        }

        // Complete is returned on every path; the bool from verifyPurchase is not consulted.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// Grants the content, then sends revenue only under policies 0 and 1. Under any other policy
    /// revenue comes from onVerifyPurchaseSuccessAsync, so each policy reports revenue from one
    /// place. For example, policy 2 grants here with no revenue event and sends revenue only if the
    /// async verification succeeds.
    /// </summary>
    public void onVerifyPurchaseSuccessSync(string i_reason, PurchaseEventArgs i_args)
    {
        Debug.Log(">>>>>> onVerifyPurchaseSuccessSync");

        postProcessPurchase(i_args);

        string productId = i_args.purchasedProduct.definition.id;
        // The indexer throws for an unknown id; postProcessPurchase has already logged that case
        // and returned without granting anything.
        PremiumCurrencyPackDefinition def = PremiumCurrencyPackDefinition.DefinitionMap[productId];

        // The policy is read again here instead of being passed in, so it decides from the current
        // settings value.
        int iapVerificationPolicy = (int)BrataRen.Framework.Context.Context.GetInstance().GetData("mdsettingsctx", "sttg/iapvpolicy");

        if (iapVerificationPolicy == 0 ||
            iapVerificationPolicy == 1)
        {
            GGAnalyticsHelper.SendRevenueEvent(def, i_args.purchasedProduct);
        }
    }

    /// <summary>
    /// Under policy 1 a failed verification reaches the failure path as ProductUnavailable, so the
    /// player sees the unavailable popup and no content is granted.
    /// </summary>
    public void onVerifyPurchaseFailedSync(string i_reason, PurchaseEventArgs i_args)
    {
        InnerMetrics.HasEverFailedIapVerification = true;
        OnPurchaseFailed(i_args.purchasedProduct, PurchaseFailureReason.ProductUnavailable);
    }

    /// <summary>
    /// Passed to the verifier only for policy 2 and above; the content was already granted in
    /// ProcessPurchase, so this records revenue and verified spend and saves the metrics.
    /// </summary>
    public void onVerifyPurchaseSuccessAsync(string i_reason, PurchaseEventArgs i_args)
    {
        string productId = i_args.purchasedProduct.definition.id;
        PremiumCurrencyPackDefinition def = PremiumCurrencyPackDefinition.DefinitionMap[productId];

        int iapVerificationPolicy = (int)BrataRen.Framework.Context.Context.GetInstance().GetData("mdsettingsctx", "sttg/iapvpolicy");

        if (iapVerificationPolicy != 0 &&
            iapVerificationPolicy != 1)
        {
            GGAnalyticsHelper.SendRevenueEvent(def, i_args.purchasedProduct);
        }

        // Cost is converted to cents, so a Cost of 4.99 adds 499. Convert.ToInt32 rounds to the
        // nearest integer, so a product of 498.99997 still adds 499.
        InnerMetrics.DollarsSpentVerified += System.Convert.ToInt32(def.Cost * 100);
        
        GGSaveLoad.SaveMetrics(InnerMetrics.GetSaveDataObject());
    }

    /// <summary>
    /// Only sets the flag; content granted earlier in ProcessPurchase stays with the player.
    /// </summary>
    public void onVerifyPurchaseFailedAsync(string i_reason, PurchaseEventArgs i_args)
    {
        InnerMetrics.HasEverFailedIapVerification = true;
    }

    /// <summary>
    /// Applies a purchase by pack kind. First a shop-history record is written for timed bundles
    /// and for packs that are not land or starter packs. Then one if/else branch grants the content
    /// and sends a "success" funnel event with the transaction ID. After that every known pack
    /// updates purchase metrics, tracks, plays a sound and saves. An unknown id logs an error and
    /// grants nothing.
    /// </summary>
    void postProcessPurchase(PurchaseEventArgs args)
    {
        Product product = args.purchasedProduct;
        string productId = product.definition.id;
        Debug.LogFormat(">>>>>> postProcessPurchase args: definitionId: {0}", productId);

        PremiumCurrencyPackDefinition def = GetProductDefinition(product);
        if (def == null)
        {
            GuiManager.ErrorMessage("THIS SHOULD NEVER HAPPEN: Could not find purchasable item definition with ID: " + productId);
            return;
        }

        // This chain only records shop history. Premium lands and starter packs are left out of
        // HardCoinPurchaseMade, but subscriptions, CRM and other kinds still go through it.
        if (def.IsTimedBundle)
        {
            ShopSaveManager.PurchasedTimedBundleChest(def.SaveID);
        }
        else if (!(def.IsPremiumLand || def.IsPremiumLand2 || def.IsPremiumLand3 || def.IsStarterPack))
        {
            ShopSaveManager.HardCoinPurchaseMade(def);
        }

        // Award Premium Currency.
        if (def.IsSubscription)
        {
            // Subscription is tested first, so a subscription pack that also carries another flag
            // is handled only as a subscription.
            DailyPass.NewDailyPassPurchased(def);

            // BonusItem support with subscription pack
            DropBonusItemsFromGemPack(def);
            
            GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", def, (Game.GameState != GameStateID.WorldMap) ? "in_game" : "map", args.purchasedProduct?.transactionID);
        }
        else if (def.IsPremiumLand)
        {
            ShopSaveManager.DidPurchasePremiumLand = true;
            GoalManager.GetPremiumLandGoal()?.ForceComplete();

            // UI completion runs only when the InLevel_UIEventHandler singleton exists; the save
            // flag and the goal update happen either way.
            if (Singleton<InLevel_UIEventHandler>.Exists) { Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase(); }

            GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land", "success", def, "camp", args.purchasedProduct?.transactionID);
        }
        else if (def.IsPremiumLand2)
        {
            ShopSaveManager.DidPurchasePremiumLand2 = true;
            GoalManager.GetPremiumLandGoal2()?.ForceComplete();

            if (Singleton<InLevel_UIEventHandler>.Exists) { Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase2(); }

            GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_2", "success", def, "camp", args.purchasedProduct?.transactionID);
        }
        else if (def.IsPremiumLand3)
        {
            ShopSaveManager.DidPurchasePremiumLand3 = true;
            GoalManager.GetPremiumLandGoal3()?.ForceComplete();

            if (Singleton<InLevel_UIEventHandler>.Exists) { Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase3(); }

            GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_3", "success", def, "camp", args.purchasedProduct?.transactionID);
        }
        else if (def.IsStarterPack)
        {
            ShopSaveManager.DidPurchaseStarterPack = true;

            GGAnalyticsHelper.SendStoreFunnelIAPEvent("starter_pack", "success", def, "camp", args.purchasedProduct?.transactionID);

            // The timer is read before StopBundleTimer, so the event carries the time left at the
            // moment of purchase.
            double starterPackRemainTime = GGServices.GetTimerService().GetTimer("starter_pack_bundle").RemainingTime;
            GGAnalyticsHelper.SendTimedBundleEvent("starter_pack", "purchase_success", "starter_pack", starterPackRemainTime);
            GGServices.GetBundleService().StopBundleTimer("starter_pack_bundle");

            //remove locked camp progress bar
            if (DrawnObject.CategoryObjects.ContainsKey(CategoryID.StarterBundle_1))
            {
                // Unlocks every object in the StarterBundle_1 category and removes its progress
                // bar.
                foreach (DrawnObject dobj in DrawnObject.CategoryObjects[CategoryID.StarterBundle_1])
                {
                    dobj.TryRemoveLock(true);
                    dobj.DetachProgressBar();
                }
            }
        }
        else if (def.IsBabyDragonPack2)
        {
            // Awarding goes through whichever UI handler singleton exists; when both exist, each
            // awards the contents and each sends its own success event.
            if (Singleton<InLevel_UIEventHandler>.Exists)
            {
                Singleton<InLevel_UIEventHandler>.Instance.ModalTimedBundle.AwardBundleContents();
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", def, "camp", args.purchasedProduct?.transactionID);
            }

            if (Singleton<WorldMap_UIEventHandler>.Exists)
            {
                Singleton<WorldMap_UIEventHandler>.Instance.ModalTimedBundle.AwardBundleContents();
                GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", def, "map", args.purchasedProduct?.transactionID);
            }
        }
        else if (def.IsTimedBundle)
        {
            // The timer lookup uses the lowercased UnityID, while StopBundleTimer and the chest
            // match below use SaveID.
            TimerData tdChest = GGServices.GetTimerService().GetTimer(def.UnityID.ToLower());
            GGServices.GetDB().SetInt(def.UnityID.ToLower(), 2, false);
            GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "purchase_success", def.UnityID, tdChest.RemainingTime);

            // Stop the timer
            GGServices.GetBundleService().StopBundleTimer(def.SaveID);

            if (DrawnObject.CategoryObjects.ContainsKey(CategoryID.TreasureChests))
            {
                foreach (DrawnObject dobj in DrawnObject.CategoryObjects[CategoryID.TreasureChests])
                {
                    // Only chests whose lowercased prefab name equals SaveID are unlocked. SaveID
                    // is compared unchanged, so it matches only if it is lowercase.
                    if (dobj.Definition.PrefabName.ToLower().Equals(def.SaveID))
                    {
                        dobj.TryRemoveLock(true);
                        dobj.DetachProgressBar();
                    }
                }
            }
        }
        else if (def.IsAlarmBonus)
        {
            GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", def, "camp", args.purchasedProduct?.transactionID);
            GGAlarmClockManager.OnPurchaseAlarm(def.UnityID);
        }
        else if (def.IsEventOffer)
        {
            // The location is "event" outside a home area and "camp" inside one.
            GGAnalyticsHelper.SendStoreFunnelIAPEvent("event_offer", "success", def, !Game.InAHomeArea ? "event" : "camp", args.purchasedProduct?.transactionID);
            GGTimedEventOfferManager.OnPurchaseEventOffer(GGEventManager.GetCurrentEvent());
        }
        else if (def.IsCRMOffer)
        {
            // Gems and bonus items are credited even when no pending offer is found; the offer
            // bookkeeping runs only for a pending offer.
            Currencies.Credit(CurrencyID.Premium, def.NumberOfGems, EnumEconEarnType.IAP, null, def, args.purchasedProduct, null);
            DropBonusItemsFromGemPack(def);
            MDCRMOffer offer = GGServices.GetCRMOfferService().GetPendingPurchaseOffer();
            if (offer != null)
            {
                CRMOfferManager.Instance.OnPurchaseCRMOffer(offer);
                GGAnalyticsHelper.SendCRMOfferEvent("success", offer, args.purchasedProduct?.transactionID);

                // On Purchase CRM Offer, expire and then remove that offer only. No locks to be removed here.
                GGServices.GetCRMOfferService().ExpireOffer(offer.Id);
                GGServices.GetCRMOfferService().OnOfferPurchased(offer.Id);
            }
            // Cleared on every CRM path, so the next purchase starts without a pending offer.
            GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
        }
        else if (def.IsCRMPremiumLandOffer)
        {
            // The offer is granted through CRMOfferManager by UnityID, and no gems are credited
            // here.
            CRMOfferManager.Instance.OnPurchasePremiumLandOffer(def.UnityID);
            MDCRMOffer offer = GGServices.GetCRMOfferService().GetPendingPurchaseOffer();
            if (offer != null)
            {
                GGAnalyticsHelper.SendCRMOfferEvent("success", offer, args.purchasedProduct?.transactionID);

                // On Purchase CRM Offer, expire and then remove that offer only. No locks to be removed here.
                GGServices.GetCRMOfferService().ExpireOffer(offer.Id);
                GGServices.GetCRMOfferService().OnOfferPurchased(offer.Id);
            }
            GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
        }
        else
        {
            // Plain gem packs: credits NumberOfGems as premium currency and shows the bought-gems
            // popup.
            Currencies.Credit(CurrencyID.Premium, def.NumberOfGems, EnumEconEarnType.IAP, null, def, args.purchasedProduct, null);
            //World maps must save player data directly, as the caches are not active
            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());

            GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", def, (Game.GameState != GameStateID.WorldMap) ? "in_game" : "map", args.purchasedProduct?.transactionID);

            // GemsPurchased counts gems, whereas NumPurchasesMade below counts purchases.
            InnerMetrics.GemsPurchased += def.NumberOfGems;
            PopupManager.Show(new BoughtGemsPopupDefinition(def), PopupAdditionMode.STACK);

            // BonusItem support in regular gem packs
            DropBonusItemsFromGemPack(def);
        }

        // Update number of total purchases made ever
        InnerMetrics.NumPurchasesMade++;
        Debug.Log(">>>>>> changing MostRecentSpend");
        InnerMetrics.MostRecentSpend = TimeStamp.Current;

        // ADJUST TRACK PURCHASE EVENT
        AdjustEvents.OnPurchase();

        // NumPurchasesMade is incremented before this call, so a player's first purchase is
        // tracked as 1.
        Track.PurchaseGems(def, InnerMetrics.NumPurchasesMade, def.NumberOfGems);

        // play sound
        if (Singleton<AudioManager>.Exists) { Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_PremiumPurchased, 1.0f); }

        // Saving last writes the metric changes made above together with the granted content.
        GGSaveLoad.SaveEssentials();
    }

    /// <summary>
    /// Drops a pack's bonus items only when PREMIUM_SHOP_2_STATE is 1 and the pack lists at least
    /// one item. In a home level each item is spawned Amount times in a free cell near the world
    /// point under the screen center. Elsewhere every copy is queued for later. For example, items
    /// A×2 and B×1 produce A, A, B in that order.
    /// </summary>
    void DropBonusItemsFromGemPack(PremiumCurrencyPackDefinition def)
    {
        if (MergeDragonsAppConfig.PREMIUM_SHOP_2_STATE == 1 && def.BundleItems != null && def.BundleItems.Count > 0)
        {
            if (Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.IsHomeLevel())
            {
                // Bonus Items will be dropped on current Camp.
                Vector3 screenCenter = GuiManager.GetScreenCenterInScreenSpace();
                // Converts the screen center to a world point so spawned items appear near the
                // middle of the view.
                Vector3 worldPoint = CameraManager.Camera.ScreenToWorldPoint(screenCenter);

                DrawnObject bonusItemObj = null;
                for (int i = 0; i < def.BundleItems.Count; i++)
                {
                    for (int j = 0 ; j < def.BundleItems[i].Amount; j++)
                    {
                        bonusItemObj = DrawnObject.CreateInFreeCell(def.BundleItems[i].BundleItemID, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true, true, true, worldPoint, 0.5f, false);
                        FloatingText.CreateInfoText("+" + bonusItemObj.Definition.Name + "!", InfoTextColorID.Green, bonusItemObj, TextAppearLocationID.Right);
                    }
                }

                // bonusItemObj holds the last object spawned, so in the example above the camera
                // follows B.
                CameraManager.Instance.SetFollowTarget(bonusItemObj, true);
                CameraManager.Instance.SetCameraCenterOffset(0, 0, 0, 0);
            }
            else
            {
                // Bonus items will be stored to be dropped on next Home camp visit.
                for (int i = 0; i < def.BundleItems.Count; i++)
                {
                    for (int j = 0; j < def.BundleItems[i].Amount; j++)
                    {
                        // Adds one entry per copy, so an Amount of 3 queues the same item ID three
                        // times.
                        SaveLoad.AddItemToSavedBringHomeRewards(def.BundleItems[i].BundleItemID);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Forwards to GGIAPStoreHelper; ProcessPurchase ignores the returned bool and relies on the
    /// callbacks.
    /// </summary>
    bool verifyPurchase(PurchaseEventArgs i_args, Action<string, PurchaseEventArgs> i_onSuccess, Action<string, PurchaseEventArgs> i_onFail)
    {
        return GGIAPStoreHelper.VerifyPurchase(i_args, i_onSuccess, i_onFail);
    }

    /// <summary>
    /// Called by the store and by onVerifyPurchaseFailedSync. For a known product it reports an
    /// alarm failure or clears a pending CRM offer, then picks a localized popup by reason and
    /// finally logs and tracks the failure. DuplicateTransaction on Android shows no popup and
    /// tries a restore instead; on other platforms it falls through to the generic popup.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // clear pending sku. 
        if (PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey(product.definition.id))
        {
            PremiumCurrencyPackDefinition def1 = PremiumCurrencyPackDefinition.DefinitionMap[product.definition.id];
            if (def1.IsAlarmBonus)
            {
                GGAlarmClock alarmClock = GGAlarmClockManager.GetAlarmClockWithStoreId(def1.UnityID);
                if (alarmClock != null)
                {
                    GGAnalyticsHelper.SendAlarmFunnelEvent("fail", alarmClock.id, alarmClock.attachedDrawnObjectGuid);
                }
            }
            else if (def1.IsCRMOffer || def1.IsCRMPremiumLandOffer)
            {
                GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
            }
        }

        string buttonText0 = ScriptLocalization.Script.Button_Okay;

        if (failureReason == PurchaseFailureReason.ExistingPurchasePending)
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title, ScriptLocalization.Script.Dialog_Purcahse_StillPending_Body, buttonText0), PopupAdditionMode.STACK);
        }
        else if (failureReason == PurchaseFailureReason.PaymentDeclined)
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Purcahase_Declined_Title, ScriptLocalization.Script.Dialog_Purcahse_Declined_Body, buttonText0), PopupAdditionMode.STACK);
        }
        else if (failureReason == PurchaseFailureReason.ProductUnavailable)
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Purcahase_Unavailable_Title, ScriptLocalization.Script.Dialog_Purcahse_Unavailable_Body, buttonText0), PopupAdditionMode.STACK);
        }
        else if (failureReason == PurchaseFailureReason.PurchasingUnavailable)
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title, ScriptLocalization.Script.Dialog_Purcahse_BillingNotReady_Body, buttonText0), PopupAdditionMode.STACK);
        }
        else if (failureReason == PurchaseFailureReason.UserCancelled)
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Purcahase_Cancelled_Title, ScriptLocalization.Script.Dialog_Purcahse_UserCancelled_Body, buttonText0), PopupAdditionMode.STACK);
        }
        else if (failureReason == PurchaseFailureReason.DuplicateTransaction && Application.platform == RuntimePlatform.Android)
        {
            AttemptToRestorePurchase(product);
        }
        else
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title, ScriptLocalization.Script.Dialog_Purcahse_ErrorUnknown_Body, buttonText0), PopupAdditionMode.STACK);
        }

        // Logs storeSpecificId, the store's own ID, rather than the UnityID used as definition.id.
        GuiManager.ErrorMessage(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
        Track.PurchaseGems_Failed(failureReason.ToString());
    }

    /// <summary>
    /// Re-applies only the three premium land kinds and the CRM premium land offer, sending
    /// "restore" events. Any other kind gets the generic error popup, so currency packs are not
    /// credited again. The platform check repeats the caller's condition, so this also stays
    /// Android-only when called from elsewhere.
    /// </summary>
    void AttemptToRestorePurchase(Product product)
    {
        if (Application.platform != RuntimePlatform.Android) { return; }

        string productId = product.definition.id;

        // No definition found for this item
        if (!PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey(productId))
        {
            GuiManager.ErrorMessage("THIS SHOULD NEVER HAPPEN: Could not find purchasable item definition with ID: " + productId);
            return;
        }

        PremiumCurrencyPackDefinition def = PremiumCurrencyPackDefinition.DefinitionMap[productId];

        if (def.IsPremiumLand)
        {
            ShopSaveManager.DidPurchasePremiumLand = true;
            GoalManager.GetPremiumLandGoal()?.ForceComplete();

            if (Singleton<InLevel_UIEventHandler>.Exists) { Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase(); }

            GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land", "restore", def, "camp", product?.transactionID);
        }
        else if (def.IsPremiumLand2)
        {
            ShopSaveManager.DidPurchasePremiumLand2 = true;
            GoalManager.GetPremiumLandGoal2()?.ForceComplete();

            if (Singleton<InLevel_UIEventHandler>.Exists) { Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase2(); }

            GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_2", "restore", def, "camp", product?.transactionID);
        }
        else if (def.IsPremiumLand3)
        {
            ShopSaveManager.DidPurchasePremiumLand3 = true;
            GoalManager.GetPremiumLandGoal3()?.ForceComplete();

            if (Singleton<InLevel_UIEventHandler>.Exists) { Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase3(); }

            GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_3", "restore", def, "camp", product?.transactionID);
        }
        else if (def.IsCRMPremiumLandOffer)
        {
            CRMOfferManager.Instance.OnPurchasePremiumLandOffer(def.UnityID);
            GGAnalyticsHelper.SendStoreFunnelIAPEvent("crm_premium_land_bundle", "restore", def, (Game.GameState != GameStateID.WorldMap) ? "in_game" : "map", product?.transactionID);
        }
        else
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title, ScriptLocalization.Script.Dialog_Purcahse_ErrorUnknown_Body, ScriptLocalization.Script.Button_Okay), PopupAdditionMode.STACK);
        }
    }

    /// <summary>
    /// Works only on iPhone and macOS players. When billing is not initialized, or on any other
    /// platform, it returns without calling completion, so callers should not wait on it there.
    /// </summary>
    public void RestorePurchases(Action<bool> completion)
    {
        if (!Initialized)
        {
            GuiManager.ErrorMessage("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // IOS Only
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                // completion may be null; the restored products themselves arrive through
                // ProcessPurchase.
                if (completion != null) { completion(result); }
            });
        }
        else
        {
            Debug.Log("RestorePurchases not supported on this platform. Current = " + Application.platform);
        }
    }

    void SendPurchaseInfoToChartboost(PurchaseEventArgs args, PremiumCurrencyPackDefinition def)
    {
        if (args == null || def == null) { return; }

        // For each different AppStore:
        if (Track.Disabled) { return; }

        string receipt = string.Empty;

        // Applestore:
        if (args.purchasedProduct?.transactionID != null) { receipt = args.purchasedProduct?.transactionID; }
    }
}
