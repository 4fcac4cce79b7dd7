using System;
using System.Collections.Generic;
using System.Globalization;
using BrataRen.MergeDragons;
using UnityEngine;
using UnityEngine.Purchasing;

// A product of the store (gem packs, the daily pass, starter pack, premium lands, timed bundles, CRM and event offers,
// alarm bonuses), from the sheet "_Data_Premium Currency Packs". Columns: Unity ID (the store product id), Apple
// Product ID, Google Play Product ID, Save ID, Kind (CurrencyPack, Subscription, StarterPack, PremiumLand,
// PremiumLand2, PremiumLand3, TimedBundle, CRMOffer, CRMPremiumLandOffer, EventOffer, AlarmBonus, BabyDragonPack2),
// Cost (US dollars), Gems, Subscription Days, Key - Name, Icon Prefab, Value Stamp, Key - Sizzle Text,
// Particles On Got Gems, Limit To One?, Bundle Items ("ItemID:Amount, ..."). Prices shown are the store's localized
// ones once Billing is ready, else the dollar cost.
public class PremiumCurrencyPackDefinition
{
    public const string k_DataResourceFileName = "_Data_Premium Currency Packs";

    public static List<PremiumCurrencyPackDefinition> Definitions = new List<PremiumCurrencyPackDefinition>();
    public static Dictionary<string, PremiumCurrencyPackDefinition> DefinitionMap = new Dictionary<string, PremiumCurrencyPackDefinition>();

    public string UnityID = string.Empty;
    public string AppleProductID = string.Empty;
    public string GooglePlayProductID = string.Empty;
    public string SaveID = string.Empty;
    public string Kind = "CurrencyPack";
    public float Cost;
    public int NumberOfGems;
    public int SubscriptionDays;
    public string IconPrefab = string.Empty;
    public string ValueStampText = string.Empty;
    public string SizzleTextLocKey = string.Empty;
    public GameObject ParticlesOnGotGemsDialog;
    public bool LimitToOne;
    public List<BundleItem> BundleItems = new List<BundleItem>();

    private string m_locKey_name = string.Empty;
    private string m_remoteLocalizedCost;
    private string m_remoteLocalizedName;

    public static void LoadDefinitions()
    {
        Definitions.Clear();
        DefinitionMap.Clear();
        var db = new ExcelTextDatabase(k_DataResourceFileName);
        foreach (ExcelRow row in db.Rows)
        {
            if (!row["Unity ID"].HasValue) continue;
            var def = new PremiumCurrencyPackDefinition();
            def.UnityID = row["Unity ID"];
            def.AppleProductID = row["Apple Product ID"].HasValue ? row["Apple Product ID"].String() : def.UnityID;
            def.GooglePlayProductID = row["Google Play Product ID"].HasValue ? row["Google Play Product ID"].String() : def.UnityID;
            def.SaveID = row["Save ID"].HasValue ? row["Save ID"].String() : def.UnityID;
            if (row["Kind"].HasValue) def.Kind = row["Kind"];
            def.Cost = row["Cost"];
            def.NumberOfGems = row["Gems"];
            def.SubscriptionDays = row["Subscription Days"];
            def.m_locKey_name = row["Key - Name"];
            def.IconPrefab = row["Icon Prefab"];
            def.ValueStampText = row["Value Stamp"];
            def.SizzleTextLocKey = row["Key - Sizzle Text"];
            if (row["Particles On Got Gems"].HasValue) def.ParticlesOnGotGemsDialog = PrefabDB.GetPrefab(row["Particles On Got Gems"].String());
            def.LimitToOne = row["Limit To One?"];
            foreach (string item in (string[])row["Bundle Items"])
            {
                string[] parts = item.Split(':');
                int amount = parts.Length > 1 ? int.Parse(parts[1].Trim(), CultureInfo.InvariantCulture) : 1;
                def.BundleItems.Add(new BundleItem(parts[0].Trim(), BundleItemType.IN_GAME_ITEM, amount));
            }
            Definitions.Add(def);
            DefinitionMap[def.UnityID] = def;
        }
    }

    // Takes the localized prices and titles the store reports for the products it knows.
    public static void UpdateWithRemoteStoreData()
    {
        ProductCollection products = Billing.RemoteStoreProducts;
        if (products == null) return;
        foreach (PremiumCurrencyPackDefinition def in Definitions)
        {
            Product product = products.WithID(def.UnityID);
            if (product == null || product.metadata == null) continue;
            def.m_remoteLocalizedCost = product.metadata.localizedPriceString;
            def.m_remoteLocalizedName = product.metadata.localizedTitle;
        }
    }

