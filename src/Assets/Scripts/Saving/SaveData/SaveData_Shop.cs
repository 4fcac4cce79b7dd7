/*
 * Records the player's shop history and carries it through two save paths. The history covers
 * activated unlocks, purchased coin IDs, timed offers, bundle chests, progression dupes, per-event
 * timed shop entries, limited items, an optional daily pass and several purchase flags. Export and
 * Import map each field to a SyncData_Shop key, skipping absent data on the way out and
 * substituting empty lists on the way in. Write emits the fields in the order they were added to
 * the format. Read consumes them in that order and gates each block on the stored format, so older
 * files load with their later fields empty or false.
 */
using BrataRen.MergeDragons;
using System;
using System.Linq;
using System.Collections.Generic;
using BrataRen.MergeDragons.Saving;



public class SaveData_Shop : ISyncObject
{
    /// <summary>
    /// Write always emits format 11, while Read accepts anything from 1 up. A new field needs a
    /// higher number here, an appended block in Write and a matching format-gated block at the end
    /// of Read.
    /// </summary>
    public const int Format = 11;

    #region Members

    public List<string> EventTimedOffersPurchased = new List<string>();

    public List<string> PurchasedTimedBundleChests = new List<string>();

    public List<string> PurchasedProgressionDupes = new List<string>();

    /// <summary>
    /// This list and HardCoinIDsPurchased have no initializer, unlike the lists above. Write counts
    /// them directly, so Read or Import must have set them before a Write.
    /// </summary>
    public List<string> UnlocksActivatedByPlayer;


    public List<string> HardCoinIDsPurchased;
    public SaveData_DailyPass m_dailyPass;

    public List<SaveData_TimedShopEntry> SmartTimedShopEntries = new List<SaveData_TimedShopEntry>();


    public bool DidPurchasePremiumLand;
    public bool DidPurchaseStarterPack;
    public bool DidPurchasePremiumLand2;
    public bool DidPurchasePremiumLand3;
    public List<SaveData_ShopLimitedItem> ShopLimitedItems = new List<SaveData_ShopLimitedItem>();


    #endregion


    #region Save/Load stuff

    public SaveData_Shop() { }
    public SaveData_Shop(GGBinaryReader r) { Read(r); }


    public SaveData_Shop(SyncData_Shop data)
    {
        Import(data);
    }


    public GGSyncObject Export()
    {
        var syncData = new SyncData_Shop();

        // Null lists are simply omitted, and Import turns any missing list key into an empty list.
        if (UnlocksActivatedByPlayer != null)
        {
            syncData.SetValue((int)SyncData_Shop.Keys.UnlocksActivatedByPlayer, GGSyncUtils.SerializeList(UnlocksActivatedByPlayer));
        }

        if (HardCoinIDsPurchased != null)
        {
            syncData.SetValue((int)SyncData_Shop.Keys.HardCoinIDsPurchased, GGSyncUtils.SerializeList(HardCoinIDsPurchased));
        }

        // Without a daily pass the key is absent, and Import then leaves m_dailyPass as it was.
        if (m_dailyPass != null)
        {
            syncData.SetValue((int)SyncData_Shop.Keys.m_dailyPass, m_dailyPass.Export());
        }

        syncData.SetValue((int)SyncData_Shop.Keys.DidPurchasePremiumLand, DidPurchasePremiumLand);
        syncData.SetValue((int)SyncData_Shop.Keys.DidPurchaseStarterPack, DidPurchaseStarterPack);

        if (EventTimedOffersPurchased != null)
        {
            syncData.SetValue((int)SyncData_Shop.Keys.EventTimedOffersPurchased, GGSyncUtils.SerializeList(EventTimedOffersPurchased));
        }

        if (PurchasedTimedBundleChests != null)
        {
            syncData.SetValue((int)SyncData_Shop.Keys.PurchasedTimedBundleChests, GGSyncUtils.SerializeList(PurchasedTimedBundleChests));
        }

        if (PurchasedProgressionDupes != null)
        {
            syncData.SetValue((int)SyncData_Shop.Keys.PurchasedProgressionDupes, GGSyncUtils.SerializeList(PurchasedProgressionDupes));
        }

        // Empty and null collections are both omitted from the sync object, and Import rebuilds an
        // empty list in either case.
        if (SmartTimedShopEntries != null && SmartTimedShopEntries.Count > 0)
        {
            var saveData = new GGSyncObject();
            foreach (var entry in SmartTimedShopEntries)
            {
                // Entries are nested under their m_timedShopId rather than by position. Import
                // reads them back with GetUnorderedList, so the list order after a round trip is
                // not guaranteed to match.
                saveData.SetValue(entry.m_timedShopId, entry.Export());
            }

            syncData.SetValue((int)SyncData_Shop.Keys.SmartTimedShopEntries, saveData);
        }

        syncData.SetValue((int)SyncData_Shop.Keys.DidPurchasePremiumLand2, DidPurchasePremiumLand2);
        syncData.SetValue((int)SyncData_Shop.Keys.DidPurchasePremiumLand3, DidPurchasePremiumLand3);

        if (ShopLimitedItems != null && ShopLimitedItems.Count > 0)
        {
            var saveData = new GGSyncObject();
            foreach (var entry in ShopLimitedItems)
            {
                // Limited items are nested the same way, keyed by m_prefabId.
                saveData.SetValue(entry.m_prefabId, entry.Export());
            }

            syncData.SetValue((int)SyncData_Shop.Keys.ShopLimitedItems, saveData);
        }
        return syncData;
    }