    static PremiumCurrencyPackDefinition FindFirst(Predicate<PremiumCurrencyPackDefinition> match)
    {
        return Definitions.Find(match);
    }

    public static PremiumCurrencyPackDefinition GetStarterPackDefinition() { return FindFirst(d => d.IsStarterPack); }
    public static PremiumCurrencyPackDefinition GetPremiumLandDefinition() { return FindFirst(d => d.IsPremiumLand); }
    public static PremiumCurrencyPackDefinition GetPremiumLand2Definition() { return FindFirst(d => d.IsPremiumLand2); }
    public static PremiumCurrencyPackDefinition GetPremiumLand3Definition() { return FindFirst(d => d.IsPremiumLand3); }
    public static PremiumCurrencyPackDefinition GetTimedEventOffer() { return FindFirst(d => d.IsEventOffer); }

    // The timed bundle chest whose product id (or save id) is the bundle id, in any case.
    public static PremiumCurrencyPackDefinition GetTimedBundleChestDefinition(string bundleId)
    {
        return FindFirst(d => d.IsTimedBundle && (string.Equals(d.UnityID, bundleId, StringComparison.OrdinalIgnoreCase)
                                                   || string.Equals(d.SaveID, bundleId, StringComparison.OrdinalIgnoreCase)));
    }

    // The CRM offer product of a CRM bundle id (the offer's product id).
    public static PremiumCurrencyPackDefinition GetCRMOffer(string bundleId)
    {
        return FindFirst(d => (d.IsCRMOffer || d.IsCRMPremiumLandOffer) && (string.Equals(d.UnityID, bundleId, StringComparison.OrdinalIgnoreCase)
                                                                            || string.Equals(d.SaveID, bundleId, StringComparison.OrdinalIgnoreCase)));
    }

    // Whether the store's own price and title have come in (UpdateWithRemoteStoreData).
    public bool updatedWithRemote { get { return !string.IsNullOrEmpty(m_remoteLocalizedCost); } }

    bool IsKind(string kind) { return string.Equals(Kind, kind, StringComparison.OrdinalIgnoreCase); }

    // The gem store lists the daily gems subscription with the gem packs.
    public bool IsCurrencyPack { get { return IsKind("CurrencyPack") || IsSubscription; } }
    public bool IsSubscription { get { return IsKind("Subscription"); } }
    public bool IsStarterPack { get { return IsKind("StarterPack"); } }
    public bool IsPremiumLand { get { return IsKind("PremiumLand"); } }
    public bool IsPremiumLand2 { get { return IsKind("PremiumLand2"); } }
    public bool IsPremiumLand3 { get { return IsKind("PremiumLand3"); } }
    public bool IsTimedBundle { get { return IsKind("TimedBundle"); } }
    public bool IsCRMOffer { get { return IsKind("CRMOffer"); } }
    public bool IsCRMPremiumLandOffer { get { return IsKind("CRMPremiumLandOffer"); } }
    public bool IsEventOffer { get { return IsKind("EventOffer"); } }
    public bool IsAlarmBonus { get { return IsKind("AlarmBonus"); } }
    public bool IsBabyDragonPack2 { get { return IsKind("BabyDragonPack2"); } }
    public bool HasValueStamp { get { return !string.IsNullOrEmpty(ValueStampText); } }

    // Subscriptions and one-time unlocks are not consumed.
    public ProductType ProductType
    {
        get
        {
            if (IsSubscription) return ProductType.Subscription;
            if (IsPremiumLand || IsPremiumLand2 || IsPremiumLand3) return ProductType.NonConsumable;
            return ProductType.Consumable;
        }
    }

    public string LocalizedCost
    {
        get { return !string.IsNullOrEmpty(m_remoteLocalizedCost) ? m_remoteLocalizedCost : Cost.ToString("$0.00", CultureInfo.InvariantCulture); }
    }

    public string LocalizedProductName
    {
        get
        {
            if (!string.IsNullOrEmpty(m_remoteLocalizedName)) return m_remoteLocalizedName;
            if (string.IsNullOrEmpty(m_locKey_name)) return UnityID;
            string text = I2.Loc.LocalizationManager.GetTermTranslation(m_locKey_name);
            return string.IsNullOrEmpty(text) ? UnityID : text;
        }
    }

    public override string ToString() { return UnityID; }
}