    public void Import(GGSyncObject syncData)
    {
        // The ?? fallback keeps each list non-null after Import, even when its key was never
        // exported.
        UnlocksActivatedByPlayer = GGSyncUtils.TryDeserializeList<string>(syncData, (int)SyncData_Shop.Keys.UnlocksActivatedByPlayer) ?? new List<string>();

        HardCoinIDsPurchased = GGSyncUtils.TryDeserializeList<string>(syncData, (int)SyncData_Shop.Keys.HardCoinIDsPurchased) ?? new List<string>();

        if (syncData.TryGetSyncObject((int)SyncData_Shop.Keys.m_dailyPass, out SyncData_DailyPass dailyPass))
        {
            m_dailyPass = new SaveData_DailyPass(dailyPass);
        }

        DidPurchasePremiumLand = syncData.GetBool((int)SyncData_Shop.Keys.DidPurchasePremiumLand);
        DidPurchaseStarterPack = syncData.GetBool((int)SyncData_Shop.Keys.DidPurchaseStarterPack);

        EventTimedOffersPurchased = GGSyncUtils.TryDeserializeList<string>(syncData, (int)SyncData_Shop.Keys.EventTimedOffersPurchased) ?? new List<string>();
        PurchasedTimedBundleChests = GGSyncUtils.TryDeserializeList<string>(syncData, (int)SyncData_Shop.Keys.PurchasedTimedBundleChests) ?? new List<string>();
        PurchasedProgressionDupes = GGSyncUtils.TryDeserializeList<string>(syncData, (int)SyncData_Shop.Keys.PurchasedProgressionDupes) ?? new List<string>();

        // These two collections are replaced outright rather than merged with existing entries.
        SmartTimedShopEntries = new List<SaveData_TimedShopEntry>();
        if (syncData.TryGetSyncObject((int)SyncData_Shop.Keys.SmartTimedShopEntries, out GGSyncObject saveData))
        {
            foreach (var item in saveData.GetUnorderedList<SyncData_TimedShopEntry>())
            {
                SmartTimedShopEntries.Add(new SaveData_TimedShopEntry(item));
            }
        }


        DidPurchasePremiumLand2 = syncData.GetBool((int)SyncData_Shop.Keys.DidPurchasePremiumLand2);
        DidPurchasePremiumLand3 = syncData.GetBool((int)SyncData_Shop.Keys.DidPurchasePremiumLand3);

        ShopLimitedItems = new List<SaveData_ShopLimitedItem>();
        if (syncData.TryGetSyncObject((int)SyncData_Shop.Keys.ShopLimitedItems, out GGSyncObject syncObj))
        {
            foreach (var item in syncObj.GetUnorderedList<SyncData_ShopLimitedItem>())
            {
                ShopLimitedItems.Add(new SaveData_ShopLimitedItem(item));
            }
        }
    }

    #endregion


    #region Binary Serialization
    public void Write(GGBinaryWriter w)
    {
        // Changelog:
        // format 1: Added list for unlocks activated by player 
        // format 2: Added list for which hard currency coins have been purchased
        // format 3: Added support for for DailyPass
        // format 4: Added DidPurchasePremiumLand
        // format 5: Starter Pack
        // format 6: Cycle BiPS offers
        // format 7: Added tracker for purchased timed bundles
        // format 8: Added tracker for dupe chest progression
        // format 9: Added TimedShopEntries to make the offers flexible and smarter (per event)
        // format 10: Added DidPurchasePremiumLand 2 and DidPurchasePremiumLand3
        // format 11: Added ShopLimitedItems
        w.Write(Format);
        // Each list is written as a count followed by that many strings, and Read depends on this
        // exact layout.
        w.Write(UnlocksActivatedByPlayer.Count);
        foreach (var ua in UnlocksActivatedByPlayer)
        {
            w.Write(ua);
        }

        w.Write(HardCoinIDsPurchased.Count);

        foreach (string id in HardCoinIDsPurchased)
        {
            w.Write(id);
        }

        // A presence flag precedes the daily pass so that Read knows whether a nested block
        // follows.
        bool bExistsDailyPass = m_dailyPass != null;
        w.Write(bExistsDailyPass);
        if (bExistsDailyPass)
        {
            m_dailyPass.Write(w);
        }

        w.Write(DidPurchasePremiumLand);
        w.Write(DidPurchaseStarterPack);

        w.Write(EventTimedOffersPurchased.Count);
        foreach (string offerId in EventTimedOffersPurchased)
        {
            w.Write(offerId);
        }

        w.Write(PurchasedTimedBundleChests.Count);
        foreach (var offerId in PurchasedTimedBundleChests)
        {
            w.Write(offerId);
        }

        w.Write(PurchasedProgressionDupes.Count);
        foreach (var offerId in PurchasedProgressionDupes)
        {
            w.Write(offerId);
        }

        // Each entry writes its own block, and Read constructs a SaveData_TimedShopEntry from the
        // stream for each counted entry.
        w.Write(SmartTimedShopEntries.Count);
        foreach (var entry in SmartTimedShopEntries)
        {
            entry.Write(w);
        }

        w.Write(DidPurchasePremiumLand2);
        w.Write(DidPurchasePremiumLand3);

        w.Write(ShopLimitedItems.Count); //format 11
        foreach (var item in ShopLimitedItems)
        {
            item.Write(w);
        }
    }

    public void Read(GGBinaryReader r)
    {
        // For example, a format 5 file supplies unlocks, coin IDs, the daily pass flag and block,
        // and the premium land and starter pack flags. The offers list then ends up empty, and on
        // a new instance the bundle, dupe, timed entry and limited item lists keep their initial
        // empty contents. The premium land 2 and 3 flags stay false.
        int format = r.Read<int>();

        if (format >= 1)
        {
            // A format below 1 skips this block, which leaves UnlocksActivatedByPlayer unset on a
            // new instance.
            UnlocksActivatedByPlayer = new List<string>();
            int numUnlocks = r.Read<int>();
            for (int iUnlock = 0; iUnlock < numUnlocks; iUnlock++)
            {
                string unlockID = r.Read<string>();
                UnlocksActivatedByPlayer.Add(unlockID);
            }
        }

        // The list is created before the format check so that formats older than 2 still end with
        // an empty list.
        HardCoinIDsPurchased = new List<string>();
        if (format >= 2)
        {
            int numIDsPurchased = r.Read<int>();
            for (int iIDPurchased = 0; iIDPurchased < numIDsPurchased; iIDPurchased++)
            {
                string currencyID = r.Read<string>();
                HardCoinIDsPurchased.Add(currencyID);
            }
        }

        if (format >= 3)
        {
            bool bExistsDailyPass = r.Read<bool>();
            if (bExistsDailyPass)
            {
                // When the flag is false, m_dailyPass stays as it was, which is null for a new
                // instance.
                m_dailyPass = new SaveData_DailyPass(r);
            }
        }

        if (format >= 4)
        {
            DidPurchasePremiumLand = r.Read<bool>();
        }

        if (format >= 5)
        {
            DidPurchaseStarterPack = r.Read<bool>();
        }

        EventTimedOffersPurchased = new List<string>();
        if (format >= 6)
        {
            int timedOffersPurchased = r.Read<int>();
            for (int iOffer = 0; iOffer < timedOffersPurchased; iOffer++)
            {
                string offerId = r.Read<string>();
                EventTimedOffersPurchased.Add(offerId);
            }
        }

        if (format >= 7)
        {
            // From here on, entries are appended to the existing lists rather than to new ones, so
            // reading into an instance that already holds entries adds to them. The GGBinaryReader
            // constructor reads into a fresh, empty instance.
            int numBundlesPurchased = r.Read<int>();
            for (int bundle = 0; bundle < numBundlesPurchased; bundle++)
            {
                var offerId = r.Read<string>();
                PurchasedTimedBundleChests.Add(offerId);
            }
        }

        if (format >= 8)
        {
            int numDupesPurchased = r.Read<int>();
            for (int dupe = 0; dupe < numDupesPurchased; dupe++)
            {
                var offerId = r.Read<string>();
                PurchasedProgressionDupes.Add(offerId);
            }
        }

        if (format >= 9)
        {
            int numSmartShopEntries = r.Read<int>();
            for (int i = 0; i < numSmartShopEntries; i++)
            {
                SmartTimedShopEntries.Add(new SaveData_TimedShopEntry(r));
            }
        }

        if (format >= 10)
        {
            // Both premium land flags arrived together in format 10 and are read as a pair.
            DidPurchasePremiumLand2 = r.Read<bool>();
            DidPurchasePremiumLand3 = r.Read<bool>();
        }

        if (format >= 11)
        {
            int limitedItemCount = r.Read<int>();

            for (int i = 0; i < limitedItemCount; i++)
            {
                ShopLimitedItems.Add(new SaveData_ShopLimitedItem(r));
            }
        }

        
    }
    #endregion
}
